// The host: runs one engine world in real time (about 60 frames a second) and reads commands
// from standard input that stand in for the keyboard, mouse, gamepad and screen.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using XInputDotNetPure;

namespace GlowHost
{
    /// <summary>
    /// Main loads one scene, then alternates between running queued commands and stepping the world
    /// one frame. A reader thread fills the queue from standard input. A pending wait stops command
    /// intake but not frames, so key X, wait 1, screen sees about a second of frames after the tap.
    /// </summary>
    public static class Program
    {
        const double FrameTime = 1.0 / 60.0;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        /// <summary>
        /// Only the reader thread enqueues and only the frame loop dequeues, hence a concurrent
        /// queue.
        /// </summary>
        static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
        /// <summary>
        /// Volatile so the frame loop sees the reader's end-of-input flag without a lock.
        /// </summary>
        static volatile bool inputEnded;
        /// <summary>
        /// Seconds left of a wait command, counted down by each frame's dt; while it is above zero,
        /// no further command is taken.
        /// </summary>
        static float waitLeft;

        public static int Main(string[] args)
        {
            string scene = args.Length > 0 ? args[0] : Scenes.Names[0];
            if (Array.IndexOf(Scenes.Names, scene) < 0)
            {
                Console.Error.WriteLine("unknown scene " + scene + "; scenes: " + string.Join(", ", Scenes.Names));
                return 1;
            }
            World world = new World();
            world.echo = true;
            // Made current before scenes are registered and loaded, since static lookups such as
            // Camera.allCameras read World.current.
            world.MakeCurrent();
            Scenes.Register(world);
            string prefs = Environment.GetEnvironmentVariable("GLOW_PLAYERPREFS");
            if (!string.IsNullOrEmpty(prefs))
            {
                PlayerPrefs.path = prefs;
            }
            world.LoadLevelNow(scene);

            // ReadLine blocks, so it runs on its own thread and frames keep running meanwhile.
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    commands.Enqueue(line);
                }
                inputEnded = true;
            });
            // A reader still blocked in ReadLine then does not keep the process alive after Main
            // returns.
            reader.IsBackground = true;
            reader.Start();

            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            bool quit = false;
            while (!quit && !world.quitRequested)
            {
                string line;
                // Runs all queued commands between frames, stopping early at quit or when a
                // command sets a wait; each command runs with this world current.
                while (!quit && waitLeft <= 0 && commands.TryDequeue(out line))
                {
                    world.MakeCurrent();
                    quit = !Execute(world, line.Trim());
                }
                // Exits once input has ended, the queue is empty and any wait has run out, so a
                // trailing wait still gets its frames.
                if (quit || (inputEnded && commands.IsEmpty && waitLeft <= 0))
                {
                    break;
                }
                double now = clock.Elapsed.TotalSeconds;
                // Elapsed real time is capped at 0.1 s: after a 0.35 s stall the world steps by
                // 0.1 s only.
                float dt = (float)Math.Min(now - last, 0.1);
                last = now;
                world.Step(dt);
                waitLeft -= dt;
                // Time left in this frame, measured from its start: a frame started at 1.000 s and
                // at 1.004 s after the step computes 12.67 ms and sleeps 12.
                int sleep = (int)((now + FrameTime - clock.Elapsed.TotalSeconds) * 1000);
                if (sleep > 0)
                {
                    Thread.Sleep(sleep);
                }
            }
            world.Dispose();
            return 0;
        }

        // Runs one command line; false means quit.
        static bool Execute(World world, string line)
        {
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return true;
            }
            int space = line.IndexOf(' ');
            string cmd = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            InputState input = world.input;
            try
            {
                switch (cmd)
                {
                    case "quit": return false;
                    case "wait": waitLeft = float.Parse(rest, Inv); break;
                    case "key": input.TapKey(Enum.Parse<KeyCode>(rest)); break;
                    case "hold":
                    case "release":
                        KeyCode k;
                        // A defined KeyCode name is held as a key. Anything else is a virtual
                        // button name, including any word starting with a digit, which
                        // Enum.TryParse would read as a number.
                        bool isKey = Enum.TryParse(rest, out k) && Enum.IsDefined(typeof(KeyCode), k) && !char.IsDigit(rest[0]);
                        if (cmd == "hold")
                        {
                            if (isKey) input.PressKey(k); else input.HoldButton(rest);
                        }
                        else
                        {
                            if (isKey) input.ReleaseKey(k); else input.ReleaseButton(rest);
                        }
                        break;
                    case "axis":
                        // Head and Last split off the final word, so axis Mouse X 0.5 sets Mouse X
                        // to 0.5.
                        input.SetAxis(Head(rest), float.Parse(Last(rest), Inv));
                        break;
                    case "click": Click(world, rest); break;
                    case "type": input.Type(rest.Replace("\\n", "\n").Replace("\\b", "\b")); break;
                    case "slide":
                        world.gui.QueueSlider(int.Parse(Head(rest), Inv), float.Parse(Last(rest), Inv));
                        break;
                    case "pad":
                        string field = Head(rest);
                        float v = float.Parse(Last(rest), Inv);
                        // connected plugs pad one in for any non-zero value and unplugs it for
                        // zero; other fields are set on that pad.
                        if (field == "connected")
                        {
                            if (v != 0) GamePad.Plug(PlayerIndex.One); else GamePad.Unplug(PlayerIndex.One);
                        }
                        else
                        {
                            GamePad.Set(PlayerIndex.One, field, v);
                        }
                        break;
                    case "screen":
                        foreach (string l in world.gui.lines)
                        {
                            Console.WriteLine(l.Replace("\n", "\\n"));
                        }
                        break;
                    case "show": Show(rest); break;
                    default: Console.WriteLine("unknown command: " + line); break;
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a FormatException from wait abc, is reported, and only
                // that command is skipped.
                Console.WriteLine("bad command: " + line + " (" + e.Message + ")");
            }
            return true;
        }

        // "a b c" -> "a b" and "c": names may hold spaces, the value is the last word.
        static string Head(string s) { int i = s.LastIndexOf(' '); return i < 0 ? s : s.Substring(0, i).Trim(); }
        static string Last(string s) { return s.Substring(s.LastIndexOf(' ') + 1); }

        static void Click(World world, string rest)
        {
            string text = rest;
            int nth = 1;
            // A trailing integer is the 1-based index only after another word: click Start 2
            // clicks the second Start, while click 2 looks for something labelled 2.
            if (rest.Contains(' ') && int.TryParse(Last(rest), NumberStyles.Integer, Inv, out int n))
            {
                text = Head(rest);
                nth = n;
            }
            if (!Click(world, text, nth))
            {
                Console.WriteLine("nothing to click: " + text);
            }
        }

        // The host's click, also used by the tests: the nth GUI button, toggle or grid item labelled
        // text in the last frame, else the nth collider of that name that the main camera sees.
        public static bool Click(World world, string text, int nth = 1)
        {
            // A button line must match exactly, a toggle by its label before the bracketed state,
            // and a grid by any of its |-separated items, so grid: Easy|Hard matches Hard.
            bool drawn = world.gui.lines.Any(l => l == "button: " + text || l.StartsWith("toggle: " + text + " [")
                || (l.StartsWith("grid: ") && l.Substring(6).Split('|').Contains(text)));
            if (drawn)
            {
                // Reported as clicked without checking that an nth match exists among the drawn
                // labels.
                world.gui.QueueClick(text, nth);
                return true;
            }
            world.MakeCurrent();
            Camera cam = Camera.main;
            if (cam == null)
            {
                return false;
            }
            // Enabled colliders with exactly that name, projected from their bounds centre. Only
            // points in front of the camera and inside the screen count, in World.Components
            // order.
            Vector3[] seen = world.Components<Collider>().Where(c => c.name == text && c.enabled)
                .Select(c => cam.WorldToScreenPoint(c.bounds.center))
                .Where(p => p.z > 0 && p.x >= 0 && p.y >= 0 && p.x <= Screen.width && p.y <= Screen.height).ToArray();
            if (seen.Length < nth)
            {
                return false;
            }
            world.input.ClickMouse(0, seen[nth - 1]);
            return true;
        }

        static void Show(string name)
        {
            GameObject go = GameObject.Find(name);
            if (go == null)
            {
                Console.WriteLine("no object " + name);
                return;
            }
            Transform t = go.transform;
            Console.WriteLine(go.name + ": position " + t.position + " euler " + t.eulerAngles + " active " + go.activeSelf);
            foreach (Component c in go.GetComponents<Component>())
            {
                Console.WriteLine("  " + c.GetType().Name);
                foreach (MemberInfo m in c.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
                {
                    FieldInfo f = m as FieldInfo;
                    PropertyInfo p = m as PropertyInfo;
                    Type type = f != null ? f.FieldType : p != null ? p.PropertyType : null;
                    if (type == null || !Simple(type) || m.DeclaringType == typeof(UnityEngine.Object)
                        || m.DeclaringType == typeof(Component) || (p != null && (!p.CanRead || p.GetIndexParameters().Length > 0)))
                    {
                        continue;
                    }
                    try
                    {
                        object value = f != null ? f.GetValue(c) : p.GetValue(c);
                        // Invariant culture keeps decimal points as dots on any locale.
                        Console.WriteLine("    " + m.Name + " = " + string.Format(Inv, "{0}", value));
                    }
                    catch (Exception)
                    {
                        // a property that throws is skipped
                    }
                }
            }
        }

        static bool Simple(Type t)
        {
            // Vector3 and Color are included so positions and colours print on one line.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(Vector3) || t == typeof(Color);
        }
    }
}
