using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Scripts;
using Billing;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

public class AnalyticsTests
{
	/// <summary>The analytics packages the server stand-in received after the first <paramref name="skip"/>.</summary>
	private static List<JObject> Packages(int skip)
	{
		return GameHost.Server.Received.Skip(skip).Select(JObject.Parse).ToList();
	}

	private static bool HasLog(JObject package, int type)
	{
		return package["Logs"].Any(log => (int)log["Type"] == type);
	}

	[Fact]
	public void ASessionAndADeathInALevelReachTheAnalyticsServer()
	{
		// Water under the start of level 1: the player falls in.
		GameHost.LevelContent = (episode, level, go) =>
		{
			if (level != 1) return;
			var water = new GameObject("Water") { tag = "Water" };
			water.transform.SetParent(go.transform, false);
			water.transform.position = GameHost.Start + new Vector3(0f, -4f, 0f);
			water.AddComponent<BoxCollider2D>().size = new Vector2(20f, 1f);
		};
		try
		{
			TestGame.Boot();
			int skip = GameHost.Server.Received.Count;
			Assert.True(GameHost.RunUntil(() => QuadaLia.Instance.LevelController != null && QuadaLia.Instance.LevelController.FailCount == 1));

			// Sending the game to the background ends the session and sends what was logged; back and away again
			// before the server answers, the package is still sent once.
			Engine.SendToAll("OnApplicationPause", true);
			Engine.SendToAll("OnApplicationPause", false);
			Engine.SendToAll("OnApplicationPause", true);
			Assert.True(GameHost.RunUntil(() => Packages(skip).Any(p => HasLog(p, 0)) && Packages(skip).Any(p => HasLog(p, 1))));
			JToken death = Packages(skip).SelectMany(p => p["Logs"]).First(log => (int)log["Type"] == 7);
			Assert.Equal("561234dcc2f21", (string)death["EventId"]);
			Assert.Equal(1, (int)death["Parameters"]["Level"]);
			Assert.Equal("Water", (string)death["Parameters"]["Result"]);
			Assert.Equal("R0", (string)death["Parameters"]["Region"]);
			GameHost.RunUntil(() => false, 60);
			Assert.Single(Packages(skip), p => HasLog(p, 7));

			// Everything was sent: the next start sends nothing kept.
			skip = GameHost.Server.Received.Count;
			TestGame.Boot(freshSave: false);
			Assert.True(GameHost.RunUntil(() => Packages(skip).Any(p => HasLog(p, 0))));
			Assert.DoesNotContain(Packages(skip), p => p["COn"].Type != JTokenType.Null);
		}
		finally
		{
			GameHost.LevelContent = null;
		}
	}

	[Fact]
	public void APaymentOnADeviceWithACommaDecimalSeparatorIsTrackedAtItsPrice()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			TestGame.Boot();
			Assert.True(GameHost.RunUntil(() => TestGame.Logged("SaveGameDataFile > versioning") && TestGame.Logged("Starting level 1")));
			int skip = GameHost.Server.Received.Count;
			GameHost.Press("UIController.OpenStore");
			Engine.Step(60);
			BillingService.PayNextPurchase();
			GameHost.Press("banana_pack_2/Button_Store_BuyItem.BuyBanana");
			Assert.True(GameHost.RunUntil(() => QuadaLia.Instance.IsPaidUser));

			Engine.SendToAll("OnApplicationPause", true);
			Assert.True(GameHost.RunUntil(() => Packages(skip).Any(p => HasLog(p, 6))));
			JToken payment = Packages(skip).SelectMany(p => p["Logs"]).First(log => (int)log["Type"] == 6);
			Assert.Equal(1.99, (double)payment["Amount"], 5);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void PackagesKeptWhileTheServerIsAwayAreSentOnceOnTheNextStartAndTheUserIdIsKept()
	{
		GameHost.LevelContent = GameHost.PlainLevel;
		TestGame.Boot();
		Engine.GameServer = "127.0.0.1:1";
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
		// Level 1 won while the server is away.
		Engine.Touch(TouchPhase.Began, new Vector2(640f, 360f));
		Assert.True(GameHost.RunUntil(() => QuadaLia.Instance.MaxAchievedLevel == 2));
		GameHost.LevelContent = null;
		GameHost.RunUntil(() => false, 300);
		// Counted once what earlier tests still had on the way has arrived.
		int skip = GameHost.Server.Received.Count;
		Application.Quit();
		GameHost.RunUntil(() => false, 60);
		Assert.Empty(Packages(skip));
		Assert.True(PlayerPrefs.HasKey("OffAnalytics"));

		// The next start sends the kept packages (marked with the time they were kept); the server gives the user id.
		TestGame.Boot(freshSave: false);
		Assert.True(GameHost.RunUntil(() => Packages(skip).Count == 3));
		List<JObject> kept = Packages(skip).FindAll(p => p["COn"].Type != JTokenType.Null);
		Assert.Equal(2, kept.Count);
		Assert.True(HasLog(kept[0], 0));
		Assert.True(HasLog(kept[1], 1));
		// The kept logs keep their own fields: the win's progress and game event.
		Assert.Equal(2, (int)kept[1]["Logs"].First(log => (int)log["Type"] == 5)["Progress"]);
		Assert.Equal("561234dcc2f21", (string)kept[1]["Logs"].First(log => (int)log["Type"] == 7)["EventId"]);
		int userId = PlayerPrefs.GetInt("AnUsId");
		Assert.True(userId > 0);

		// A start after that sends its session under the kept user id, without device details, and nothing kept again.
		TestGame.Boot(freshSave: false);
		skip = GameHost.Server.Received.Count;
		Assert.True(GameHost.RunUntil(() => Packages(skip).Any(p => HasLog(p, 0))));
		GameHost.RunUntil(() => false, 60);
		JObject session = Assert.Single(Packages(skip));
		Assert.Equal(userId, (int)session["UserId"]);
		Assert.Equal(JTokenType.Null, session["DeviceInfo"].Type);
	}

	[Fact]
	public void ADeepLinkWithABananaRewardCreditsItAndKeepsTheReferrer()
	{
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1") && TestGame.Logged("SaveGameDataFile > versioning")));
		PlayerPrefs.Save();
		TestGame.Boot(freshSave: false);
		FB.DeepLinkUrl = "quadalia://install?ref=friend&refSub=wall&reward=40&rewardType=banana";
		Assert.True(GameHost.RunUntil(() => PlayerPrefs.HasKey("AnRefId")));
		Assert.Equal(30 + 40, QuadaLia.Instance.CharacterController.BananaCount);
		Assert.Equal("friend", PlayerPrefs.GetString("AnRefId"));
		Assert.Equal("wall", PlayerPrefs.GetString("AnRefSubId"));
	}
}
