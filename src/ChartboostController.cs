using Assets.Scripts.Helpers;
using ChartboostSDK;
using UnityEngine;

public class ChartboostController : IAdvertisement
{
	private bool _isInstantiated;	
	
	public event System.Action<bool> AdStarted;
	public event System.Action<bool,int> AdFinished;

	public bool IsTestMode { get; set; }

	#region IAdvertisement methods
	/// <summary>
	/// Initialize Chartboost.
	/// </summary>
	public void Initialize()
	{		
		Assets.Scripts.QuadaLia.Instance.Chartboost.SetActive (true);
		
		//Cache the rewarded video
		Chartboost.cacheRewardedVideo (CBLocation.MainMenu);		
		
		//Listen for rewarded video results
		Chartboost.didCompleteRewardedVideo += RewardedVideoSuccess;
		// Closing and dismissing both count as failure; after a completed video a later close may
		// also fire AdFinished(false, 0).
		Chartboost.didCloseRewardedVideo += RewardedVideoFail;
		Chartboost.didDismissRewardedVideo += RewardedVideoFail;
		Chartboost.didCacheRewardedVideo += ChartboostOnDidCacheRewardedVideo;

		_isInstantiated = true;
	}

	/// <summary>
	/// Caches the ad.
	/// </summary>
	/// <param name="cbLocation">Cb location.</param>
	private void ChartboostOnDidCacheRewardedVideo(CBLocation cbLocation)
	{
	}

	/// <summary>
	/// Internals the refresh ad.
	/// </summary>
	/// <param name="cbLocation">Cb location.</param>
	private void ChartboostOnDidClickRewardedVideo(CBLocation cbLocation)
	{
		// Sets game time back to normal speed after a click.
		Time.timeScale = 1;
	}
	
	/// <summary>
	/// Shows the ad.
	/// </summary>
	public void ShowRewardedVideoAd(string location = null)
	{
		// Only the MainMenu location is cached and shown, whatever location is passed in.
		if (Chartboost.hasRewardedVideo ( CBLocation.MainMenu ))
        {           
            // AdStarted(true) fires before the video is shown, unlike the AdColony path, which
            // waits for the SDK's start callback.
            if (AdStarted != null)
            {
                AdStarted(true);
            }

            Chartboost.showRewardedVideo(CBLocation.MainMenu);
			Assets.Scripts.QuadaLia.Instance.UiController.UiAudioController.SetBackgroundAudio (0);
        }
        else
        {
			// If no video is ready, a new one is cached for the next try and listeners are told
			// the ad did not start.
			Chartboost.cacheRewardedVideo (CBLocation.MainMenu);
			if (AdStarted != null) 
			{
				AdStarted(false);
			}
		}
	}

	/// <summary>
	/// Rewardeds the video fail.
	/// </summary>
	/// <param name="obj">Object.</param>
	void RewardedVideoFail(CBLocation obj)
	{
		Assets.Scripts.QuadaLia.Instance.UiController.UiAudioController.SetBackgroundAudio (1);
		if (AdFinished != null)
		{
			AdFinished(false, 0);
		}
	}

	/// <summary>
	/// Rewardeds the video success.
	/// </summary>
	/// <param name="cbLocation">Cb location.</param>
	/// <param name="i">The index.</param>
	void RewardedVideoSuccess(CBLocation cbLocation, int i)
	{
		Assets.Scripts.QuadaLia.Instance.UiController.UiAudioController.SetBackgroundAudio (1);
		if (AdFinished != null)
		{
			// The reward is always the fixed constant; the amount the SDK passes is ignored.
			AdFinished(true, Constants.AdvertisementRewardBananaCount);
		}
	}

	public void ShowInterstitialAd(string location = null)
	{
		// Chartboost is used only for rewarded video here; asking for an interstitial throws.
		throw new System.NotSupportedException();
	}

	/// <summary>
	/// Is Chartboost initialized.
	/// </summary>
	public bool IsInitialized()
	{
		return _isInstantiated;
	}
	#endregion
}
