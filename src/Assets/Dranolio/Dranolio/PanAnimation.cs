using System;
using UnityEngine;

namespace Assets.Dranolio.Dranolio
{
    public static class PanAnimation
    {
        /// <summary>
        /// Sets the target's scale to from and tweens it to to over duration seconds, after delay.
        /// executeAfter runs when the tween ends, after a Close has deactivated the target.
        /// </summary>
        public static void Scale(GameObject target, Vector3 from, Vector3 to, float duration, LeanTweenType easeType,
                                 float delay = 0, AnimationTypes executeType = AnimationTypes.None, Action executeAfter = null)
        {
            if (executeType == AnimationTypes.Open)
            {
                target.SetActive(true);
            }

            target.transform.localScale = from;

            LeanTween.scale(target, to, duration).setEase(easeType).setDelay(delay).setOnComplete(() =>
            {
                if (executeType == AnimationTypes.Close)
                {
                    target.SetActive(false);
                }

                if (executeAfter != null)
                {
                    executeAfter();
                }
            });
        }
    }
}
