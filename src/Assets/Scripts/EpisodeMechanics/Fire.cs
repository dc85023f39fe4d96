/*
 * On enable, tweens the local scale from its current value to `to` over 1.5 s with an
 * ease-in-quart after `delay`; disabling cancels any tween on the object.
 */
using Assets.Dranolio.Dranolio;
using UnityEngine;

namespace Assets.Scripts.EpisodeMechanics
{
    /// <summary>
    /// Scales the fire object up when it is enabled
    /// </summary>
    public class Fire : MonoBehaviour
    {
        public float delay;
        public Vector3 to = Vector3.one;       

        private void OnEnable()
        {
            PanAnimation.Scale(gameObject, gameObject.transform.localScale, to, 1.5f, LeanTweenType.easeInQuart,
                delay);     
        }

        private void OnDisable()
        {
           LeanTween.cancel(gameObject);            
        }      
    }
		
}
