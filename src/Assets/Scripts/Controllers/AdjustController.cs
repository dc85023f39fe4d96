/*
 * Tracks install attribution and gameplay milestones through the Adjust SDK. Start registers this
 * controller on QuadaLia.Instance and starts Adjust with an attribution callback. That callback
 * turns the reported tracker, campaign, ad group and creative into AdjustReferId, AdjustSubReferId
 * and IsOrganic. Each episode start re-subscribes handlers to the level, store and ad controllers
 * on QuadaLia.Instance. Each handler looks up its token in EventTokens and sends an AdjustEvent.
 * OnDisable drops those handlers along with the episode subscription.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Assets.Dranolio.PanInAppBilling.Models;
using Assets.Dranolio.PanLog;
using com.adjust.sdk;

namespace Assets.Scripts.Controllers
{
    public class AdjustController : MonoBehaviour
    {
        /// <summary>
        /// Passed to AdjustConfig together with the app token when Start runs, so it must be set
        /// before then.
        /// </summary>
        public AdjustEnvironment Environment;
        /// <summary>
        /// Set by AdjustAttributionChangedDelegate to the text before the first ':' of the tracker
        /// name, followed by "_campaign" when a campaign is reported.
        /// </summary>
        public string AdjustReferId { get; set; }
        /// <summary>
        /// Set to "adgroup_creative" by the attribution callback, or empty when neither is
        /// reported.
        /// </summary>
        public string AdjustSubReferId { get; set; }
        public string AdjustFacebookBookmarkSource { get; set; }

        public string AdjustOrganicRefId;
        public string AdjustFacebookOrganicRefId;
        public string AdjustOrganicMobileRefId;
        public string AdjustOrganicMobileFacebookRefId;

        public string AdjustOrganicName;
        public string AdjustFacebookInstallsName;

        /// <summary>
        /// Stays false until the attribution callback runs. It becomes true when no tracker name
        /// was reported or the tracker equals AdjustOrganicName.
        /// </summary>
        public bool IsOrganic;

        private readonly PanLog _log;

        /// <summary>
        /// Unity applies serialized inspector values to the public fields after construction, so
        /// the values set here act as defaults.
        /// </summary>
        public AdjustController()
        {
            AdjustOrganicRefId = "0";
            AdjustFacebookOrganicRefId = "1";
            AdjustOrganicMobileRefId = "2";
            AdjustOrganicMobileFacebookRefId = "3";

            AdjustOrganicName = "Organic";
            AdjustFacebookInstallsName = "Facebook Installs";

            _log = new PanLog("AdjustController", DebugLevels.Error);

            // Holds a token for each of the six AdjustEventTypes values. The handlers index this
            // dictionary directly, so any new event type needs an entry here or its lookup throws
            // KeyNotFoundException.
            EventTokens = new Dictionary<AdjustEventTypes, string>
            {
                {AdjustEventTypes.AdWatched, "YOUR_ADJUST_AD_WATCHED_TOKEN"},
                {AdjustEventTypes.E1Completed, "YOUR_ADJUST_E1_COMPLETED_TOKEN"},
                {AdjustEventTypes.E2Completed, "YOUR_ADJUST_E2_COMPLETED_TOKEN"},
                {AdjustEventTypes.E3Completed, "YOUR_ADJUST_E3_COMPLETED_TOKEN"},
                {AdjustEventTypes.TutorialCompleted, "YOUR_ADJUST_TUTORIAL_COMPLETED_TOKEN"},
                {AdjustEventTypes.PaymentCompleted, "YOUR_ADJUST_PAYMENT_COMPLETED_TOKEN"},
            };
        }

        public Dictionary<AdjustEventTypes, string> EventTokens;

        public enum AdjustEventTypes
        {
            AdWatched,
            E1Completed,
            E2Completed,
            E3Completed,
            TutorialCompleted,
            PaymentCompleted
        }

        private void Start()
        {
            _log.Write("Adjust -> Starting...", string.Empty);

            // Registers itself with QuadaLia before starting Adjust so other code can reach the
            // controller.
            QuadaLia.Instance.AdjustController = this;

            string appToken = string.Empty;

            appToken = "YOUR_ADJUST_APP_TOKEN";

            var adjustConfig = new AdjustConfig(appToken, Environment);
            // Adjust calls this delegate when the install's attribution becomes known or changes.
            adjustConfig.setAttributionChangedDelegate(AdjustAttributionChangedDelegate, "Adjust");
            Adjust.start(adjustConfig);
            _log.Write("Adjust -> Starting...", string.Empty);
        }

        private void OnEnable()
        {
            // Listeners for ads, payments and levels are added only once an episode starts,
            // because those controllers are reached through QuadaLia.Instance.
            QuadaLia.Instance.EpisodeStarted += Instance_EpisodeStarted;
        }

        private void Instance_EpisodeStarted()
        {
            AddAdjustEventListeners();
        }

        /// <summary>
        /// Removing a handler that was never added does nothing, so this is harmless when no
        /// episode has started.
        /// </summary>
        private void OnDisable()
        {
            RemoveAdjustEventListeners();
            QuadaLia.Instance.EpisodeStarted -= Instance_EpisodeStarted;
        }

        public void AddAdjustEventListeners()
        {
            // Every episode start adds them, so the ones added at the last start are removed first.
            RemoveAdjustEventListeners();
            QuadaLia.Instance.LevelController.MaxAchievedLevelChanged += MaxAchievedLevelChanged;
            QuadaLia.Instance.StoreController.PaymentCompleted += PaymentCompleted;
            QuadaLia.Instance.AdController.AdFinished += UnityAdsController_AdFinished;
        }

        public void RemoveAdjustEventListeners()
        {
            QuadaLia.Instance.StoreController.PaymentCompleted -= PaymentCompleted;
            QuadaLia.Instance.AdController.AdFinished -= UnityAdsController_AdFinished;
            QuadaLia.Instance.LevelController.MaxAchievedLevelChanged -= MaxAchievedLevelChanged;
        }

        /// <summary>
        /// Reported fields that are null are first replaced by "na", which later checks treat as
        /// missing. Example: tracker "Net:x", campaign "Spring", no ad group and creative "c1" give
        /// AdjustReferId "Net_Spring" and AdjustSubReferId "na_c1".
        /// </summary>
        public void AdjustAttributionChangedDelegate(AdjustAttribution adjustAttribution)
        {
            string tracker = "na";
            string adgroup = "na";
            string creative = "na";
            string campaign = "na";

            if (adjustAttribution.trackerName != null)
                tracker = adjustAttribution.trackerName;

            if (adjustAttribution.campaign != null)
                campaign = adjustAttribution.campaign;

            if (adjustAttribution.adgroup != null)
                adgroup = adjustAttribution.adgroup;

            if (adjustAttribution.creative != null)
                creative = adjustAttribution.creative;

            // A missing tracker name counts as organic, so IsOrganic below becomes true.
            if (tracker.Equals("na"))
            {
                tracker = AdjustOrganicName;
            }

            IsOrganic = tracker == AdjustOrganicName;

            AdjustReferId = SplitRefererId(tracker);

            if (!campaign.Equals("na"))
                AdjustReferId += string.Format("_{0}", campaign);

            // Only when both are missing is the sub id empty; with just one of them present, the
            // other shows as "na".
            if (adgroup.Equals("na") && creative.Equals("na"))
            {
                AdjustSubReferId = string.Empty;
            }
            else
            {
                AdjustSubReferId = string.Format("{0}_{1}", adgroup, creative);
            }
        }

        /// <summary>
        /// Returns the text before the first ':', or the whole string when there is no colon. Split
        /// always returns at least one element, so the loop only ever reads the first one. Example:
        /// "Net:abc" gives "Net".
        /// </summary>
        private string SplitRefererId(string refIdToSplit)
        {
            string lastStr = refIdToSplit;
            char[] splitter = { ':' };
            string[] result = lastStr.Split(splitter);
            foreach (string s in result)
            {
                _log.Warning("Splited String --> " + s, string.Empty);
                lastStr = s;
                break;
            }
            return lastStr;
        }

        /// <summary>
        /// Sends AdWatched for every finished ad, whatever isSuccessful and rewardAmount are.
        /// </summary>
        private void UnityAdsController_AdFinished(bool isSuccessful, int rewardAmount)
        {
            AdjustEvent adjustEvent = new AdjustEvent(EventTokens[AdjustEventTypes.AdWatched]);
            Adjust.trackEvent(adjustEvent);
        }

        private void PaymentCompleted(StoreController.PaymentResult result, string itemId, PaymentCompletedEventArgs paymentCompletedEventArgs)
        {
            // Only successful payments are tracked, and they carry revenue and currency.
            if (result == StoreController.PaymentResult.Success)
            {
                AdjustEvent adjustEvent = new AdjustEvent(EventTokens[AdjustEventTypes.PaymentCompleted]);
                // The price is formatted and parsed with the invariant culture, so the decimal
                // separator does not depend on the device locale. Example: 0.99 becomes "0.99" and
                // then 0.99 again.
                adjustEvent.setRevenue(Convert.ToDouble(paymentCompletedEventArgs.Price.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture), paymentCompletedEventArgs.Currency);
                Adjust.trackEvent(adjustEvent);
            }
        }

        /// <summary>
        /// Called with the new maximum level. Level 8 in episode 1 sends TutorialCompleted, and
        /// level 1 in episodes 2 and 3 sends E1Completed and E2Completed. Level 15 in episode 3
        /// sends E3Completed. Any other level and episode pair sends nothing.
        /// </summary>
        private void MaxAchievedLevelChanged(int level)
        {
            if (level == 8 && QuadaLia.Instance.LevelController.Episode == 1)
            {
                AdjustEvent adjustEvent = new AdjustEvent(EventTokens[AdjustEventTypes.TutorialCompleted]);
                Adjust.trackEvent(adjustEvent);
            }
            else if (level == 1 && QuadaLia.Instance.LevelController.Episode == 2)
            {
                AdjustEvent adjustEvent = new AdjustEvent(EventTokens[AdjustEventTypes.E1Completed]);
                Adjust.trackEvent(adjustEvent);
            }
            else if (level == 1 && QuadaLia.Instance.LevelController.Episode == 3)
            {
                AdjustEvent adjustEvent = new AdjustEvent(EventTokens[AdjustEventTypes.E2Completed]);
                Adjust.trackEvent(adjustEvent);
            }
            else if (level == 15 && QuadaLia.Instance.LevelController.Episode == 3)
            {
                AdjustEvent adjustEvent = new AdjustEvent(EventTokens[AdjustEventTypes.E3Completed]);
                Adjust.trackEvent(adjustEvent);
            }
        }
    }
}
