/*
 * Checks the rules that the scene tests rely on. These are level sizes and touch counts, the way
 * holes are made, the completion threshold, when the top level rises, interstitial timing, retry
 * paths, daily video views, vote timing and skin perks. Some tests call Core directly. Others play
 * a level and then set floor fields, or wait a fixed time, to reach a branch.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths the jobs rest on.</summary>
public class RulesTests : GameTest
{
    [Fact]
    public void LevelsGrowFromFiveToTwentyFiveAndTouchesFromOneToFive()
    {
        Core.InitializeLevels();
        // Level 1 is 5×5 with one touch, level 2 is 6×6 with two touches, and level 21 is 25×25
        // with five touches. Sizes and touch counts never go down from one level to the next.
        Assert.Equal(new[] { 5, 5, 1 }, new[] { Core.levels[0].x, Core.levels[0].z, Core.levels[0].touches });
        Assert.Equal(new[] { 6, 6, 2 }, new[] { Core.levels[1].x, Core.levels[1].z, Core.levels[1].touches });
        Assert.Equal(new[] { 25, 25, 5 }, new[] { Core.levels[20].x, Core.levels[20].z, Core.levels[20].touches });
        Assert.True(Core.levels.Count > 100);
        for (int i = 1; i < Core.levels.Count; i++)
            Assert.True(Core.levels[i].x >= Core.levels[i - 1].x && Core.levels[i].touches >= Core.levels[i - 1].touches);
        // PercentOf with 40 and 25 gives 10.
        Assert.Equal(10, Core.PercentOf(40, 25));
        Assert.All(Enum.GetValues(typeof(SkinsNames)).Cast<int>(), id => Assert.NotEmpty(Core.CubesDesc(id)));
    }

    [Fact]
    public void HolesAreMadeUpByTilesBeyondTheEdgeOnWholeCellsOfTheirOwn()
    {
        Open(("MAXLVL", 12), ("TUTO1DONE", 1));
        Run("press play");
        // cubeScale is set after play is pressed and before the wait, so the floor is built with
        // it. Holes are made up by tiles beyond the width or height, each on a whole cell of its
        // own, keeping width×height tiles.
        Floor.cubeScale = 0.5f;
        Run("wait 2.2");
        var cells = Floor.allTiles.Select(t => (t.transform.position.x, t.transform.position.z)).ToList();
        Assert.Contains(cells, c => c.x >= Floor.cubesWidth || c.z >= Floor.cubesHeight);
        Assert.All(cells, c => Assert.True(c.x == (int)c.x && c.z == (int)c.z, "tile at " + c));
        Assert.Equal(cells.Count, cells.Distinct().Count());
        Assert.Equal(Floor.cubesWidth * Floor.cubesHeight, cells.Count);
    }

    [Fact]
    public void TheLastLevelGetsItsBackgroundCubes()
    {
        Core.InitializeLevels();
        // MAXLVL equals the count of levels, so this plays the very last level, which must still
        // have decorations.
        Play(Core.levels.Count);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("decoration"));
    }

    [Fact]
    public void LevelCompletesAtTenPercentLeftAndMaxRisesOnlyFromTheTopLevel()
    {
        Play(1, ("MAXLVL", 1), ("ADSCOUNT", 1));
        int shown = AdNetwork.interstitialsShown;
        // Integer division sets the threshold. With 36 tiles, 36*10/100 = 3, so 4 tiles left does
        // not complete the level and 3 does.
        Floor.tilesLeft = Floor.tilesTotal * 10 / 100 + 1;
        Assert.DoesNotContain("panelCompleted", Run("wait 0.1"));
        Floor.tilesLeft = Floor.tilesTotal * 10 / 100;
        Assert.Contains("panelCompleted", Run("wait 0.5"));
        // Finishing the top level raises MAXLVL to 2 and shows no interstitial when ADSCOUNT
        // starts at 1.
        Assert.Equal(2, PlayerPrefs.GetInt("MAXLVL"));
        Assert.Equal(shown, AdNetwork.interstitialsShown);

        Run("press repeatCompleted", "wait 8");
        Floor.tilesLeft = 0;
        Run("wait 0.5");
        // The repeat replays level 1, which is no longer the top level, so completing it leaves
        // MAXLVL at 2.
        Assert.Equal(2, PlayerPrefs.GetInt("MAXLVL"));
        // The third level end (ADSCOUNT 3) shows an interstitial.
        Assert.Equal(shown + 1, AdNetwork.interstitialsShown);
    }

    [Fact]
    public void LevelTwoAloneHasNoHolesAForcedSmasherAndARepairBotInTheFarCorner()
    {
        Play(2);
        // 36 tiles means the full 6×6 floor, with no holes.
        Assert.Equal(36, Floor.tilesTotal);
        Assert.Contains(GameObject.FindGameObjectsWithTag("enemy"), e => e.name == "smasher(Clone)");
        Assert.Contains(GameObject.FindGameObjectsWithTag("enemy"), e => e.name == "repairer(Clone)");

        // The next level places repair bots by chance again, not one in the corner.
        Floor.tilesLeft = 0;
        // repairerChance 100 is set before next, so the level that follows places bots by chance.
        // Getting more than one bot shows that the single-corner rule is gone.
        Floor.repairerChance = 100;
        Run("wait 0.5", "press next", "wait 8");
        Assert.True(GameObject.FindGameObjectsWithTag("enemy").Count(e => e.name == "repairer(Clone)") > 1);
    }

    void Die()
    {
        // The bomb and the 5.3 s wait add up to the same 2.7 s + 2.6 s that the hazard test uses
        // to reach the dead panel.
        Bomb();
        Run("wait 5.3");
    }

    [Fact]
    public void RetryOfferRunsOutToRepeatAndHome()
    {
        Play(3, ("PLAYER_SKIN", 1));
        Die();
        // The paid retry is still offered one second after the panel. After 2.5 s more it gives
        // way to repeat and home, along with the broken-cube text.
        Assert.Contains("retryPayCubes", Run("wait 1"));
        string screen = Run("wait 2.5");
        Assert.Contains("buttons: repeat home", screen);
        Assert.Contains("dieText: The cube broke", screen);
    }

    [Fact]
    public void RetryByVideoResurrectsOnlyWhenTheVideoRewards()
    {
        Play(3, ("PLAYER_SKIN", 1));
        Die();
        // Pressing the video retry hides its button while the video runs. A video without a reward
        // brings the button back after 1.1 s and leaves the cube dead and RESTATUS at 0.
        Assert.DoesNotContain("retryPayVideo", Run("press retryPayVideo"));
        Assert.Contains("retryPayVideo", Run("wait 1.1"));
        Assert.True(Player.isDead);
        Assert.Equal(0, PlayerPrefs.GetInt("RESTATUS"));

        AdNetwork.GrantNextReward();
        // A rewarded video brings the cube back shielded and saves RETRYDONE as 1.
        Run("press retryPayVideo", "wait 1.1");
        Assert.False(Player.isDead);
        Assert.True(Player.isImmune);
        Assert.Equal(1, PlayerPrefs.GetInt("RETRYDONE"));
    }

    [Fact]
    public void OfflineOrSpentViewsHideTheMenuVideoOfferAndNoRewardPaysNothing()
    {
        Open();
        // With no reward granted, the video pays nothing, and RWAV stays at 3 and RADT at 0, so a
        // view is spent only when it rewards.
        Run("press watchVideo", "wait 1.1");
        Assert.Equal(0, PlayerPrefs.GetInt("POINTS"));
        Assert.Equal(3, PlayerPrefs.GetInt("RWAV"));
        Assert.Equal(0, PlayerPrefs.GetInt("RADT"));

        PlayerPrefs.SetInt("RWAV", 0);
        // The menu hides the video offer both when no views are left and when there is no network,
        // even with 3 views.
        Assert.DoesNotContain("panelRewarded", Open());
        Application.internetReachability = NetworkReachability.NotReachable;
        PlayerPrefs.SetInt("RWAV", 3);
        Assert.DoesNotContain("panelRewarded", Open());
    }

    [Fact]
    public void VoteWaitsADayAndStopsOnceAnsweredButCanBeShownOnDemand()
    {
        Open();
        // Open just wrote INSTALLDATE, so a fresh install sees no vote after 2 s, but the vote
        // button still opens the panel.
        Assert.DoesNotContain("panelVote", Run("wait 2.1"));
        Assert.Contains("panelVote", Run("press vote"));
        Run("press star3");
        // After three stars, even an install date three days back brings no vote, because a vote
        // is asked only until it is answered.
        PlayerPrefs.SetString("INSTALLDATE", DateTime.UtcNow.AddDays(-3).ToString());
        Open();
        Assert.DoesNotContain("panelVote", Run("wait 2.1"));
    }

    [Fact]
    public void IceMarkerGoesAwayWhenTheCubeLeavesRangeDuringTheWarning()
    {
        Play(6);
        bool Marked() { return UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Any(t => ((Transform)t).gameObject.name == "iceMarker(Clone)"); }
        // Polls up to 100 times 0.1 s, about 10 s, until an ice marker appears.
        for (int i = 0; i < 100 && !Marked(); i++)
            Run("wait 0.1");
        Assert.True(Marked());
        // Moving the cube to 40,40 takes it out of range, and within 4 s the marker is removed.
        Player.transform.position = new Vector3(40, Player.transform.position.y, 40);
        Run("wait 4");
        Assert.False(Marked());
    }

    [Fact]
    public void SuperSkinsSpareLifeRaisesTheShieldOnceThenAHitKills()
    {
        // PLAYER_SKIN is left unset here. The first death is spared and starts the shield timer.
        // Once the shield ends after 6 s, the second death kills.
        Play(3);
        Die();
        Assert.False(Player.isDead);
        Assert.Contains("timer fill", Run("wait 0.1"));
        Run("wait 6");
        Assert.False(Player.isImmune);
        Die();
        Assert.True(Player.isDead);
    }

    [Fact]
    public void ShieldSkinDoublesTheShieldTime()
    {
        // Skin 4 doubles the shield: it still holds at 11 s and is gone by 12.5 s.
        Play(1, ("PLAYER_SKIN", 4), ("SKILL1", 1));
        Run("press skill1", "wait 11");
        Assert.True(Player.isImmune);
        Run("wait 1.5");
        Assert.False(Player.isImmune);
    }

    [Fact]
    public void PointsSkinDoublesEachPointCube()
    {
        Play(1, ("PLAYER_SKIN", 3));
        Run("wait 1");
        int before = PlayerPrefs.GetInt("POINTS");
        // Three cubes with skin 3 pay 3×2 = 6 points. Three cubes earn no combo bonus, unlike the
        // ten cubes in the combo test.
        Find<gameController>("gameController").GeneratePoints(3, Player.transform.position);
        Run("wait 2");
        Assert.Equal(before + 6, PlayerPrefs.GetInt("POINTS"));
    }

    [Fact]
    public void PanelsFadeOutAndCloseWhileTimeIsStopped()
    {
        Play(1);
        Run("key Escape");
        // With the game paused by Escape, hiding all panels still completes within 0.5 s, and time
        // stays stopped.
        Ui.HideAllPanels();
        string screen = Run("wait 0.5");
        Assert.Contains("(paused)", screen);
        Assert.DoesNotContain("panelOptions", screen);
    }

    [Fact]
    public void RepairBotWithNoNeighbouringTileStaysPut()
    {
        Play(6);
        // Removes the four cells at distance 1 from 4,4, so a bot placed on 4,4 has no
        // neighbouring tile. It should stay where it is and not be destroyed.
        Floor.tilesPositions.RemoveAll(t => Math.Abs(t.x - 4) + Math.Abs(t.z - 4) == 1);
        GameObject bot = UnityEngine.Object.Instantiate(Floor.repairer, new Vector3(4, -0.24f, 4), Quaternion.identity);
        Run("wait 2");
        Assert.True(bot != null);
        Assert.Equal(new Vector3(4, -0.24f, 4), bot.transform.position);
    }
}
