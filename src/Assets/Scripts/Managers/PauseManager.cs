/*
 * Shows and hides the pause screen over a running game or tutorial. Show freezes the character,
 * blocks its input, slides two panels in and moves the shared level selector under the pause
 * slider bar. Hide slides the panels out and, half a second later, calls HideNow, which disables
 * the canvas, unfreezes the character and reopens the game panel. The button handlers do nothing
 * while _inputBlocked is set; Hide and HideNow set it and Show clears it. Show must run before the
 * other methods, because they use the controllers it caches.
 */
using System;
using Assets.Scripts.Controllers;
using UnityEngine;
using UnityEngine.UI;
using CharacterController = Assets.Scripts.Controllers.CharacterController;

// ReSharper disable Unity.NoNullPropagation
// ReSharper disable Unity.NoNullCoalescing

namespace Assets.Scripts.Managers
{
    public class PauseManager : MonoBehaviour
    {
        public Canvas PauseCanvas;

        public RectTransform PauseSliderBar;
        public RectTransform PauseRightPanel;
        public SkeletonAnimation QuadaliaPauseAnim;
        public MeshRenderer PauseQuadalia;

        private UIController _uiController;
        private CharacterController _characterController;

        /// <summary>
        /// Set from the start of Hide until the next Show, so clicks during the slide-out or after
        /// closing are ignored.
        /// </summary>
        private bool _inputBlocked;
        
        public void Show()
        {
            // Cached here for Hide, HideNow and the handlers; before the first Show these fields
            // are still null.
            _uiController = QuadaLia.Instance.UiController;
            _characterController = QuadaLia.Instance.CharacterController;
            _inputBlocked = false;
            _uiController.IsLevelSelectorInputBlocked = false;
            
            // Opens only from the Game or Tutorial panel. Otherwise it returns, but the input
            // flags above have already been reset.
            if (_uiController.CurrentPanel != Panels.Game && _uiController.CurrentPanel != Panels.Tutorial) return;

            _uiController.FirePanelOpening(Panels.Pause);

            _uiController.UiAudioController.PlayMenuAudioClip();
            
            _uiController.ShowBackgroundBlocker(false);
            _uiController.CloseGamePanel();
            _uiController.HideBananaBar();

            PauseCanvas.gameObject.SetActive(true);
            PauseQuadalia.enabled = true;

            // A slide-in is not started while the slider bar is still tweening. Otherwise the bar
            // moves from -540 to -3 and the right panel from 540 to 160, over 0.4 s.
            if (!LeanTween.isTweening(PauseSliderBar.gameObject))
            {
                LeanTween.moveLocalX(PauseSliderBar.gameObject, -3, 0.4f).setEase(LeanTweenType.easeOutBack).setFrom(-540);
                LeanTween.moveLocalX(PauseRightPanel.gameObject, 160, 0.4f).setEase(LeanTweenType.easeOutBack).setFrom(540);
            }

            _characterController.Freeze();
            _characterController.IsInputBlocked = true;

            // Plays "normal1" once on track 0, then loops "normal2" right after it.
            QuadaliaPauseAnim.state.SetAnimation(0, "normal1", false);
            QuadaliaPauseAnim.state.AddAnimation(0, "normal2", true, 0);

            // Passing false keeps the selector's local transform, so it moves with the sliding
            // bar.
            QuadaLia.Instance.LevelSelectionController.LevelSelectorManager.transform.SetParent(PauseSliderBar, false);

            QuadaLia.Instance.LevelSelectionController.CurrentPanel = Panels.Pause;
            QuadaLia.Instance.DoAfterFixedUpdate(() => QuadaLia.Instance.LevelSelectionController.LevelSelectorManager.ScrollToLevel(QuadaLia.Instance.LevelSelectionController.LevelSelectorManager.ActiveLevelItem, 0.05f));
            
            _uiController.FirePanelOpened(Panels.Pause);
        }

        public void Hide(Action onComplete = null)
        {
            // Returns while the slider bar is tweening, such as during Show's 0.4 s slide-in.
            if (LeanTween.isTweening(PauseSliderBar.gameObject)) return;
            _inputBlocked = true;
            QuadaLia.Instance.UiController.UiAudioController.StopMenuAudioClip();
             _uiController.IsLevelSelectorInputBlocked = true;

            _uiController.FirePanelClosing(Panels.Pause);

            _characterController.IsInputBlocked = false;

            _uiController.UiAudioController.ResumeEffectAudios();

            LeanTween.moveLocalX(PauseSliderBar.gameObject, -540, 0.5f).setEase(LeanTweenType.easeInBack) ;
            LeanTween.moveLocalX(PauseRightPanel.gameObject, 540, 0.5f).setEase(LeanTweenType.easeInBack);

            // The 0.5 s delay matches the slide-out tweens, so the canvas is switched off only
            // once the panels are off screen; onComplete runs after HideNow.
            QuadaLia.Instance.DoAfterGivenTime(0.5f, () =>
            {
                HideNow();
                if (onComplete != null) onComplete();
            });
        }
        
        public void HideNow()
        {
            _inputBlocked = true;
            _uiController.IsLevelSelectorInputBlocked = true;
            _uiController.HideBackgroundBlocker(PopupTarget.OverGame, false);
            _uiController.ShowBananaBar();

            PauseCanvas.gameObject.SetActive(false);
            PauseQuadalia.enabled = false;

            _characterController.Defreeze();

            if (QuadaLia.Instance.CurrentEpisode != EpisodeTypes.InfiniteRun) QuadaLia.Instance.LevelController.SetBananaData();
            
            _uiController.FirePanelClosed(Panels.Pause);

            // Reopens the game panel only if no other panel became current while the pause screen
            // was closing.
            if (_uiController.CurrentPanel == Panels.Pause)
            {
                _uiController.OpenGamePanel();
            }
        }

        public void OnResumeClicked()
        {
            if (_inputBlocked) return;
            Hide();
        }

        public void OnMainMenuClicked()
        {
            if (_inputBlocked) return;
            // The main menu is shown only after the pause screen has fully hidden.
            Hide(() =>
            {
                _uiController.CloseGamePanel();
                QuadaLia.Instance.UiController.ShowBackgroundBlocker(false);
                _uiController.MainMenuManager.Show();
            });
        }

        public void OnMusicButtonClicked()
        {
            if (_inputBlocked) return;
            _uiController.MusicButtonPressed();
        }

        public void OnCameraButtonClicked()
        {
            if (_inputBlocked) return;
            _uiController.OpenRecordingOperationsPopUp();
        }
    }
}
