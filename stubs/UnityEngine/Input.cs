// Plain stand-in for Unity's Input and KeyCode, written for this project (not Unity's code).
// The host (or a test) drives an InputState; World calls BeginFrame() at the start of each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public class InputState
    {
        // Held switches of one kind (keys, named buttons, mouse buttons) with one-frame edges.
        class Switches<T>
        {
            public readonly HashSet<T> held = new HashSet<T>(), down = new HashSet<T>(), up = new HashSet<T>();
            readonly List<(T key, bool press, bool tap)> queue = new List<(T, bool, bool)>();
            readonly List<T> releaseNext = new List<T>();

            public void Queue(T k, bool press, bool tap) { queue.Add((k, press, tap)); }

            public void Begin(Action<T> onDown)
            {
                down.Clear(); up.Clear();
                foreach (T k in releaseNext) Set(k, false);
                releaseNext.Clear();
                var q = queue.ToArray();
                queue.Clear();
                foreach (var (k, press, tap) in q)
                {
                    if (Set(k, press) && press && onDown != null) onDown(k);
                    if (tap) releaseNext.Add(k);
                }
            }

            public bool Set(T k, bool press)
            {
                if (!(press ? held.Add(k) : held.Remove(k))) return false;
                (press ? down : up).Add(k);
                return true;
            }

            public void TapNow(T k) { Set(k, true); releaseNext.Add(k); }
        }

        readonly Switches<KeyCode> keys = new Switches<KeyCode>();
        readonly Switches<string> buttons = new Switches<string>();
        readonly Switches<int> mouse = new Switches<int>();
        readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        readonly Queue<char> typed = new Queue<char>();
        Vector3? pendingMouse;
        internal Event evt;

        public Vector3 mousePosition;
        public KeyCode frameKey;
        public char frameChar;
        public bool frameHasKey;

        public void BeginFrame()
        {
            frameHasKey = false; frameKey = KeyCode.None; frameChar = '\0'; evt = null;
            if (pendingMouse.HasValue) { mousePosition = pendingMouse.Value; pendingMouse = null; }
            keys.Begin(k => SetKeyEvent(k, '\0'));
            buttons.Begin(null);
            mouse.Begin(null);
            if (typed.Count > 0)
            {
                char c = typed.Dequeue();
                KeyCode k = KeyFor(c);
                SetKeyEvent(k, c);
                if (k != KeyCode.None) keys.TapNow(k);
            }
        }

        void SetKeyEvent(KeyCode k, char c) { frameHasKey = true; frameKey = k; frameChar = c; }

        static KeyCode KeyFor(char c)
        {
            KeyCode k = c == '\n' ? KeyCode.Return : (KeyCode)char.ToLowerInvariant(c);
            return Enum.IsDefined(k) ? k : KeyCode.None;
        }

        public void PressKey(KeyCode k) { keys.Queue(k, true, false); }
        public void ReleaseKey(KeyCode k) { keys.Queue(k, false, false); }
        public void TapKey(KeyCode k) { keys.Queue(k, true, true); }
        public void HoldButton(string name) { buttons.Queue(name, true, false); }
        public void ReleaseButton(string name) { buttons.Queue(name, false, false); }
        public void TapButton(string name) { buttons.Queue(name, true, true); }
        public void SetAxis(string name, float v) { axes[name] = v; }
        public void Type(string text) { foreach (char c in text) typed.Enqueue(c); }

        public void ClickMouse(int button, Vector3 position)
        {
            pendingMouse = position;
            mouse.Queue(button, true, true);
        }

        public bool GetKey(KeyCode k) { return keys.held.Contains(k); }
        public bool GetKeyDown(KeyCode k) { return keys.down.Contains(k); }
        public bool GetKeyUp(KeyCode k) { return keys.up.Contains(k); }
        public bool GetButton(string n) { return buttons.held.Contains(n); }
        public bool GetButtonDown(string n) { return buttons.down.Contains(n); }
        public bool GetButtonUp(string n) { return buttons.up.Contains(n); }
        public bool GetMouseButton(int b) { return mouse.held.Contains(b); }
        public bool GetMouseButtonDown(int b) { return mouse.down.Contains(b); }
        public bool GetMouseButtonUp(int b) { return mouse.up.Contains(b); }
        public float GetAxis(string n) { return axes.TryGetValue(n, out float v) ? v : 0f; }
        public bool anyKeyDown { get { return keys.down.Count + buttons.down.Count + mouse.down.Count > 0; } }
    }

    public static class Input
    {
        static readonly InputState fallback = new InputState();
        internal static InputState State { get { return World.current != null ? World.current.input : fallback; } }

        public static bool GetKey(KeyCode k) { return State.GetKey(k); }
        public static bool GetKeyDown(KeyCode k) { return State.GetKeyDown(k); }
        public static bool GetKeyUp(KeyCode k) { return State.GetKeyUp(k); }
        /// <summary>
        /// A button name that was never held or tapped gives false here; Unity throws for a name
        /// not set up in its input settings.
        /// </summary>
        public static bool GetButton(string name) { return State.GetButton(name); }
        public static bool GetButtonDown(string name) { return State.GetButtonDown(name); }
        public static bool GetButtonUp(string name) { return State.GetButtonUp(name); }
        /// <summary>
        /// Returns the value last given to SetAxis, or 0 for a name never set, with no smoothing;
        /// Unity eases keyboard axes toward their target and throws for an axis name not set up.
        /// </summary>
        public static float GetAxis(string name) { return State.GetAxis(name); }
        public static bool GetMouseButton(int button) { return State.GetMouseButton(button); }
        public static bool GetMouseButtonDown(int button) { return State.GetMouseButtonDown(button); }
        public static bool GetMouseButtonUp(int button) { return State.GetMouseButtonUp(button); }
        public static Vector3 mousePosition { get { return State.mousePosition; } }
        public static bool anyKeyDown { get { return State.anyKeyDown; } }
    }
}
