/*
 * Checks that recording depends on the saved game cam setting, pauses while the pause panel is
 * open and stops on its own after a victory, tagged with the episode's name. Content builds a
 * level 1 that is won by simply falling, and Back drives the panels with the back key.
 */
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Controllers;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

public class EveryplayTests
{
	/// <summary>Level 1 ends in a banana far below the start: the monkey falls into it and wins.</summary>
	private static void Content(int episode, int level, GameObject go)
	{
		// Only River's level 1 gets the banana; every other level loads without it.
		if (episode != 1 || level != 1) return;
		var banana = new GameObject("Banana");
		banana.transform.SetParent(go.transform, false);
		// Far below the start, so the player falls into it and wins without any touch.
		banana.transform.position = new Vector3(-28f, -30f, 0f);
		var box = banana.AddComponent<BoxCollider2D>();
		box.size = new Vector2(10f, 2f);
		// A trigger reports the player's overlap instead of stopping the fall.
		box.isTrigger = true;
		banana.AddComponent<SpriteRenderer>();
		banana.AddComponent<Banana>();
	}

	private static void Back(QuadaLia q, Panels expected)
	{
		// Escape acts as the back key; the panel must change within 120 frames, then 60 more
		// frames pass before the caller goes on.
		Engine.Key(KeyCode.Escape);
		Assert.True(GameHost.RunUntil(() => q.UiController.CurrentPanel == expected, 120));
		Engine.Step(60);
	}

	[Fact]
	public void RecordingNeedsTheGameCamAndPausesWithThePauseMenuAndStopsAfterVictory()
	{
		GameHost.LevelContent = Content;
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
		QuadaLia q = QuadaLia.Instance;
		q.MaxAchievedLevel = 2;

		// A new Android install starts with the game cam off: nothing is recorded.
		Assert.False(ObscuredPrefs.GetBool("RecordEnabled"));
		GameHost.Press("EveryplayController.StartRecord");
		Assert.False(Everyplay.IsRecording());

		// Pause, camera button, game cam on, back, back: the choice is saved.
		Back(q, Panels.Pause);
		GameHost.Press("PauseManager.OnCameraButtonClicked");
		Engine.Step(60);
		Assert.Equal(Panels.Info, q.UiController.CurrentPanel);
		GameHost.Press("UIController.EnableRecord");
		Assert.True(ObscuredPrefs.GetBool("RecordEnabled"));
		Back(q, Panels.Pause);
		Back(q, Panels.Game);

		GameHost.Press("EveryplayController.StartRecord");
		Assert.True(Everyplay.IsRecording());
		Back(q, Panels.Pause);
		Assert.True(Everyplay.IsPaused());
		Back(q, Panels.Game);
		Assert.False(Everyplay.IsPaused());

		Assert.True(GameHost.RunUntil(() => q.UiController.CurrentPanel == Panels.Victory, 600));
		Assert.True(Everyplay.IsRecording());
		// Recording is still on as the victory panel shows and must stop within the next 120
		// frames.
		Assert.True(GameHost.RunUntil(() => !Everyplay.IsRecording(), 120));
		// Metadata is a private static field, read through reflection to check what the recording
		// was tagged with.
		var metadata = (Dictionary<string, object>)typeof(Everyplay).GetField("Metadata", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Assert.Equal("River", metadata["episode"]);
		GameHost.LevelContent = null;
	}
}
