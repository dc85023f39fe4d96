// Stand-in for LeanTween's LeanTween: starts, cancels and steps tweens; a hidden kept object steps them once per frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Hosting;

/// <summary>
/// The first tween creates a hidden GameObject "~LeanTween" (kept with DontDestroyOnLoad) whose Update advances
/// every tween by Time.deltaTime, so tweens follow the player loop and Time.timeScale. A tween whose GameObject was
/// destroyed is dropped. Engine.Resetting clears all tweens.
/// RectTransform moves set the anchored position, which the engine stand-in keeps as localPosition.
/// </summary>
public class LeanTween : MonoBehaviour
{
    private static readonly List<LTDescr> Tweens = new List<LTDescr>();
    private static LeanTween _runner;

    static LeanTween()
    {
        Engine.Resetting += () =>
        {
            foreach (var tween in Tweens)
            {
                tween.active = false;
            }
            Tweens.Clear();
            _runner = null;
        };
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, LTDescr.Kind.Move, to, time);
    }

    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        return Add(rectTrans.gameObject, LTDescr.Kind.CanvasMove, to, time);
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, LTDescr.Kind.MoveX, new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, LTDescr.Kind.MoveY, new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, LTDescr.Kind.MoveLocalX, new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, LTDescr.Kind.MoveLocalY, new Vector3(to, 0f, 0f), time);
    }

    /// <summary>Turns the z Euler angle (degrees) to the given value.</summary>
    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, LTDescr.Kind.RotateZ, new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, LTDescr.Kind.Scale, to, time);
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        return Add(rectTrans.gameObject, LTDescr.Kind.Scale, to, time);
    }

    /// <summary>Fades the alpha of the UI Text on the object.</summary>
    public static LTDescr textAlpha(RectTransform rectTransform, float to, float time)
    {
        return Add(rectTransform.gameObject, LTDescr.Kind.TextAlpha, new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        var tween = Add(gameObject, LTDescr.Kind.ValueFloat, new Vector3(to, 0f, 0f), time);
        tween.onUpdateFloat = callOnUpdate;
        return tween.setFrom(from);
    }

    public static LTDescr value(GameObject gameObject, Action<Vector2> callOnUpdate, Vector2 from, Vector2 to, float time)
    {
        var tween = Add(gameObject, LTDescr.Kind.ValueVector2, new Vector3(to.x, to.y, 0f), time);
        tween.onUpdateVector2 = callOnUpdate;
        return tween.setFrom(new Vector3(from.x, from.y, 0f));
    }

    /// <summary>Stops every tween on the object, without completion callbacks.</summary>
    public static void cancel(GameObject gameObject)
    {
        cancel(gameObject, false);
    }

    /// <summary>Stops every tween on the object; with callOnComplete their completion callbacks run.</summary>
    public static void cancel(GameObject gameObject, bool callOnComplete)
    {
        var cancelled = new List<LTDescr>();
        foreach (var tween in Tweens)
        {
            if (ReferenceEquals(tween.target, gameObject))
            {
                cancelled.Add(tween);
            }
        }
        foreach (var tween in cancelled)
        {
            Remove(tween);
        }
        if (callOnComplete)
        {
            foreach (var tween in cancelled)
            {
                if (tween.onComplete != null)
                {
                    tween.onComplete();
                }
            }
        }
    }

    /// <summary>True while the object has a tween, running or waiting for its delay.</summary>
    public static bool isTweening(GameObject gameObject)
    {
        foreach (var tween in Tweens)
        {
            if (tween.active && ReferenceEquals(tween.target, gameObject))
            {
                return true;
            }
        }
        return false;
    }

    internal static void Remove(LTDescr tween)
    {
        tween.active = false;
        Tweens.Remove(tween);
    }

    private static LTDescr Add(GameObject gameObject, LTDescr.Kind kind, Vector3 to, float time)
    {
        if (gameObject == null)
        {
            throw new ArgumentNullException("gameObject");
        }
        if (_runner == null)
        {
            var host = new GameObject("~LeanTween");
            DontDestroyOnLoad(host);
            _runner = host.AddComponent<LeanTween>();
        }
        var tween = new LTDescr(gameObject, kind, to, time);
        Tweens.Add(tween);
        return tween;
    }

    private void Update()
    {
        if (_runner != this)
        {
            return;
        }

        var dt = Time.deltaTime;
        foreach (var tween in Tweens.ToArray())
        {
            if (!tween.active)
            {
                continue;
            }
            if (tween.target == null)
            {
                Remove(tween);
                continue;
            }
            if (tween.Step(dt))
            {
                Remove(tween);
                if (tween.onComplete != null)
                {
                    tween.onComplete();
                }
            }
        }
    }

    private void OnDestroy()
    {
        if (_runner == this)
        {
            _runner = null;
        }
    }
}
