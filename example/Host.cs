using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The engine host's part: registers the two scene builders, loads "menu", runs frames and feeds
    /// the typed commands to the input, the buttons and the joystick.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// Screen prints a fill amount only for images with one of these names; any other image
        /// reports just its sprite.
        /// </summary>
        static readonly string[] fillNames = { "progressCircle", "retryProgress", "timer", "repairProgress" };

        public bool Quit { get; private set; }

        public Host()
        {
            // The builders are registered before LoadNow("menu") names a scene, and one Frame
            // follows so the first Screen already shows a frame's work.
            EngineHost.Reset();
            EngineHost.RegisterScene("menu", Scenes.BuildMenu);
            EngineHost.RegisterScene("main", Scenes.BuildMain);
            // Quit stops both the frame loop in Wait and the read loop in Program.Main.
            Application.quitting += () => Quit = true;
            EngineHost.LoadNow("menu");
            EngineHost.Frame();
        }

        public void Wait(float seconds)
        {
            // Waits round to whole frames. With a frame length of 0.02, "wait 0.05" runs 2 frames
            // (2.5 rounds to even), and anything under half a frame runs none.
            int frames = (int)Math.Round(seconds / EngineHost.FrameLength);
            for (int i = 0; i < frames && !Quit; i++)
                EngineHost.Frame();
        }

        /// <summary>Runs one command and returns what the screen shows after it.</summary>
        public string Run(string command)
        {
            // Only spaces separate words and runs of them are dropped. A blank command gets "no
            // command" but still returns the screen.
            string[] words = command.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string error = words.Length == 0 ? "no command" : Do(words);
            if (error != null)
                return "! " + error + "\n" + Screen();
            return Screen();
        }

        /// <summary>
        /// Invariant culture makes "0.5" parse the same on every machine. "0,5" throws
        /// FormatException, which Do reports as a bad command.
        /// </summary>
        static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

        /// <summary>
        /// Returns null on success, otherwise the error text. Acting commands end with one Frame;
        /// "wait" and "quit" return before it.
        /// </summary>
        string Do(string[] w)
        {
            // A missing word, an unparsable number or an unknown key name all end up as "bad
            // command" rather than an exception.
            try
            {
                switch (w[0])
                {
                    case "wait": Wait(Number(w[1])); return null;
                    case "press":
                        // Of the visible objects with this name, the first one with an
                        // interactable, enabled Button is pressed.
                        Button button = Find(w[1]).Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b != null && b.interactable && b.enabled);
                        if (button == null) return "no button '" + w[1] + "' can be pressed";
                        button.onClick.Invoke();
                        break;
                    case "hold":
                        GameObject held = Find(w[1]).FirstOrDefault(g => g.GetComponent<IPointerDownHandler>() != null);
                        if (held == null) return "nothing to hold named '" + w[1] + "'";
                        // Every down handler on the object gets the same event data, and later
                        // every up handler gets it too.
                        PointerEventData data = new PointerEventData(EventSystem.current) { position = held.transform.position };
                        foreach (IPointerDownHandler h in held.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
                        // Frames run between down and up, so the held time passes in game time.
                        Wait(Number(w[2]));
                        foreach (IPointerUpHandler h in held.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
                        break;
                    case "stick":
                        Joystick stick = UnityEngine.Object.FindObjectsOfType(typeof(Joystick)).Cast<Joystick>().FirstOrDefault();
                        if (stick == null) return "no joystick on the screen";
                        // x and y run from -1 to 1, centre to edge. On a 100 wide joystick, x 0.5
                        // presses 25 units right of centre.
                        float x = Number(w[1]), y = Number(w[2]);
                        RectTransform rect = stick.GetComponent<RectTransform>();
                        // "stick 0 0" releases the joystick instead of pressing at its centre.
                        if (x == 0 && y == 0) stick.OnPointerUp(null);
                        else stick.OnPointerDown(new PointerEventData(EventSystem.current) { position = (Vector2)rect.position + new Vector2(x * rect.sizeDelta.x / 2, y * rect.sizeDelta.y / 2) });
                        break;
                    // Key names match without regard to case.
                    case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
                    case "scroll": Input.SetAxis("Mouse ScrollWheel", Number(w[1])); break;
                    case "pinch":
                        float d = Number(w[1]);
                        // Two touches either side of the centre (960, 540) move apart by d/2 each,
                        // and a negative d moves them together. With d 100 they start at 810 and
                        // 1110.
                        Input.AddTouch(new Touch { position = new Vector2(860 - d / 2, 540), deltaPosition = new Vector2(-d / 2, 0) });
                        Input.AddTouch(new Touch { position = new Vector2(1060 + d / 2, 540), deltaPosition = new Vector2(d / 2, 0) });
                        break;
                    case "quit": Quit = true; return null;
                    default: return "unknown command '" + w[0] + "'";
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                return "bad command: " + string.Join(" ", w);
            }
            EngineHost.Frame();
            return null;
        }

        static IEnumerable<GameObject> Find(string name)
        {
            return Visible().Where(g => g.name == name);
        }

        static IEnumerable<GameObject> Visible()
        {
            // FindObjectsOfType leaves out inactive objects, so closed panels and everything under
            // the prefab root never show.
            return UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Select(t => t.gameObject);
        }

        /// <summary>The scene, active panels, visible texts, fills and buttons, and the cube's cell.</summary>
        public string Screen()
        {
            StringBuilder s = new StringBuilder();
            s.AppendLine("== " + EngineHost.sceneName + " == time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + (Time.timeScale == 0 ? " (paused)" : ""));
            List<GameObject> visible = Visible().ToList();
            s.AppendLine("panels: " + string.Join(" ", visible.Where(g => g.name.StartsWith("panel")).Select(g => g.name)));
            foreach (GameObject g in visible)
            {
                Text text = g.GetComponent<Text>();
                // A text counts only when it is enabled, not empty and not faded to zero by any
                // CanvasGroup above it.
                if (text != null && text.enabled && text.text != "" && Alpha(g.transform) > 0)
                    s.AppendLine("  " + g.name + ": " + text.text);
                Image image = g.GetComponent<Image>();
                if (image != null && fillNames.Contains(g.name))
                    s.AppendLine("  " + g.name + " fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
                if (image != null && image.sprite != null)
                    s.AppendLine("  " + g.name + " shows " + image.sprite.name);
            }
            s.AppendLine("buttons: " + string.Join(" ", visible.Where(g => g.GetComponent<Button>() != null && g.GetComponent<Button>().interactable).Select(g => g.name)));
            // Dim buttons are listed whether or not they are interactable.
            s.AppendLine("dim: " + string.Join(" ", visible.Where(g => g.GetComponent<Button>() != null && g.GetComponent<Image>().color.a < 0.5f).Select(g => g.name)));
            // The music source is on the camera in the menu and on a Sound_Music object in main,
            // the way Scenes.Common builds them.
            GameObject music = GameObject.FindGameObjectWithTag(EngineHost.sceneName == "menu" ? "MainCamera" : "Sound_Music");
            if (music != null)
                s.AppendLine("music: " + (music.GetComponent<AudioSource>().mute ? "muted" : "on"));
            GameObject preview = GameObject.Find("playerPreview") ?? GameObject.FindGameObjectWithTag("Player");
            Material worn = preview == null ? null : preview.GetComponent<Renderer>().sharedMaterial;
            if (worn != null)
                s.AppendLine(preview.name + " wears " + worn.name);
            if (EngineHost.sceneName == "main")
                s.AppendLine(MainState());
            return s.ToString().TrimEnd();
        }

        // A text under a faded-out CanvasGroup is not visible.
        static float Alpha(Transform t)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            // Alphas multiply up the parents: 0.5 under 0.5 gives 0.25, and a zero anywhere hides
            // the text.
            return (group == null ? 1 : group.alpha) * (t.parent == null ? 1 : Alpha(t.parent));
        }

        static string MainState()
        {
            // Called only in main, where BuildMain makes the player, the sky and the main camera.
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            playerController pc = player.GetComponent<playerController>();
            Vector3 p = player.transform.position;
            backgroundController sky = UnityEngine.Object.FindObjectsOfType(typeof(backgroundController)).Cast<backgroundController>().First();
            // Rounding x and z gives the cube's cell.
            return string.Format(CultureInfo.InvariantCulture, "cube at {0},{1}{2}{3}\nsky {4} / {5}\ncamera fov {6:0.0}\nenemies {7}",
                Math.Round(p.x), Math.Round(p.z), pc.isDead ? " dead" : "", pc.isImmune ? " shielded" : "",
                sky.GetComponent<Renderer>().sharedMaterial.GetColor("_ColorTop"), sky.GetComponent<Renderer>().sharedMaterial.GetColor("_ColorBottom"), Camera.main.fieldOfView, GameObject.FindGameObjectsWithTag("enemy").Length);
        }
    }
}
