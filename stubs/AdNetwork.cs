// Stand-in for the ad network's plugin: it loads and shows nothing. A rewarded ad ends at once,
// without a reward unless a test's own call to GrantNextReward says otherwise; an interstitial
// just closes. Results come back through the callbacks handed in, as from a native plugin.
public static class AdNetwork
{
    public delegate void RewardedFinished(bool rewarded);

    static bool initialized, rewardedLoaded, grantNext;

    public static int interstitialsShown { get; private set; }

    public static void Initialize() { initialized = true; }

    public static void LoadRewarded() { rewardedLoaded = initialized; }

    public static void ShowRewarded(RewardedFinished onFinished)
    {
        bool rewarded = rewardedLoaded && grantNext;
        rewardedLoaded = false;
        grantNext = false;
        onFinished(rewarded);
    }

    public static void ShowInterstitial() { if (initialized) interstitialsShown++; }

    /// <summary>For tests: the next rewarded ad is watched to the end.</summary>
    public static void GrantNextReward() { grantNext = true; }
}
