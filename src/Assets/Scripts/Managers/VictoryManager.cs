/*
 * Shows the end-of-level screen with the fail count, score and high score, and routes its buttons
 * to the next level, a restart, the recorded replay or the main menu. Show fires the panel-opening
 * event at once, then after a 0.75 second delay fills the texts, picks the success or failure
 * animation and audio, scales the menu in and submits the longest jump. Hide scales the menu back
 * to zero and deactivates the canvas when that ends.
 */
using Assets.Dranolio.Dranolio;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models;
using UnityEngine;
using UnityEngine.UI;
using CharacterController = Assets.Scripts.Controllers.CharacterController;

namespace Assets.Scripts.Managers
{
    public class VictoryManager : MonoBehaviour
    {
        public Canvas FinalCanvas;
        public RectTransform FinalMenu;
        public Text ScoreText;
        public Text DeadCountText;
        public Text HighScoreText;
        public SkeletonAnimation QuadaliaVictoryAnim;
        public MeshRenderer FinalQuadalia;
        private UIController _uiController;
        private CharacterController _characterController;
        /// <summary>
        /// Incremented once for each Show that passes the panel check, before the delayed display
        /// runs.
        /// </summary>
        public int VictoryCounter;

        public void Start()
        {
            FinalMenu.transform.localScale = Vector3.zero;
        }

        public void Show()
        {
            _uiController = QuadaLia.Instance.UiController;
            _characterController = QuadaLia.Instance.CharacterController;
            var levelController = QuadaLia.Instance.LevelController;
            // Calls made from any panel other than the game or tutorial return at once, leaving
            // VictoryCounter and the panel events untouched.
            if (_uiController.CurrentPanel != Panels.InGame && _uiController.CurrentPanel != Panels.Tutorial)
            {
                return;
            }
            _uiController.FirePanelOpening(Panels.Victory);
            VictoryCounter++;
            QuadaLia.Instance.InputController.CanPressPauseButton = true;
            // The texts are filled inside the delayed callback, so they show the level
            // controller's values as they are 0.75 seconds after Show, not at the moment of the
            // call.
            QuadaLia.Instance.DoAfterGivenTime(0.75f, () =>
            {
                DeadCountText.text = levelController.FailCount.ToString();
                ScoreText.text = levelController.CurrentScore.ToString();
                HighScoreText.text = levelController.CurrentHighScore.ToString();
                _uiController.CloseGamePanel();
                _uiController.ShowBackgroundBlocker();
                FinalCanvas.gameObject.SetActive(true);
                FinalQuadalia.enabled = true;

                // Five or fewer fails choose the basarili pair and success audio; for example 5
                // fails plays basarili1 and then loops basarili2, while 6 fails plays the
                // basarisiz pair with failure audio.
                if (levelController.FailCount <= 5)
                {
                    QuadaliaVictoryAnim.state.SetAnimation(0, "basarili1", false);
                    QuadaliaVictoryAnim.state.AddAnimation(0, "basarili2", true, 0);
                    _uiController.UiAudioController.PlayFinishAudio(true);
                }
                else
                {
                    QuadaliaVictoryAnim.state.SetAnimation(0, "basarisiz1", false);
                    QuadaliaVictoryAnim.state.AddAnimation(0, "basarisiz2", true, 0);
                    _uiController.UiAudioController.PlayFinishAudio(false);
                }
                if (QuadaLia.Instance.MaxAchievedLevel == Level.WorldFour)
                {
                    OneSignalController.RegisterForPushNotifications();
                }
                
                // The menu grows from zero to a 7 by 3.5 scale over one second.
                PanAnimation.Scale(FinalMenu.gameObject, Vector3.zero, new Vector3(7f, 3.5f), 1, LeanTweenType.easeOutQuint);
                _uiController.FirePanelOpened(Panels.Victory);
                _uiController.HideLongJumpTexts();
                SubmitLongestJump();
            });
        }

        public void Hide(System.Action onComplete = null)
        {
            _uiController.FirePanelClosing(Panels.Victory);
            QuadaliaVictoryAnim.state.SetAnimation(0, "yuvarlak", false);
            _characterController.Camera.IsCameraFollow(true);
            PanAnimation.Scale(FinalMenu.gameObject, FinalMenu.localScale, Vector3.zero, 0.5f, LeanTweenType.easeOutQuint, 0f, AnimationTypes.None, () =>
            {
                HideNow();
                if (onComplete != null)
                {
                    // The caller's callback runs a further 0.5 seconds after the shrink ends and
                    // the canvas is off, about one second after Hide was called.
                    QuadaLia.Instance.DoAfterGivenTime(0.5f, onComplete);
                }
            });
            _uiController.FirePanelClosed(Panels.Victory);
        }

        public void HideNow()
        {
            FinalCanvas.gameObject.SetActive(false);
            FinalQuadalia.enabled = false;
        }

        public void OnMainMenuClicked()
        {
            Hide();
            // Hide gets no callback here, so the main menu appears 0.1 seconds after Hide starts,
            // while the 0.5 second shrink is still running.
            QuadaLia.Instance.DoAfterGivenTime(0.1f, () => _uiController.MainMenuManager.Show());
        }

        public void OnNextClicked()
        {
            // Moving on waits for the video ad to end; VideoAdEnd removes itself as its first
            // step, so each subscription handles a single ad end.
            QuadaLia.Instance.VideoAdController.VideoAdEnd += VideoAdEnd;
            QuadaLia.Instance.VideoAdController.ShowVideoAd();
        }

        void VideoAdEnd()
        {
            QuadaLia.Instance.VideoAdController.VideoAdEnd -= VideoAdEnd;
            Hide();
            _uiController.OpenGamePanel();
            QuadaLia.Instance.LevelController.NextLevel();
            _uiController.UiAudioController.PlayButtonAudio();
        }

        public void OnRestartClicked()
        {
            Hide();
            _uiController.OpenGamePanel();
            QuadaLia.Instance.LevelController.ReplayLevel();
            _uiController.UiAudioController.PlayButtonAudio();
        }

        public void OnReplayClicked()
        {
            _uiController.PlayRecord();
        }

        void SubmitLongestJump()
        {
            // The jump score is rounded to the nearest int, so 12.6 becomes 13, and only positive
            // results are reported; the stored maximum is then set to -1 whether or not it was
            // sent.
            int currentJumpScore = Mathf.RoundToInt(QuadaLia.Instance.UiController.MaxJumpScore);
            if (currentJumpScore > 0)
            {
                GameServiceController.ReportLongestJump(Mathf.FloorToInt(currentJumpScore));
            }
            QuadaLia.Instance.UiController.MaxJumpScore = -1f;
        }
    }
}
