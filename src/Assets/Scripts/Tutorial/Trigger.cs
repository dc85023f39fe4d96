/*
 * Holds one tutorial trigger condition and tests it against position x and y, elapsed time t and a
 * death count. Only the branch that matches Type can return true, and an unlisted Type returns
 * false.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    [Serializable]
    public sealed class Trigger
    {
        public TriggerType Type;
        public float Amount1;
        public float Amount2;
        public Rect Rect;

        public bool Check(float x, float y, float t, int death)
        {
            // Every comparison is strict except Death. With Amount1 = 3, a Duration trigger fails
            // at t = 3 and fires at t = 3.1, while a Death trigger fires at exactly 3 deaths. For
            // DistanceRect, points on the rectangle's edges do not count.
            if (Type == TriggerType.Duration && t > Amount1)
            {
                return true;
            }
            else if (Type == TriggerType.DurationAndDistance && t > Amount1 && x < Amount2)
            {
                return true;
            }
            else if (Type == TriggerType.HorizontalDistance && x > Amount1)
            {
                return true;
            }
            else if (Type == TriggerType.HorizontalVerticalDistance && x > Amount1 && y < Amount2)
            {
                return true;
            }
            else if (Type == TriggerType.DistanceRect && x > Rect.xMin && x < Rect.xMax && y > Rect.yMin && y < Rect.yMax)
            {
                return true;
            }
            else if (Type == TriggerType.Death && death >= Amount1)
            {
                return true;
            }
            return false;
        }
    }
}
