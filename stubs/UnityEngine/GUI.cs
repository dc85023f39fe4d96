// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIContent, GUISkin, GUIStyle, GUIStyleState, GUILayoutOption): calls keep the styles and return defaults (no button is ever pressed); a window calls its function.
namespace UnityEngine
{
    public sealed class GUIStyleState
    {
        public Texture2D background { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();

        public int fontSize { get; set; }

        public float fixedHeight { get; set; }
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle label { get; set; } = new GUIStyle();

        public GUIStyle button { get; set; } = new GUIStyle();

        public GUIStyle toggle { get; set; } = new GUIStyle();
    }

    public class GUIContent
    {
        public GUIContent(string text, string tooltip)
        {
            this.text = text;
            this.tooltip = tooltip;
        }

        public string text { get; set; }

        public string tooltip { get; set; }
    }

    public sealed class GUILayoutOption
    {
    }

    public class GUI
    {
        public delegate void WindowFunction(int id);

        private static GUISkin _skin;

        static GUI()
        {
            Hosting.Engine.Resetting += () =>
            {
                _skin = null;
                contentColor = Color.white;
            };
        }

        public static GUISkin skin
        {
            get { return _skin ?? (_skin = new GUISkin()); }
        }

        public static Color contentColor { get; set; } = Color.white;

        public static bool Button(Rect position, string text)
        {
            return false;
        }

        public static void DragWindow(Rect position)
        {
        }
    }

    public class GUILayout
    {
        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return false;
        }

        public static bool Button(GUIContent content, params GUILayoutOption[] options)
        {
            return false;
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
        }

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            if (func != null)
                func(id);
            return screenRect;
        }
    }
}
