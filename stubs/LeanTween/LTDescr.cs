// Stand-in for LeanTween's LTDescr: one running tween (target, from/to, duration, delay, ease, ping-pong loop, completion callback).
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tween made by a LeanTween call. Its start value is read from the target when the delay has passed, unless
/// setFrom gave one. <see cref="to"/> is read on every step, so changing it retargets a running tween.
/// </summary>
public class LTDescr
{
    internal enum Kind
    {
        Move,
        MoveX,
        MoveY,
        MoveLocalX,
        MoveLocalY,
        CanvasMove,
        Scale,
        RotateZ,
        TextAlpha,
        ValueFloat,
        ValueVector2
    }

    public Vector3 to;
    public Vector3 from;
    public Action onComplete;

    internal readonly GameObject target;
    internal readonly Kind kind;
    internal readonly float time;
    internal Action<float> onUpdateFloat;
    internal Action<Vector2> onUpdateVector2;
    internal bool active = true;

    private float _delay;
    private float _waited;
    private float _passed;
    private bool _started;
    private bool _fromSet;
    private bool _pingPong;
    private int _direction = 1;
    private LeanTweenType _ease = LeanTweenType.linear;

    internal LTDescr(GameObject target, Kind kind, Vector3 to, float time)
    {
        this.target = target;
        this.kind = kind;
        this.to = to;
        this.time = time;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        _ease = easeType;
        return this;
    }

    public LTDescr setFrom(float from)
    {
        this.from = new Vector3(from, 0f, 0f);
        _fromSet = true;
        return this;
    }

    public LTDescr setFrom(Vector3 from)
    {
        this.from = from;
        _fromSet = true;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        _delay = delay;
        return this;
    }

    /// <summary>Runs back and forth without end (no completion).</summary>
    public LTDescr setLoopPingPong()
    {
        _pingPong = true;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    /// <summary>Stops this tween where it is, without its completion callback.</summary>
    public LTDescr cancel()
    {
        LeanTween.Remove(this);
        return this;
    }

    /// <summary>Advances by dt seconds; true when the tween has reached its end and should complete.</summary>
    internal bool Step(float dt)
    {
        if (!_started)
        {
            _waited += dt;
            if (_waited < _delay)
            {
                return false;
            }
            dt = _waited - _delay;
            _started = true;
            if (!_fromSet)
            {
                from = ReadCurrent();
            }
        }

        _passed += dt;
        var ratio = time <= 0f ? 1f : Math.Min(_passed / time, 1f);
        var progress = _direction > 0 ? ratio : 1f - ratio;
        var eased = Ease(_ease, progress);
        Apply(new Vector3(
            from.x + (to.x - from.x) * eased,
            from.y + (to.y - from.y) * eased,
            from.z + (to.z - from.z) * eased));

        if (ratio < 1f)
        {
            return false;
        }

        if (_pingPong && time > 0f)
        {
            _passed = Math.Max(_passed - time, 0f);
            _direction = -_direction;
            return false;
        }

        return true;
    }

    private Vector3 ReadCurrent()
    {
        var transform = target.transform;
        switch (kind)
        {
            case Kind.Move:
                return transform.position;
            case Kind.MoveX:
                return new Vector3(transform.position.x, 0f, 0f);
            case Kind.MoveY:
                return new Vector3(transform.position.y, 0f, 0f);
            case Kind.MoveLocalX:
                return new Vector3(transform.localPosition.x, 0f, 0f);
            case Kind.MoveLocalY:
                return new Vector3(transform.localPosition.y, 0f, 0f);
            case Kind.CanvasMove:
                return transform.localPosition;
            case Kind.Scale:
                return transform.localScale;
            case Kind.RotateZ:
                return new Vector3(transform.eulerAngles.z, 0f, 0f);
            case Kind.TextAlpha:
                var text = target.GetComponent<Text>();
                return new Vector3(text != null ? text.color.a : 1f, 0f, 0f);
            default:
                return from;
        }
    }

    private void Apply(Vector3 value)
    {
        var transform = target.transform;
        Vector3 v;
        switch (kind)
        {
            case Kind.Move:
                transform.position = value;
                break;
            case Kind.MoveX:
                v = transform.position;
                transform.position = new Vector3(value.x, v.y, v.z);
                break;
            case Kind.MoveY:
                v = transform.position;
                transform.position = new Vector3(v.x, value.x, v.z);
                break;
            case Kind.MoveLocalX:
                v = transform.localPosition;
                transform.localPosition = new Vector3(value.x, v.y, v.z);
                break;
            case Kind.MoveLocalY:
                v = transform.localPosition;
                transform.localPosition = new Vector3(v.x, value.x, v.z);
                break;
            case Kind.CanvasMove:
                transform.localPosition = value;
                break;
            case Kind.Scale:
                transform.localScale = value;
                break;
            case Kind.RotateZ:
                v = transform.eulerAngles;
                transform.eulerAngles = new Vector3(v.x, v.y, value.x);
                break;
            case Kind.TextAlpha:
                var text = target.GetComponent<Text>();
                if (text != null)
                {
                    var color = text.color;
                    color.a = value.x;
                    text.color = color;
                }
                break;
            case Kind.ValueFloat:
                if (onUpdateFloat != null)
                {
                    onUpdateFloat(value.x);
                }
                break;
            case Kind.ValueVector2:
                if (onUpdateVector2 != null)
                {
                    onUpdateVector2(new Vector2(value.x, value.y));
                }
                break;
        }
    }

    /// <summary>The usual Penner ease curves, t and result as fractions of the way.</summary>
    internal static float Ease(LeanTweenType type, float t)
    {
        const float back = 1.70158f;
        float u;
        switch (type)
        {
            case LeanTweenType.easeInQuad:
                return t * t;
            case LeanTweenType.easeOutQuad:
                u = 1f - t;
                return 1f - u * u;
            case LeanTweenType.easeInCubic:
                return t * t * t;
            case LeanTweenType.easeOutCubic:
                u = 1f - t;
                return 1f - u * u * u;
            case LeanTweenType.easeInOutCubic:
                if (t < 0.5f)
                {
                    return 4f * t * t * t;
                }
                u = -2f * t + 2f;
                return 1f - u * u * u / 2f;
            case LeanTweenType.easeInQuart:
                return t * t * t * t;
            case LeanTweenType.easeOutQuart:
                u = 1f - t;
                return 1f - u * u * u * u;
            case LeanTweenType.easeOutQuint:
                u = 1f - t;
                return 1f - u * u * u * u * u;
            case LeanTweenType.easeOutExpo:
                return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
            case LeanTweenType.easeOutCirc:
                u = t - 1f;
                return (float)Math.Sqrt(1f - u * u);
            case LeanTweenType.easeInBack:
                return t * t * ((back + 1f) * t - back);
            case LeanTweenType.easeOutBack:
                u = t - 1f;
                return u * u * ((back + 1f) * u + back) + 1f;
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f)
                {
                    return t <= 0f ? 0f : 1f;
                }
                return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
            // Ease types not listed here, such as easeInOutQuad or easeInSine, run as linear in
            // this stub; LeanTween gives each its own curve.
            default:
                return t;
        }
    }
}
