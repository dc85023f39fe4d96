/*
 * Covers the level loop: rope touches, bananas, the timer, victories, scoring and deaths. Most
 * tests install GameHost.LevelContent to build a small episode 1 level from a start anchor, boxes
 * and a finish, and clear it in finally so later tests get the default content. Touch sends one
 * touch and steps once, so game state has reacted before the next assertion. RunUntilVictory waits
 * for the victory panel with the default step bound.
 */
using Assets.Scripts;
using Assets.Scripts.Controllers;
using Assets.Scripts.Managers;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using static GameHost;
using CharacterController = Assets.Scripts.Controllers.CharacterController;
using Object = UnityEngine.Object;

public class PlayTests
{
	/// <summary>
	/// Defaults to the point (400, 300); callers pass y before x, so the level-7 call gives its x
	/// as the third argument.
	/// </summary>
	private static void Touch(TouchPhase phase, float y = 300f, float x = 400f)
	{
		Engine.Touch(phase, new Vector2(x, y));
		Engine.Step();
	}

	private static bool RunUntilVictory()
	{
		return GameHost.RunUntil(() => QuadaLia.Instance.UiController.CurrentPanel == Panels.Victory);
	}

	[Fact]
	public void TouchShootsTheRopeDragShortensItBananasAreSavedAndTheTimerRunsOut()
	{
		// These locals are filled by the content lambda when level 1 is built and read afterwards
		// by the test.
		GameObject anchor = null, banana1 = null;
		GameHost.LevelContent = (episode, number, level) =>
		{
			if (episode != 1 || number != 1) return;
			anchor = StartAndAnchor(level);
			banana1 = Box(level, "Banana1", -24.26f, 1.5f, 0.5f, 0.5f, true);
			banana1.AddComponent<Banana>();
			GameObject banana2 = Box(level, "Banana2", -14f, 4f, 0.5f, 0.5f, true);
			banana2.AddComponent<Banana>();
			// Both bananas are registered in the level's Banana1Container.
			level.GetComponent<LevelData>().Banana1Container = new[] { banana1.transform, banana2.transform };
			Box(level, "Landing", -20f, -3.5f, 8f, 1f, false);
			Box(level, "Wall", -17f, -2f, 1f, 2f, false);
		};
		try
		{
			TestGame.Boot();
			Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
			CharacterController player = QuadaLia.Instance.CharacterController;
			LevelController level = QuadaLia.Instance.LevelController;
			Transform camera = GameObject.FindWithTag("MainCamera").transform;
			float cameraX = camera.position.x;
			int bananas = player.BananaCount;

			// A touch plus one extra step attaches the rope. The last chain is parented to the
			// anchor, and the first rope marks play as started.
			Touch(TouchPhase.Began);
			Engine.Step();
			var rope = player.Rope.GetComponent<RopeController>();
			Assert.True(player.OnRope);
			Assert.Same(anchor.transform, rope.LastChain.parent);
			Assert.True(player.IsStartedToPlay);
			var joint = rope.LastChain.GetComponent<DistanceJoint2D>();
			float length = joint.distance;

			// A drag up by a tenth of the screen height shortens the rope by 2.
			Touch(TouchPhase.Moved, 372f);
			Engine.Step(2);
			Assert.Equal(length - 2f, joint.distance, 3);

			// Swinging picks up the first banana: the count rises by exactly one, the banana is
			// deactivated, the Banana pref is saved, and BananaData_1 begins with "10;".
			Assert.True(GameHost.RunUntil(() => player.BananaCount > bananas));
			Assert.Equal(bananas + 1, player.BananaCount);
			Assert.False(banana1.activeSelf);
			Assert.Equal(bananas + 1, ObscuredPrefs.GetInt("Banana"));
			Assert.StartsWith("10;", ObscuredPrefs.GetString("BananaData_1"));

			// Releasing drops the rope. After 120 steps the camera has moved more than 1 unit
			// right of its start and stays at y 0.
			Touch(TouchPhase.Ended, 372f);
			Assert.False(player.OnRope);
			GameHost.RunUntil(() => false, 120);
			Assert.True(camera.position.x > cameraX + 1f);
			Assert.Equal(0f, camera.position.y);

			// Level 1 of the river has 28 s from the first rope; away from the start the player dies 2 s later.
			Assert.True(GameHost.RunUntil(() => TestGame.Logged("Time limit is reached!"), 2400));
			Assert.InRange(level.GetElapsedTime(), 28f, 28.2f);
			Touch(TouchPhase.Began);
			Assert.False(player.OnRope);
			Touch(TouchPhase.Ended);
			Assert.True(GameHost.RunUntil(() => level.FailCount > 0));
			Assert.InRange(level.GetElapsedTime(), 30f, 30.2f);
			Assert.Equal(DeathReason.Time, player.LastDeathReason);
			Assert.Equal(1, level.FailCount);
			Assert.Equal(GameHost.Start, player.transform.position);
		}
		finally
		{
			GameHost.LevelContent = null;
		}
	}

	[Fact]
	public void FinishingALevelUnlocksTheNextScoresOnceAndOffersNextRestartAndMenu()
	{
		// Levels 1 and 2 of episode 1 get a finish reachable with a single rope touch.
		GameHost.LevelContent = (episode, number, level) =>
		{
			if (episode != 1 || number > 2) return;
			StartAndAnchor(level);
			Finish(level, episode, number);
		};
		try
		{
			TestGame.Boot();
			Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
			CharacterController player = QuadaLia.Instance.CharacterController;
			VictoryManager victory = QuadaLia.Instance.UiController.VictoryManager;
			int bananas = player.BananaCount;

			Touch(TouchPhase.Began);
			Assert.True(RunUntilVictory());
			// The score text fills in after the victory panel appears, hence the wait. The first
			// win shows 0 deaths, score and best 60, achieved level 2 (also saved), total 60, and
			// a saved level time between 0.1 and 27.9 s.
			Assert.True(GameHost.RunUntil(() => victory.ScoreText.text != ""));
			Assert.Equal("0", victory.DeadCountText.text);
			Assert.Equal("60", victory.ScoreText.text);
			Assert.Equal("60", victory.HighScoreText.text);
			Assert.Equal(2, (int)QuadaLia.Instance.MaxAchievedLevel);
			Assert.Equal(2, ObscuredPrefs.GetInt("MaxAchievedLevel"));
			Assert.Equal(60, ObscuredPrefs.GetInt("TotalScore"));
			Assert.InRange(ObscuredPrefs.GetFloat(LevelController.GetLevelSaveName(EpisodeTypes.River, 1)), 0.1f, 27.9f);
			Assert.Equal(bananas + 1, player.BananaCount);

			// Restart plays level 1 again; its score is already counted in the total.
			GameHost.Press("VictoryManager.OnRestartClicked");
			Assert.True(GameHost.RunUntil(() => QuadaLia.Instance.UiController.CurrentPanel == Panels.Game));
			Assert.Equal(1, QuadaLia.Instance.LevelController.CurrentLevel);
			Touch(TouchPhase.Began);
			Assert.True(RunUntilVictory());
			GameHost.RunUntil(() => false, 60);
			Assert.Equal("60", victory.HighScoreText.text);
			Assert.Equal(60, ObscuredPrefs.GetInt("TotalScore"));
			Assert.Equal(bananas + 1, player.BananaCount);

			// Next saves CurrentLevel 2. Level 2 scores 70, the total becomes 60 + 70 = 130, and
			// the achieved level becomes 3.
			GameHost.Press("VictoryManager.OnNextClicked");
			Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 2")));
			Assert.Equal(2, ObscuredPrefs.GetInt("CurrentLevel"));
			Touch(TouchPhase.Began);
			Assert.True(RunUntilVictory());
			GameHost.RunUntil(() => false, 60);
			Assert.Equal("70", victory.ScoreText.text);
			Assert.Equal(130, ObscuredPrefs.GetInt("TotalScore"));
			Assert.Equal(3, (int)QuadaLia.Instance.MaxAchievedLevel);

			GameHost.Press("VictoryManager.OnMainMenuClicked");
			Assert.True(GameHost.RunUntil(() => QuadaLia.Instance.UiController.CurrentPanel == Panels.Welcome));
		}
		finally
		{
			GameHost.LevelContent = null;
		}
	}

	/// <summary>
	/// River from level 1 to 15 and Swamp's first level by touch, on the start's plain levels: the tutorial steps of levels
	/// 2 and 5 are passed by taking their bananas and letting go, the bird carries the player to the head-start target on
	/// level 7, and the pop-ups that wins bring up (a costume, the free run, rate us) are closed as a player would.
	/// </summary>
	[Fact]
	public void EveryRiverLevelIsWonByTouchThenSwampBegins()
	{
		// PlainLevel supplies every level; the loop covers 16 levels, the 15 of River plus the
		// first of Swamp.
		GameHost.LevelContent = PlainLevel;
		try
		{
			TestGame.Boot();
			UIController ui = QuadaLia.Instance.UiController;
			var tutorial = Object.FindObjectOfType<TutorialUI>();
			for (int number = 1; number <= 16; number++)
			{
				// Each level start logs one "Starting level" line, so the line count equals the
				// number of the level now running.
				Assert.True(GameHost.RunUntil(() => TestGame.Log.FindAll(line => line.Contains("Starting level")).Count == number));
				Engine.Step(60);
				// After 60 steps a rate-us or info popup may be up; it is closed before waiting
				// for input to unblock.
				if (ui.CurrentPanel == Panels.Rate) GameHost.Press("RateUsManager.OnNotNowClicked");
				else if (ui.CurrentPanel == Panels.Info) TestGame.ClosePopUp();
				Assert.True(GameHost.RunUntil(() => !QuadaLia.Instance.CharacterController.IsInputBlocked));
				LevelData level = QuadaLia.Instance.LevelController.CurrentLevelData;
				CharacterController player = QuadaLia.Instance.CharacterController;
				// On level 7 a tap near the bottom right, at x width - 240 and y 50, opens the
				// power-up popup. Using it starts the flight, which ends at the head-start
				// target's x to two decimals.
				if (number == 7)
				{
					Touch(TouchPhase.Began, 50f, Screen.width - 240f);
					Touch(TouchPhase.Ended, 50f, Screen.width - 240f);
					Assert.True(GameHost.RunUntil(() => ui.CurrentQuadaLiaInformationPopUpType == QuadaLiaInformationPopUpTypes.PowerUpPopUp && ui.PowerUpPopUpTransform.localScale == Vector3.one));
					GameHost.Press("PowerUpController.UsePowerUp");
					Assert.True(GameHost.RunUntil(() => player.IsQuadaliaFlying));
					Assert.True(GameHost.RunUntil(() => !player.IsQuadaliaFlying));
					Assert.Equal(level.HeadStartTarget.position.x, player.transform.position.x, 2);
				}
				Touch(TouchPhase.Began);
				// On levels 2 and 5 the rope is held for up to 300 steps until the container's
				// last banana is gone, then released. The tutorial entry with OpenPanel for that
				// level must report Success.
				if (number == 2 || number == 5)
				{
					Assert.True(GameHost.RunUntil(() => !level.Banana1Container[level.Banana1Container.Length - 1].gameObject.activeSelf, 300));
					Touch(TouchPhase.Ended);
					Assert.Equal(TutorialState.Success, tutorial.Entries.Find(e => e.Level == number && e.OpenPanel).State);
				}
				Assert.True(RunUntilVictory(), "level " + number);
				// Every level is won with no fails and raises the achieved level to number + 1.
				// Level 10's win logs the free-run unlock, and level 6's Next is followed by
				// closing the video ad.
				Assert.Equal(0, QuadaLia.Instance.LevelController.FailCount);
				Assert.Equal(number + 1, (int)QuadaLia.Instance.MaxAchievedLevel);
				if (number == 10) Assert.True(TestGame.Logged("Unlock episode InfiniteRun"));
				GameHost.Press("VictoryManager.OnNextClicked");
				if (number == 6) GameHost.Press("VideoAdController.HideVideoAd");
			}
			// After level 16's Next, the loaded episode is Swamp.
			Assert.Equal(EpisodeTypes.Swamp, QuadaLia.Instance.LevelController.Episode);
		}
		finally
		{
			GameHost.LevelContent = null;
		}
	}

	[Fact]
	public void AFinishReachedInTheTwoSecondsAfterTheTimeRunsOutIsWon()
	{
		GameHost.LevelContent = (episode, number, level) =>
		{
			if (episode != 1 || number != 1) return;
			GameHost.StartAndAnchor(level);
			// The finish lies below the swing: the player drops into it when the time takes the rope.
			GameHost.Box(level, "FinishArea", -24f, -6f, 20f, 1f, true);
		};
		try
		{
			TestGame.Boot();
			Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
			CharacterController player = QuadaLia.Instance.CharacterController;
			// Past the first level's tutorial, which slows the time.
			QuadaLia.Instance.MaxAchievedLevel = 2;
			Touch(TouchPhase.Began);
			// Once the limit log appears, the player must be walking within 120 steps. Three more
			// seconds pass with no fail and the player still walking, so the finish reached in the
			// grace period counts as a win.
			Assert.True(GameHost.RunUntil(() => TestGame.Logged("Time limit is reached!"), 2400));
			Assert.True(GameHost.RunUntil(() => player.CurrentState == CharacterController.States.Walking, 120));
			Engine.RunSeconds(3f);
			Assert.Equal(0, QuadaLia.Instance.LevelController.FailCount);
			Assert.Equal(CharacterController.States.Walking, player.CurrentState);
		}
		finally
		{
			GameHost.LevelContent = null;
		}
	}

	[Fact]
	public void DyingRestartsThePlayerInTheLevelAndTheFailsCountAtTheFinish()
	{
		GameHost.LevelContent = (episode, number, level) =>
		{
			if (episode != 1 || number != 1) return;
			StartAndAnchor(level);
			Finish(level, episode, number);
			// The final argument tags the box "Water". The box sits under the swing, so letting go
			// once past x -26 drops the player into it.
			Box(level, "Water", -22f, -3.5f, 8f, 1f, false, "Water");
		};
		try
		{
			TestGame.Boot();
			Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
			CharacterController player = QuadaLia.Instance.CharacterController;
			LevelController level = QuadaLia.Instance.LevelController;

			Touch(TouchPhase.Began);
			Assert.True(GameHost.RunUntil(() => player.transform.position.x > -26f));
			Touch(TouchPhase.Ended);
			// A water death resets the player to the start, off the rope and not started, still on
			// level 1.
			Assert.True(GameHost.RunUntil(() => level.FailCount > 0));
			Assert.Equal(DeathReason.Water, player.LastDeathReason);
			Assert.Equal(GameHost.Start, player.transform.position);
			Assert.False(player.OnRope);
			Assert.False(player.IsStartedToPlay);
			Assert.Equal(1, level.CurrentLevel);

			// The next touch wins. The victory panel shows 1 death once its text fills in, and
			// DeathCount is saved as 1.
			Touch(TouchPhase.Began);
			Assert.True(RunUntilVictory());
			Assert.True(GameHost.RunUntil(() => QuadaLia.Instance.UiController.VictoryManager.DeadCountText.text != ""));
			Assert.Equal("1", QuadaLia.Instance.UiController.VictoryManager.DeadCountText.text);
			Assert.Equal(1, ObscuredPrefs.GetInt("DeathCount"));
		}
		finally
		{
			GameHost.LevelContent = null;
		}
	}
}
