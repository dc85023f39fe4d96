using Assets.Scripts;
using Assets.Scripts.Controllers;
using CodeStage.AntiCheat.ObscuredTypes;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using static GameHost;

public class LeaderboardTests
{
	[Fact]
	public void ScoresOfAWinWaitUntilTheRankingButtonSignsInAndThenShowTheBoard()
	{
		GameHost.LevelContent = (episode, level, go) => { if (level == 1) FacebookTests.FinishAtStart(go); };
		try
		{
			// The first start signs in, so the win's score and death count go straight to the boards.
			TestGame.Boot();
			Assert.True(GameHost.RunUntil(() => PlayGamesPlatform.ReportedScores.Count == 2));
			Assert.Equal(new long[] { 60 }, PlayGamesPlatform.ReportedScores[GameServiceController.SkorLeaderboardID]);
			Assert.Equal(new long[] { 0 }, PlayGamesPlatform.ReportedScores[GameServiceController.DeathLeaderboardID]);

			// A later start does not ask again: the next win's scores wait in the backlog.
			PlayerPrefs.Save();
			TestGame.Boot(freshSave: false);
			Assert.True(GameHost.RunUntil(() => ObscuredPrefs.GetString("LeaderboardBacklog").Contains(GameServiceController.DeathLeaderboardID)));
			Assert.Equal("YOUR_SCORE_LEADERBOARD_ID:60;YOUR_DEATH_LEADERBOARD_ID:0", ObscuredPrefs.GetString("LeaderboardBacklog"));
			Assert.Empty(PlayGamesPlatform.ReportedScores);

			Assert.True(GameHost.RunUntil(FacebookTests.VictoryShown));
			GameHost.Press("VictoryManager.OnMainMenuClicked");
			Assert.True(GameHost.RunUntil(() => QuadaLia.Instance.UiController.CurrentPanel == Panels.Welcome));
			GameHost.Press("MainMenuManager.OnRankingClicked");
			Assert.Equal(new long[] { 60 }, PlayGamesPlatform.ReportedScores[GameServiceController.SkorLeaderboardID]);
			Assert.Equal(new long[] { 0 }, PlayGamesPlatform.ReportedScores[GameServiceController.DeathLeaderboardID]);
			Assert.Equal("", ObscuredPrefs.GetString("LeaderboardBacklog"));
			Assert.Empty(PlayGamesPlatform.ShownLeaderboards);

			GameHost.Press("MainMenuManager.OnRankingClicked");
			Assert.Equal(new[] { GameServiceController.SkorLeaderboardID }, PlayGamesPlatform.ShownLeaderboards);
		}
		finally
		{
			GameHost.LevelContent = null;
		}
	}

	[Fact]
	public void AReleaseThatFliesMoreThanTwentyUnitsToTheFinishIsReportedAsTheLongestJumpAtTheWin()
	{
		GameHost.LevelContent = (episode, number, level) =>
		{
			if (episode != 1 || number != 1) return;
			StartAndAnchor(level);
			// Far below and to the right of the release: the landing, the finish over it, the end banana beyond.
			Box(level, "Landing", 5f, -6f, 8f, 1f, false);
			Box(level, "FinishArea", 4f, -0.5f, 1f, 10f, true);
			GameObject end = Box(level, "Banana", 7f, Start.y + 3.03f, 1f, 1f, true);
			end.AddComponent<SpriteRenderer>();
			end.AddComponent<Banana>();
		};
		try
		{
			TestGame.Boot();
			Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
			Transform player = QuadaLia.Instance.CharacterController.transform;

			// Shoot the rope, drag right for a strong swing, and let go on the way down to the right.
			Engine.Touch(TouchPhase.Began, new Vector2(400f, 300f));
			Engine.Step(2);
			Engine.Touch(TouchPhase.Moved, new Vector2(1000f, 300f));
			Assert.True(GameHost.RunUntil(() => player.position.x > -22.5f));
			Engine.Touch(TouchPhase.Ended, new Vector2(1000f, 300f));
			Engine.Step();
			Assert.False(QuadaLia.Instance.CharacterController.OnRope);

			Assert.True(GameHost.RunUntil(FacebookTests.VictoryShown));
			long jump = Assert.Single(PlayGamesPlatform.ReportedScores[GameServiceController.JumpLeaderboardID]);
			Assert.True(jump > 89, "20 units give 20^1.5 = 89; got " + jump);
			Assert.Equal(-1f, QuadaLia.Instance.UiController.MaxJumpScore);
		}
		finally
		{
			GameHost.LevelContent = null;
		}
	}
}
