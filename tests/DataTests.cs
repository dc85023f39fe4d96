/*
 * Checks the game's data layer: the server time arrives after boot, a data file whose download
 * failed is fetched again on the next start, the shipped clientconstants bytes decode into the
 * expected settings and encode back to the same bytes, and the level numbering gives each of five
 * episodes fifteen levels. Each test boots through TestGame.Boot and polls with GameHost.RunUntil
 * until the state it checks appears. Anything a test changes that later tests also read is put
 * back before it ends: the event listener, the published versioning file, the server address and
 * the static Constants settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Dranolio.PanAdMediation.Models;
using Assets.Scripts;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers;
using Assets.Scripts.Models;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

public class DataTests
{
	[Fact]
	public void ServerTimeFromTheServerDecodesToNow()
	{
		DateTime? received = null;
		// A named delegate, so that finally can unsubscribe the same instance; otherwise it would
		// stay on the static event and keep firing in later tests.
		Action<DateTime> listener = time => received = time;
		QuadaLia.ServerTimeReceived += listener;
		try
		{
			TestGame.Boot();
			Assert.True(GameHost.RunUntil(() => received != null));
			Assert.True(QuadaLia.Instance.IsServerTimeReceived);
			// The window allows 5 seconds of clock difference ahead and a minute of boot time
			// behind, so a time decoded in the wrong unit or from the wrong base lands far outside
			// it.
			Assert.InRange((DateTime.UtcNow - received.Value).TotalSeconds, -5, 60);
		}
		finally
		{
			QuadaLia.ServerTimeReceived -= listener;
		}
	}

	[Fact]
	public void ANewerDataFileThatFailedToDownloadIsDownloadedOnTheNextStart()
	{
		// The server publishes a newer clientconstants (dated back, so a build copies the shipped file over it if left).
		string published = Path.Combine(AppContext.BaseDirectory, "GameServerData", "www", "data", "android", "1", "versioning.bytes");
		// The shipped bytes are kept so that finally can write them back for later tests.
		byte[] shipped = File.ReadAllBytes(published);
		File.WriteAllText(published, "{\"clientconstants\": \"07-01-2016 12:00\"}");
		File.SetLastWriteTimeUtc(published, new DateTime(2000, 1, 1));
		try
		{
			// The versioning file is on its way when the server goes away: the newer file fails.
			TestGame.Boot();
			// Port 1 on the loopback address is pointed at only after boot, so requests made from
			// here fail to connect.
			Engine.GameServer = "127.0.0.1:1";
			Assert.True(GameHost.RunUntil(() => TestGame.Logged("ProcessGameDataFile > clientconstants")));
			Assert.True(TestGame.Logged("Downloading file > clientconstants"));
			// The address is restored before the second start, which only has to show that the
			// download is tried again.
			Engine.GameServer = GameHost.Server.Address;

			// The save folder is kept but Boot clears the log, so seeing the download line again
			// shows the failed file was not recorded as done.
			TestGame.Boot(freshSave: false);
			Assert.True(GameHost.RunUntil(() => TestGame.Logged("ProcessGameDataFile > clientconstants")));
			Assert.True(TestGame.Logged("Downloading file > clientconstants"));
		}
		finally
		{
			File.WriteAllBytes(published, shipped);
			Engine.GameServer = GameHost.Server.Address;
		}
	}

	[Fact]
	public void ShippedClientConstantsHoldTheSettingsAndSerializeAllWritesWhatDeserializeAllReads()
	{
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => QuadaLia.Instance.IsGameDataFilesLoaded));
		byte[] shipped = ((TextAsset)Resources.Load("Data/Android/clientconstants")).bytes;
		// Decoding straight from the shipped resource makes every value asserted below come from
		// those bytes alone, not from whatever the boot loaded.
		Constants.DeserializeAll(new ByteStream(shipped, true));

		// Keys are sorted because dictionary order is not guaranteed; they must be exactly the
		// global levels 1 to 75.
		Assert.Equal(Enumerable.Range(1, 75), Constants.LevelTimes.Keys.OrderBy(k => k));
		Assert.Equal(28, Constants.LevelTimes[1]);
		Assert.Equal(76, Constants.LevelTimes[75]);
		// Distinct drops enum names that share a value, since Enum.GetValues returns one entry per
		// name; every power-up then has exactly one fee.
		Assert.Equal(Enum.GetValues(typeof(PowerUpTypes)).Cast<PowerUpTypes>().Distinct().OrderBy(p => p), Constants.PowerUpFees.Keys.OrderBy(p => p));
		Assert.Equal(25, Constants.PowerUpFees[PowerUpTypes.TutanBird]);
		Assert.Equal(new[] { 100, 300, 750, 2000 }, Constants.StorePackAmounts.OrderBy(p => p.Key).Select(p => p.Value));
		Assert.Equal(30, Constants.CostumeDictionary.Count);
		Costume king = Constants.CostumeDictionary[CostumeTypes.KING];
		// The casts give the expected tuple the same short and byte element types as the costume's
		// fields, so the tuples compare as equal.
		Assert.Equal((CostumeTypes.KING, (short)500, (byte)0, true), (king.CostumeType, king.Price, king.LevelRequirement, king.IsAvailable));
		Assert.Equal(31, Constants.CostumeDictionary[CostumeTypes.PIRATE].LevelRequirement);
		Assert.Equal("http://analytics.example/analytics", Constants.AnalyticsServerUrl);
		Assert.Equal("http://video.example/videos/story.mp4", Constants.VideoUrl);
		Assert.Equal("http://video.example/videos/slotExtra.mp4", Constants.VideoAdUrl);
		Assert.Equal("http://share.example/share/", Constants.FacebookSharePictureRootUrl);
		Assert.Equal((2, 3, 2, 30, 5, true, true, 25, 60), (Constants.InterstitialFrequency, Constants.InterstitialStartLimit,
			Constants.AdvertisementCooldown, Constants.UserInitialBananaCount, Constants.FinishLevelBananaCount,
			Constants.FacebookActionShareIsOpen, Constants.PromoCodeIsOpen, Constants.FreeBananaReward, Constants.FreeBananaWaitTime));
		// Raw 10, scaled by 1 + 0.5 x episode 1 for a new player.
		Assert.Equal(15, Constants.AdvertisementRewardBananaCount);
		// The providers are compared in order, since the list is a priority order for Android
		// rewarded video.
		Assert.Equal(new[] { Providers.UnityAds, Providers.AdColony, Providers.Chartboost }, Constants.AdvertisementPriorities[Platforms.Android][AdTypes.RewardedVideo]);

		// Writing back what was read gives the shipped bytes.
		Assert.Equal(shipped, Constants.SerializeAll(Constants.VideoAdUrl, Constants.InterstitialFrequency, Constants.InterstitialStartLimit, 10,
			Constants.AdvertisementCooldown, Constants.AdvertisementPriorities, Constants.UserInitialBananaCount, Constants.FinishLevelBananaCount,
			Constants.FacebookActionShareIsOpen, Constants.PromoCodeIsOpen, Constants.FreeBananaReward, Constants.FreeBananaWaitTime,
			Constants.AnalyticsServerUrl, Constants.VideoUrl, Constants.FacebookSharePictureRootUrl, Constants.PowerUpFees,
			Constants.StorePackAmounts, Constants.LevelTimes, Constants.CostumeDictionary));

		// Other settings (multi-byte text, negative and wide numbers, false flags, empty tables) come back as written.
		byte[] other = Constants.SerializeAll("http://vidéo.example/ü", -7, 1 << 30, 4, 0,
			new Dictionary<Platforms, Dictionary<AdTypes, List<Providers>>> { { Platforms.IOS, new Dictionary<AdTypes, List<Providers>> { { AdTypes.Interstitial, new List<Providers> { Providers.Chartboost, Providers.UnityAds } } } } },
			-1, 70000, false, false, 0, 1440, "", "x", "y",
			new Dictionary<PowerUpTypes, int> { { PowerUpTypes.NoBats, 99 } }, new Dictionary<StorePackItemTypes, int>(),
			new Dictionary<int, int> { { 300, -2 } },
			new Dictionary<CostumeTypes, Costume> { { CostumeTypes.AZTEC, new Costume(CostumeTypes.AZTEC, -300, 255, false) } });
		// The arguments sit in the same positions as above: the fourth is the raw advertisement
		// reward, 4 here and 10 for the shipped bytes. Decoding scales it for a new player in
		// episode 1: 4 × (1 + 0.5 × 1) = 6, the value checked next.
		Constants.DeserializeAll(new ByteStream(other, true));
		// These cover a multi-byte string, a negative number and 1 << 30, which needs the full
		// width of an int.
		Assert.Equal(("http://vidéo.example/ü", -7, 1 << 30, 6, 0), (Constants.VideoAdUrl, Constants.InterstitialFrequency, Constants.InterstitialStartLimit, Constants.AdvertisementRewardBananaCount, Constants.AdvertisementCooldown));
		Assert.Equal(new[] { Providers.Chartboost, Providers.UnityAds }, Constants.AdvertisementPriorities[Platforms.IOS][AdTypes.Interstitial]);
		Assert.Equal((-1, 70000, false, false, 0, 1440, "", "x", "y"), (Constants.UserInitialBananaCount, Constants.FinishLevelBananaCount,
			Constants.FacebookActionShareIsOpen, Constants.PromoCodeIsOpen, Constants.FreeBananaReward, Constants.FreeBananaWaitTime,
			Constants.AnalyticsServerUrl, Constants.VideoUrl, Constants.FacebookSharePictureRootUrl));
		Assert.Equal(99, Constants.PowerUpFees.Single(p => p.Key == PowerUpTypes.NoBats).Value);
		Assert.Empty(Constants.StorePackAmounts);
		// Key 300 lies outside the 75 shipped levels and its value is negative; both must come
		// back unchanged.
		Assert.Equal(-2, Constants.LevelTimes.Single(p => p.Key == 300).Value);
		// Single also proves the decoded table holds exactly the one costume written.
		Costume aztec = Constants.CostumeDictionary.Single().Value;
		// The price is negative and the level requirement is 255, the largest byte.
		Assert.Equal((CostumeTypes.AZTEC, (short)-300, (byte)255, false), (aztec.CostumeType, aztec.Price, aztec.LevelRequirement, aztec.IsAvailable));
		// Puts the shipped settings back into the static Constants so later tests in the same
		// process read them.
		Constants.DeserializeAll(new ByteStream(shipped, true));
	}

	[Fact]
	public void EpisodeScenesAndLevelOffsetsFollowFifteenLevelsPerEpisode()
	{
		Assert.Equal(new[] { "Episode1", "Episode2", "Episode3", "Episode4", "Episode5", "Infinite" },
			new[] { EpisodeTypes.River, EpisodeTypes.Swamp, EpisodeTypes.Volcano, EpisodeTypes.Horror, EpisodeTypes.Temple, EpisodeTypes.InfiniteRun }
				.Select(LevelController.GetEpisodeId));
		// Jungle resolves to the same scene as River.
		Assert.Equal("Episode1", LevelController.GetEpisodeId(EpisodeTypes.Jungle));

		// Every level of the five episodes has its own global number, the key of its time in clientconstants.
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => QuadaLia.Instance.IsGameDataFilesLoaded));
		var global = new List<int>();
		for (int episode = 1; episode <= 5; episode++)
			for (int level = 1; level <= 15; level++)
				global.Add(LevelController.GetAchievedLevel(level, (EpisodeTypes)episode));
		// Matching 1 to 75 in order means level l of episode e is global level (e − 1) × 15 + l;
		// for example level 1 of episode 3 is 31.
		Assert.Equal(Enumerable.Range(1, 75), global);
		// These are the first levels of the five episodes, whose times rise by 5 per episode from
		// 28.
		Assert.Equal(new[] { 28, 33, 38, 43, 48 }, new[] { 1, 16, 31, 46, 61 }.Select(l => Constants.LevelTimes[l]));

		var episodes = new List<EpisodeTypes>();
		foreach (int maxLevel in new[] { 1, 15, 16, 30, 31, 60, 61, 75, 76 })
		{
			// MaxAchievedEpisode is derived from MaxAchievedLevel, so each value written here is
			// read back at once.
			QuadaLia.Instance.MaxAchievedLevel = maxLevel;
			episodes.Add(QuadaLia.Instance.MaxAchievedEpisode);
		}
		// The bounds fall at 15/16, 30/31, 45/46 and 60/61; level 76, one past the last, gives the
		// value 6, one past Temple.
		Assert.Equal(new[] { EpisodeTypes.River, EpisodeTypes.River, EpisodeTypes.Swamp, EpisodeTypes.Swamp, EpisodeTypes.Volcano,
			EpisodeTypes.Horror, EpisodeTypes.Temple, EpisodeTypes.Temple, (EpisodeTypes)6 }, episodes);
	}
}
