using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Advertisement;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers;
using Assets.Scripts.Managers.MainMenu;
using ChartboostSDK;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Hosting;
using Xunit;

/// <summary>
/// End-to-end tests of rewarded videos, interstitials, free bananas and the promo video, driven by
/// GameHost presses and simulated frames.
/// </summary>
public class AdTests
{
	[Fact]
	public void AFinishedVideoFromTheStoreCreditsTheRewardScaledByEpisodeWithAPopUp()
	{
		UIController ui = BootAndOpenStore();
		int bananas = QuadaLia.Instance.CharacterController.BananaCount;

		GameHost.Press("UIController.ShowRewardedVideoFromStore");

		// 10 bananas from the data file, times 1.5 in the first episode.
		Assert.Equal(string.Format(Loc.Earned_Banana, 15), TestGame.PopUpText(ui));
		Assert.Equal(bananas + 15, QuadaLia.Instance.CharacterController.BananaCount);
		Assert.Equal(new[] { "quadaLiaRewardedVideo" }, Advertisement.ShownPlacements);
		// The background music is at full volume again once the video has finished.
		Assert.Equal(1f, ui.UiAudioController.BackgroundAudioSource.volume);
	}

	[Fact]
	public void TheMediationFallsThroughToTheNextProviderThatHasAVideo()
	{
		UIController ui = BootAndOpenStore();
		int bananas = QuadaLia.Instance.CharacterController.BananaCount;

		// Unity Ads has none: AdColony shows one. A second press while it plays is turned away.
		Advertisement.AdsAvailable = false;
		GameHost.Press("UIController.ShowRewardedVideoFromStore");
		GameHost.Press("UIController.ShowRewardedVideoFromStore");
		Assert.Equal(string.Format(Loc.Earned_Banana, 15), TestGame.PopUpText(ui));
		// Only one zone was shown, so the second press did not start another video.
		Assert.Single(AdColony.ShownZones);
		Assert.Equal(bananas + 15, QuadaLia.Instance.CharacterController.BananaCount);
		TestGame.ClosePopUp();

		// Neither has one: Chartboost shows one.
		CoolDownPassed();
		AdColony.VideosAvailable = false;
		GameHost.Press("UIController.ShowRewardedVideoFromStore");
		Assert.Equal(string.Format(Loc.Earned_Banana, 15), TestGame.PopUpText(ui));
		Assert.Single(Chartboost.ShownRewardedVideos);
		// The earlier providers are not asked to show again: AdColony stays at one video and Unity
		// Ads shows none.
		Assert.Single(AdColony.ShownZones);
		Assert.Empty(Advertisement.ShownPlacements);
		// Plus 30 because two videos have now paid 15 each.
		Assert.Equal(bananas + 30, QuadaLia.Instance.CharacterController.BananaCount);
		TestGame.ClosePopUp();

		// AdColony's second video: its start is reported once.
		CoolDownPassed();
		AdColony.VideosAvailable = true;
		// Counted against the log so far, since AdColony's first video reported its start too.
		int reported = TestGame.Log.Count(line => line == "AdColony FireAdStarted");
		GameHost.Press("UIController.ShowRewardedVideoFromStore");
		Assert.Equal(string.Format(Loc.Earned_Banana, 15), TestGame.PopUpText(ui));
		Assert.Equal(reported + 1, TestGame.Log.Count(line => line == "AdColony FireAdStarted"));
	}

	[Fact]
	public void NoVideoRetriesUntilOneShowsThenTheCoolDownAndNoInternetShowTheirPopUps()
	{
		Boot();
		Advertisement.AdsAvailable = false;
		AdColony.VideosAvailable = false;
		Chartboost.RewardedVideosAvailable = false;
		UIController ui = OpenStore();
		Window_Popup_NoAdsRemaining noAds = ui.NoAdsRemainingPopup.GetComponent<Window_Popup_NoAdsRemaining>();
		int bananas = QuadaLia.Instance.CharacterController.BananaCount;

		GameHost.Press("UIController.ShowRewardedVideoFromStore");
		// The countdown reaches 3 seconds and later shows 10, so retries keep coming while no
		// provider has a video.
		Assert.True(GameHost.RunUntil(() => noAds.TryAgainButtonText.text == string.Format(Loc.TRYING_AGAIN_IN_SECONDS, 3)));
		Assert.True(GameHost.RunUntil(() => noAds.TryAgainButtonText.text == string.Format(Loc.TRYING_AGAIN_IN_SECONDS, 10)));
		Assert.Equal(bananas, QuadaLia.Instance.CharacterController.BananaCount);
		// No ad played: the music plays on.
		Assert.Equal(1f, ui.UiAudioController.BackgroundAudioSource.volume);
		// Once a video is available, a retry succeeds on its own without another press.
		Advertisement.AdsAvailable = true;
		Assert.True(GameHost.RunUntil(() => QuadaLia.Instance.CharacterController.BananaCount == bananas + 15));
		Assert.Equal(string.Format(Loc.Earned_Banana, 15), TestGame.PopUpText(ui));
		TestGame.ClosePopUp();

		GameHost.Press("UIController.ShowRewardedVideoFromStore");
		// Pressed again at once, the pop-up shows the cool-down that is left as minutes:seconds,
		// just under two minutes.
		Assert.Matches("01:5[0-9]", TestGame.PopUpText(ui));
		Assert.Equal(QuadaliaGeneralInformationSubTypes.Time, ui.CurrentQuadaliaGeneralInformationSubType);
		TestGame.ClosePopUp();

		CoolDownPassed();
		// The cool-down has passed, so only the missing internet can stop this press.
		Engine.InternetReachable = false;
		GameHost.Press("UIController.ShowRewardedVideoFromPowerup");
		Assert.Equal(Loc.Error_InternetConnection, TestGame.PopUpText(ui));
		// The failed attempt gives nothing, so the count stays at the one earlier video.
		Assert.Equal(bananas + 15, QuadaLia.Instance.CharacterController.BananaCount);
	}

	[Fact]
	public void InterstitialsOnRestartsStartAtTheLimitFollowTheFrequencyAndNeverShowToAPaidUser()
	{
		Boot();
		// The ads have been started before (by the store or a not-enough-bananas pop-up).
		QuadaLia.Instance.AdController.Initialize();
		var shown = new List<int>();
		// Each entry records how many interstitials have been shown so far in total, not how many
		// in that restart.
		for (int restart = 1; restart <= 16; restart++)
		{
			// Each run lasts longer than the ads' cool-down.
			CoolDownPassed();
			// From restart 9 on the player has paid, so the count must stay at 3.
			if (restart == 9) QuadaLia.Instance.IsPaidUser = true;
			GameHost.Press("AdController.ShowInterstitial");
			// Gives the show request frames to run before the shows are counted.
			Engine.RunSeconds(0.5f);
			shown.Add(Advertisement.ShownPlacements.Count(p => p == "quadaLiaInterstitial"));
		}

		// Limit 3, frequency 2: restarts 4, 6 and 8, then none once paid.
		Assert.Equal(new[] { 0, 0, 0, 1, 1, 2, 2, 3, 3, 3, 3, 3, 3, 3, 3, 3 }, shown);
	}

	[Fact]
	public void FreeBananasOnTheMainMenuAreGivenWhenTheServerTimeIsPastTheWaitAndScheduleAPush()
	{
		Boot();
		// A player past level 3, registered for pushes.
		QuadaLia.Instance.MaxAchievedLevel = 5;
		OneSignalController.RegisterForPushNotifications();
		// Saved, then booted without a fresh save, so the level and the push registration carry
		// into the new start.
		PlayerPrefs.Save();
		TestGame.Boot(freshSave: false);
		UIController ui = QuadaLia.Instance.UiController;
		MainMenuManager menu = ui.MainMenuManager;
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("EPISODE IS LOADED") && ui.CurrentPanel == Panels.Welcome && menu.FreeBananaButton.interactable));
		int bananas = QuadaLia.Instance.CharacterController.BananaCount;

		GameHost.Press("MainMenuManager.OnFreeBananaClicked");
		Assert.False(menu.FreeBananaButton.interactable);
		Assert.Equal(string.Format(Loc.Earned_Banana, 25), TestGame.PopUpText(ui));
		Assert.Equal(bananas + 25, QuadaLia.Instance.CharacterController.BananaCount);
		Assert.True(ObscuredPrefs.HasKey("LastFreeBanana"));
		Dictionary<string, object> push = Assert.Single(OneSignal.PostedNotifications);
		Assert.Equal("25 free bananas are ready to pick up!", ((Dictionary<string, string>)push["contents"])["en"]);
		DateTime sendAfter = DateTime.Parse((string)push["send_after"], CultureInfo.CurrentCulture);
		// The push is scheduled about an hour ahead, and the 59 to 61 range leaves room for the
		// test's own run time.
		Assert.InRange((sendAfter - DateTime.UtcNow).TotalMinutes, 59, 61);
		TestGame.ClosePopUp();
		// The button's countdown starts in the 59th minute because a few seconds of the hour have
		// already passed.
		Assert.StartsWith("59:", menu.FreeBananaText.text);

		// Asked again at once: the server time is not past the wait.
		GameHost.Press("MainMenuManager.OnFreeBananaClicked");
		// The button can be pressed again after the refused request.
		Assert.True(GameHost.RunUntil(() => menu.FreeBananaButton.interactable));
		Assert.Equal(bananas + 25, QuadaLia.Instance.CharacterController.BananaCount);
		// Still one push, because a refused request schedules none.
		Assert.Single(OneSignal.PostedNotifications);
	}

	[Fact]
	public void ThePromoVideoPlaysOnNextAtEveryThirdVictoryFromRiverLevelSix()
	{
		// Every level ends where it starts: the end banana lies at the start.
		GameHost.LevelContent = (episode, level, root) =>
		{
			var banana = new GameObject("Banana");
			// The local placement is not kept because the world position is set on the next line.
			banana.transform.SetParent(root.transform, false);
			banana.transform.position = GameHost.Start;
			var box = banana.AddComponent<BoxCollider2D>();
			box.isTrigger = true;
			box.size = new Vector2(2f, 2f);
			banana.AddComponent<SpriteRenderer>();
			banana.AddComponent<Banana>();
		};
		// Clears the LevelContent hook in finally so that it does not carry into other tests.
		try
		{
			Boot();
			VideoAdController videoAd = QuadaLia.Instance.VideoAdController;
			string video = Path.Combine(Application.persistentDataPath, "Data", "slotExtra.mp4");
			// Waits until the promo video file is in persistent data before any victory.
			Assert.True(GameHost.RunUntil(() => File.Exists(video)));

			// Victories 1 to 5 go on at once; the 3rd is in River level 3.
			for (int victory = 1; victory <= 5; victory++)
			{
				WinAndPressNext(victory);
				Assert.False(videoAd.gameObject.activeSelf);
			}

			// The 6th victory in this session, in River level 6, is where the promo shows.
			WinAndPressNext(6);
			Assert.True(videoAd.gameObject.activeSelf);
			Assert.True(QuadaLia.Instance.UiController.UiAudioController.BackgroundAudioSource.mute);
			MediaPlayerCtrl player = QuadaLia.Instance.MediaPlayerCtrl;
			Assert.Equal("file://" + Application.persistentDataPath + "/Data/slotExtra.mp4", player.m_strFileName);
			Assert.True(GameHost.RunUntil(() => videoAd.SlotExtraAd.gameObject.activeSelf));
			Assert.Equal(MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED, player.GetCurrentState());
			Assert.InRange(player.GetSeekPosition(), 9700, 9900);
			// Still level 6 while the video shows; the next level starts only after the video is
			// hidden.
			Assert.Equal(6, (int)QuadaLia.Instance.CurrentLevel);

			GameHost.Press("VideoAdController.HideVideoAd");
			Assert.False(videoAd.gameObject.activeSelf);
			Assert.False(QuadaLia.Instance.UiController.UiAudioController.BackgroundAudioSource.mute);
			Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 7")));
		}
		finally
		{
			GameHost.LevelContent = null;
		}
	}

	/// <summary>A first start that has loaded its data and started level 1.</summary>
	private static void Boot()
	{
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("SaveGameDataFile > versioning") && TestGame.Logged("Starting level 1")));
	}

	private static UIController BootAndOpenStore()
	{
		Boot();
		return OpenStore();
	}

	private static UIController OpenStore()
	{
		GameHost.Press("UIController.OpenStore");
		// 60 frames let the store panel open before it is used.
		Engine.Step(60);
		return QuadaLia.Instance.UiController;
	}

	/// <summary>The last ad started longer ago than the cool-down (AdvertisementCooldown minutes).</summary>
	private static void CoolDownPassed()
	{
		// Set to exactly the cool-down ago, and by the time it is checked more time has passed.
		QuadaLia.Instance.AdController.PanAdMediation.LastAdShowedTime = DateTime.Now.AddMinutes(-Constants.AdvertisementCooldown);
	}

	/// <summary>Waits for the victory panel of the session's given victory (here in the level of that number) and presses Next.</summary>
	private static void WinAndPressNext(int victory)
	{
		UIController ui = QuadaLia.Instance.UiController;
		// VictoryCounter counts wins in this session; where every level ends at its start, victory
		// n falls in level n.
		Assert.True(GameHost.RunUntil(() => ui.VictoryManager.VictoryCounter == victory && ui.CurrentPanel == Panels.Victory));
		Assert.Equal(victory, (int)QuadaLia.Instance.CurrentLevel);
		GameHost.Press("VictoryManager.OnNextClicked");
	}
}
