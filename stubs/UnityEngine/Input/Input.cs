// Stand-in for UnityEngine's legacy Input, KeyCode and Touch (engine not available).
using Rewired;

namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition => InputHub.mouse.position;
    }

    public enum KeyCode { Escape = 27, M = 109, F11 = 292, RightControl = 305, LeftControl = 306 }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }
}
