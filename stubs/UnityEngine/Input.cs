// Stand-in for the Unity engine (UnityEngine.dll): Input reads the state the host sets through EngineHost (nothing pressed by default).
using System.Collections.Generic;

namespace UnityEngine {
    public enum KeyCode {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        BackQuote = 96, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public sealed class Input {
        internal static readonly HashSet<string> _held = new HashSet<string>();
        private static HashSet<string> _heldLastFrame = new HashSet<string>();
        private static HashSet<string> _down = new HashSet<string>(), _up = new HashSet<string>();
        internal static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        internal static Touch[] _touches = new Touch[0];

        public static Vector3 mousePosition { get; internal set; }
        public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
        public static Touch GetTouch(int index) { return _touches[index]; }

        internal static string Key(KeyCode key) { return key.ToString().ToLowerInvariant(); }
        internal static string Mouse(int button) { return "mouse" + button; }

        /// <summary>
        /// An unknown key name just reads as not held, not pressed and not released here, where
        /// Unity throws an ArgumentException for it.
        /// </summary>
        public static bool GetKey(string name) { return _held.Contains(name.ToLowerInvariant()); }
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(Key(key)); }
        public static bool GetKeyDown(string name) { return _down.Contains(name.ToLowerInvariant()); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains(Key(key)); }
        public static bool GetKeyUp(string name) { return _up.Contains(name.ToLowerInvariant()); }
        /// <summary>
        /// Buttons are looked up as plain key names, with no input manager mapping a button name to
        /// its keys as in Unity.
        /// </summary>
        public static bool GetButton(string buttonName) { return GetKey(buttonName); }
        public static bool GetButtonDown(string buttonName) { return GetKeyDown(buttonName); }
        public static bool GetButtonUp(string buttonName) { return GetKeyUp(buttonName); }
        public static bool GetMouseButton(int button) { return _held.Contains(Mouse(button)); }
        public static bool GetMouseButtonDown(int button) { return _down.Contains(Mouse(button)); }
        public static bool GetMouseButtonUp(int button) { return _up.Contains(Mouse(button)); }
        /// <summary>
        /// An axis the host never set reads 0 here, while Unity throws for an axis that is not set
        /// up in the input manager.
        /// </summary>
        public static float GetAxis(string axisName) { return _axes.TryGetValue(axisName, out float v) ? v : 0f; }

        /// <summary>Start of a frame: what went down or up since the last frame.</summary>
        internal static void NextFrame() {
            _down = new HashSet<string>(_held);
            _down.ExceptWith(_heldLastFrame);
            _up = new HashSet<string>(_heldLastFrame);
            _up.ExceptWith(_held);
            _heldLastFrame = new HashSet<string>(_held);
        }
        internal static void Reset() {
            _held.Clear();
            _heldLastFrame.Clear();
            _down.Clear();
            _up.Clear();
            _axes.Clear();
            _touches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }
}
