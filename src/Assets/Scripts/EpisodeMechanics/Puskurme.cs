/*
 * Runs a fire-jet hazard from a non-looping Spine animation on track 1. The first run starts after
 * startDelay, and each completion queues the next one. Every animation start plays the fire sound
 * and sweeps the FireCollision object up and back. QuadaLia's StopFire hides the animation and
 * disables the collider, and StartFire restores them. The sound is muted while a panel other than
 * the main panel is shown.
 */
using Assets.Scripts;
using Assets.Scripts.Controllers;
using Spine;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.EpisodeMechanics
{
    public class Puskurme : MonoBehaviour
    {       
        public Transform FireCollision;
        public SkeletonAnimation PuskurtmeAnim;
        public float startDelay;
        public float delay = 3;
        private AudioSource _fireAudioSource;

        private void Awake()
        {
            _fireAudioSource = GetComponent<AudioSource>();
            // Only mutes here; otherwise the volume stays as set on the component.
            if (QuadaLia.Instance.UiController.CurrentPanel != Panels.MainPanel)
            {
                _fireAudioSource.volume = 0;
            }
        }

        private void Start()
        {
        }


        private void OnDestroy()
        {
          
        }

        private void StartFireEvent()
        {
            StartFire();
        }

        private void StopFireEvent()
        {
            StopFire();
        }

        private void OnEnable()
        {           
            PuskurtmeAnim.state.Complete += OnComplete;
            PuskurtmeAnim.state.Start += StateOnStart;
            QuadaLia.StopFire += StopFireEvent;
            QuadaLia.StartFire += StartFireEvent;
            QuadaLia.Instance.UiController.CurrentPanelChanged += UiControllerOnCurrentPanelChanged;
            // Starts the first run after startDelay; later runs come from OnComplete.
            QuadaLia.Instance.DoAfterGivenTime(startDelay, () =>
            {
                PuskurtmeAnim.state.SetAnimation(1, "animation", false);
            });
        }

        private void OnDisable()
        {
			// Restores the collider, time scale and animation object first, because OnEnable does
			// not, so a disable during a stop does not leave them off for the next enable.
			StartFire();
            PuskurtmeAnim.state.Complete -= OnComplete;
            PuskurtmeAnim.state.Start -= StateOnStart;
            QuadaLia.StopFire -= StopFireEvent;
            QuadaLia.StartFire -= StartFireEvent;
            QuadaLia.Instance.UiController.CurrentPanelChanged -= UiControllerOnCurrentPanelChanged;
        }

        private void UiControllerOnCurrentPanelChanged(Panels currentPanel, Panels prePanel)
        {
            if (_fireAudioSource == null)
            {
                return;
            }
            if (currentPanel == Panels.MainPanel)
            {
                _fireAudioSource.volume = 1;               
            }
            else
            {
                _fireAudioSource.volume = 0;
            }
        }

        private void StateOnStart(Spine.AnimationState state, int trackIndex)
        {
            // Cancels any running sweep and starts a new one from local Y -0.35 to 2.92 over 0.6
            // s, then snaps back to (0, -0.35).
            LeanTween.cancel(FireCollision.gameObject);
            _fireAudioSource.Play();
            LeanTween.moveLocalY(FireCollision.gameObject, 2.92f, 0.6f).setFrom(-0.35f).onComplete +=
                delegate
                {
                    FireCollision.localPosition = new Vector2(0, -0.35f);
                };
        }

        private void OnComplete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            // Each completion queues the same animation again, passing delay to AddAnimation.
            PuskurtmeAnim.state.AddAnimation(1, "animation", false, delay);
        }

		public void StopFire()
	   {
		   // Returns without changes if the skeleton or the collider is missing.
		   if (FireCollision.gameObject == null || PuskurtmeAnim.skeleton==null || FireCollision.GetComponent<BoxCollider2D>()==null)
			{
				return;
			}
			LeanTween.cancel(FireCollision.gameObject);	
			if (PuskurtmeAnim != null)
			{
				// Resets the pose and freezes the state with TimeScale 0 before hiding the
				// animation object.
				PuskurtmeAnim.skeleton.SetToSetupPose();
				PuskurtmeAnim.state.TimeScale = 0;
				PuskurtmeAnim.gameObject.SetActive(false);
			}
			FireCollision.GetComponent<BoxCollider2D>().enabled = false;
		}

        public void StartFire()
        {
			FireCollision.GetComponent<BoxCollider2D>().enabled = true;
			PuskurtmeAnim.state.TimeScale = 1;
			PuskurtmeAnim.gameObject.SetActive(true);
			// Runs one sweep at once, without waiting for an animation start.
			LeanTween.moveLocalY(FireCollision.gameObject, 2.92f, 0.6f).setFrom(-0.35f).onComplete +=
				delegate
				{
					FireCollision.localPosition = new Vector2(0, -0.35f);
				};
        }
    }

}
