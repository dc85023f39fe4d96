/*
 * Drives the free run through the shared game host and checks its prizes, clock, block placement
 * and scoring. Each test first calls EnterFreeRun, which boots the game, raises the achieved
 * level, enters the run and closes its introduction popup. The tests then steer the player with
 * simulated touches and axis input, stepping frames until a condition holds. SwingUntil repeats
 * rope swings until the caller's predicate turns true. The static accessors read through the
 * QuadaLia singleton on every use, so they follow whichever instance the latest boot created.
 */
using System;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Controllers;
using Assets.Scripts.InfiniteRun;
using CodeStage.AntiCheat.ObscuredTypes;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using CharacterController = Assets.Scripts.Controllers.CharacterController;
using Object = UnityEngine.Object;

public class InfiniteRunTests
{
	/// <summary>
	/// Looked up on each access rather than stored, so after a restart these return the controllers
	/// that are live at that moment.
	/// </summary>
	private static InfiniteRunnerController Run { get { return QuadaLia.Instance.InfiniteRunnerController; } }
	private static CharacterController Player { get { return QuadaLia.Instance.CharacterController; } }
	private static UIController UI { get { return QuadaLia.Instance.UiController; } }

	/// <summary>Starts the game, reaches the given level, goes to the free run and closes its first-visit introduction.</summary>
	private static void EnterFreeRun(int maxLevel)
	{
		// The achieved level is written only after level 1 has started, so it lands on the
		// instance this boot created; the free-run button is pressed after that.
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
		QuadaLia.Instance.MaxAchievedLevel = maxLevel;
		GameHost.Press("UIController.GoToInfinite");
		// Two waits are chained: first the Info panel must appear, then the free-run popup must
		// have grown to full scale, so the close press only comes once the popup is fully shown.
		Assert.True(GameHost.RunUntil(() => UI.CurrentPanel == Panels.Info) && GameHost.RunUntil(() => UI.FreeRunRectTransform.localScale == Vector3.one));
		Assert.Equal("Infinite", Application.loadedLevelName);
		// The close handler takes the popup's name and a null third argument.
		GameHost.Press("UIController.CloseQuadaLiaPopUp", "FreeRunPopUp", null);
		Assert.True(GameHost.RunUntil(() => UI.CurrentPanel == Panels.Game));
	}

	/// <summary>Swings on: a rope from the top of each jump, pushing right on it, let go as it swings up.</summary>
	private static bool SwingUntil(Func<bool> done)
	{
		var body = Player.GetComponent<Rigidbody2D>();
		// A rightward push of 0.6 is held for the whole loop and reset to zero afterwards, so
		// later steps start with no horizontal input.
		Engine.SetAxis("Horizontal", 0.6f);
		// At most 60 swings, each waiting up to 300 steps per phase; done is checked inside every
		// wait so a swing stops as soon as the goal is met. The result is done() itself, so a
		// caller asserting it fails if 60 swings were not enough.
		for (int swing = 0; swing < 60 && !done(); swing++)
		{
			Engine.Touch(TouchPhase.Began, new Vector2(100, 100));
			GameHost.RunUntil(() => done() || body.velocity.y > 0.5f, 300);
			Engine.Touch(TouchPhase.Ended, new Vector2(100, 100));
			GameHost.RunUntil(() => done() || body.velocity.y < 0f, 300);
		}
		Engine.SetAxis("Horizontal", 0f);
		return done();
	}

	/// <summary>
	/// Every InfiniteBlock currently in the scene; the tests use their x positions to see where
	/// sections lie.
	/// </summary>
	private static InfiniteBlock[] Blocks()
	{
		return Object.FindObjectsOfType<InfiniteBlock>();
	}

	[Fact]
	public void AFreeRunPaysAGrowingPrizePerSectionAndEndsOnTheScoreBoard()
	{
		EnterFreeRun(10);
		// Right after entry, blocks already reach more than 150 units ahead of the player.
		Assert.True(Blocks().Max(b => b.transform.position.x) > Player.transform.position.x + 150);
		// The only water animations in the scene are those laid on the water; the pool keeps its spares out of it.
		Assert.All(Object.FindObjectsOfType<Transform>().Where(t => t.name == "waterAnimPrefab(Clone)"), t => Assert.True(t.position.y < -5f));
		int bananas = Player.BananaCount;

		// The prize grows per section: the first section pays 1 banana and the second pays 2, so
		// the count goes from bananas + 1 to bananas + 3.
		Assert.True(SwingUntil(() => Run.CompletedMapCount == 1));
		Assert.Equal(bananas + 1, Player.BananaCount);
		Assert.True(GameHost.RunUntil(() => Player.CurrentState == CharacterController.States.Playing));
		// The second section's limit is expected to be 270 * 0.13 = 35.1, compared to three
		// decimals, and the time bar starts it full.
		Assert.Equal(270 * 0.13f, Run.MapGenerator.CurrentTimeLimit, 3);
		Assert.Equal(1f, UI.TimeBar.fillAmount);
		Assert.True(SwingUntil(() => Run.CompletedMapCount == 2));
		Assert.Equal(bananas + 1 + 2, Player.BananaCount);
		// Section scores add up: 60 for the first plus 70 for the second makes 130.
		Assert.Equal(60 + 70, Run.InfiniteRunScore);
		// After two sections, no block lies at or before x 150.
		Assert.True(Blocks().Min(b => b.transform.position.x) > 150);

		// Out of the second tunnel the player lets go and drops into the water.
		Assert.True(GameHost.RunUntil(() => UI.CurrentPanel == Panels.Victory));
		// The run's score is read once and must match the shown score, the shown best, the saved
		// FreeRunScore and the single leaderboard report; on a first run the best equals the
		// score.
		int score = Run.InfiniteRunScore;
		Assert.Equal(score.ToString(), UI.InfiniteRunVictoryManager.InfiniteScoreText.text);
		Assert.Equal(score.ToString(), UI.InfiniteRunVictoryManager.InfiniteHighScoreText.text);
		Assert.Equal(score, ObscuredPrefs.GetInt("FreeRunScore"));
		Assert.Equal(new long[] { score }, PlayGamesPlatform.ReportedScores[GameServiceController.FreeRunSkorLeaderboardID]);
		Assert.False(TestGame.Logged("Exception"));

		// Restart puts the player back at the host's start x with a zero score, and blocks are
		// again laid below x 0.
		GameHost.Press("InfiniteRunVictoryManager.OnRestartClicked");
		Assert.True(GameHost.RunUntil(() => UI.CurrentPanel == Panels.Game));
		Assert.Equal(GameHost.Start.x, Player.transform.position.x);
		Assert.Equal(0, Run.InfiniteRunScore);
		Assert.True(Blocks().Min(b => b.transform.position.x) < 0);

		// A short second run ends in the water: the best stays, and Main menu leaves.
		Engine.Touch(TouchPhase.Began, new Vector2(100, 100));
		// A predicate that is never true just steps 20 frames, giving a brief rope hold before the
		// release.
		GameHost.RunUntil(() => false, 20);
		Engine.Touch(TouchPhase.Ended, new Vector2(100, 100));
		Assert.True(GameHost.RunUntil(() => UI.CurrentPanel == Panels.Victory));
		// The lower score leaves the shown best and the saved value at the first run's score, and
		// the leaderboard still holds one report.
		Assert.True(Run.InfiniteRunScore < score);
		Assert.Equal(score.ToString(), UI.InfiniteRunVictoryManager.InfiniteHighScoreText.text);
		Assert.Equal(score, ObscuredPrefs.GetInt("FreeRunScore"));
		Assert.Single(PlayGamesPlatform.ReportedScores[GameServiceController.FreeRunSkorLeaderboardID]);
		GameHost.Press("InfiniteRunVictoryManager.OnMainMenuClicked");
		Assert.True(GameHost.RunUntil(() => UI.CurrentPanel == Panels.Welcome));
	}

	[Fact]
	public void TheClockStartsAtTheFirstRopeNotOnResumingAPauseAndRunningOutEndsTheRun()
	{
		EnterFreeRun(10);
		// A touch near the top-right corner opens the pause panel.
		Engine.Touch(TouchPhase.Began, new Vector2(Screen.width - 5, Screen.height - 5));
		Engine.Step(5);
		Engine.Touch(TouchPhase.Ended, new Vector2(Screen.width - 5, Screen.height - 5));
		Assert.True(GameHost.RunUntil(() => UI.CurrentPanel == Panels.Pause));
		// 60 paused steps, then 300 steps after resuming with no rope shot; the bar staying full
		// shows that neither the pause nor the resume started the clock.
		GameHost.RunUntil(() => false, 60);
		GameHost.Press("PauseManager.OnResumeClicked");
		Assert.True(GameHost.RunUntil(() => UI.CurrentPanel == Panels.Game));
		GameHost.RunUntil(() => false, 300);
		Assert.Equal(1f, UI.TimeBar.fillAmount);

		// The first rope starts one clock; the player hangs on until it runs out.
		Engine.Touch(TouchPhase.Began, new Vector2(100, 100));
		// Time.time at the first rope shot is the reference for the run's length.
		float roped = Time.time;
		GameHost.RunUntil(() => false, 300);
		// After 300 steps the fill must lie between 1 - 5.3/27.3 and 1 - 4.7/27.3, which means 4.7
		// to 5.3 s of a 27.3 s clock have been used.
		Assert.InRange(UI.TimeBar.fillAmount, 1 - 5.3f / 27.3f, 1 - 4.7f / 27.3f);
		// The player keeps hanging for up to 1500 steps; the run must end between 27 and 29.5 s
		// after the shot, with Time as the death reason.
		Assert.True(GameHost.RunUntil(() => UI.CurrentPanel == Panels.Victory, 1500));
		Assert.InRange(Time.time - roped, 27f, 29.5f);
		Assert.Equal(DeathReason.Time, Player.LastDeathReason);
	}

	[Fact]
	public void PastLevelFortyTheSectionsTakeTurnsThroughThreeEpisodesAndThePrizeAddsTheEpisode()
	{
		// Level 40 is the case under test: episodes change from section to section.
		EnterFreeRun(40);
		int bananas = Player.BananaCount;
		Assert.True(SwingUntil(() => Run.CompletedMapCount == 1));
		Assert.Equal(bananas + 1, Player.BananaCount);
		// After the first section the run is on episode 2, and every block inside the current
		// map's start and end belongs to episode 2.
		Assert.Equal(2, Run.CurrentEpisode);
		Assert.All(Blocks().Where(b => b.transform.position.x > Run.MapGenerator.CurrentMapStart && b.transform.position.x < Run.MapGenerator.CurrentMapEnd), b => Assert.Equal(2, b.Episode));
		Assert.True(GameHost.RunUntil(() => Player.CurrentState == CharacterController.States.Playing));
		Assert.True(SwingUntil(() => Run.CompletedMapCount == 2));
		// The second section pays 3 bananas here, against 2 at level 10, and the episode moves on
		// to 3.
		Assert.Equal(bananas + 1 + 3, Player.BananaCount);
		Assert.Equal(3, Run.CurrentEpisode);
	}
}
