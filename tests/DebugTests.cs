using Assets.Scripts;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

public class DebugTests
{
	[Fact]
	public void DebugButtonsRewriteTheSaveAndQuitAndTheConsoleButtonShowsTheLog()
	{
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
		QuadaLia q = QuadaLia.Instance;
		int bananas = q.CharacterController.BananaCount;

		GameHost.Press("DebugMenuManager.OnExtraBananaPressed");
		Assert.Equal(bananas + 1000, ObscuredPrefs.GetInt("Banana"));
		Assert.False(Engine.QuitRequested);
		GameHost.Press("DebugMenuManager.OnUnlockPressed");
		Assert.Equal(75, ObscuredPrefs.GetInt("MaxAchievedLevel"));
		Assert.True(Engine.QuitRequested);

		// The console logs the build at start; its "C" button at the bottom right opens the window with the log.
		Assert.True(TestGame.Logged("Version: 1 local"));
		Assert.Empty(GUILayout.Labels);
		Engine.Touch(TouchPhase.Began, new Vector2(Screen.width - 10f, 10f));
		Engine.Step();
		Engine.Touch(TouchPhase.Ended, new Vector2(Screen.width - 10f, 10f));
		Engine.Step(2);
		Assert.Contains(GUILayout.Labels, label => label.Contains("MaxAchievedLevel: 75"));
		// Its Clear button empties it, its Close button closes the window.
		Engine.GuiClick("Clear");
		Engine.Step(2);
		Assert.DoesNotContain(GUILayout.Labels, label => label.Contains("MaxAchievedLevel: 75"));
		Engine.GuiClick("Close");
		Engine.Step(2);
		Assert.Empty(GUILayout.Labels);

		GameHost.Press("DebugMenuManager.OnResetPressed");
		Assert.False(ObscuredPrefs.HasKey("MaxAchievedLevel"));
		GameHost.Press("DebugMenuManager.OnZeroBananaPressed");
		Assert.Equal(0, ObscuredPrefs.GetInt("Banana", -1));
	}
}
