/*
 * Tests the rate-us prompt reached at max level 12: BootAtLevelTwelve sets the save's max level
 * after level 1 starts, and each test presses RateUsManager buttons by name and watches the
 * current panel. The first walks through yes, then rate, checking the store URL opened, the
 * feedback events raised and that input unblocks on the return to the game. The second checks the
 * wait after "Not now" and that "Never" stops further asks.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Controllers;
using Assets.Scripts.Managers;
using Assets.Scripts.Models;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

public class RateUsTests
{
	/// <summary>Boots a new player, then gives the save a max level of 12 as if levels 1 to 11 were beaten.</summary>
	private static QuadaLia BootAtLevelTwelve()
	{
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
		QuadaLia.Instance.MaxAchievedLevel = 12;
		return QuadaLia.Instance;
	}

	[Fact]
	public void LevelTwelveAsksForARatingAndRateOpensTheStore()
	{
		QuadaLia q = BootAtLevelTwelve();
		var rateUs = q.UiController.RateUsManager;
		var feedback = new List<FeedBackTypes>();
		Action<FeedBackTypes> heard = feedback.Add;
		// A static event, so the same delegate instance is kept in heard for the unsubscribe at
		// the end to remove it.
		RateUsManager.RateUsFeedbackReceived += heard;

		GameHost.Press("LevelController.LoadLevel", 12);
		// Input is blocked as soon as level 12 loads, before the rate panel has appeared.
		Assert.True(q.CharacterController.IsInputBlocked);
		Assert.True(GameHost.RunUntil(() => q.UiController.CurrentPanel == Panels.Rate, 60));
		Assert.Equal("What do you think about the game?", rateUs.RateText.text);

		GameHost.Press("RateUsManager.RateUsYesClicked");
		Assert.Equal("Would you like to rate us?", rateUs.RateText.text);

		GameHost.Press("RateUsManager.OnRateClicked");
		Assert.Equal(new[] { "https://play.google.com/store/apps/details?id=YOUR_ANDROID_BUNDLE_ID" }, Engine.OpenedUrls);
		Assert.Equal(new[] { FeedBackTypes.Positive, FeedBackTypes.Rated }, feedback);
		Assert.Equal(1, PlayerPrefs.GetInt("RateUsShown"));
		Assert.True(GameHost.RunUntil(() => q.UiController.CurrentPanel == Panels.Game, 120));
		Assert.False(q.CharacterController.IsInputBlocked);
		RateUsManager.RateUsFeedbackReceived -= heard;
	}

	[Fact]
	public void NotNowWaitsTwoDaysAndAnAnswerToTheRepeatedAskIsKept()
	{
		QuadaLia q = BootAtLevelTwelve();
		var rateUs = q.UiController.RateUsManager;

		// Asked again a day after "Not now": nothing; three days after: the pop-up.
		PlayerPrefs.SetInt("RateUsShown", 2);
		// LastRateUsDate is stored with DateTime.ToString in the current culture's format, one and
		// then three days back, to fall either side of the wait.
		PlayerPrefs.SetString("LastRateUsDate", DateTime.Now.AddDays(-1).ToString());
		GameHost.Press("RateUsManager.Show");
		Engine.Step(60);
		Assert.NotEqual(Panels.Rate, q.UiController.CurrentPanel);
		PlayerPrefs.SetString("LastRateUsDate", DateTime.Now.AddDays(-3).ToString());
		GameHost.Press("RateUsManager.Show");
		Assert.Equal(Panels.Rate, q.UiController.CurrentPanel);
		int textSize = rateUs.RateText.fontSize;

		// "Never" this time: it is not asked again in this session either; the question keeps its text size.
		GameHost.Press("RateUsManager.OnNeverShowClicked");
		Assert.True(GameHost.RunUntil(() => q.UiController.CurrentPanel == Panels.Game, 120));
		Assert.Equal(textSize, rateUs.RateText.fontSize);
		GameHost.Press("RateUsManager.Show");
		Engine.Step(60);
		Assert.NotEqual(Panels.Rate, q.UiController.CurrentPanel);
		Assert.Equal(1, rateUs.RateUsShown);
	}
}
