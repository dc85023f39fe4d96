// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIContent, GUISkin, GUIStyle, GUIStyleState, GUILayoutOption): calls keep the styles; a GUI.Button at a given rectangle is pressed by a click (or touch) released inside it, and any button by the host's click on its label; a window calls its function; the labels drawn in the frame are kept.
using System.Collections.Generic;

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
        }

        public string text { get; set; }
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

        /// <summary>True in the frame the mouse button (or a touch) is released inside the rectangle; GUI y runs down from the top.</summary>
        public static bool Button(Rect position, string text)
        {
            if (GUILayout.Clicked(text)) return true;
            if (!Input.GetMouseButtonUp(0)) return false;
            Vector3 mouse = Input.mousePosition;
            return position.Contains(new Vector2(mouse.x, Screen.height - mouse.y));
        }

        public static void DragWindow(Rect position)
        {
        }
    }

    public class GUILayout
    {
        private static readonly List<string> s_Labels = new List<string>();
        private static int s_LabelFrame = -1;
        internal static string s_Click;

        static GUILayout()
        {
            Hosting.Engine.Resetting += () =>
            {
                s_Labels.Clear();
                s_LabelFrame = -1;
                s_Click = null;
            };
        }

        /// <summary>True once, for the button whose label the host clicked.</summary>
        internal static bool Clicked(string text)
        {
            if (s_Click == null || s_Click != text) return false;
            s_Click = null;
            return true;
        }

        /// <summary>The texts of the labels drawn in this (or the last run) frame.</summary>
        public static IReadOnlyList<string> Labels
        {
            get { return s_LabelFrame == Time.frameCount ? s_Labels : new List<string>(); }
        }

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
            return Clicked(text);
        }

        public static bool Button(GUIContent content, params GUILayoutOption[] options)
        {
            return Clicked(content.text);
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            if (s_LabelFrame != Time.frameCount)
            {
                s_Labels.Clear();
                s_LabelFrame = Time.frameCount;
            }
            s_Labels.Add(text);
        }

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            if (func != null)
                func(id);
            return screenRect;
        }
    }
}
