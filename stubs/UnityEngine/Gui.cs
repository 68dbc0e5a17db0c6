// Plain stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, Event),
// written for this project (not Unity's code). Nothing is rendered: each control is recorded as
// a text line in the current World's GuiState, and queued clicks/slider values answer controls.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight,
        LowerLeft, LowerCenter, LowerRight
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public FontStyle fontStyle;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
        public bool wordWrap;
        public TextAnchor alignment;
    }

    public class GUISkin
    {
        public GUIStyle box = new GUIStyle(), label = new GUIStyle(), button = new GUIStyle(),
            window = new GUIStyle(), textField = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
        public readonly string kind;
        public readonly float value;
        internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
    }

    public class Event
    {
        public bool isKey;
        public KeyCode keyCode;
        public char character;

        // A fresh Event each frame, made from the current World's frame key event.
        public static Event current
        {
            get
            {
                // One Event object serves the whole frame until InputState.BeginFrame clears it,
                // so every OnGUI call in that frame sees the same key and there is no event type;
                // Unity runs OnGUI once per event, such as layout, repaint and key down, with
                // Event.current set for each.
                InputState s = Input.State;
                if (s.evt == null)
                    s.evt = new Event { isKey = s.frameHasKey, keyCode = s.frameKey, character = s.frameChar };
                return s.evt;
            }
        }
    }

    public class GuiState
    {
        public List<string> lines = new List<string>();    // the last completed frame
        public List<string> current = new List<string>();  // the frame being drawn
        public GUISkin skin = new GUISkin();
        public bool enabled = true;
        public Color color = Color.white;
        internal string nextControlName, focusedControl;
        readonly List<(string text, int nth)> queuedClicks = new List<(string, int)>(), clicks = new List<(string, int)>();
        readonly List<(int nth, float value)> queuedSliders = new List<(int, float)>(), sliders = new List<(int, float)>();
        int slidersDrawn;

        public GuiState()
        {
            Texture2D bg = new Texture2D(1, 1);
            bg.name = "box background";
            skin.box.normal.background = bg;
            skin.label.normal.textColor = skin.button.normal.textColor = skin.box.normal.textColor =
                skin.window.normal.textColor = skin.textField.normal.textColor = Color.white;
        }

        public void BeginFrame()
        {
            current = new List<string>();
            enabled = true; color = Color.white;
            nextControlName = focusedControl = null;
            slidersDrawn = 0;
            clicks.Clear(); clicks.AddRange(queuedClicks); queuedClicks.Clear();
            sliders.Clear(); sliders.AddRange(queuedSliders); queuedSliders.Clear();
        }

        public void EndFrame()
        {
            lines = current;
            current = new List<string>();
            clicks.Clear(); sliders.Clear();   // unmatched requests are dropped
        }

        public bool Shows(string text) { return lines.Exists(l => l.Contains(text)); }
        public void QueueClick(string text, int nth = 1) { queuedClicks.Add((text, nth)); }
        public void QueueSlider(int nth, float value) { queuedSliders.Add((nth, value)); }

        internal void Record(string kind, string text) { current.Add(kind + ": " + text); }

        // A clickable item was drawn: true when a queued click reaches its nth match here.
        internal bool Clicked(string text)
        {
            bool hit = false;
            for (int i = clicks.Count - 1; i >= 0; i--)
            {
                if (clicks[i].text != text) continue;
                if (clicks[i].nth > 1) { clicks[i] = (text, clicks[i].nth - 1); continue; }
                clicks.RemoveAt(i);
                hit = true;
            }
            return hit && enabled;
        }

        internal float Slider(float value, float left, float right)
        {
            slidersDrawn++;
            int i = sliders.FindIndex(s => s.nth == slidersDrawn);
            if (i >= 0)
            {
                if (enabled) value = Math.Clamp(sliders[i].value, Math.Min(left, right), Math.Max(left, right));
                sliders.RemoveAt(i);
            }
            Record("slider", value.ToString(CultureInfo.InvariantCulture));
            return value;
        }

        internal bool Button(string text)
        {
            Record("button", enabled ? text : text + " (disabled)");
            return Clicked(text);
        }

        internal bool Toggle(bool value, string text)
        {
            if (Clicked(text)) value = !value;
            Record("toggle", text + (value ? " [x]" : " [ ]") + (enabled ? "" : " (disabled)"));
            return value;
        }

        internal int Grid(int selected, string[] items)
        {
            for (int i = 0; i < items.Length; i++)
                if (Clicked(items[i])) selected = i;
            Record("grid", string.Join("|", items) + (enabled ? "" : " (disabled)"));
            return selected;
        }

        // A text field takes this frame's typed key when it has keyboard focus.
        internal string TextField(string text, int maxLength, bool focusable)
        {
            text = text ?? "";
            bool focused = focusable && nextControlName != null && nextControlName == focusedControl;
            nextControlName = null;
            InputState input = Input.State;
            if (focused && enabled && input.frameHasKey)
            {
                if (input.frameKey == KeyCode.Backspace)
                {
                    if (text.Length > 0) text = text.Substring(0, text.Length - 1);
                }
                else if (input.frameChar >= ' ' && (maxLength < 0 || text.Length < maxLength))
                {
                    text += input.frameChar;
                }
            }
            Record("textfield", text);
            return text;
        }

        internal static string Name(Texture t) { return t != null ? t.name : "null"; }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        static readonly GuiState fallback = new GuiState();
        internal static GuiState State { get { return World.current != null ? World.current.gui : fallback; } }

        public static bool enabled { get { return State.enabled; } set { State.enabled = value; } }
        /// <summary>
        /// A null skin is stored as given here, while Unity falls back to its default skin.
        /// </summary>
        public static GUISkin skin { get { return State.skin; } set { State.skin = value; } }
        public static Color color { get { return State.color; } set { State.color = value; } }

        public static void Label(Rect position, string text) { State.Record("label", text); }
        public static void Label(Rect position, string text, GUIStyle style) { State.Record("label", text); }
        public static void Box(Rect position, string text) { State.Record("box", text); }
        /// <summary>
        /// The Rect is ignored and a queued click matches by caption, so buttons sharing a caption
        /// are told apart only by the nth count given to QueueClick.
        /// </summary>
        public static bool Button(Rect position, string text) { return State.Button(text); }
        public static void DrawTexture(Rect position, Texture image) { State.Record("texture", GuiState.Name(image)); }
        /// <summary>
        /// Only FocusControl gives a field keyboard focus here, and BeginFrame clears it, so the
        /// name must be focused again every frame; in Unity a click can also focus a field, and
        /// focus stays until it moves.
        /// </summary>
        public static string TextField(Rect position, string text) { return State.TextField(text, -1, true); }
        public static string TextField(Rect position, string text, int maxLength) { return State.TextField(text, maxLength, true); }
        public static void SetNextControlName(string name) { State.nextControlName = name; }
        public static void FocusControl(string name) { State.focusedControl = name; }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            State.Record("window", text);
            func(id);
            return clientRect;
        }
    }

    // Layout is not computed: groups, spaces and sizes only shape a picture that is never drawn.
    public static class GUILayout
    {
        static GuiState State { get { return GUI.State; } }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption("width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("height", height); }

        public static void Label(string text, params GUILayoutOption[] options) { State.Record("label", text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { State.Record("label", text); }
        public static void Label(Texture image, params GUILayoutOption[] options) { State.Record("label", GuiState.Name(image)); }
        public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { State.Record("label", GuiState.Name(image)); }
        public static void Box(string text, params GUILayoutOption[] options) { State.Record("box", text); }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { State.Record("box", text); }
        public static void Box(Texture image, params GUILayoutOption[] options) { State.Record("box", GuiState.Name(image)); }
        public static void Box(Texture image, GUIStyle style, params GUILayoutOption[] options) { State.Record("box", GuiState.Name(image)); }
        public static bool Button(string text, params GUILayoutOption[] options) { return State.Button(text); }
        public static bool Button(Texture image, params GUILayoutOption[] options) { return State.Button(GuiState.Name(image)); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return State.Toggle(value, text); }
        /// <summary>
        /// Passes false for focusable, so this field never takes typed keys and returns its text
        /// unchanged, unlike Unity's editable layout text field.
        /// </summary>
        public static string TextField(string text, params GUILayoutOption[] options) { return State.TextField(text, -1, false); }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            return State.Slider(value, leftValue, rightValue);
        }

        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            return State.Grid(selected, texts);
        }

        public static int SelectionGrid(int selected, Texture[] images, int xCount, params GUILayoutOption[] options)
        {
            return State.Grid(selected, Array.ConvertAll(images, GuiState.Name));
        }

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            return GUI.Window(id, screenRect, func, text);
        }

        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        /// <summary>
        /// Begin and End calls do nothing here, so unbalanced pairs go unnoticed, where Unity
        /// reports a layout error.
        /// </summary>
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(string style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
    }
}
