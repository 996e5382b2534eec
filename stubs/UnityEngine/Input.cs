// Engine stand-in (Unity 4 UnityEngine): Input with no mouse or touch input (the host drives screens through NGUI); a key
// the host presses (Host.PressKey, e.g. the phone's Back key, Escape) is down for one frame.
namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, A = 97, D = 100, S = 115, W = 119 }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static KeyCode pressed;
        internal static int pressedFrame = -1;

        public static bool GetKeyDown(KeyCode key) { return key == pressed && Host.frameCount == pressedFrame; }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool anyKeyDown { get { return false; } }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }
    }
}
