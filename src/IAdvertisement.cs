/*
 * Declares an ad service contract: initialization, rewarded and interstitial ads, and start and
 * finish events.
 */
using System;

public interface IAdvertisement
{
    void Initialize();
    void ShowRewardedVideoAd(string location = null);
    void ShowInterstitialAd(string location = null);
    bool IsInitialized();
    event Action<bool> AdStarted;
    event Action<bool, int> AdFinished;
    bool IsTestMode { get; set; }
}
