using System;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models;
using Assets.Dranolio.PanLog;
using UnityEngine;
using UnityEngine.UI;
using CharacterController = Assets.Scripts.Controllers.CharacterController;

namespace Assets.Scripts.Managers
{
    public class RateUsManager : MonoBehaviour
    {
        public RectTransform RateUsRectTransform;
        public RectTransform RateUsYesNoButtons;
        public RectTransform RateUsPositiveButtons;

        public Text RateText;
        public SkeletonAnimation RateUsVoodu;
        private int _rateTextSize;
        private CharacterController _characterController;
        private UIController _uiController;
        private const string IosAppId = "YOUR_IOS_APP_ID";
        private const string AndroidBundleId = "YOUR_ANDROID_BUNDLE_ID";
        private readonly PanLog _log = new PanLog("RateUsManager", DebugLevels.Log);
        private int _rateUsShown;

        public int RateUsShown
        {
            get
            {
                if (_rateUsShown == 0 && PlayerPrefs.HasKey("RateUsShown"))
                {
                    _rateUsShown = PlayerPrefs.GetInt("RateUsShown");
                }
                return _rateUsShown;
            }
            set
            {
                _rateUsShown = value;
                PlayerPrefs.SetInt("RateUsShown", _rateUsShown);
            }
        }

        public void Start ()
        {
            RateUsRectTransform.transform.localScale = Vector3.zero;
        }

        public void Show()
        {
            _log.Write("Open Rate US Panel RateUSShown: " + RateUsShown);
            if (RateUsShown == 1)
            {
                return;
            }

            if (RateUsShown == 2)
            {
                var lastDate = Convert.ToDateTime(PlayerPrefs.GetString("LastRateUsDate"));
                var endDate = DateTime.Now;
                var timeSpan = endDate.Subtract(lastDate);
                var dayDifference = timeSpan.Days;
                _log.Write("Not now was clicked " + (dayDifference < 3) + "days ago.");
                if (dayDifference < 2)
                {
                    return;
                }
            }

            _uiController = QuadaLia.Instance.UiController;
            _characterController = QuadaLia.Instance.CharacterController;
            _uiController.CloseGamePanel();
            _uiController.FirePanelOpening(Panels.Rate);

            LeanTween.scale(RateUsRectTransform, Vector3.one, 0.65f).setEase(LeanTweenType.easeOutBack);
            _uiController.ShowBackgroundBlocker();

            _characterController.Freeze();
            _characterController.IsInputBlocked = true;
            _uiController.CloseGamePanel();
            _uiController.UiAudioController.PlayWizardAudio();
            RateUsRectTransform.gameObject.SetActive(true);
            RateUsYesNoButtons.gameObject.SetActive(true);
            RateUsVoodu.state.SetAnimation(0, "voodu2", false);
            RateUsVoodu.state.AddAnimation(0, "voodu1", true, 2.73f);
            RateText.text = Loc.Get("WHAT_DO_YOU_THINK_ABOUT_QUADALIA");
            
            _uiController.FirePanelOpened(Panels.Rate);
        }
        public void Hide(Action onComplete = null)
        {
            _uiController.HideBackgroundBlocker(PopupTarget.OverGame, false);
            LeanTween.scale(RateUsRectTransform, Vector3.zero, 0.65f).setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
            {
                HideNow();

                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }
        public void HideNow()
        {
            _characterController.Defreeze();
            RateUsRectTransform.transform.localScale = Vector3.zero;
            _characterController.IsInputBlocked = false;
            RateUsRectTransform.gameObject.SetActive(false);
            RateUsYesNoButtons.gameObject.SetActive(false);
            RateUsPositiveButtons.gameObject.SetActive(false);
            // Only Yes shrinks the text and keeps its size to restore.
            if (_rateTextSize > 0) RateText.fontSize = _rateTextSize;
            _uiController.OpenGamePanel();
        }
        public void RateUsYesClicked()
        {
            RateText.text = Loc.WOULD_YOU_LIKE_TO_RATE_US;
            RateUsYesNoButtons.gameObject.SetActive(false);
            RateUsPositiveButtons.gameObject.SetActive(true);
            _rateTextSize = RateText.fontSize;
            RateText.fontSize = _rateTextSize * 2 / 3;
            if (RateUsFeedbackReceived != null) RateUsFeedbackReceived(FeedBackTypes.Positive);
        }
        public void OnNoClicked()
        {
            Hide();
            RateUsShown = 1;
            if (RateUsFeedbackReceived != null) RateUsFeedbackReceived(FeedBackTypes.Negative);
        }
        public void OnRateClicked()
        {
            Hide();
            try
            {
                #if UNITY_IOS
                Application.OpenURL("itms-apps://itunes.apple.com/us/app/apple-store/id" + IosAppId);
                #elif UNITY_ANDROID
                Application.OpenURL(string.Format("https://play.google.com/store/apps/details?id={0}", AndroidBundleId));
                #endif
            } catch (Exception)
            {
                Debug.LogError("Error. Please check your Android bundle id or Iphone app id fields in prefab and try again.");
            }
            RateUsShown = 1;
            if (RateUsFeedbackReceived != null) RateUsFeedbackReceived(FeedBackTypes.Rated);
        }
        public void OnNotNowClicked()
        {
            Hide();
            PlayerPrefs.SetString("LastRateUsDate", DateTime.Now.ToString());
            _log.Write("RateUsShown: 2");
            RateUsShown = 2;
        }
        public void OnNeverShowClicked()
        {
            Hide();
            RateUsShown = 1;
            _log.Write("RateUsShown: 1");
        }

        public static event Action<FeedBackTypes> RateUsFeedbackReceived;
    }
}
