// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout): draws nothing; buttons report clicks queued by SetClicked.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        private static readonly List<string> s_Clicks = new List<string>();

        public static int depth;

        // Extra (not Unity): the texts the GUI calls were asked to show, oldest first (the last 1000), for tests to read and clear.
        public static readonly List<string> Drawn = new List<string>();

        // Extra (not Unity): the next GUI.Button / GUILayout.Button with this text returns true once.
        public static void SetClicked(string text) { s_Clicks.Add(text ?? ""); }

        internal static void ResetState()
        {
            s_Clicks.Clear(); Drawn.Clear();
            depth = 0;
        }

        internal static void Show(string text)
        {
            Drawn.Add(text ?? "");
            if (Drawn.Count > 1000) Drawn.RemoveAt(0);
        }

        internal static bool Click(string text)
        {
            Show(text);
            return s_Clicks.Remove(text ?? "");
        }

        public static void Box(Rect position, string text) { Show(text); }
        public static void Label(Rect position, string text) { Show(text); }
        public static bool Button(Rect position, string text) { return Click(text); }
    }

    public sealed class GUILayoutOption
    {
        internal readonly string type;
        internal readonly object value;
        internal GUILayoutOption(string type, object value) { this.type = type; this.value = value; }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }

        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void Space(float pixels) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Click(text); }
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
