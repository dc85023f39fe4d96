// Stand-in for Unity's UnityEngine.Input and UnityEngine.Touch: touches, keys, axes and the emulated mouse, as the host delivers them per frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private struct QueuedTouch
        {
            public TouchPhase Phase;
            public Vector2 Position;
            public int FingerId;
        }

        private static readonly List<QueuedTouch> s_QueuedTouches = new List<QueuedTouch>();
        private static readonly List<KeyCode> s_QueuedKeys = new List<KeyCode>();
        private static readonly List<Touch> s_Touches = new List<Touch>();
        private static readonly SortedDictionary<int, Vector2> s_HeldFingers = new SortedDictionary<int, Vector2>();
        private static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_KeysHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_LastPressed = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        private static bool s_MouseHeld, s_MouseUp;
        private static Vector3 s_MousePosition;

        public static int touchCount { get { return s_Touches.Count; } }

        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static bool GetMouseButtonUp(int button) { return button == 0 && s_MouseUp; }

        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }

        public static float GetAxis(string axisName)
        {
            return s_Axes.TryGetValue(axisName, out float v) ? v : 0f;
        }

        internal static void QueueTouch(TouchPhase phase, Vector2 position, int fingerId)
        {
            s_QueuedTouches.Add(new QueuedTouch { Phase = phase, Position = position, FingerId = fingerId });
        }

        internal static void QueueKey(KeyCode key) { s_QueuedKeys.Add(key); }

        internal static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

        /// <summary>Makes the queued input this frame's input; fingers still down and not reported again are Stationary.</summary>
        internal static void BeginFrame()
        {
            s_Touches.Clear();
            var reported = new HashSet<int>();
            var held = new Dictionary<int, Vector2>(s_HeldFingers);
            foreach (QueuedTouch q in s_QueuedTouches)
            {
                Vector2 previous = held.TryGetValue(q.FingerId, out Vector2 p) ? p : q.Position;
                s_Touches.Add(new Touch
                {
                    fingerId = q.FingerId, position = q.Position,
                    deltaPosition = q.Phase == TouchPhase.Began ? Vector2.zero : q.Position - previous,
                    phase = q.Phase
                });
                if (q.Phase == TouchPhase.Ended || q.Phase == TouchPhase.Canceled) s_HeldFingers.Remove(q.FingerId);
                else s_HeldFingers[q.FingerId] = q.Position;
                held[q.FingerId] = q.Position;
                reported.Add(q.FingerId);
            }
            s_QueuedTouches.Clear();
            foreach (var f in s_HeldFingers)
            {
                if (reported.Contains(f.Key)) continue;
                s_Touches.Add(new Touch
                {
                    fingerId = f.Key, position = f.Value, deltaPosition = Vector2.zero,
                    phase = TouchPhase.Stationary
                });
            }
            s_Touches.Sort((a, b) => a.fingerId.CompareTo(b.fingerId));

            s_MouseUp = false;
            if (s_Touches.Count > 0)
            {
                Touch first = s_Touches[0];
                s_MousePosition = first.position;
                if (first.phase == TouchPhase.Ended || first.phase == TouchPhase.Canceled)
                {
                    s_MouseUp = s_MouseHeld;
                    s_MouseHeld = false;
                }
                else s_MouseHeld = true;
            }

            s_KeysUp.Clear();
            s_KeysUp.UnionWith(s_LastPressed);
            s_KeysDown.Clear();
            s_KeysDown.UnionWith(s_QueuedKeys);
            s_KeysHeld.Clear();
            s_KeysHeld.UnionWith(s_QueuedKeys);
            s_KeysUp.ExceptWith(s_KeysDown);
            s_LastPressed.Clear();
            s_LastPressed.UnionWith(s_QueuedKeys);
            s_QueuedKeys.Clear();
        }

        /// <summary>This frame's touches, presses and releases are over.</summary>
        internal static void EndFrame()
        {
            s_Touches.Clear();
            s_MouseUp = false;
            s_KeysDown.Clear();
            s_KeysHeld.Clear();
            s_KeysUp.Clear();
        }

        internal static void ResetState()
        {
            s_QueuedTouches.Clear();
            s_QueuedKeys.Clear();
            s_Touches.Clear();
            s_HeldFingers.Clear();
            s_KeysDown.Clear();
            s_KeysHeld.Clear();
            s_KeysUp.Clear();
            s_LastPressed.Clear();
            s_Axes.Clear();
            s_MouseHeld = s_MouseUp = false;
            s_MousePosition = Vector3.zero;
        }
    }
}
