// Stand-in for Unity's Input and Cursor: key, mouse, axis and button state set by the start and the tests; Down/Up are edges between frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CursorLockMode { None = 0, Locked = 1 }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Input
    {
        static HashSet<KeyCode> live = new HashSet<KeyCode>(), now = new HashSet<KeyCode>(), prev = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static string pendingString = "", frameString = "";

        static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]>
        {
            { "Fire1", new[] { KeyCode.LeftControl, KeyCode.Mouse0 } }, { "Fire2", new[] { KeyCode.LeftAlt, KeyCode.Mouse1 } },
            { "Fire3", new[] { KeyCode.LeftShift, KeyCode.Mouse2 } }, { "Jump", new[] { KeyCode.Space } },
            { "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.JoystickButton0 } },
            { "Cancel", new[] { KeyCode.Escape, KeyCode.JoystickButton1 } },
        };
        static readonly Dictionary<string, KeyCode[][]> keyAxes = new Dictionary<string, KeyCode[][]>
        {
            { "Horizontal", new[] { new[] { KeyCode.LeftArrow, KeyCode.A }, new[] { KeyCode.RightArrow, KeyCode.D } } },
            { "Vertical", new[] { new[] { KeyCode.DownArrow, KeyCode.S }, new[] { KeyCode.UpArrow, KeyCode.W } } },
        };
        // Unity's default axes plus the ones the project's input settings define (named in its code).
        static readonly HashSet<string> knownAxes = new HashSet<string>
        {
            "Horizontal", "Vertical", "Fire1", "Fire2", "Fire3", "Jump", "Mouse X", "Mouse Y", "Mouse ScrollWheel", "Submit", "Cancel",
            "Right Trigger", "Left Trigger", "Analog X", "Analog Y",
        };
        static readonly Dictionary<string, KeyCode> keyNames = BuildNames();

        static Dictionary<string, KeyCode> BuildNames()
        {
            var d = new Dictionary<string, KeyCode>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < 26; i++) d[((char)('a' + i)).ToString()] = KeyCode.A + i;
            for (int i = 0; i < 10; i++) { d[i.ToString()] = KeyCode.Alpha0 + i; d["[" + i + "]"] = KeyCode.Keypad0 + i; }
            for (int i = 1; i <= 15; i++) d["f" + i] = KeyCode.F1 + (i - 1);
            for (int i = 0; i < 7; i++) d["mouse " + i] = KeyCode.Mouse0 + i;
            for (int i = 0; i < 20; i++)
            {
                d["joystick button " + i] = KeyCode.JoystickButton0 + i;
                for (int j = 1; j <= 8; j++) d["joystick " + j + " button " + i] = KeyCode.Joystick1Button0 + (j - 1) * 20 + i;
            }
            foreach (char c in "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~") d[c.ToString()] = (KeyCode)c;
            object[] pairs =
            {
                "[.]", KeyCode.KeypadPeriod, "[/]", KeyCode.KeypadDivide, "[*]", KeyCode.KeypadMultiply, "[-]", KeyCode.KeypadMinus,
                "[+]", KeyCode.KeypadPlus, "enter", KeyCode.KeypadEnter, "equals", KeyCode.KeypadEquals, "up", KeyCode.UpArrow,
                "down", KeyCode.DownArrow, "right", KeyCode.RightArrow, "left", KeyCode.LeftArrow, "insert", KeyCode.Insert,
                "home", KeyCode.Home, "end", KeyCode.End, "page up", KeyCode.PageUp, "page down", KeyCode.PageDown,
                "numlock", KeyCode.Numlock, "caps lock", KeyCode.CapsLock, "scroll lock", KeyCode.ScrollLock,
                "right shift", KeyCode.RightShift, "left shift", KeyCode.LeftShift, "right ctrl", KeyCode.RightControl,
                "left ctrl", KeyCode.LeftControl, "right alt", KeyCode.RightAlt, "left alt", KeyCode.LeftAlt,
                "right cmd", KeyCode.RightCommand, "left cmd", KeyCode.LeftCommand, "left super", KeyCode.LeftWindows,
                "right super", KeyCode.RightWindows, "alt gr", KeyCode.AltGr, "help", KeyCode.Help, "print", KeyCode.Print,
                "sys req", KeyCode.SysReq, "break", KeyCode.Break, "menu", KeyCode.Menu, "backspace", KeyCode.Backspace,
                "tab", KeyCode.Tab, "clear", KeyCode.Clear, "return", KeyCode.Return, "pause", KeyCode.Pause,
                "escape", KeyCode.Escape, "space", KeyCode.Space, "delete", KeyCode.Delete,
            };
            for (int i = 0; i < pairs.Length; i += 2) d[(string)pairs[i]] = (KeyCode)pairs[i + 1];
            return d;
        }

        static KeyCode Key(string name)
        {
            if (name != null && keyNames.TryGetValue(name, out KeyCode k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        // ---- set by the start and the tests ----
        public static void SetKey(KeyCode key, bool down) { if (down) live.Add(key); else live.Remove(key); }
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
        public static void SetAxis(string name, float value) => axes[name] = value;
        public static void SetString(string typed) => pendingString += typed;
        public static Vector3 mousePosition { get; set; }

        // ---- read by the game ----
        public static string inputString => frameString;
        /// <summary>
        /// GetKey reads the live set, so a key changed with SetKey in the middle of a frame shows
        /// at once. GetKeyDown and GetKeyUp only see the snapshot taken at frame start. Unity fixes
        /// all key state once per frame.
        /// </summary>
        public static bool GetKey(KeyCode key) => Held(live, key);
        public static bool GetKeyDown(KeyCode key) => Held(now, key) && !Held(prev, key);
        public static bool GetKeyUp(KeyCode key) => !Held(now, key) && Held(prev, key);
        public static bool GetKey(string name) => GetKey(Key(name));
        public static bool GetKeyDown(string name) => GetKeyDown(Key(name));
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static float GetAxis(string axisName) => Axis(axisName, live, axes);
        public static bool GetButton(string buttonName) => Button(buttonName);

        static bool Any(KeyCode[] keys, HashSet<KeyCode> state) { foreach (KeyCode k in keys) if (Held(state, k)) return true; return false; }

        // A JoystickButtonN code is button N on any pad.
        static bool Held(HashSet<KeyCode> state, KeyCode k)
        {
            if (state.Contains(k)) return true;
            if (k < KeyCode.JoystickButton0 || k > KeyCode.JoystickButton19) return false;
            for (int j = 0; j < 8; j++) if (state.Contains(KeyCode.Joystick1Button0 + j * 20 + (k - KeyCode.JoystickButton0))) return true;
            return false;
        }

        static float Axis(string name, HashSet<KeyCode> keys, Dictionary<string, float> values)
        {
            if (name == null || (!knownAxes.Contains(name) && !axes.ContainsKey(name)))
                throw new ArgumentException("Input Axis " + name + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
            // A value set with SetAxis is returned every frame until it is changed, and it
            // overrides the keys. Unity reads axes from devices each frame and smooths keyboard
            // axes, but here the keys give -1, 0 or 1 at once, as Unity's GetAxisRaw would.
            if (values.TryGetValue(name, out float v) && v != 0f) return v;
            if (keyAxes.TryGetValue(name, out KeyCode[][] pn)) return (Any(pn[1], keys) ? 1f : 0f) - (Any(pn[0], keys) ? 1f : 0f);
            if (buttons.TryGetValue(name, out KeyCode[] b)) return Any(b, keys) ? 1f : 0f;
            return 0f;
        }

        static bool Button(string name)
        {
            if (name == null || (!knownAxes.Contains(name) && !axes.ContainsKey(name)))
                throw new ArgumentException("Input Button " + name + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
            if (axes.TryGetValue(name, out float v) && v != 0f) return true;
            if (buttons.TryGetValue(name, out KeyCode[] b) && Any(b, live)) return true;
            return keyAxes.TryGetValue(name, out KeyCode[][] pn) && (Any(pn[0], live) || Any(pn[1], live));
        }

        internal static void BeginFrame()
        {
            prev = now;
            now = new HashSet<KeyCode>(live);
            frameString = pendingString;
            pendingString = "";
        }

        internal static void Reset()
        {
            live.Clear(); now.Clear(); prev.Clear();
            axes.Clear();
            pendingString = frameString = "";
            mousePosition = Vector3.zero;
        }
    }
}
