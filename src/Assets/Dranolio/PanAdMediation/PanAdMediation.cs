using System;
using System.Collections.Generic;
using Assets.Dranolio.PanAdMediation.Models;
using UnityEngine;

namespace Assets.Dranolio.PanAdMediation
{
    /// <summary>
    /// Shows an ad of the asked type through the first provider that has one, trying the providers
    /// in the order AdPrioritySettings gives for the current platform and ad type. Listeners get
    /// AdStarted once per request (with the fail reason when no ad starts) and AdFinished once per
    /// started ad.
    /// </summary>
    public class PanAdMediation : MonoBehaviour
    {
        #region Events

        public static event Action<AdStartedEventArgs> AdStarted;
        public static event Action<AdFinishedEventArgs> AdFinished;

        #endregion Events

        #region Properties

        /// <summary>
        /// Platform -> ad type -> providers, highest priority first.
        /// </summary>
        public Dictionary<Platforms, Dictionary<AdTypes, List<Providers>>> AdPrioritySettings { get; set; }

        /// <summary>
        /// When the last ad started showing; the next one may start AdvertisementCooldown minutes later.
        /// </summary>
        public DateTime LastAdShowedTime { get; set; }

        private readonly Dictionary<Providers, AdProvider> _providers = new Dictionary<Providers, AdProvider>();

        /// <summary>
        /// The request being served, null when no ad is asked for or showing.
        /// </summary>
        private AdRequest _request;

        private class AdRequest
        {
            public AdTypes AdType;
            public AdProviderSettings Location;
            public List<Providers> Providers;
            public int NextIndex;
            public AdProvider Current;
            public bool Started;
        }

        private static Platforms CurrentPlatform
        {
            get
            {
#if UNITY_IOS
                return Platforms.IOS;
#else
                return Platforms.Android;
#endif
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Creates and initializes every provider that the settings name for this platform.
        /// </summary>
        public void Initialize()
        {
            foreach (var providers in GetPlatformSettings().Values)
            {
                foreach (var provider in providers)
                {
                    GetProvider(provider);
                }
            }
        }

        public void ShowAdvertisement(AdTypes adType, AdProviderSettings location)
        {
            if (_request != null)
            {
                FireAdStarted(false, adType, location, AdFailReasons.AdIsNotCompleted);
                return;
            }

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                FireAdStarted(false, adType, location, AdFailReasons.NoInternetConnection);
                return;
            }

            if (DateTime.Now < LastAdShowedTime.AddMinutes(Assets.Scripts.Helpers.Constants.AdvertisementCooldown))
            {
                FireAdStarted(false, adType, location, AdFailReasons.CoolDownDidNotCompleted);
                return;
            }

            List<Providers> providers;
            if (!GetPlatformSettings().TryGetValue(adType, out providers) || providers == null || providers.Count == 0)
            {
                FireAdStarted(false, adType, location, AdFailReasons.NoProviderFound);
                return;
            }

            _request = new AdRequest
            {
                AdType = adType,
                Location = location,
                Providers = new List<Providers>(providers)
            };
            TryNextProvider();
        }

        #endregion Public Methods

        #region Private Methods

        private Dictionary<AdTypes, List<Providers>> GetPlatformSettings()
        {
            Dictionary<AdTypes, List<Providers>> settings;
            if (AdPrioritySettings == null || !AdPrioritySettings.TryGetValue(CurrentPlatform, out settings) || settings == null)
            {
                return new Dictionary<AdTypes, List<Providers>>();
            }
            return settings;
        }

        /// <summary>
        /// Returns the provider, creating and initializing it on first use.
        /// </summary>
        private AdProvider GetProvider(Providers provider)
        {
            AdProvider adProvider;
            if (_providers.TryGetValue(provider, out adProvider))
            {
                return adProvider;
            }

            IAdvertisement advertisement;
            switch (provider)
            {
                case Providers.UnityAds:
                    advertisement = new Assets.Scripts.Controllers.UnityAdsController();
                    break;
                case Providers.AdColony:
                    advertisement = new AdColonyController();
                    break;
                case Providers.Chartboost:
                    advertisement = new ChartboostController();
                    break;
                default:
                    return null;
            }

            adProvider = new AdProvider(provider, advertisement);
            _providers.Add(provider, adProvider);

            advertisement.AdStarted += success => ProviderAdStarted(adProvider, success);
            advertisement.AdFinished += (success, rewardAmount) => ProviderAdFinished(adProvider, success);
            advertisement.Initialize();

            return adProvider;
        }

        /// <summary>
        /// Asks the next initialized provider of the request for an ad. The provider answers through
        /// AdStarted, at once or later; a "no ad" answer comes back here for the next one.
        /// </summary>
        private void TryNextProvider()
        {
            while (_request != null && _request.NextIndex < _request.Providers.Count)
            {
                var request = _request;
                var provider = GetProvider(request.Providers[request.NextIndex++]);
                if (provider == null || !provider.Advertisement.IsInitialized())
                {
                    continue;
                }

                request.Current = provider;
                try
                {
                    if (request.AdType == AdTypes.RewardedVideo)
                    {
                        provider.Advertisement.ShowRewardedVideoAd();
                    }
                    else
                    {
                        provider.Advertisement.ShowInterstitialAd();
                    }
                }
                catch (NotSupportedException)
                {
                    // The provider does not serve this ad type.
                    if (_request == request && !request.Started)
                    {
                        request.Current = null;
                        continue;
                    }
                }
                return;
            }

            if (_request != null)
            {
                var request = _request;
                _request = null;
                FireAdStarted(false, request.AdType, request.Location, AdFailReasons.NoAdsAvailable);
            }
        }

        private void ProviderAdStarted(AdProvider provider, bool success)
        {
            if (_request == null || _request.Current != provider || _request.Started)
            {
                return;
            }

            if (!success)
            {
                _request.Current = null;
                TryNextProvider();
                return;
            }

            _request.Started = true;
            LastAdShowedTime = DateTime.Now;
            FireAdStarted(true, _request.AdType, _request.Location, default(AdFailReasons));
        }

        private void ProviderAdFinished(AdProvider provider, bool success)
        {
            if (_request == null || _request.Current != provider)
            {
                return;
            }

            // A result without a start report still means the ad was shown.
            if (!_request.Started)
            {
                ProviderAdStarted(provider, true);
                if (_request == null || _request.Current != provider)
                {
                    return;
                }
            }

            var request = _request;
            _request = null;

            if (AdFinished != null)
            {
                AdFinished(new AdFinishedEventArgs
                {
                    Success = success,
                    AdType = request.AdType,
                    Provider = provider
                });
            }
        }

        private static void FireAdStarted(bool success, AdTypes adType, AdProviderSettings location, AdFailReasons failReason)
        {
            if (AdStarted != null)
            {
                AdStarted(new AdStartedEventArgs
                {
                    Success = success,
                    AdType = adType,
                    Location = location,
                    FailReason = failReason
                });
            }
        }

        #endregion Private Methods
    }
}
