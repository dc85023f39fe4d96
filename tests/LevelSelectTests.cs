using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Controllers;
using Assets.Scripts.Managers.LevelSelector;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelSelectTests
{
	/// <summary>Taps an episode of the level selector.</summary>
	internal static void Click(EpisodeTypes episode)
	{
		GameHost.Press(episode + "/EpisodeItem.OnEpisodeClicked");
		GameHost.RunUntil(() => false, 30);
	}

	/// <summary>Taps a level of the open episode, by the number it shows.</summary>
	internal static void Click(int level)
	{
		GameHost.Press(level + "/LevelItem.OnLevelClicked");
	}

	private static bool[] OpenLevels()
	{
		return Object.FindObjectsOfType<LevelItem>().OrderBy(l => l.Level).Select(l => l.GetComponent<Button>().interactable).ToArray();
	}

	[Fact]
	public void ALevelOfTheSameEpisodeLoadsInPlaceAndOneOfAnotherEpisodeInItsScene()
	{
		MenuTests.BootPlayerAt(20);
		UIController ui = QuadaLia.Instance.UiController;
		LevelController river = QuadaLia.Instance.LevelController;
		GameHost.Press("MainMenuManager.OnPlayClicked");
		Assert.True(GameHost.RunUntil(() => ui.CurrentPanel == Panels.LevelSelect));
		Assert.Equal(new[] { true, true, false, false, false, true },
			Object.FindObjectsOfType<EpisodeItem>().OrderBy(e => e.EpisodeType).Select(e => e.GetComponent<Button>().interactable));

		// Opening an episode by its type (as a win into the next episode does) completes once, when its levels are there.
		var completed = new System.Collections.Generic.List<int>();
		QuadaLia.Instance.LevelSelectionController.LevelSelectorManager.SelectEpisode(EpisodeTypes.Swamp, 0.4f, false, () => completed.Add(OpenLevels().Length));
		GameHost.RunUntil(() => false, 60);
		Assert.Equal(new[] { 15 }, completed);

		Click(EpisodeTypes.River);
		Assert.All(OpenLevels(), Assert.True);
		Click(4);
		Assert.True(GameHost.RunUntil(() => ui.CurrentPanel == Panels.Game));
		Assert.Same(river, QuadaLia.Instance.LevelController);
		Assert.Equal(4, river.CurrentLevel);
		Assert.False(ui.LevelSelectManager.LevelSelectCanvas.gameObject.activeSelf);

		// From the pause panel: Swamp is open up to its level 5, the player's level 20, which it shows selected.
		GameHost.Press("UIController.PauseButtonPressed");
		GameHost.RunUntil(() => false, 30);
		Click(EpisodeTypes.Swamp);
		Assert.Equal(Enumerable.Range(1, 15).Select(l => l <= 5), OpenLevels());
		Assert.Equal(new[] { 5 }, Object.FindObjectsOfType<LevelItem>().Where(l => l.IsSelected).Select(l => l.Level));
		Assert.Throws<System.InvalidOperationException>(() => Click(6));
		Assert.False(GameHost.RunUntil(() => ui.CurrentPanel == Panels.Game, 60));
		Click(2);
		Assert.True(GameHost.RunUntil(() => Application.loadedLevelName == "Episode2" && ui.CurrentPanel == Panels.Game));
		Assert.Equal(EpisodeTypes.Swamp, QuadaLia.Instance.LevelController.Episode);
		Assert.Equal(2, QuadaLia.Instance.LevelController.CurrentLevel);
		Assert.False(ui.PauseManager.PauseCanvas.gameObject.activeSelf);
	}
}
