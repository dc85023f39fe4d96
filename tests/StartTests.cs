/*
 * Checks that a first start loads the default data, saves it and opens level 1 in scene Episode1.
 * It then checks that a second boot without a fresh save reads the saved data back and resumes at
 * level 2, which is set and saved with PlayerPrefs.Save before rebooting.
 */
using Assets.Scripts;
using Assets.Scripts.Controllers;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstStartLoadsDataAndOpensLevelOneAndASecondStartContinues()
	{
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("SaveGameDataFile > versioning") && TestGame.Logged("Starting level 1")));
		Assert.True(TestGame.Logged("ProcessDefaultGameDataFile > clientconstants"));
		Assert.Equal("Episode1", Application.loadedLevelName);
		Assert.Equal(1, QuadaLia.Instance.LevelController.CurrentLevel);

		QuadaLia.Instance.CurrentLevel = 2;
		PlayerPrefs.Save();
		TestGame.Boot(freshSave: false);
		Assert.True(GameHost.RunUntil(() => QuadaLia.Instance.LevelController != null && QuadaLia.Instance.LevelController.CurrentLevel != 0
			&& TestGame.Logged("LoadGameDataFile > versioning Has Key > True")));
		Assert.Equal(2, QuadaLia.Instance.LevelController.CurrentLevel);
	}
}
