/*
 * Opens and closes the store screen by sliding its four edge parts in from off-screen and back out
 * with LeanTween. Show prepares the ad controller, fills the banana reward label, places the
 * parts, activates the canvas and blocks character input, all between the panel opening and opened
 * events. Hide slides the parts out and then deactivates the canvas and runs an optional callback,
 * which the menu and wardrobe buttons use to open their screen only after the store has gone.
 */
using System;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models;
using UnityEngine;
using UnityEngine.UI;
using Constants = Assets.Scripts.Helpers.Constants;

namespace Assets.Scripts.Managers
{
    public class StoreManager : MonoBehaviour {
        public Canvas StoreCanvas;
        public Transform StoreLeftPart;
        public Transform StoreRightPart;
        public Transform StoreTopPart;
        public Transform StoreBottomPart;
        public Text BananaRewardAmount;
        /// <summary>
        /// Set by Show and cleared at the very start of Hide, so a second Show while the store is
        /// open does nothing, but a Show during a closing slide goes ahead.
        /// </summary>
        private bool _isShown;
        private UIController _uiController;

        public void Show()
        {
            if (_isShown)
            {
                return;
            }
            _isShown = true;
            QuadaLia.Instance.AdController.Initialize();
            _uiController = QuadaLia.Instance.UiController;
            _uiController.FirePanelOpening(Panels.Store);
            _uiController.UiAudioController.PlayStoreAudio();
            BananaRewardAmount.text = string.Format("+{0}", Constants.AdvertisementRewardBananaCount);
            StoreLeftPart.position = new Vector3(-300, StoreLeftPart.position.y, StoreLeftPart.position.z);
            StoreRightPart.position = new Vector3(300, StoreRightPart.position.y, StoreRightPart.position.z);
            StoreTopPart.position = new Vector3(StoreTopPart.position.x, 300, StoreTopPart.position.z);
            StoreBottomPart.position = new Vector3(StoreTopPart.position.x, -275, StoreTopPart.position.z);
            StoreCanvas.gameObject.SetActive(true);
            // Running tweens are cancelled first so that a Hide still in progress cannot finish:
            // its left-part tween carries the callback that deactivates the canvas, and without
            // this the store could vanish right after reopening.
            LeanTween.cancel(StoreLeftPart.gameObject);
            LeanTween.cancel(StoreRightPart.gameObject);
            LeanTween.cancel(StoreTopPart.gameObject);

            LeanTween.moveLocalX(StoreLeftPart.gameObject, 0, 0.5f).setFrom(-300).setEase(LeanTweenType.easeOutBack);
            LeanTween.moveLocalX(StoreRightPart.gameObject, 0f, 0.5f).setFrom(300).setEase(LeanTweenType.easeOutBack);
            // The top part drops in over 2 seconds with an elastic ease, outlasting the 0.5 second
            // side slides, which is why Hide cancels this tween before reversing it.
            LeanTween.moveLocalY(StoreTopPart.gameObject, 0f, 2f).setFrom(250).setEase(LeanTweenType.easeOutElastic);
            LeanTween.moveLocalY(StoreBottomPart.gameObject, 0f, 0.5f).setFrom(-275).setEase(LeanTweenType.easeOutBack);
            QuadaLia.Instance.CharacterController.IsInputBlocked = true;
            _uiController.FirePanelOpened(Panels.Store);
        }

        public void Hide(Action onComplete = null)
        {
            _isShown = false;
            LeanTween.cancel(StoreTopPart.gameObject);
            // Only the left part's tween carries the completion callback, so the canvas is
            // deactivated and onComplete runs after 0.5 seconds, when all four slides end
            // together.
            LeanTween.moveLocalX(StoreLeftPart.gameObject, -300f, 0.5f).setFrom(0).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
            {
                HideNow();
                if (onComplete != null)
                {
                    onComplete();
                }
            });
            LeanTween.moveLocalX(StoreRightPart.gameObject, 300, 0.5f).setFrom(0).setEase(LeanTweenType.easeOutBack);
            LeanTween.moveLocalY(StoreTopPart.gameObject, 250, 0.5f).setFrom(0).setEase(LeanTweenType.easeOutBack);
            LeanTween.moveLocalY(StoreBottomPart.gameObject, -275, 0.5f).setFrom(0).setEase(LeanTweenType.easeOutBack);
        }

        public void OnMainMenuClicked()
        {
            Hide(() => _uiController.MainMenuManager.Show());
        }

        public void OnWardrobeClicked()
        {
            Hide(() => _uiController.WardrobeManager.Show(true));
        }

        public void HideNow()
        {
            StoreCanvas.gameObject.SetActive(false);
        }
    }
}
