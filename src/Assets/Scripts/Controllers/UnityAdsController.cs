/*
 * Implements IAdvertisement on Unity Ads. Initialize runs the SDK setup once on supported
 * platforms, using IsTestMode. Both show methods fall back to a fixed placement when given a null
 * or empty location. A shown ad mutes background audio and raises AdStarted(true); when it ends,
 * the result callback restores audio and raises AdFinished with a reward. If the placement is not
 * ready, only AdStarted(false) is raised.
 */
using System;
using UnityEngine.Advertisements;

namespace Assets.Scripts.Controllers
{
    using Assets.Scripts.Helpers;
    using Advertisement = UnityEngine.Advertisements.Advertisement;

    public class UnityAdsController : IAdvertisement
    {
        private const string UnityAdsGameID = "59370";//ANDROID
        private const string UnityAdsRewardedVideoPlacementID = "quadaLiaRewardedVideo";
		private const string UnityAdsInterstitialPlacementID = "quadaLiaInterstitial";

        /// <summary>
        /// Read only inside Initialize, so it must be set before that call to take effect.
        /// </summary>
        public bool IsTestMode { get; set; }
	    
        public void Initialize()
		{
            if (Advertisement.isSupported)
                if(!UnityAdsIsInitialized()) Advertisement.Initialize(UnityAdsGameID, IsTestMode); //Initialize IOS And Android
        }

        public bool IsInitialized()
        {
            return Advertisement.isInitialized;
        }
        
		public void ShowRewardedVideoAd(string location = null)
		{
		    // Example: ShowRewardedVideoAd() and ShowRewardedVideoAd("") both use
		    // "quadaLiaRewardedVideo"; any other string is passed through unchanged.
		    ShowAdvertisement(string.IsNullOrEmpty(location) ? UnityAdsRewardedVideoPlacementID : location);
		}

        public void ShowInterstitialAd(string location = null)
        {
            ShowAdvertisement(string.IsNullOrEmpty(location) ? UnityAdsInterstitialPlacementID : location);
        }

        private void ShowAdvertisement(string location = null)
        {
            // Readiness is checked for the placement that Show uses.
            if (AdvertisementIsReady(location))
            {
                QuadaLia.Instance.UiController.UiAudioController.SetBackgroundAudio(0.0f);
                // AdStarted fires before Advertisement.Show, so listeners learn about the ad
                // before it appears.
                FireAdStarted(true);
                
                // The callback below is the only path that restores background audio to 1.0.
                var options = new ShowOptions { resultCallback = UnityAdsController_ResultCallback };
                Advertisement.Show(location, options);
            }
            else
                FireAdStarted(false);
        }

        private bool AdvertisementIsReady(string location = null)
        {
            return Advertisement.IsReady(location);
        }


        private bool UnityAdsIsInitialized()
        {
            return Advertisement.isInitialized;            
        }
        
        private void UnityAdsController_ResultCallback(UnityEngine.Advertisements.ShowResult showResult)
        {
            QuadaLia.Instance.UiController.UiAudioController.SetBackgroundAudio(1.0f);

            // Failed and Skipped pay nothing. Every other result pays
            // Constants.AdvertisementRewardBananaCount, read when the callback runs, so it
            // reflects the latest deserialized value.
            switch (showResult)
            {
                case UnityEngine.Advertisements.ShowResult.Failed:
                case UnityEngine.Advertisements.ShowResult.Skipped:
                    FireAdFinished(false, 0);
                    break;
                default:
                    FireAdFinished(true, Constants.AdvertisementRewardBananaCount);
                    break;
            }
        }

        private void FireAdStarted(bool isSuccessful)
        {
            if (AdStarted != null)
                AdStarted(isSuccessful);
        }
        
        private void FireAdFinished(bool isSuccessful, int rewardAmount)
        {
            if (AdFinished != null)
                AdFinished(isSuccessful, rewardAmount);
        }
        
        /// <summary>
        /// Listeners get a single bool: true when an ad is being shown, false when the placement
        /// was not ready.
        /// </summary>
        public event Action<bool> AdStarted;
        /// <summary>
        /// Arguments are success and reward amount; the amount is 0 whenever success is false.
        /// </summary>
        public event Action<bool, int> AdFinished;
    }

}
