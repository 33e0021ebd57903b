// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent, GUISkin): draws nothing; buttons report clicks queued by SetClicked.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyle
    {
        public string name = "";
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public bool richText = true;

        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle;
            alignment = other.alignment; wordWrap = other.wordWrap; richText = other.richText;
        }

        public static GUIStyle none { get { return new GUIStyle(); } }
    }

    public class GUIContent
    {
        public string text = "";
        public Texture image;
        public string tooltip = "";

        public GUIContent() { }
        public GUIContent(string text) { this.text = text ?? ""; }
        public GUIContent(string text, Texture image) { this.text = text ?? ""; this.image = image; }
        public GUIContent(string text, string tooltip) { this.text = text ?? ""; this.tooltip = tooltip ?? ""; }
        public GUIContent(Texture image) { this.image = image; }
        public static GUIContent none { get { return new GUIContent(); } }
    }

    public class GUISkin : ScriptableObject
    {
        public Font font;
        public GUIStyle box = new GUIStyle { name = "box" };
        public GUIStyle label = new GUIStyle { name = "label" };
        public GUIStyle button = new GUIStyle { name = "button" };
        public GUIStyle textField = new GUIStyle { name = "textfield" };
        public GUIStyle toggle = new GUIStyle { name = "toggle" };
        public GUIStyle window = new GUIStyle { name = "window" };

        public GUIStyle GetStyle(string styleName)
        {
            foreach (var s in new[] { box, label, button, textField, toggle, window })
                if (string.Equals(s.name, styleName, System.StringComparison.OrdinalIgnoreCase)) return s;
            return null;
        }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        private static readonly List<string> s_Clicks = new List<string>();
        private static GUISkin s_Skin;

        public static int depth;
        public static bool enabled = true;
        public static bool changed;
        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
        public static Color contentColor = Color.white;
        public static GUISkin skin { get { return s_Skin ?? (s_Skin = new GUISkin()); } set { s_Skin = value; } }

        // Extra (not Unity): the texts the GUI calls were asked to show, oldest first (the last 1000), for tests to read and clear.
        public static readonly List<string> Drawn = new List<string>();

        // Extra (not Unity): the next GUI.Button / GUILayout.Button with this text returns true once.
        public static void SetClicked(string text) { s_Clicks.Add(text ?? ""); }

        internal static void ResetState()
        {
            s_Clicks.Clear(); Drawn.Clear(); s_Skin = null;
            depth = 0; enabled = true; changed = false;
            color = backgroundColor = contentColor = Color.white;
        }

        internal static void Show(string text)
        {
            Drawn.Add(text ?? "");
            if (Drawn.Count > 1000) Drawn.RemoveAt(0);
        }

        internal static bool Click(string text)
        {
            Show(text);
            if (!enabled || !s_Clicks.Remove(text ?? "")) return false;
            changed = true;
            return true;
        }

        public static void Box(Rect position, string text) { Show(text); }
        public static void Box(Rect position, string text, GUIStyle style) { Show(text); }
        public static void Box(Rect position, GUIContent content) { Show(content?.text); }
        public static void Label(Rect position, string text) { Show(text); }
        public static void Label(Rect position, string text, GUIStyle style) { Show(text); }
        public static void Label(Rect position, GUIContent content) { Show(content?.text); }
        public static bool Button(Rect position, string text) { return Click(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Click(text); }
        public static bool Button(Rect position, GUIContent content) { return Click(content?.text); }
        public static string TextField(Rect position, string text) { Show(text); return text; }
        public static string TextField(Rect position, string text, int maxLength) { Show(text); return text; }
        public static bool Toggle(Rect position, bool value, string text) { return Click(text) ? !value : value; }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            Show(text);
            func?.Invoke(id);
            return clientRect;
        }
    }

    public sealed class GUILayoutOption
    {
        internal readonly string type;
        internal readonly object value;
        internal GUILayoutOption(string type, object value) { this.type = type; this.value = value; }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption("ExpandWidth", expand); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption("ExpandHeight", expand); }

        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Show(text); }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.Show(text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Click(text); }
        public static string TextField(string text, params GUILayoutOption[] options) { GUI.Show(text); return text; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Click(text) ? !value : value; }
    }

    // EngineLoop.Reset calls this between tests: GUI state, queued clicks, input focus and the event systems.
    internal static class UIState
    {
        internal static void Reset()
        {
            GUI.ResetState();
            UI.InputField.ClearFocus();
            EventSystems.EventSystem.ClearAll();
        }
    }
}
