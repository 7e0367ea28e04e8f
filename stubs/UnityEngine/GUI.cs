// Stand-in for Unity's immediate-mode GUI: draws nothing, records captions in EngineHost.GuiTexts; a Button is "pressed" by EngineHost.ClickGuiButton.
namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public GUIStyleState() { }
        internal GUIStyleState(GUIStyleState o) { background = o.background; textColor = o.textColor; }
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            name = other.name; fontStyle = other.fontStyle; fontSize = other.fontSize; alignment = other.alignment;
            wordWrap = other.wordWrap; richText = other.richText;
            normal = new GUIStyleState(other.normal); active = new GUIStyleState(other.active);
            hover = new GUIStyleState(other.hover); focused = new GUIStyleState(other.focused);
        }
        public static GUIStyle none => new GUIStyle();
        public string name { get; set; } = "";
        public FontStyle fontStyle { get; set; }
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState focused { get; set; } = new GUIStyleState();
    }

    public class GUISkin : Object
    {
        public GUIStyle box { get; set; } = new GUIStyle { name = "box", alignment = TextAnchor.UpperCenter };
        public GUIStyle label { get; set; } = new GUIStyle { name = "label", wordWrap = true };
        public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield" };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button", alignment = TextAnchor.MiddleCenter };
        public GUIStyle window { get; set; } = new GUIStyle { name = "window", alignment = TextAnchor.UpperCenter };
    }

    public static partial class GUI
    {
        public delegate void WindowFunction(int id);
        static GUISkin skinValue;

        public static GUISkin skin { get => skinValue ?? (skinValue = new GUISkin()); set => skinValue = value; }
        public static bool enabled { get; set; } = true;
        public static Color color { get; set; } = Color.white;

        public static void Label(Rect position, string text) => Label(position, text, skin.label);
        /// <summary>
        /// The rect and the style are ignored; only the caption is kept, whereas Unity lays out and
        /// draws the text with them.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => EngineHost.GuiTexts.Add(text);
        public static void Box(Rect position, string text) => Box(position, text, skin.box);
        public static void Box(Rect position, string text, GUIStyle style) => EngineHost.GuiTexts.Add(text);
        public static bool Button(Rect position, string text) => Button(position, text, skin.button);
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            EngineHost.GuiTexts.Add(text);
            return enabled && EngineHost.TakeClick(text);
        }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) => Window(id, clientRect, func, text, skin.window);
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            EngineHost.GuiTexts.Add(text);
            func(id);
            // Gives clientRect back unchanged, so the window never moves here, whereas Unity
            // returns where the window now is, which dragging can change.
            return clientRect;
        }
        /// <summary>
        /// Just a Window here: unlike Unity, where a modal window blocks the controls behind it,
        /// other controls still react while it is shown.
        /// </summary>
        public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text) => Window(id, clientRect, func, text, skin.window);
        public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) => Window(id, clientRect, func, text, style);
    }
}
