// Plain stand-ins for Unity's Time, Debug, PlayerPrefs, Application, RenderSettings and the
// AddComponentMenu / SerializeField attributes, written for this project (not Unity's code).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return World.current.time; } }
        public static float deltaTime { get { return World.current.deltaTime; } }
        /// <summary>
        /// Read-only here and fed from World.FixedStep, while Unity also lets scripts set
        /// fixedDeltaTime.
        /// </summary>
        public static float fixedDeltaTime { get { return World.FixedStep; } }
        public static int frameCount { get { return World.current.frameCount; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            string line = message == null ? "Null" : message.ToString();
            if (World.current != null) World.current.Log(line);
            else Console.WriteLine(line);
        }
    }

    // A text file of "key<TAB>value" lines (tab, newline and backslash escaped), read again
    // whenever path changes and written on every Set.
    public static class PlayerPrefs
    {
        public static string path = Environment.GetEnvironmentVariable("GLOW_PLAYERPREFS") ?? "PlayerPrefs.txt";
        static string loadedPath;
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        static Dictionary<string, string> Values
        {
            get
            {
                if (loadedPath == path) return values;
                values.Clear();
                loadedPath = path;
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab >= 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string v) ? v : defaultValue;
        }
        public static int GetInt(string key, int defaultValue = 0)
        {
            // Values are kept as untyped strings, so GetInt parses whatever a key holds, even one
            // written with SetString; Unity keeps int, float and string entries apart and returns
            // the default for a key stored as another type.
            return Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        }
        /// <summary>
        /// Each set rewrites the whole file at once through Save, where Unity keeps changes in
        /// memory until Save is called or the application quits.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
        public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { SetString(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            var text = new StringBuilder();
            foreach (var kv in Values) text.Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value)).Append('\n');
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(path, text.ToString());
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            var b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
                char c = s[++i];
                b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return b.ToString();
        }
    }

    public static class Application
    {
        public static void LoadLevel(string name) { World.current.LoadLevel(name); }
        public static void LoadLevel(int index) { World.current.LoadLevel(null, index); }
        public static void Quit() { World.current.quitRequested = true; }
        /// <summary>
        /// Always false here, while Unity reports true when running inside its editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isWebPlayer { get { return false; } }
        public static string loadedLevelName { get { return World.current.loadedLevelName; } }
        public static int loadedLevel { get { return World.current.loadedLevel; } }
    }

    public static class RenderSettings
    {
        public static float fogDensity { get { return World.current.fogDensity; } set { World.current.fogDensity = value; } }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public readonly string componentMenu;
        public AddComponentMenu(string menuName) { componentMenu = menuName; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
