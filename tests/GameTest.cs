using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game through the start's own scene builders, from a fresh PlayerPrefs
/// file and a seeded Random, and drives it with the start's commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected Host host;
    readonly string prefsFile = Path.GetTempFileName();

    protected GameTest()
    {
        PlayerPrefs.FilePath = prefsFile;
        UnityEngine.Random.InitState(7);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public void Dispose()
    {
        Time.timeScale = 1;
        File.Delete(prefsFile);
    }

    /// <summary>Opens the menu with these saved keys already set.</summary>
    protected string Open(params (string key, int value)[] prefs)
    {
        foreach (var p in prefs)
            PlayerPrefs.SetInt(p.key, p.value);
        host = new Host();
        return host.Screen();
    }

    /// <summary>Runs the commands and returns the screen after the last one.</summary>
    protected string Run(params string[] commands)
    {
        string screen = host.Screen();
        foreach (string c in commands)
            screen = host.Run(c);
        return screen;
    }

    /// <summary>Plays the level: from the menu to the floor, tutorials already seen, the cube free to move.</summary>
    protected string Play(int level, params (string key, int value)[] prefs)
    {
        Open(prefs.Concat(new[] { ("MAXLVL", level), ("TUTO1DONE", 1), ("TUTO2DONE", 1), ("TUTO3DONE", 1),
            ("TUTO4DONE", 1), ("TUTO5DONE", 1), ("TUTO6DONE", 1), ("TUTO7DONE", 1) }).ToArray());
        return Run("press play", "wait 2.2");
    }

    protected static T Find<T>(string tag) { return GameObject.FindGameObjectWithTag(tag).GetComponent<T>(); }
    protected static floorEngine Floor { get { return Find<floorEngine>("floorEngine"); } }
    protected static playerController Player { get { return Find<playerController>("Player"); } }
    protected static interfaceController Ui { get { return Find<interfaceController>("interfaceController"); } }
    protected static GameObject Tile(int x, int z) { return Floor.allTiles.First(t => t.transform.position.x == x && t.transform.position.z == z); }

    /// <summary>Drops a fire bomb on the cell beside the cube.</summary>
    protected static void Bomb()
    {
        GameObject bomb = Find<gameController>("gameController").enemies[1].GetComponent<fireController>().bomb;
        UnityEngine.Object.Instantiate(bomb, Player.transform.position + new Vector3(0, 0, 1), Quaternion.identity);
    }

    /// <summary>Rolls the cube one cell: X along +z/-z, Y along -x/+x, as the joystick does.</summary>
    protected string Roll(int x, int y) { return Run("stick " + x + " " + y, "wait 0.3", "stick 0 0", "wait 0.4"); }
}
