/*
 * Runs the main menu panel: Show and Hide tween its board and buttons in and out, and each button
 * handler hides the menu before opening the chosen screen. A free banana reward depends on server
 * time. A click asks QuadaLia for the server time, and a one-shot handler grants the reward if
 * enough time has passed since the stored claim. A coroutine counts down to the next claim on the
 * button text. The last claim time is saved in ObscuredPrefs and reloaded whenever the menu is
 * enabled.
 */
using System;
using System.Collections;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers;
using Assets.Scripts.Models;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers.MainMenu
{
    public class MainMenuManager : MonoBehaviour
    {
        #region Events

        public static event Action FreeBananaReceived;

        #endregion

        #region Public Fields

        public Canvas MainMenuCanvas;
        public Transform MainMenuBoard;
        public Transform FacebookLoginButton;
        public RectTransform StoreButton;
        public RectTransform WardrobeButton;
        public Button FreeBananaButton;
        public RectTransform FreeBananaFinger;
        public Text FreeBananaText;
        public Text FreeBananaRewardText;

        #endregion

        #region Private Fields

        private DateTime _lastFreeBanana;
        /// <summary>
        /// Client clock minus server time at the last claim. The countdown subtracts it so that it
        /// runs on server time. It is zero until a claim happens in this session.
        /// </summary>
        private TimeSpan _deltaServerClientTime;

        #endregion

        #region Unity Events

        public void OnEnable()
        {
            // With no stored key, _lastFreeBanana stays at DateTime's default, far in the past, so
            // the countdown shows the reward as ready.
            if (ObscuredPrefs.HasKey("LastFreeBanana"))
            {
                _lastFreeBanana = Convert.ToDateTime(ObscuredPrefs.GetString("LastFreeBanana"));
            }

            StoreButton.gameObject.SetActive(true);
            WardrobeButton.gameObject.SetActive(false);

            // Started by name because StopCoroutine(string) only stops coroutines that were
            // started with a string.
            StartCoroutine("UpdateFreeBananaTime");
        }

        public void OnDisable()
        {
            StopCoroutine("UpdateFreeBananaTime");
        }

        #endregion

        #region Public Methods

        public void Show()
        {
            var ui = QuadaLia.Instance.UiController;
            var cc = QuadaLia.Instance.CharacterController;
            
            // FirePanelOpening is raised before any change and FirePanelOpened at the very end, so
            // together they bracket the panel's setup.
            ui.FirePanelOpening(Panels.Welcome);
            MainMenuCanvas.gameObject.SetActive(true);

            LeanTween.moveLocalX(FreeBananaButton.gameObject, 12f, .5f).setEase(LeanTweenType.easeOutExpo);
            
            LeanTween.move(FacebookLoginButton.GetComponent<RectTransform>(),
                new Vector3(0f, -245f, 0f), .7f).setEase(LeanTweenType.easeOutExpo);
            LeanTween.move(MainMenuBoard.GetComponent<RectTransform>(), new Vector3(0f, -607f, 0f), 0.7f)
                .setEase(LeanTweenType.easeOutExpo);

            if (cc.Camera != null) cc.Camera.FollowModeOn();
            cc.First = true;
            cc.RestartPlayer(false);
            cc.IsInputBlocked = true;
            ui.UiAudioController.PlayButtonAudio();
            // The banana bar appears only once MaxAchievedLevel is above 2.
            if (QuadaLia.Instance.MaxAchievedLevel > 2)
            {
                ui.ShowBananaBar();
            }

            ui.FirePanelOpened(Panels.Welcome);
            QuadaLia.Instance.UiController.UiAudioController.PlayMenuAudioClip();
        }

        public void Hide(bool hideBananaBar = false, Action onComplete = null)
        {
            // The canvas is deactivated only when the 0.7 s board tween ends, but onComplete runs
            // after 0.3 s, so the next screen opens while the menu is still sliding out.
            LeanTween.move(MainMenuBoard.GetComponent<RectTransform>(), new Vector3(0f, 320f, 0f), 0.7f)
                .setEase(LeanTweenType.easeOutExpo).setOnComplete(HideNow);
            LeanTween.move(FreeBananaButton.GetComponent<RectTransform>(),
                new Vector3(-470, 0f, 0f), 0.5f).setEase(LeanTweenType.easeOutExpo);
            LeanTween.move(FacebookLoginButton.GetComponent<RectTransform>(),
                new Vector3(0f, -464f, 0f), .7f).setEase(LeanTweenType.easeOutExpo);
            if (hideBananaBar) QuadaLia.Instance.UiController.HideBananaBar();
            if (onComplete != null) QuadaLia.Instance.DoAfterGivenTime(.3f, onComplete);
        }

        public void HideNow()
        {
            MainMenuCanvas.gameObject.SetActive(false);
        }

        public void OnPlayClicked()
        {
            Hide(true, () =>
            {
               QuadaLia.Instance.UiController.LevelSelectManager.Show();
            });
        }
        public void OnStoreClicked()
        {
            Hide(onComplete: () =>
            {
                QuadaLia.Instance.UiController.OpenStore();
            });
            
        }
        public void OnWardrobeClicked()
        {
            Hide(onComplete: () =>
            {
                QuadaLia.Instance.UiController.WardrobeManager.Show(true, CostumeTypes.NORMAL);
            });
        }
        public void OnStoryClicked()
        {
            IntroController.Play();
        }
        public void OnRankingClicked()
        {
            GameServiceController.ShowLeaderboard();
        }

        public void OnFreeBananaClicked()
        {
            // An offline click only shows an error, and the button stays usable.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.ERROR, Loc.Error_InternetConnection,
                    QuadaliaGeneralInformationSubTypes.InternetConnectionError);
            }
            else
            {
                // Subscribes before starting the request so the handler is in place when the reply
                // arrives. The button stays disabled until the handler answers.
                QuadaLia.ServerTimeReceived += QuadaLia_ServerTimeReceived;
                StartCoroutine(QuadaLia.Instance.GetServerTime());
                FreeBananaButton.interactable = false;
                FreeBananaFinger.gameObject.SetActive(false);
            }
        }

        #endregion

        #region Private & Protected Methods

        private IEnumerator UpdateFreeBananaTime()
        {
            // Time since the last claim, measured on the server's clock. Zero or less means the
            // reward is ready at once, with the finger hint bouncing between y -90 and -60.
            var timeDiff = DateTime.UtcNow.Subtract(_lastFreeBanana) - _deltaServerClientTime;
            if (timeDiff.TotalSeconds <= 0)
            {
                FreeBananaText.text = Loc.FREE_BANANAS;
                FreeBananaButton.interactable = true;
                FreeBananaFinger.gameObject.SetActive(true);
                LeanTween.moveLocalY(FreeBananaFinger.gameObject, -60f, .5f).setFrom(-90).setLoopPingPong();
                yield break;
            }

            // Counts down from 60 minutes: 15 min 20 s after a claim, the text shows 44:40. A gap
            // of more than 60 minutes makes timeLeft negative, so the loop is skipped.
            var timeLeft = TimeSpan.FromMinutes(60) - timeDiff;
            while (timeLeft.TotalSeconds > 0)
            {
                FreeBananaText.text = string.Format("{0:00}:{1:00}", timeLeft.Minutes, timeLeft.Seconds);

                // Each tick also cancels the finger tween and disables the button, so no claim can
                // be made during the countdown.
                yield return new WaitForSeconds(1f);
                LeanTween.cancel(FreeBananaFinger.gameObject);
                FreeBananaFinger.gameObject.SetActive(false);
                FreeBananaButton.interactable = false;
                timeLeft = timeLeft.Subtract(TimeSpan.FromSeconds(1));
            }

            FreeBananaText.text = Loc.FREE_BANANAS;
            FreeBananaButton.interactable = true;
            FreeBananaFinger.gameObject.SetActive(true);
            LeanTween.moveLocalY(FreeBananaFinger.gameObject, -60f, .5f).setFrom(-90).setLoopPingPong();
        }

        private void QuadaLia_ServerTimeReceived(DateTime result)
        {
            // Unsubscribes first, so each click's request is handled only once.
            QuadaLia.ServerTimeReceived -= QuadaLia_ServerTimeReceived;
            var diff = result.Subtract(_lastFreeBanana);
            // Checks only the Days, Hours and Minutes components. A gap of 1 h 5 min passes
            // through Hours, while 40 min passes only if FreeBananaWaitTime is below 40.
            if (diff.Days > 0 || diff.Hours > 0 || diff.Minutes > Constants.FreeBananaWaitTime)
            {
                QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.Success,
                    string.Format(Loc.Earned_Banana, Constants.FreeBananaReward),
                    QuadaliaGeneralInformationSubTypes.BananaEarned);
                QuadaLia.Instance.CharacterController.CollectBanana(Constants.FreeBananaReward, false);

                if (FreeBananaReceived != null) FreeBananaReceived();

                _lastFreeBanana = result;
                // Stored so that UpdateFreeBananaTime, restarted below, measures from the server's
                // claim time.
                _deltaServerClientTime = DateTime.UtcNow.Subtract(result);
                ObscuredPrefs.SetString("LastFreeBanana", result.ToString());
                OneSignalController.SchedulePushNotification(string.Format("{0} free bananas are ready to pick up!",
                    Constants.FreeBananaReward), TimeSpan.FromMinutes(Constants.FreeBananaWaitTime));
                StopCoroutine("UpdateFreeBananaTime");
                StartCoroutine("UpdateFreeBananaTime");
            }
            else
            {
                // Too early: only the button is re-enabled, and the finger hint stays hidden.
                FreeBananaButton.interactable = true;
            }
        }

        #endregion
    }
}
