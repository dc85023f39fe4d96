/*
 * Swings a pendulum about Z in a loop driven by LeanTween callbacks. After delay it swings from
 * -RotationAngle to RotationAngle, then alternates between OnComplete1 and OnComplete2, each
 * taking 3 s. QuadaLia's StopSwings snaps it back to rest and StartSwings starts it again. Volume
 * is 1 only while the main panel is shown.
 */
using Assets.Scripts;
using Assets.Scripts.Controllers;
using UnityEngine;

namespace Assets.Scripts.EpisodeMechanics
{
    public class SarkacScript : MonoBehaviour
    {
        /// <summary>
        /// Degrees of swing on each side of rest.
        /// </summary>
        public float RotationAngle = 60;

        public AudioSource PendulumAudioSource;

        public float delay;

        // Use this for initialization
        private void Start()
        {
            // Plays once here; StartSwing, called earlier from OnEnable, also schedules a play
            // after delay.
            PendulumAudioSource.Play();
            PendulumAudioSource.volume = QuadaLia.Instance.UiController.CurrentPanel == Panels.MainPanel ? 1 : 0;
        }

        private void OnEnable()
        {
            StartSwing();
            QuadaLia.StartSwings += StartSwingsEvent;
            QuadaLia.StopSwings += StopSwingsEvent;
            QuadaLia.Instance.UiController.CurrentPanelChanged += CurrentPanelChanged;
        }

        private void OnDisable()
        {
            StopSwing();
            QuadaLia.StartSwings -= StartSwingsEvent;
            QuadaLia.StopSwings -= StopSwingsEvent;
            if (QuadaLia.Instance != null)
            {
                QuadaLia.Instance.UiController.CurrentPanelChanged -= CurrentPanelChanged;
            }
        }

        private void OnDestroy()
        {       
           
        }

        private void CurrentPanelChanged(Panels currentPanel, Panels previousPanel)
        {
            if (PendulumAudioSource == null)
            {
                return;
            }
            if (currentPanel == Panels.MainPanel)
            {
                PendulumAudioSource.volume = 1;           
            }
            else
            {
                PendulumAudioSource.volume = 0;
            }
        }

        private void StopSwingsEvent()
        {
            StopSwing();
        }

        private void StartSwingsEvent()
        {
            StartSwing();
        }


        private void OnComplete1()
        {
            // Swings from RotationAngle to 360 - RotationAngle: with 60 that is 60 to 300, and 300
            // is the same orientation as -60.
            var t = LeanTween.rotateZ(gameObject, 360 - RotationAngle, 3).setEase(LeanTweenType.easeInOutCubic)
                .setFrom(RotationAngle);
            t.setOnComplete(OnComplete2);
        }

        private void OnComplete2()
        {
            // The sound plays once per full cycle, at the start of each return swing.
            PendulumAudioSource.Play();
            var t = LeanTween.rotateZ(gameObject, RotationAngle, 3).setEase(LeanTweenType.easeInOutCubic)
                .setFrom(360 - RotationAngle);
            t.setOnComplete(OnComplete1);
        }

        public void StopSwing()
        {
            if (gameObject == null)
            {
                return;
            }
            LeanTween.cancel(gameObject);
            // A stop snaps the pendulum back to its rest rotation.
            transform.localRotation = Quaternion.identity;
        }

        public void StartSwing()
        {
            QuadaLia.Instance.DoAfterGivenTime(delay, () =>
            {
                PendulumAudioSource.Play();
            });
            // The first swing hands off to OnComplete1 once it completes.
            LeanTween.rotateZ(gameObject, RotationAngle, 3).setEase(LeanTweenType.easeInOutCubic).setDelay(delay)
                    .setFrom(-RotationAngle).setOnComplete(OnComplete1);   
        }
    }
}
