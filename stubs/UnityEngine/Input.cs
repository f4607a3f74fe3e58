// Stand-in for Unity's Input and KeyCode: keys, virtual buttons, axes and the mouse, driven by the host's commands.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        /// <summary>
        /// Only these keys exist, and they are numbered in declaration order rather than with
        /// Unity's values.
        /// </summary>
        Tab, Return, Escape, KeypadEnter, A, C, V, RightArrow, LeftArrow, LeftControl
    }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>();
        static readonly HashSet<string> down = new HashSet<string>();
        static readonly HashSet<string> up = new HashSet<string>();
        static readonly List<(string id, double releaseAt)> presses = new List<(string, double)>();
        static readonly Dictionary<string, double> releases = new Dictionary<string, double>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; internal set; }

        internal static void ResetState()
        {
            held.Clear(); down.Clear(); up.Clear(); presses.Clear(); releases.Clear(); axes.Clear();
            mousePosition = Vector3.zero;
        }

        static IEnumerable<string> Aliases(string id)
        {
            yield return id;
            if (id == "k:Escape") yield return "b:Cancel";
            if (id == "k:Return") yield return "b:Submit";
        }

        // Press an input id ("k:Tab", "b:Cancel", "m:0"): down on the next frame, released after `seconds`
        // (0 = on the frame after).
        internal static void Press(string id, float seconds) => presses.Add((id, seconds));

        internal static void SetAxis(string name, float value) => axes[name] = value;

        internal static void BeginFrame()
        {
            down.Clear(); up.Clear();
            foreach (var r in releases.ToArray())
            {
                if (Engine.time < r.Value - 1e-6) continue;
                releases.Remove(r.Key);
                held.Remove(r.Key);
                up.Add(r.Key);
            }
            foreach (var (id, seconds) in presses)
            {
                foreach (string a in Aliases(id))
                {
                    held.Add(a);
                    down.Add(a);
                    releases[a] = seconds <= 0 ? Engine.time + Engine.FrameTime / 2 : Engine.time + seconds;
                }
            }
            presses.Clear();
        }

        public static bool GetKeyDown(KeyCode key) => down.Contains("k:" + key);
        public static bool GetKeyUp(KeyCode key) => up.Contains("k:" + key);
        /// <summary>
        /// An unknown button name gives false here, while Unity throws for a button not set up in
        /// its input manager.
        /// </summary>
        public static bool GetButton(string buttonName) => held.Contains("b:" + buttonName);
        public static bool GetButtonDown(string buttonName) => down.Contains("b:" + buttonName);
        public static bool GetButtonUp(string buttonName) => up.Contains("b:" + buttonName);
        public static bool GetMouseButton(int button) => held.Contains("m:" + button);
        public static bool GetMouseButtonDown(int button) => down.Contains("m:" + button);
        public static bool GetMouseButtonUp(int button) => up.Contains("m:" + button);
        /// <summary>
        /// An unknown axis gives 0 here, while Unity throws, and a set value comes back without
        /// smoothing.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.Count > 0;
    }
}
