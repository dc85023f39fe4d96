/*
 * End screen for the infinite run. Show works only from the game or tutorial panel. It swaps the
 * game panel for the victory canvas, shows the run's score and the stored best, plays the
 * character animations and scales the menu in. A new best is saved and reported when the run beats
 * the stored one. The restart and main-menu buttons reset the run and hide the screen with a
 * shrink tween, opening the next panel when the tween ends.
 */
using System;
using Assets.Dranolio;
using Assets.Scripts.Controllers;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers
{
	public class InfiniteRunVictoryManager : MonoBehaviour
	{
		public Canvas FinalInfiniteCanvas;
		public RectTransform FinalInfiniteMenu;
		public MeshRenderer FinalInfiniteQuadalia;

		public SkeletonAnimation InfiniteQuadalia;
		
		// Scores
		public Text InfiniteScoreText;
	    public Text InfiniteHighScoreText;

		/// <summary>
		/// Cached by Show; Hide and the button handlers use them, so Show must have run first.
		/// </summary>
		private UIController _uiController;
		private Controllers.CharacterController _characterController;

		public void Show()
		{
			this._uiController = QuadaLia.Instance.UiController;
			this._characterController = QuadaLia.Instance.CharacterController;

		    // From any other panel the screen is left untouched, so stray or repeated calls do
		    // nothing.
		    if (this._uiController.CurrentPanel != Panels.Game && this._uiController.CurrentPanel != Panels.Tutorial) return;
			this._uiController.FirePanelOpening(Panels.Victory);

		    // Read before the comparison below, so the text shows the old best unless this run
		    // beats it.
		    var previousHighScore = ObscuredPrefs.GetInt("FreeRunScore");

			QuadaLia.Instance.InputController.CanPressPauseButton = true;
			this.InfiniteScoreText.text = QuadaLia.Instance.InfiniteRunnerController.InfiniteRunScore.ToString();
		    this.InfiniteHighScoreText.text = previousHighScore.ToString();

			this._uiController.CloseGamePanel();
			this._uiController.ShowBackgroundBlocker(false);
			this.FinalInfiniteCanvas.gameObject.SetActive(true);
			this.FinalInfiniteQuadalia.enabled = true;

			// The first animation plays once, then the second loops after it.
			this.InfiniteQuadalia.state.SetAnimation(0, "basarili1", false);
			this.InfiniteQuadalia.state.AddAnimation(0, "basarili2", true);

			this._uiController.UiAudioController.PlayFinishAudio(true);

			Assets.Dranolio.Dranolio.PanAnimation.Scale(this.FinalInfiniteMenu.gameObject, Vector3.zero, new Vector3(7f, 3.5f, 0f), 1f, LeanTweenType.easeOutQuint);
			this._uiController.HideLongJumpTexts();
			this._characterController.ResetJumpStart();

		    // Equal scores are not a new best; the score is reported, saved and shown only when
		    // strictly higher.
		    if (previousHighScore < QuadaLia.Instance.InfiniteRunnerController.InfiniteRunScore)
		    {
                GameServiceController.ReportFreeRunScore(QuadaLia.Instance.InfiniteRunnerController.InfiniteRunScore);

                ObscuredPrefs.SetInt("FreeRunScore", QuadaLia.Instance.InfiniteRunnerController.InfiniteRunScore);
                this.InfiniteHighScoreText.text = QuadaLia.Instance.InfiniteRunnerController.InfiniteRunScore.ToString();
		    }

			this._uiController.FirePanelOpened(Panels.Victory);
		}

		public void Hide(Action onComplete = null)
		{
			this._uiController.FirePanelClosing(Panels.Victory);
			this.InfiniteQuadalia.state.SetAnimation(0, "yuvarlak", false);
			this._characterController.Camera.IsCameraFollow(true);

			// FirePanelClosed is raised straight away while the 0.5 s shrink is still running;
			// HideNow and onComplete run when it ends.
			Assets.Dranolio.Dranolio.PanAnimation.Scale(this.FinalInfiniteMenu.gameObject, this.FinalInfiniteMenu.localScale, Vector3.zero, 0.5f, LeanTweenType.easeOutQuint, 0, Assets.Dranolio.Dranolio.AnimationTypes.None, () =>
			{
				this.HideNow();
				if (onComplete != null) onComplete();
			});
			this._uiController.FirePanelClosed(Panels.Victory);
		}

		public void HideNow()
		{
			this.FinalInfiniteCanvas.gameObject.SetActive(false);
			this.FinalInfiniteQuadalia.enabled = false;
		}

		public void OnRestartClicked()
		{
			QuadaLia.Instance.InfiniteRunnerController.ResetGame();
			Hide(() =>
			{
				this._uiController.HideBackgroundBlocker(PopupTarget.OverGame);
				this._uiController.OpenGamePanel();
			});
			// The ad call is made at once, not after the hide tween finishes.
			QuadaLia.Instance.AdController.ShowInterstitial();
		}

		public void OnMainMenuClicked()
		{
            QuadaLia.Instance.InfiniteRunnerController.ResetGame();
			Hide(() =>
			{
				this._uiController.MainMenuManager.Show();
			});
		}
	}
}
