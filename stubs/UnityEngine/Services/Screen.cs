// Stand-in for UnityEngine's Screen, Resolution, Display, Cursor, QualitySettings and Gizmos (engine not available).
namespace UnityEngine
{
    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    // The window the game runs in, on a 1920x1080 desktop.
    public static class Screen
    {
        static readonly Resolution s_Desktop = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        static int s_Width = 1920, s_Height = 1080;
        static Screen() { EngineHost.Resetting += () => { s_Width = 1920; s_Height = 1080; fullScreen = true; }; }

        public static int width => s_Width;
        public static int height => s_Height;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution =>
            fullScreen ? new Resolution { width = s_Width, height = s_Height, refreshRate = 60 } : s_Desktop;
        /// <summary>
        /// A fixed list of four modes, unlike Unity, which lists the monitor's supported fullscreen
        /// modes.
        /// </summary>
        public static Resolution[] resolutions => new[] {
            new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1366, height = 768, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 }, s_Desktop };
        /// <summary>
        /// Takes effect at once, whereas Unity switches resolution when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { s_Width = width; s_Height = height; fullScreen = fullscreen; }
    }

    public class Display
    {
        public static Display main = new Display { active = true };
        public static Display[] displays = { main };
        public bool active { get; private set; }
        public void Activate() => active = true;
    }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }
    public enum CursorLockMode { None = 0, Confined = 2 }

    public static class Cursor
    {
        static Cursor() { EngineHost.Resetting += () => { visible = true; lockState = CursorLockMode.None; s_Texture = null; }; }
        static Texture2D s_Texture;
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        /// <summary>
        /// Hotspot and mode are ignored here; Unity uses them to place and draw the cursor.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => s_Texture = texture;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    // Editor scene-view drawing: nothing is drawn.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
