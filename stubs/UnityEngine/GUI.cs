// Engine stand-in (Unity 4 UnityEngine): immediate-mode GUI with nothing drawn and no clicks (buttons answer false, fields keep their text).
namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8, Used = 12 }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Event
    {
        /// <summary>The event being handled; with no input it is always a repaint.</summary>
        public static Event current { get; set; }
        static Event() { current = new Event { type = EventType.Repaint }; }

        public EventType type { get; set; }
        public Vector2 mousePosition { get; set; }
        public int clickCount { get; set; }
        public void Use() { type = EventType.Used; }
    }

    public class GUIContent
    {
        public string text { get; set; }
        public Texture image { get; set; }
        public GUIContent() { text = ""; }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
    }

    public class GUIStyle
    {
        public string name { get; set; }
        public TextAnchor alignment { get; set; }
        public float fixedHeight { get; set; }
        public int fontSize { get; set; }

        public GUIStyle() { name = ""; }
        public GUIStyle(GUIStyle other) { name = other.name; alignment = other.alignment; fixedHeight = other.fixedHeight; fontSize = other.fontSize; }

        /// <summary>A style named by a string is the current skin's style of that name (a plain one here).</summary>
        public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }

        public void Draw(Rect position, GUIContent content, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { }
        public void Draw(Rect position, string text, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { }
    }

    public class GUISkin : Object
    {
        public GUIStyle label = new GUIStyle { name = "label" };
    }

    public static class GUI
    {
        static GUISkin s_Skin;
        public static GUISkin skin { get { return s_Skin ?? (s_Skin = new GUISkin { name = "GameSkin" }); } set { s_Skin = value; } }
        public static Color color = Color.white;
        public static void Label(Rect position, string text) { }
        public static bool Button(Rect position, string text) { return false; }
    }

    public static class GUILayout
    {
        public static void Label(string text) { }
        public static bool Button(string text) { return false; }
        public static string TextField(string text) { return text; }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
    }

    public static class GUILayoutUtility
    {
        public static Rect GetRect(float width, float height) { return new Rect(0, 0, width, height); }
        /// <summary>
        /// The content is ignored: the rectangle sits at the origin with zero width and the style's
        /// fixedHeight, whereas Unity measures the content with the style and places the rectangle
        /// within the current layout.
        /// </summary>
        public static Rect GetRect(GUIContent content, GUIStyle style) { return new Rect(0, 0, 0, style.fixedHeight); }
    }
}
