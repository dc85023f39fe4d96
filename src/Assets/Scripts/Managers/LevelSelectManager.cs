/*
 * Level-select screen. Show opens input, moves the shared level selector under the left panel, and
 * scrolls it to the active level after the next fixed update. It then turns on the canvas and
 * character and slides the two panels in. Hide blocks input and slides the panels out,
 * deactivating the screen and running the callback when the right panel's tween ends. The button
 * handlers do nothing while input is blocked, so clicks during the slide-out are ignored.
 */
using System;
using Assets.Dranolio;
using Assets.Scripts.Controllers;
using Assets.Scripts.Managers.LevelSelector;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers
{
	public class LevelSelectManager : MonoBehaviour
	{
		public Canvas LevelSelectCanvas;
		public SkeletonAnimation LevelSelectVoodu;

	    public LevelSelectorManager LevelSelectorManager;

	    public Transform RightPanel;
        public Transform LeftPanel;
        
        public void Show()
		{
			QuadaLia.Instance.UiController.IsLevelSelectorInputBlocked = false;
            QuadaLia.Instance.UiController.FirePanelOpening(Panels.LevelSelect);
			QuadaLia.Instance.UiController.HideBananaBar();
		    // With worldPositionStays false, the selector keeps its local layout under its new
		    // parent.
		    QuadaLia.Instance.LevelSelectionController.LevelSelectorManager.transform.SetParent(LeftPanel, false);
            QuadaLia.Instance.LevelSelectionController.CurrentPanel = Panels.LevelSelect;

            // Deferred so the scroll runs after the next fixed update rather than inside this
            // call.
            QuadaLia.Instance.DoAfterFixedUpdate(() =>
            {
                QuadaLia.Instance.LevelSelectionController.LevelSelectorManager.ScrollToLevel(QuadaLia.Instance.LevelSelectionController.LevelSelectorManager.ActiveLevelItem, 0.05f);
            });

            this.LevelSelectCanvas.gameObject.SetActive(true);
			this.LevelSelectVoodu.gameObject.SetActive(true);

		    // Skipped while the left panel is still tweening, so a repeated Show does not restart
		    // the slide; the panels move in from -450 and 450 to -3 and -40.
		    if (!LeanTween.isTweening(LeftPanel.gameObject))
		    {
                LeanTween.moveLocalX(LeftPanel.gameObject, -3, 0.4f).setEase(LeanTweenType.easeOutBack).setFrom(-450f);
                LeanTween.moveLocalX(RightPanel.gameObject, -40, 0.4f).setEase(LeanTweenType.easeOutBack).setFrom(450);
                
			}

			this.LevelSelectVoodu.state.SetAnimation(0, "voodu2", false);
			// Queued with a 2.73 s delay, then looped.
			this.LevelSelectVoodu.state.AddAnimation(0, "voodu1", true, 2.730000f);

			QuadaLia.Instance.UiController.UiAudioController.PlayWizardAudio();
            QuadaLia.Instance.UiController.FirePanelOpened(Panels.LevelSelect);
		}

        public void Hide(Action onComplete = null)
		{
			QuadaLia.Instance.UiController.IsLevelSelectorInputBlocked = true;
            QuadaLia.Instance.UiController.FirePanelClosing(Panels.LevelSelect);
			LeanTween.moveLocalX(LeftPanel.gameObject, -450, 0.5f).setEase(LeanTweenType.easeInBack);
			LeanTween.moveLocalX(RightPanel.gameObject, 450, 0.5f).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
			{
				HideNow();
				if (onComplete != null) onComplete();
			});
            // Raised before the 0.5 s slide-out finishes.
            QuadaLia.Instance.UiController.FirePanelClosed(Panels.LevelSelect);
        }

		void HideNow()
		{
			QuadaLia.Instance.UiController.IsLevelSelectorInputBlocked = true;
			QuadaLia.Instance.UiController.ShowBananaBar();
			this.LevelSelectCanvas.gameObject.SetActive(false);
			this.LevelSelectVoodu.gameObject.SetActive(false);
		}

		public void OnMainMenuClicked()
		{
			if (QuadaLia.Instance.UiController.IsLevelSelectorInputBlocked) return;

			Hide(() =>
			{
				QuadaLia.Instance.UiController.MainMenuManager.Show();
			});
		}

		public void OnMusicButtonClicked()
		{
			if (QuadaLia.Instance.UiController.IsLevelSelectorInputBlocked) return;
			QuadaLia.Instance.UiController.MusicButtonPressed();
		}

		public void OnCameraButtonClicked()
		{
			if (QuadaLia.Instance.UiController.IsLevelSelectorInputBlocked) return;
			QuadaLia.Instance.UiController.OpenRecordingOperationsPopUp();
		}
	}
}
