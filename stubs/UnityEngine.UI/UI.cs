// Stand-in for Unity's UnityEngine.UI components (Graphic, Image, RawImage, Text, Selectable, Button, ScrollRect, layout and scaler components): they keep their state and draw nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        private Color _color = Color.white;

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        /// <summary>The object's RectTransform; a UI object that still has a plain Transform gets one.</summary>
        public RectTransform rectTransform
        {
            get
            {
                var rect = transform as RectTransform;
                return rect != null ? rect : gameObject.AddComponent<RectTransform>();
            }
        }

        /// <summary>In Unity this tweens the canvas renderer's tint, not <see cref="color"/>; nothing is drawn here, so it leaves the state as it is.</summary>
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }
    }

    public class RawImage : MaskableGraphic
    {
    }

    public class Text : MaskableGraphic
    {
        private string _text = "";

        public string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1,
            Clamped = 2
        }

        private RectTransform _content;

        /// <summary>The scrolled rect; as a scene would have it wired, one that was never set is a new blank child "Content".</summary>
        public RectTransform content
        {
            get
            {
                if ((object)_content == null)
                {
                    var child = new GameObject("Content") { IsBlank = true };
                    child.transform.SetParent(transform, false);
                    _content = child.AddComponent<RectTransform>();
                }
                return _content;
            }
            set { _content = value; }
        }

        public bool horizontal { get; set; } = true;

        public bool vertical { get; set; } = true;

        public MovementType movementType { get; set; } = MovementType.Elastic;

        /// <summary>Scroll position from (0,0) bottom-left to (1,1) top-right; kept as set.</summary>
        public Vector2 normalizedPosition { get; set; }

        public Vector2 velocity { get; set; }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
    }

    public class LayoutElement : UIBehaviour
    {
        public virtual float preferredHeight { get; set; } = -1f;
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode
        {
            None = 0,
            WidthControlsHeight = 1,
            HeightControlsWidth = 2,
            FitInParent = 3,
            EnvelopeParent = 4
        }

        public AspectMode aspectMode { get; set; }
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }
}
