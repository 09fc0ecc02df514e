using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared game data and services: the level list, saved settings, skins and the ad calls.
/// </summary>
public static class Core
{
    public static List<LevelInfo> levels = new List<LevelInfo>();

    // Points paid for a rewarded video watched from the menu.
    const int rewardedPoints = 100;
    // An interstitial is allowed on every interstitialEvery-th level end, completed or dead.
    const int interstitialEvery = 3;
    const int levelsCount = 1000;

    /// <summary>
    /// Builds the levels once. Floors grow one cell a side per level, from 5 x 5 at level 1 to
    /// 25 x 25 from level 21; tiles take one touch on level 1, two from level 2 (so level 2's
    /// repair bot finds worn tiles) and one more every five levels after that, up to 5.
    /// </summary>
    public static void InitializeLevels()
    {
        if (levels.Count > 0)
            return;

        List<LevelInfo> built = new List<LevelInfo>();
        for (int n = 1; n <= levelsCount; n++)
        {
            int side = Mathf.Min(25, 4 + n);
            built.Add(new LevelInfo { x = side, z = side, touches = Mathf.Min(5, 1 + (n + 3) / 5) });
        }
        levels = built;
    }

    public static int PercentOf(int percent, int of)
    {
        return percent * of / 100;
    }

    public static SkinsNames MySkin()
    {
        return (SkinsNames)PlayerPrefs.GetInt("PLAYER_SKIN");
    }

    /// <summary>
    /// Writes the first-run defaults of the keys that are not set yet.
    /// </summary>
    public static void InitPlayerPrefs()
    {
        SetDefault("Sound_SFX", 1);
        SetDefault("Sound_Music", 1);
        SetDefault("MAXLVL", 1);
        SetDefault("LVL", 1);
        SetDefault("SKIN0", 1);
        SetDefault("PLAYER_SKIN", 0);
        if (!PlayerPrefs.HasKey("INSTALLDATE"))
            PlayerPrefs.SetString("INSTALLDATE", System.DateTime.UtcNow.ToString());
    }

    static void SetDefault(string key, int value)
    {
        if (!PlayerPrefs.HasKey(key))
            PlayerPrefs.SetInt(key, value);
    }

    public static string CubesDesc(int cubeID)
    {
        switch ((SkinsNames)cubeID)
        {
            case SkinsNames.Super:
                return "Super cube: 2 lives. The first hit raises a shield instead of breaking the cube.";
            case SkinsNames.Flash:
                return "Flash cube: rolls 25% faster.";
            case SkinsNames.Timelapse:
                return "Timelapse cube: enemies, shots, bombs, traps, smashers and repair bots are 25% slower.";
            case SkinsNames.Points:
                return "Points cube: every point cube collected counts double.";
            case SkinsNames.Shield:
                return "Shield cube: the shield skill lasts twice as long.";
        }
        return "";
    }

    #region ads
    public static void InitializeAds()
    {
        AdNetwork.Initialize();
    }

    public static void PreloadRewardedVideo()
    {
        AdNetwork.LoadRewarded();
    }

    public static void ShowRewarded()
    {
        AdNetwork.ShowRewarded(OnRewardedFinished);
    }

    /// <summary>
    /// RADT tells who asked for the video: 1 the menu, paid in points, 2 the game, which polls
    /// RESTATUS (1 rewarded, 0 not). RADT goes back to 0 when the video ends.
    /// </summary>
    [MonoPInvokeCallback(typeof(AdNetwork.RewardedFinished))]
    static void OnRewardedFinished(bool rewarded)
    {
        if (PlayerPrefs.GetInt("RADT") == 1 && rewarded)
            PlayerPrefs.SetInt("POINTS", PlayerPrefs.GetInt("POINTS") + rewardedPoints);

        if (PlayerPrefs.GetInt("RADT") == 2)
            PlayerPrefs.SetInt("RESTATUS", rewarded ? 1 : 0);

        PlayerPrefs.SetInt("RADT", 0);
        PreloadRewardedVideo();
    }

    public static bool AllowInterstitial()
    {
        PlayerPrefs.SetInt("ADSCOUNT", PlayerPrefs.GetInt("ADSCOUNT") + 1);
        return PlayerPrefs.GetInt("ADSCOUNT") % interstitialEvery == 0;
    }

    public static void ShowAdInterstitial()
    {
        AdNetwork.ShowInterstitial();
    }
    #endregion
}
