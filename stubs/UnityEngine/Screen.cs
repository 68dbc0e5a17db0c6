// Plain stand-in for Unity's Screen, Resolution and QualitySettings, written for this project
// (not Unity's code). The values live in the current World's ScreenState.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public class ScreenState
    {
        public int width = 1024, height = 768;
        public bool lockCursor, fullScreen;
        public Resolution[] resolutions = { R(800, 600), R(1024, 768), R(1280, 720), R(1920, 1080) };
        public int qualityLevel = 5;

        static Resolution R(int w, int h) { return new Resolution { width = w, height = h, refreshRate = 60 }; }
    }

    public static class Screen
    {
        static readonly ScreenState fallback = new ScreenState();
        internal static ScreenState State { get { return World.current != null ? World.current.screen : fallback; } }

        public static int width { get { return State.width; } }
        public static int height { get { return State.height; } }
        public static bool lockCursor { get { return State.lockCursor; } set { State.lockCursor = value; } }
        public static bool fullScreen { get { return State.fullScreen; } set { State.fullScreen = value; } }
        /// <summary>
        /// A fixed list of four 60 Hz modes is returned whatever the display supports, unlike
        /// Unity, which lists the display's own modes.
        /// </summary>
        public static Resolution[] resolutions { get { return (Resolution[])State.resolutions.Clone(); } }

        /// <summary>
        /// The new size and mode take effect at once here, while Unity applies a resolution change
        /// only once the current frame has finished.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            ScreenState s = State;
            s.width = width; s.height = height; s.fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static void SetQualityLevel(int index) { Screen.State.qualityLevel = System.Math.Clamp(index, 0, 5); }
    }
}
