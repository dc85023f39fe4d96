using UnityEngine;

public class AdColonyController : IAdvertisement
{	
	public event System.Action<bool> AdStarted;
	public event System.Action<bool,int> AdFinished;

	public bool IsTestMode { get; set; }

	public void ShowRewardedVideoAd(string location = null)
	{
		Debug.Log ("AdColony ShowRewardedVideoAd");
		PlayV4VCAd ("YOUR_ADCOLONY_ZONE_ID", false, false);
	}

	public void ShowInterstitialAd(string location = null)
	{
		PlayV4VCAd ("YOUR_ADCOLONY_ZONE_ID", false, false);
	}

	/// <summary>
	/// Initialize AdColony.
	/// </summary>
	public  void Initialize() 
	{
		Debug.Log ("Init AdColony");

		// Callbacks are set before Configure so results that arrive during setup are not lost.
		AdColony.OnVideoFinished = OnVideoFinished;
		AdColony.OnV4VCResult = OnV4VCResult;
		
		AdColony.Configure
			(
				"version:1.0.2,store:google",  // version is required, store is only required if others is needed.
				"YOUR_ADCOLONY_APP_ID",     // App ID
				new string[] {                             // List of zone IDs in order of programmer's preference. You MUST have at  
					"YOUR_ADCOLONY_ZONE_ID" // least as many zone IDs here as you have video zones in your app in the AdColony dashboard.
				}
			);
	}

	/// <summary>
	/// Is AdColony Initalized.
	/// </summary>
	public bool IsInitialized()
	{
		// Always reports true, even before Initialize has run.
		return true;
	}
	
	/// <summary>
	/// Plays the AdColony V4VC ad.
	/// </summary>
	public void PlayV4VCAd(string zoneID, bool prePopup, bool postPopup) 
	{
		// When no V4VC ad is ready, listeners get AdStarted(false) right away and music is left as
		// it is.
		if (AdColony.IsV4VCAvailable (zoneID)) 
		{
			Debug.Log ("Play AdColony V4VC Ad");

			// With a pre-popup the offer dialog is shown instead and music is not muted here.
			if(prePopup)
			{
				AdColony.OfferV4VC (postPopup, zoneID);
			}
			else
			{
				// Music is muted before the ad shows and turned back on in OnV4VCResult.
				Assets.Scripts.QuadaLia.Instance.UiController.UiAudioController.SetBackgroundAudio(0);

				AdColony.ShowV4VC(postPopup, zoneID);

				// Set, not added, as the other callbacks are, so each video start fires AdStarted once.
				AdColony.OnVideoStarted = () => {
					FireAdStarted(true);
				};
			}
		} 
		else 
		{
			FireAdStarted(false);
		}
		
	}

	/// <summary>
	/// Ons the video finished.
	/// </summary>
	void OnVideoFinished(bool ad_was_shown) {
	}
	
	/// <summary>
	/// Ons the v4VC result.
	/// </summary>
	void OnV4VCResult(bool success, string name, int amount) 
	{
		// Restores the music muted in PlayV4VCAd, whether or not the reward succeeded.
		Assets.Scripts.QuadaLia.Instance.UiController.UiAudioController.SetBackgroundAudio(1);

		FireAdFinished(success, amount);
	}

	/// <summary>
	/// Fires the ad started event.
	/// </summary>
	/// <param name="isSuccessful">If set to <c>true</c> is Succesfull.</param>
    void FireAdStarted(bool isSuccessful)
	{		
		Debug.Log ("AdColony FireAdStarted");
		if (AdStarted != null)
		{
			AdStarted(isSuccessful);
		}
	}

	/// <summary>
	/// Fires the ad finished event.
	/// </summary>
	/// <param name="isSuccessful">If set to <c>true</c> is Succesfull.</param>
    void FireAdFinished(bool isSuccessful, int rewardAmount)
	{
		Debug.Log ("AdColony FireAdFinished: " + isSuccessful);
		if (AdFinished != null)
		{
			AdFinished(isSuccessful, rewardAmount);			
		}
	}
}
