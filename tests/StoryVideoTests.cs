/*
 * Boots the game to level 1 and presses Story twice: online it plays the streamed video, and
 * offline it plays nothing and opens the info panel with a connection message.
 */
using Assets.Scripts;
using Assets.Scripts.Controllers;
using UnityEngine.Hosting;
using Xunit;

public class StoryVideoTests
{
	[Fact]
	public void StoryPlaysTheStreamedVideoAndOfflineShowsTheConnectionError()
	{
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
		QuadaLia q = QuadaLia.Instance;

		GameHost.Press("MainMenuManager.OnStoryClicked");
		Assert.Equal(new[] { "http://video.example/videos/story.mp4" }, Engine.PlayedMovies);

		Engine.InternetReachable = false;
		GameHost.Press("MainMenuManager.OnStoryClicked");
		// Still one entry, so the offline press played no second movie.
		Assert.Single(Engine.PlayedMovies);
		Assert.Equal(Panels.Info, q.UiController.CurrentPanel);
		Assert.Equal("Please check your internet connection and try again.",
			q.UiController.WindowPopUpGeneralInformation.TextGeneralInformationDescription.text);
	}
}
