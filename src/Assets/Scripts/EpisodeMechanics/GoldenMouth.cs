/*
 * Drives a jaw hazard in which the upper chin closes down onto the lower chin and opens again, in
 * a loop that chained LeanTween callbacks keep going. CloseMouth tags the chin "Dead" as soon as
 * it schedules a close and plays the sound when that close begins. OpenMouth retags it "Block",
 * shakes the whole object and raises the chin again. QuadaLia's StopSpear halts the loop and snaps
 * the chin to rest, and StartSpear starts it again. Sound is muted unless the main panel is shown.
 */
using Assets.Scripts;
using Assets.Scripts.Controllers;
using UnityEngine;

namespace Assets.Scripts.EpisodeMechanics
{

    public class GoldenMouth : MonoBehaviour {

        private const float OpenMouthDuration = 0.6f;
        private const float CloseMouthDuration = 0.3f;

        [SerializeField] private Transform lowerChin;
        [SerializeField] private GameObject upperChin;

        public float Delay;
        public float WaitAsOpenedDuration;

        /// <summary>
        /// Rest position, read again on each enable; OnDisable restores it first, so a disable in
        /// the middle of a tween does not shift it.
        /// </summary>
        private Vector3 upperChinInitialPosition;
        private AudioSource _audioSource;
        /// <summary>
        /// Handle of the most recently scheduled close sound, kept so StopChewing can cancel it.
        /// </summary>
        private Coroutine _closeSound;
        // Use this for initialization
        private void Start()
        {       
            
        }

        private void OnEnable()
        {           
            _audioSource = GetComponent<AudioSource>();
            _audioSource.volume = QuadaLia.Instance.UiController.CurrentPanel == Panels.MainPanel ? 1 : 0;
            upperChinInitialPosition = upperChin.transform.localPosition;
            StartChewing();
            QuadaLia.StopSpear += StopSpearEvent;
            QuadaLia.StartSpear += StartSpear;
            QuadaLia.Instance.UiController.CurrentPanelChanged += CurrentPanelChanged;
        }

        private void StartSpear()
        {
            StartChewing();
        }

        private void StopSpearEvent()
        {         
            if (_audioSource != null)
            {
                _audioSource.Stop();             
            }
            StopChewing();
        }
        private void OnDisable()
        {           
            StopChewing();
            if (QuadaLia.Instance != null)
            {
                QuadaLia.Instance.UiController.CurrentPanelChanged -= CurrentPanelChanged;
                QuadaLia.StopSpear -= StopSpearEvent;
                QuadaLia.StartSpear -= StartSpear;
            }         
        }

        private void CurrentPanelChanged(Panels currentPanel, Panels previousPanel)
        {
            if (currentPanel == Panels.MainPanel)
            {
                _audioSource.volume = 1;               
            }
            else
            {
                _audioSource.volume = 0;              
            }
        }

        private void StartChewing()
        {
            // The first close waits WaitAsOpenedDuration plus Delay; later closes wait only
            // WaitAsOpenedDuration.
            CloseMouth(WaitAsOpenedDuration + Delay);
        }

        private void StopChewing()
        {
            LeanTween.cancel(upperChin);
            // Only the latest sound handle is stopped, and it is stopped on QuadaLia because
            // QuadaLia ran it.
            if (_closeSound != null && QuadaLia.Instance != null) QuadaLia.Instance.StopCoroutine(_closeSound);
            upperChin.transform.localPosition = upperChinInitialPosition;
        }

        private void OpenMouth()
        {
            Vibrate();
            upperChin.gameObject.tag = "Block";
            // After 1.5 s the chin rises over 0.6 s from where it is back to the stored local Y,
            // then the next close is scheduled.
            LeanTween.moveLocalY(upperChin, upperChinInitialPosition.y, OpenMouthDuration)
                .setEase(LeanTweenType.easeInQuad).setFrom(upperChin.transform.localPosition.y).setOnComplete(
                    () => { CloseMouth(WaitAsOpenedDuration); }).setDelay(1.5f);
        }

        private void CloseMouth(float delay)
        {
            upperChin.gameObject.tag = "Dead";
            // Closing aims at a world Y 7.63 above the lower chin over 0.3 s, while opening uses
            // local Y.
            LeanTween.moveY(upperChin, lowerChin.position.y + 7.63f, CloseMouthDuration).setEase(LeanTweenType.easeInQuad)
                .setDelay(delay).setFrom(upperChin.transform.position.y).setOnComplete(OpenMouth);
            _closeSound = QuadaLia.Instance.DoAfterGivenTime(delay, () =>
            {
                if (_audioSource != null)
                {
                    _audioSource.Play();                
                }
            });
        }

        private void Vibrate()
        {
            var initialPosX = transform.position.x;
            // Shakes the whole object: it starts 0.2 units to the right and settles back to its x
            // over 0.5 s with an elastic ease.
            LeanTween.moveX(gameObject, initialPosX, 0.5f).setEase(LeanTweenType.easeOutElastic).setFrom(initialPosX + 0.2f);
        }
    }

}
