using Assets.Scripts;
using Assets.Scripts.Controllers;
using CodeStage.AntiCheat.ObscuredTypes;
using GooglePlayGames;
using UnityEngine;
using Xunit;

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
}
