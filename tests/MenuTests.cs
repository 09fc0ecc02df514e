/*
 * Checks the menu scene: the defaults it writes, level choice, sound, shop, skins, rewarded video,
 * the vote prompt and exit. Each test opens a new Host on the prefs file, presses named buttons or
 * holds them for a time, and reads the menu screen and the saved keys. A key passed to Open is set
 * before the Host exists, so the menu sees it as already saved.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The menu scene's jobs.</summary>
public class MenuTests : GameTest
{
    [Fact]
    public void MenuOpensWithDefaultsForUnsetKeysOnly()
    {
        // These three keys are preset. The menu shows them as given, and it fills in defaults only
        // for the keys that are still unset.
        string screen = Open(("MAXLVL", 4), ("PLAYER_SKIN", 3), ("POINTS", 42));
        Assert.Contains("levelText: Level 4", screen);
        Assert.Contains("points: 42", screen);
        Assert.Contains("playerPreview wears skin Points", screen);
        Assert.Equal(1, PlayerPrefs.GetInt("Sound_SFX"));
        Assert.Equal(1, PlayerPrefs.GetInt("SKIN0"));
        Assert.True(PlayerPrefs.HasKey("INSTALLDATE"));
        // The level list may still be empty when Open returns, so the test polls it for up to five
        // seconds.
        Assert.True(SpinWait.SpinUntil(() => Core.levels.Count > 0, 5000));
    }

    /// <summary>
    /// Reads the number that follows "levelText: Level" on the screen.
    /// </summary>
    static int Level(string screen) { return int.Parse(Regex.Match(screen, @"levelText: Level (\d+)").Groups[1].Value); }

    [Fact]
    public void HoldingAnArrowStepsFasterTheLongerItIsHeldWithinOneToMax()
    {
        Open(("MAXLVL", 100));
        // As in the play test below, half a second passes before the first hold. A 0.1 s hold
        // takes one step, from 100 to 99.
        Assert.Equal(99, Level(Run("wait 0.5", "hold prevLevel 0.1")));
        // At a steady 0.3 s a step, 3.5 s would be 12 steps; the speed-up makes it about 49.
        Assert.InRange(Level(Run("hold prevLevel 3.5")), 40, 60);
        // A six-second hold runs down to level 1 and stops there. After that the previous-level
        // arrow is hidden.
        Assert.Equal(1, Level(Run("hold prevLevel 6")));
        Assert.DoesNotContain("prevLevel", Run("wait 0.1"));
        // Nine seconds of holding next climbs to MAXLVL 100, which is the top, and then the
        // next-level arrow is hidden.
        string top = Run("hold nextLevel 9");
        Assert.Equal(100, Level(top));
        Assert.DoesNotContain("nextLevel", top);
    }

    [Fact]
    public void PlaySavesTheChosenLevelAndLoadsMain()
    {
        Open(("MAXLVL", 3), ("TUTO2DONE", 1));
        Run("wait 0.5", "hold prevLevel 0.1");
        // One step back from 3 selects level 2. Play saves it as LVL and opens the main scene at
        // that level.
        string screen = Run("press play", "wait 0.1");
        Assert.StartsWith("== main ==", screen);
        Assert.Contains("level: Level 2", screen);
        Assert.Equal(2, PlayerPrefs.GetInt("LVL"));
    }

    [Fact]
    public void SoundTogglesDimTheirIconsAndMuteTheMusic()
    {
        Open();
        string screen = Run("press sfxButton", "press musicButton");
        Assert.Contains("dim: sfxButton musicButton", screen);
        Assert.Contains("music: muted", screen);
        Assert.Equal(0, PlayerPrefs.GetInt("Sound_SFX"));
        screen = Run("press musicButton");
        // The newline shows that musicButton is no longer dimmed.
        Assert.Contains("dim: sfxButton\n", screen);
        Assert.Contains("music: on", screen);

        // Turned off, the music stays muted at the next start, in the menu and in the game.
        Run("press musicButton");
        // Music that is turned off stays muted in a new menu and in the game it leads to.
        Assert.Contains("music: muted", Open());
        Assert.Contains("music: muted", Run("press play", "wait 0.1"));
    }

    [Fact]
    public void ShopSpendsSkillPriceAndIgnoresBuyingWithTooFewPoints()
    {
        Open(("POINTS", 120));
        // From 120 points, two buys at 50 each leave 20 points and two charges. The third press is
        // ignored because 20 is less than the price.
        string screen = Run("press shop", "press buySkill2", "press buySkill2", "press buySkill2");
        Assert.Contains("skill2Qty: 2", screen);
        Assert.Contains("shopPoints: 20", screen);
        Assert.Equal(2, PlayerPrefs.GetInt("SKILL2"));
    }

    [Fact]
    public void SkinIsBoughtWhenPointsSufficeThenEquipped()
    {
        Open(("POINTS", 400));
        // The Flash skin costs 300. The first buyOrUse buys it and leaves 100 points, and the
        // second buyOrUse equips it as PLAYER_SKIN 1.
        string screen = Run("press skins", "press skin1");
        Assert.Contains("cube shows picture Flash", screen);
        Assert.Contains("description: Flash cube", screen);
        Assert.Contains("price: -300", screen);
        screen = Run("press buyOrUse");
        Assert.Contains("use: Use", screen);
        Assert.Contains("points: 100", screen);
        screen = Run("press buyOrUse");
        Assert.Equal(1, PlayerPrefs.GetInt("PLAYER_SKIN"));
        Assert.Contains("playerPreview wears skin Flash", screen);
        Assert.Contains("panelShop", screen);

        // Too few points for the next one: nothing changes.
        Run("press closeShop", "press skins", "press skin2", "press buyOrUse");
        Assert.Equal(100, PlayerPrefs.GetInt("POINTS"));
        Assert.Equal(0, PlayerPrefs.GetInt("SKIN2"));
    }

    [Fact]
    public void RewardedVideoPaysPointsAndUsesADailyView()
    {
        Assert.Contains("panelRewarded", Open());
        // Only this video rewards. It pays 100 points and spends one daily view, so RWAV goes from
        // 3 to 2, and the panel stays because views are left.
        AdNetwork.GrantNextReward();
        string screen = Run("press watchVideo", "wait 1.1");
        Assert.Contains("points: 100", screen);
        Assert.Equal(2, PlayerPrefs.GetInt("RWAV"));
        Assert.Contains("panelRewarded", screen);
    }

    [Fact]
    public void VoteIsAskedOneDayAfterInstallAndFiveStarsOpenTheStore()
    {
        // An install date two days back is past the one-day wait, so the vote panel appears after
        // about 2 s.
        PlayerPrefs.SetString("INSTALLDATE", DateTime.UtcNow.AddDays(-2).ToString());
        Open();
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        // Console output is captured so the OpenURL line can be checked. The finally block puts
        // the writer back even when an assertion fails.
        Console.SetOut(output);
        try
        {
            Assert.Contains("panelVote", Run("wait 2.1"));
            Assert.DoesNotContain("panelVote", Run("press star5"));
        }
        finally { Console.SetOut(console); }
        Assert.Contains("OpenURL: market://", output.ToString());
        Assert.Equal(5, PlayerPrefs.GetInt("RATESCORE"));
    }

    [Fact]
    public void EscapeTogglesTheExitPanelAndExitQuits()
    {
        Open();
        Assert.Contains("panelExit", Run("key Escape"));
        Assert.DoesNotContain("panelExit", Run("key Escape"));
        Run("press exit", "press exitYes");
        // Escape opens and closes the exit panel. Exit followed by exitYes sets host.Quit.
        Assert.True(host.Quit);
    }
}
