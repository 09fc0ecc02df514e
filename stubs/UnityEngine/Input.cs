// Stand-in for the Unity engine's input, screen, application, saved preferences and scene
// loading (UnityEngine, UnityEngine.SceneManagement). The start feeds the input for one frame;
// PlayerPrefs are kept in a file, so progress outlives a run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, Space = 32 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly List<Touch> touches = new List<Touch>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0; }

        /// <summary>The start's input for the next frame.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }
        public static void AddTouch(Touch touch) { touches.Add(touch); }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        internal static void Clear() { keysDown.Clear(); touches.Clear(); axes.Clear(); }
    }

    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public static class Application
    {
        /// <summary>Reachable unless a test says otherwise.</summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static event Action quitting;

        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        public static void Quit()
        {
            PlayerPrefs.Save();
            if (quitting != null) quitting();
        }
    }

    /// <summary>Int, float and string keys kept in a tab-separated file, written at the end of each frame.</summary>
    public static class PlayerPrefs
    {
        static string path;
        static Dictionary<string, string> values;
        static bool dirty;

        /// <summary>The file that holds the keys; by default playerprefs.txt beside the program.</summary>
        public static string FilePath
        {
            get { return path ?? Path.Combine(AppContext.BaseDirectory, "playerprefs.txt"); }
            set { path = value; values = null; }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length == 2) values[parts[0]] = parts[1];
                    }
                return values;
            }
        }

        static void Set(string key, string value) { Values[key] = value; dirty = true; }
        static string Get(string key) { string v; return Values.TryGetValue(key, out v) ? v : null; }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value.Replace('\t', ' ').Replace('\n', ' ')); }

        public static int GetInt(string key)
        {
            int v;
            return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        public static float GetFloat(string key)
        {
            float v;
            return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        public static string GetString(string key) { return Get(key) ?? ""; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void Save()
        {
            if (!dirty) return;
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
            dirty = false;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Swaps to the named scene at the end of the frame, through the builder registered for it.</summary>
        public static void LoadScene(string sceneName) { EngineHost.RequestScene(sceneName); }
    }
}
