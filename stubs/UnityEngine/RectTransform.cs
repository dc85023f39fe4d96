// Stand-in for Unity's UnityEngine.RectTransform and UnityEngine.Canvas: a UI transform with a pivot and a size (anchors taken as one point, so the size is sizeDelta); the canvas keeps its state and draws nothing.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        /// <summary>The rectangle in local space: size sizeDelta, placed so the pivot sits at the local origin.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                Vector2 p = pivot;
                return new Rect(-p.x * size.x, -p.y * size.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 current = sizeDelta;
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, current.y) : new Vector2(current.x, size);
        }
    }

    public sealed class Canvas : Behaviour
    {
    }
}
