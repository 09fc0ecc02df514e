/*
 * Checks the main scene by starting a level through the menu and then steering it with timed
 * commands. Each test reads either the text screen that Run returns, the components that the tag
 * lookups find, or the saved keys, and it asserts what a player would see. Most tests call Play,
 * which marks every tutorial as seen and waits 2.2 s so the cube can move. A few tests call Open
 * and Run themselves, so that they can change a floor setting between pressing play and the wait
 * in which the floor is built.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The main scene's jobs.</summary>
public class GameTests : GameTest
{
    [Fact]
    public void LevelStartBuildsTheFloorEnemiesAndScenery()
    {
        // Only TUTO4DONE is set, and the wait is 1.6 s instead of Play's 2.2 s, so the floor and
        // the enemies are checked soon after they are built, before the cube has moved.
        Open(("MAXLVL", 3), ("TUTO4DONE", 1));
        string screen = Run("press play", "wait 1.6");
        int total = Floor.tilesTotal;
        Assert.Contains("level: Level 3", screen);
        Assert.Contains("tilesLeft: " + total + "/" + total, screen);
        Assert.Contains("progressPercent: 0%", screen);
        Assert.Contains("cube at 0,0", screen);
        Assert.Equal(7, Floor.cubesWidth);
        // Counting distinct red channels shows that the five tile-quality materials really differ.
        // Counting the entries would not show this.
        Assert.Equal(5, Find<tileQualities>("floorEngine").Qualities.Select(q => q.material.color.r).Distinct().Count());
        Assert.Contains(GameObject.FindGameObjectsWithTag("enemy"), e => e.name == "fire(Clone)");
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("decoration"));
        Assert.Contains("sky (0.", screen);
        Assert.DoesNotContain("sky (0.00, 0.00, 0.00, 0.00)", screen);
        gameController game = Find<gameController>("gameController");
        // The starting sky has to be one of the top/bottom pairs, with matching indices. For
        // example, if colorUp is colorsTop[2], then colorDown must be colorsBottom[2].
        int pair = game.colorsTop.IndexOf(game.backController.colorUp);
        Assert.NotEqual(-1, pair);
        Assert.Equal(game.colorsBottom[pair], game.backController.colorDown);
    }

    [Fact]
    public void JoystickRollsOneTileUnlessOffTheFloorOrIntoAHoleAndTeleportsFar()
    {
        Play(12, ("PLAYER_SKIN", 1));
        // Roll(1,0) moves along +z, from 0,0 to 0,1. Roll(0,1) moves along -x, which leaves the
        // floor, so the cube stays at 0,1.
        Assert.Contains("cube at 0,1", Roll(1, 0));
        Assert.Contains("cube at 0,1", Roll(0, 1));
        // Taking 0,2 out of tilesPositions makes a hole there, so the next +z roll is refused and
        // the cube stays where it is.
        Floor.tilesPositions.RemoveAll(t => t.x == 0 && t.z == 2);
        Assert.Contains("cube at 0,1", Roll(1, 0));
        // The stick 0 -1 roll goes along +x onto 1,1. Any landing position with x or z above 11
        // counts as a far teleport.
        Floor.tilesPositions.First(t => t.x == 1 && t.z == 1).teleportTile = true;
        // The Flash skin's shorter roll ends with the teleport, held stick or not.
        Run("stick 0 -1", "wait 0.44");
        Vector3 p = Player.transform.position;
        Assert.True(p.x > 11 || p.z > 11, "teleported to " + p);
    }

    [Fact]
    public void RollsWearTilesDownUntilTheyBreakAndLeaveTheFloor()
    {
        Play(6);
        GameObject tile = Tile(0, 1);
        // Tile 0,1 starts at quality 1. One roll onto it lowers it to 0 and gives it the
        // Qualities[0] material, but the tile stays in place.
        Assert.Equal(1, tile.GetComponent<tileController>().myQuality);
        Roll(1, 0);
        Assert.Equal(0, tile.GetComponent<tileController>().myQuality);
        Assert.Same(Find<tileQualities>("floorEngine").Qualities[0].material, tile.GetComponent<Renderer>().sharedMaterial);
        Assert.True(tile.activeSelf);
        // Rolling off and back onto the tile is its second touch. That breaks it: it is
        // deactivated and removed from tilesPositions, and the counter is expected to read total
        // minus 2.
        Roll(-1, 0);
        string screen = Roll(1, 0);
        Assert.False(tile.activeSelf);
        Assert.DoesNotContain(Floor.tilesPositions, t => t.x == 0 && t.z == 1);
        Assert.Contains("tilesLeft: " + (Floor.tilesTotal - 2) + "/" + Floor.tilesTotal, screen);
    }

    [Fact]
    public void PointCubesReachThePlayerAndAComboPaysABonus()
    {
        Play(1);
        // The one-second wait comes before the points baseline is read.
        Run("wait 1");
        int before = PlayerPrefs.GetInt("POINTS");
        // Ten point cubes at the cube's own position arrive almost at once. The combo reads x11,
        // and after 2 s the total is 10 + 2 bonus points above the baseline.
        Find<gameController>("gameController").GeneratePoints(10, Player.transform.position);
        string screen = Run("wait 0.1");
        Assert.Contains("message: Not bad!", screen);
        Assert.Contains("combo: Combo x11", screen);
        screen = Run("wait 2");
        Assert.Contains("bonusMessage: Bonus +2", screen);
        Assert.Equal(before + 10 + 2, PlayerPrefs.GetInt("POINTS"));
    }

    [Fact]
    public void GiftsGrantTwoRandomSkills()
    {
        Open(("TUTO1DONE", 1));
        Run("press play");
        // The gift chance is raised between pressing play and the 2.2 s wait, so it is already in
        // place when the level reaches play. The test expects two skill charges at the start and
        // two more after one roll.
        Floor.giftChance = 100;
        Run("wait 2.2");
        // Adds up the four SKILL1..SKILL4 keys, so a gift counts no matter which skills it picks.
        int Skills() { return Enumerable.Range(1, 4).Sum(i => PlayerPrefs.GetInt("SKILL" + i)); }
        Assert.Equal(2, Skills());
        Roll(1, 0);
        Assert.Equal(4, Skills());
    }

    [Fact]
    public void SkillsSpendAChargeAndActWithTheirTimers()
    {
        // One charge of each skill, so every press is expected to spend that skill's only charge.
        Play(3, ("SKILL1", 1), ("SKILL2", 1), ("SKILL3", 1), ("SKILL4", 1), ("PLAYER_SKIN", 1));
        Assert.Contains("timer fill 1.00", Run("press skill1"));
        Assert.Equal(0, PlayerPrefs.GetInt("SKILL1"));
        Assert.True(Player.isImmune);
        float speed = Player.moveSpeed;
        Run("press skill2");
        // The speed skill halves moveSpeed. The comparison is made to three decimal places.
        Assert.Equal(speed * 0.5f, Player.moveSpeed, 3);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("enemy"));
        Run("press skill3");
        // Right after skill3, no object with the enemy tag is left.
        Assert.Empty(GameObject.FindGameObjectsWithTag("enemy"));
        Run("press skill4");
        // Skill4 is checked only by the presence of some transform on layer 11.
        Assert.Contains(Object.FindObjectsOfType(typeof(Transform)), t => ((Transform)t).gameObject.layer == 11);
        // After 6.1 s, every timed effect is over: immunity is gone, the speed is back, and the
        // timer is off the screen.
        string screen = Run("wait 6.1");
        Assert.False(Player.isImmune);
        Assert.Equal(speed, Player.moveSpeed, 3);
        Assert.DoesNotContain("timer fill", screen);
    }

    [Fact]
    public void AHazardKillsTheCubeAndTheDeadPanelOffersARetry()
    {
        Play(3, ("PLAYER_SKIN", 1));
        Bomb();
        // With the bomb one cell beside the cube, 2.7 s is enough for the blast to kill it. The
        // explosion pieces must be thrown upward.
        Run("wait 2.7");
        Assert.True(Player.isDead);
        Assert.Contains(Object.FindObjectsOfType(typeof(explosionRepulsion)).Cast<explosionRepulsion>().SelectMany(e => e.transform.Cast<Transform>()), piece => piece.GetComponent<Rigidbody>().velocity.y > 0);
        // After 2.6 s more, 5.3 s in all, the dead panel offers both kinds of retry.
        string screen = Run("wait 2.6");
        Assert.Contains("panelDead", screen);
        Assert.Contains("buttons: retryPayCubes retryPayVideo", screen);
    }

    [Fact]
    public void PayingPointsBringsTheCubeBackShieldedOnceOnly()
    {
        // With 200 points, one retry costs 150 and leaves 50, which is below the price of a second
        // retry.
        Play(3, ("PLAYER_SKIN", 1), ("POINTS", 200));
        Bomb();
        Run("wait 5.3");
        int before = PlayerPrefs.GetInt("POINTS");
        string screen = Run("press retryPayCubes");
        Assert.Equal(before - 150, PlayerPrefs.GetInt("POINTS"));
        Assert.Contains("shielded", screen);
        Assert.False(Player.isDead);
        // 6.5 s lets the shield from the retry run out, so the second bomb can kill.
        Run("wait 6.5");
        Bomb();
        screen = Run("wait 5.3");
        Assert.Contains("dead", screen);
        // After the second death only repeat and home are offered. A paid retry is given once per
        // life.
        Assert.Contains("buttons: repeat home", screen);
    }

    [Fact]
    public void RepairBotHealsAWornTileAndDiesWhenThePlayerOrABlastTouchesIt()
    {
        Play(6, ("SKILL4", 1));
        tileController tile = Tile(3, 3).GetComponent<tileController>();
        // One touch wears the tile and sets needHeal. This is what draws the bot that is placed on
        // that cell.
        tile.TileTouched();
        Assert.True(tile.needHeal);
        GameObject bot = Floor.repairer;
        Object.Instantiate(bot, new Vector3(3, -0.24f, 3), Quaternion.identity);
        // Half way through, the bot's progress fill reads 0.x. About 3.2 s in all brings the tile
        // back to quality 1.
        Assert.Contains("repairProgress fill 0.", Run("wait 1.5"));
        Run("wait 1.7");
        Assert.Equal(1, tile.myQuality);
        GameObject second = Object.Instantiate(bot, Player.transform.position, Quaternion.identity);
        Run("wait 0.1");
        // A bot placed on the cube turns off its collider within 0.1 s. A bot placed on a free
        // cell keeps its collider.
        Assert.False(second.GetComponent<SphereCollider>().enabled);
        GameObject third = Object.Instantiate(bot, new Vector3(2, -0.24f, 2), Quaternion.identity);
        Run("wait 0.1");
        Assert.True(third.GetComponent<SphereCollider>().enabled);
        Run("press skill4", "wait 1.6");
        // Destroyed Unity objects compare equal to null, so both checks confirm that the skill4
        // blast removed the bots.
        Assert.True(second == null);
        Assert.True(third == null);
    }

    string Complete()
    {
        // Setting tilesLeft to 0 is enough to end the level. Half a second lets the completed
        // panel appear.
        Floor.tilesLeft = 0;
        return Run("wait 0.5");
    }

    [Fact]
    public void NextRepeatAndHomeAfterACompletedLevel()
    {
        Play(1);
        Assert.Contains("panelCompleted", Complete());
        // After next and an 8 s wait, level 2 runs with its full 36-tile floor, and LVL is saved
        // as 2.
        Assert.Contains("tilesLeft: 36/36", Run("press next", "wait 8"));
        Assert.Equal(2, PlayerPrefs.GetInt("LVL"));
        Complete();
        // Repeat keeps level 2, and home goes back to the menu scene.
        Assert.Contains("level: Level 2", Run("press repeatCompleted", "wait 8"));
        Assert.Equal(2, PlayerPrefs.GetInt("LVL"));
        Complete();
        Assert.StartsWith("== menu ==", Run("press homeCompleted"));
    }

    [Fact]
    public void PauseStopsTimeAndTheOptionsToggleSound()
    {
        Play(1);
        // Escape pauses the game and opens the options panel.
        string screen = Run("key Escape");
        Assert.Contains("panelOptions", screen);
        Assert.Contains("(paused)", screen);
        screen = Run("press sfxButton");
        // The sfx toggle mutes every audio source except the one named music. That source keeps
        // playing.
        Assert.All(Object.FindObjectsOfType(typeof(AudioSource)), a => Assert.True(((AudioSource)a).mute || ((AudioSource)a).gameObject.name == "music"));
        Assert.Contains("music: on", screen);
        screen = Run("key Escape", "wait 0.5");
        Assert.DoesNotContain("panelOptions", screen);
        Assert.DoesNotContain("(paused)", screen);
        // The options button pauses the game, just as Escape does.
        Assert.Contains("(paused)", Run("press options"));
    }

    [Fact]
    public void TutorialsPauseUntilDismissed()
    {
        Open(("MAXLVL", 1));
        string screen = Run("press play", "wait 1");
        // With MAXLVL 1 and no tutorial marked as done, the first tutorial pauses the level until
        // OK is pressed, and OK saves TUTO1DONE.
        Assert.Contains("panels: panelGame panelTutorial", screen);
        Assert.Contains("(paused)", screen);
        Assert.DoesNotContain("(paused)", Run("press okTutorial"));
        Assert.Equal(1, PlayerPrefs.GetInt("TUTO1DONE"));

        // Open makes a new Host on the same prefs file, so TUTO1DONE stays set, and level 3 shows
        // the fire tutorial instead.
        Open(("MAXLVL", 3), ("TUTO1DONE", 1));
        Assert.Contains("panelTutorialFire", Run("press play", "wait 1"));
    }

    [Fact]
    public void CameraFollowsAndZoomsWithin40And70()
    {
        Play(1);
        // One scroll step up stops at the 70 ceiling, and the value is saved to CAMDISTANCE.
        // Scrolling down five steps stops at the 40 floor.
        Assert.Contains("camera fov 70.0", Run("scroll 1"));
        Assert.Equal(70, PlayerPrefs.GetFloat("CAMDISTANCE"));
        Assert.Contains("camera fov 40.0", Run("scroll -5"));
        // A pinch of -40 moves the view from 40 to 50.
        Assert.Contains("camera fov 50.0", Run("pinch -40"));
        Roll(1, 0);
        Run("wait 3");
        // After the cube rolls to z=1 and 3 s pass, the camera has caught up to within 0.8..1 on
        // z.
        Assert.InRange(Camera.main.transform.position.z, 0.8f, 1f);
    }

    [Fact]
    public void FpsReadout()
    {
        Play(1);
        // One frame either side of 50 is accepted.
        Assert.Matches("fps: (49|50|51)\n", Run("wait 1"));
    }

    [Fact]
    public void ChangeColorSkyCyclesTheSkyColours()
    {
        Play(1);
        gameController game = Find<gameController>("gameController");
        backgroundController sky = game.backController;
        // The first press moves the sky to pair 1. Two more presses wrap it back to pair 0, and
        // the shader's _ColorTop follows.
        Run("press options", "press sky");
        Assert.Equal(game.colorsTop[1], sky.colorUp);
        Assert.Equal(game.colorsBottom[1], sky.colorDown);
        Run("press sky", "press sky");
        Assert.Equal(game.colorsTop[0], sky.colorUp);
        Assert.Equal(game.colorsTop[0], sky.GetComponent<Renderer>().material.GetColor("_ColorTop"));
    }
}
