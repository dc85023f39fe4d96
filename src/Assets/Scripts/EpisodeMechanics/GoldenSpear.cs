/*
 * Moves a spear between its rest local Y and a far point MovementDistance below it (or above it if
 * MoveDownward is false). It sinks and rises forever through chained LeanTween callbacks and plays
 * a sound as each rise begins. QuadaLia's StartSpear restarts the cycle, and StopSpear halts it
 * and stops the sound. Volume is 1 only while the main panel is shown.
 */
using Assets.Scripts;
using Assets.Scripts.Controllers;
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Scripts.EpisodeMechanics
{

    /// <summary>
    /// Scrupt for spears on golden jaw episode.
    /// </summary>
    public class GoldenSpear : MonoBehaviour
    {

        private const float RiseDuration = 0.45f;
        private const float SinkDuration = 0.9f;

        public float Delay;

        public float MovementDistance;
        public bool MoveDownward = true;

        public AudioClip SpearAudioClip;
        private AudioSource _audioSource;

        /// <summary>
        /// Far end of the travel, recomputed on each enable: rest y 2 with MovementDistance 3 and
        /// MoveDownward true gives -1.
        /// </summary>
        private float targetPositionY;

        public float WaitAsRisenDuration;
        public float WaitAsSunkDuration;
        /// <summary>
        /// Vector3.zero means not yet captured.
        /// </summary>
        private Vector3 initialPosition = Vector3.zero;

        // Use this for initialization
        private void Start()
        {
            // Start runs after the first OnEnable, so the audio source can still be null when
            // callbacks fire; they check for it.
            _audioSource = GetComponent<AudioSource>();
            _audioSource.volume = QuadaLia.Instance.UiController.CurrentPanel == Panels.MainPanel ? 1 : 0;
        }

        private void OnEnable()
        {
            // Captured only once, so a later enable, even after a stop left the spear at the far
            // end, still uses the original rest height. A rest position of exactly zero is read
            // again on every enable.
            if (initialPosition == Vector3.zero)
            {
                initialPosition = transform.localPosition;
            }
            targetPositionY = initialPosition.y + MovementDistance * (MoveDownward ?  -1 : 1);
            StartMoving();
            QuadaLia.StartSpear += StartSpearEvent;
            QuadaLia.StopSpear += StopSpearEvent;
            QuadaLia.Instance.UiController.CurrentPanelChanged += CurrentPanelChanged;
        }

        private void OnDisable()
        {
            QuadaLia.StartSpear -= StartSpearEvent;
            QuadaLia.StopSpear -= StopSpearEvent;
            if (QuadaLia.Instance != null)
            {
                QuadaLia.Instance.UiController.CurrentPanelChanged -= CurrentPanelChanged;
            }
        }

        private void StartSpearEvent()
        {
            StartMoving();
        }
        private void StopSpearEvent()
        {
            if(_audioSource!=null)
            _audioSource.Stop();
            StopMoving();
        }

        private void CurrentPanelChanged(Panels currentPanel, Panels previousPanel)
        {
            if (_audioSource == null)
            {
                return;
            }
            if (currentPanel == Panels.MainPanel)
            {
                _audioSource.volume = 1;               
            }
            else
            {
                _audioSource.volume = 0;               
            }
        }

        private void StartMoving()
        {
            // Cancels first so a restart does not leave a second loop running.
            LeanTween.cancel(gameObject);
            Sink(Delay);
        }

        private void StopMoving()
        {
            LeanTween.cancel(gameObject);
            // A stop leaves the spear at the far end, not at rest.
            transform.localPosition = new Vector3(transform.localPosition.x, targetPositionY);
        }

        private void Rise(float delay)
        {
            // Rises from the far end to rest over 0.45 s, then waits WaitAsRisenDuration and sinks
            // again.
            LeanTween.moveLocalY(gameObject, initialPosition.y, RiseDuration)
                .setEase(LeanTweenType.easeOutExpo).setDelay(delay).setFrom(targetPositionY).setOnComplete(() =>
                {
                    Sink(WaitAsRisenDuration);
                });
            QuadaLia.Instance.DoAfterGivenTime(delay, () =>
            {
                if (_audioSource != null)
                {
                    _audioSource.Play();
                }
            });
        }

        private void Sink(float delay)
        {
            // Sinks from rest to the far end over 0.9 s; the first sink waits Delay, later ones
            // wait WaitAsSunkDuration.
            LeanTween.moveLocalY(gameObject, targetPositionY, SinkDuration).setEase(LeanTweenType.easeOutQuad)
                .setDelay(delay).setFrom(initialPosition.y).setOnComplete(() =>
                {
                    Rise(WaitAsSunkDuration);
                });          
        }
    }
}
