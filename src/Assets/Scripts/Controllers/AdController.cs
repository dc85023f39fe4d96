/*
 * Wraps the ad mediation component. It initializes the component once and throttles interstitial
 * requests. It reacts to start and finish events by muting and restoring background audio,
 * rewarding bananas for completed rewarded videos, and explaining with popups why a rewarded video
 * could not start. A show request made before initialization triggers Initialize and is replayed
 * two seconds later.
 */
using System;
using Assets.Dranolio.PanAdMediation;
using Assets.Dranolio.PanAdMediation.Models;
using Assets.Dranolio.PanLog;
using Assets.Scripts.Advertisement;
using Assets.Scripts.Helpers;
using UnityEngine;

namespace Assets.Scripts.Controllers
{
    public class AdController : MonoBehaviour
    {
        private readonly PanLog _log = new PanLog("AdController", DebugLevels.Log);
        private int _interstitialRequestCount;
        /// <summary>
        /// Cleared by a no-ads failure and reset by any successfully started ad, so the short
        /// 3-second retry is offered once per run of failures and later failures wait 10 seconds.
        /// </summary>
        private bool _isFirstNoAdsRemainingError = true;
        public bool IsInitialized;
        public PanAdMediation PanAdMediation;

        public void Initialize()
        {
            // Guarded so the event handlers are subscribed only once; a second subscription would
            // run each handler twice per ad.
            if (IsInitialized)
                return;

            _log.Write("Initializing...");

            PanAdMediation.AdPrioritySettings = Constants.AdvertisementPriorities;

            PanAdMediation.Initialize();

            PanAdMediation.AdStarted += PanAdMediationAdStarted;

            PanAdMediation.AdFinished += PanAdMediationAdFinished;

            IsInitialized = true;
        }

        public void ShowInterstitial()
        {
            if (QuadaLia.Instance.IsPaidUser)
                return;

            // Paid users are never counted. With a start limit of 3 and a frequency of 2, requests
            // 1 and 2 return early, request 3 is skipped as odd, and request 4 and every later
            // even count show an interstitial.
            _interstitialRequestCount++;
            if (_interstitialRequestCount < Constants.InterstitialStartLimit)
                return;

            if (_interstitialRequestCount % Constants.InterstitialFrequency == 0)
            {
                ShowAdvertisement(AdTypes.Interstitial, AdProviderSettings.ZoneInsFreeRun);
            }
        }

        public void ShowAdvertisement(AdTypes targetAdType, AdProviderSettings location)
        {
            _log.Write("ShowAdvertisement -> " + targetAdType + ", Location: " + location);

            if (IsInitialized)
            {
                PanAdMediation.ShowAdvertisement(targetAdType, location);
            }
            else
            {
                // The request is replayed after two seconds without checking initialization again.
                Initialize();

                QuadaLia.Instance.DoAfterGivenTime(2f, () =>
                {
                    PanAdMediation.ShowAdvertisement(targetAdType, location);
                });
            }
        }

        private void PanAdMediationAdFinished(AdFinishedEventArgs adFinishedEventArgs)
        {
            // Audio is restored for every finished ad, whatever its success or type. Only a
            // successful rewarded video pays out: bananas are credited at once, and the popup
            // follows half a second later.
            _log.Write("Enabling Background Audio");
            QuadaLia.Instance.UiController.UiAudioController.SetBackgroundAudio(1f);

            if (adFinishedEventArgs.Success && adFinishedEventArgs.AdType == AdTypes.RewardedVideo)
            {
                QuadaLia.Instance.DoAfterGivenTime(0.5f, () =>
                {
                    QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.Success,
                    string.Format(Loc.Earned_Banana, Constants.AdvertisementRewardBananaCount),
                    QuadaliaGeneralInformationSubTypes.BananaEarned);
                });

                QuadaLia.Instance.CharacterController.CollectBanana(Constants.AdvertisementRewardBananaCount, true);
            }
        }

        private void PanAdMediationAdStarted(AdStartedEventArgs adStartedEventArgs)
        {
            if (adStartedEventArgs.Success)
            {
                _log.Write("Ad started successfully -> Disabling Background Audio");
                _isFirstNoAdsRemainingError = true;
                QuadaLia.Instance.UiController.UiAudioController.SetBackgroundAudio(0f);
            }
            else
            {
                _log.Write("Ad COULD NOT be STARTED");
                // Failures of other ad types are only logged. The popups below are for rewarded
                // videos.
                if (adStartedEventArgs.AdType != AdTypes.RewardedVideo)
                    return;

                switch (adStartedEventArgs.FailReason)
                {
                    case AdFailReasons.NoProviderFound:
                    case AdFailReasons.NoAdsAvailable:
                        int cooldown = 10;
                        if (_isFirstNoAdsRemainingError)
                        {
                            cooldown = 3;
                            _isFirstNoAdsRemainingError = false;
                        }

                        // The cooldown captured here reaches the popup once it opens and starts
                        // its countdown.
                        QuadaLia.Instance.DoAfterGivenTime(1f, () =>
                        {
                            QuadaLia.Instance.UiController.OpenQuadaLiaPopUp(QuadaLiaInformationPopUpTypes.NoAdsRemainingPopup, () =>
                            {
                                QuadaLia.Instance.UiController.NoAdsRemainingPopup.GetComponent<Window_Popup_NoAdsRemaining>().SetNoAdsRemainingPopUp(adStartedEventArgs.Location, cooldown);
                            }, false);
                        });
                        break;

                    case AdFailReasons.CoolDownDidNotCompleted:
                        // Remaining wait is the last ad time plus the cooldown in minutes, minus
                        // now. For example, last ad at 10:00, a 5 minute cooldown and now 10:03:20
                        // give 01:40.
                        TimeSpan cooldownSpan =
                            PanAdMediation.LastAdShowedTime.AddMinutes(Constants.AdvertisementCooldown)
                                .Subtract(DateTime.Now);

                        QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.ERROR,
                            string.Format(Loc.Ad_CooldownError,
                                string.Format("{0:00}:{1:00}", cooldownSpan.Minutes, cooldownSpan.Seconds)),
                            QuadaliaGeneralInformationSubTypes.Time);

                        break;

                    case AdFailReasons.NoInternetConnection:
                        QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.ERROR,
                            Loc.Error_InternetConnection,
                            QuadaliaGeneralInformationSubTypes.InternetConnectionError);
                        break;

                    case AdFailReasons.AdIsNotCompleted:
                        break;

                    default:
                        break;
                }


            }
        }
    }
}
