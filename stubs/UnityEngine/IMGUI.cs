// Stand-in for the Unity engine (UnityEngine.dll): immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin) and Gizmos.
// Nothing is drawn. The host's input reaches the controls on the next OnGUI pass: a button pressed by its text
// returns true once, and text typed into the field that follows a label is added to the field's text. A scroll
// view stays where it was; a window calls its function and keeps its rectangle.
using System.Collections.Generic;

namespace UnityEngine {

    public class GUIStyle {
        public int fontSize;
    }

    public class GUISkin : ScriptableObject {
        public GUIStyle label = new GUIStyle();
        public GUIStyle button = new GUIStyle();
    }

    public sealed class GUILayoutOption {
    }

    public static class GUI {
        private static GUISkin _skin;
        internal static readonly List<string> _pressed = new List<string>();
        internal static readonly Dictionary<string, string> _typed = new Dictionary<string, string>();
        internal static string _label;

        public delegate void WindowFunction(int id);

        public static GUISkin skin {
            get { return _skin != null ? _skin : (_skin = new GUISkin()); }
            set { _skin = value; }
        }

        public static void Label(Rect position, string text) { _label = text; }
        public static void Box(Rect position, string text) { }
        public static bool Button(Rect position, string text) { return _pressed.Remove(text); }
        public static string TextField(Rect position, string text) {
            return _label != null && _typed.Remove(_label, out string typed) ? text + typed : text;
        }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static void EndScrollView() { }
    }

    public static class GUILayout {
        public static void Label(string text, params GUILayoutOption[] options) { GUI._label = text; }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI._pressed.Remove(text); }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) {
            func(id);
            return screenRect;
        }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }
    }

    public static class Gizmos {
        public static Color color = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
