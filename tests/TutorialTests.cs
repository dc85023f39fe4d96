using Assets.Scripts;
using Assets.Scripts.Controllers;
using Assets.Scripts.PowerUp;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using CharacterController = Assets.Scripts.Controllers.CharacterController;
using Object = UnityEngine.Object;

public class TutorialTests
{
	private static readonly Vector2 Finger = new Vector2(640f, 360f);

	/// <summary>
	/// Every level has a ceiling to throw the rope at; level 2 has the tutorial bananas T1 and T2 on the swing, level 5
	/// a deadly object there, level 7 water below the start and the bird power-up on offer.
	/// </summary>
	private static void Content(int episode, int level, GameObject go)
	{
		Box("Ceiling", go.transform, new Vector3(0f, 8f, 0f), new Vector2(100f, 1f), false);
		if (level == 5) Box("Spikes", go.transform, new Vector3(-25f, -1f, 0f), new Vector2(1f, 4f), true).tag = "Dead";
		if (level == 7)
		{
			Box("Water", go.transform, new Vector3(-28f, -5f, 0f), new Vector2(100f, 1f), false).tag = "Water";
			go.GetComponent<LevelData>().IsTutanBirdEnabled = true;
		}
		if (level != 2) return;
		Transform t1 = new GameObject("T1").transform, t2 = new GameObject("T2").transform;
		t1.SetParent(go.transform, false);
		t2.SetParent(go.transform, false);
		Box("Banana-T1", t1, new Vector3(-24f, -2f, 0f), new Vector2(1f, 4f), true).AddComponent<Banana>();
		Box("Banana-T2", t2, new Vector3(-22f, -2f, 0f), new Vector2(1f, 4f), true).AddComponent<Banana>();
		go.GetComponent<LevelData>().Banana1Container = new[] { t1, t2 };
	}

	private static GameObject Box(string name, Transform parent, Vector3 position, Vector2 size, bool trigger)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.position = position;
		var box = go.AddComponent<BoxCollider2D>();
		box.size = size;
		box.isTrigger = trigger;
		return go;
	}

	[Fact]
	public void NewPlayerIsShownHowToHoldAndReleaseOnLevelOne()
	{
		GameHost.LevelContent = Content;
		TestGame.Boot();
		QuadaLia q = null;
		Assert.True(GameHost.RunUntil(() => (q = QuadaLia.Instance) != null && q.InputController.HasCustomHandler));
		var ui = Object.FindObjectOfType<TutorialUI>();
		CharacterController cc = q.CharacterController;

		Assert.Equal(1, q.LevelController.CurrentLevel);
		Assert.Equal("Tap and hold to throw your rope.", ui.Text1.text);
		Assert.True(ui.Text1.enabled);
		Assert.Equal(0.3f, Time.timeScale);
		Assert.False(q.InputController.CanPressPauseButton);

		Engine.Touch(TouchPhase.Began, Finger);
		Engine.Step(20);
		Assert.True(cc.OnRope);
		Engine.Touch(TouchPhase.Ended, Finger);
		Engine.Step(2);

		Assert.False(cc.OnRope);
		Assert.False(ui.Text1.enabled);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(q.InputController.HasCustomHandler);
		GameHost.LevelContent = null;
	}

	[Fact]
	public void LevelTwoStepFreezesUntilTouchedKillsAFailedTryAndSavesTheBananasOnSuccess()
	{
		GameHost.LevelContent = Content;
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
		QuadaLia.Instance.MaxAchievedLevel = 2;
		QuadaLia.Instance.CurrentLevel = 2;
		PlayerPrefs.Save();
		TestGame.Boot(freshSave: false);
		QuadaLia q = null;
		Assert.True(GameHost.RunUntil(() => (q = QuadaLia.Instance) != null && q.UiController.CurrentPanel == Panels.Tutorial));
		var ui = Object.FindObjectOfType<TutorialUI>();
		CharacterController cc = q.CharacterController;

		// The step opens the tutorial panel: the monkey hangs still until the first touch, which throws the rope.
		Assert.Equal(2, q.LevelController.CurrentLevel);
		Assert.Equal("Tap and hold to throw your rope.", ui.NewTutText1.text);
		Engine.Step(30);
		Assert.Equal(GameHost.Start, cc.transform.position);
		Engine.Touch(TouchPhase.Began, Finger);
		Engine.Step(30);
		Assert.Equal(Panels.Game, q.UiController.CurrentPanel);
		Assert.True(cc.OnRope);
		Assert.Equal("Swing and grab the bananas.", ui.NewTutText2.text);

		// Let go before the bananas: the try fails, the monkey dies of it and the step starts again.
		Engine.Touch(TouchPhase.Ended, Finger);
		Assert.True(GameHost.RunUntil(() => q.UiController.CurrentPanel == Panels.Tutorial, 120));
		Assert.Equal(DeathReason.Tutorial, cc.LastDeathReason);
		Assert.Equal(1, q.LevelController.FailCount);

		// Swing through both bananas, then let go: the step is passed and the two bananas are saved as taken.
		Engine.Touch(TouchPhase.Began, Finger);
		Assert.True(GameHost.RunUntil(() => ui.NewTutText1.text == "Great! Now release to jump to the finish.", 600));
		Engine.Touch(TouchPhase.Ended, Finger);
		Engine.Step(30);
		Assert.Equal(1, q.LevelController.FailCount);
		Assert.True(q.InputController.CanPressPauseButton);
		Assert.False(q.InputController.HasCustomHandler);
		Assert.StartsWith(";11;", ObscuredPrefs.GetString("BananaData_1"));
		GameHost.LevelContent = null;
	}

	[Fact]
	public void ADeathRightAfterAFailedLevelFiveTryIsTheOnlyOne()
	{
		// Level 5 has a ceiling and spikes just below where a throw and an early release leave the player.
		GameHost.LevelContent = (episode, level, go) =>
		{
			Box("Ceiling", go.transform, new Vector3(0f, 8f, 0f), new Vector2(100f, 1f), false);
			if (level == 5) Box("Spikes", go.transform, new Vector3(-26.6f, -1.15f, 0f), new Vector2(0.8f, 1f), true).tag = "Dead";
		};
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
		QuadaLia q = QuadaLia.Instance;
		q.MaxAchievedLevel = 5;
		GameHost.Press("LevelController.LoadLevel", 5);
		Assert.True(GameHost.RunUntil(() => q.UiController.CurrentPanel == Panels.Tutorial, 60));

		// A tap: the try fails 0.2 s after the release, and the player falls onto the spikes before its death comes.
		Engine.Touch(TouchPhase.Began, Finger);
		Engine.Step(2);
		Engine.Touch(TouchPhase.Ended, Finger);
		Assert.True(GameHost.RunUntil(() => q.LevelController.FailCount > 0, 60));
		Engine.Step(60);
		Assert.Equal(1, q.LevelController.FailCount);
		Assert.Equal(DeathReason.Block, q.CharacterController.LastDeathReason);
		Assert.True(q.InputController.HasCustomHandler);
		GameHost.LevelContent = null;
	}

	[Fact]
	public void ADeathDuringAStepKillsOnceAndThreeFailsFromLevelSevenPointAtAPowerUp()
	{
		GameHost.LevelContent = Content;
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
		QuadaLia q = QuadaLia.Instance;
		var ui = Object.FindObjectOfType<TutorialUI>();
		q.MaxAchievedLevel = 5;
		GameHost.Press("LevelController.LoadLevel", 5);
		Assert.True(GameHost.RunUntil(() => q.UiController.CurrentPanel == Panels.Tutorial, 60));

		// Swinging into the spikes during the level-5 step: one death, and the step starts again.
		Engine.Touch(TouchPhase.Began, Finger);
		Assert.True(GameHost.RunUntil(() => q.LevelController.FailCount > 0, 300));
		Engine.Touch(TouchPhase.Ended, Finger);
		Engine.Step(60);
		Assert.Equal(1, q.LevelController.FailCount);
		Assert.Equal(DeathReason.Block, q.CharacterController.LastDeathReason);
		Assert.True(q.InputController.HasCustomHandler);

		// Falling into the water at level 7: at the third fail the finger points at the bird's button.
		q.MaxAchievedLevel = 7;
		GameHost.Press("LevelController.LoadLevel", 7);
		Assert.True(GameHost.RunUntil(() => q.LevelController.FailCount == 2, 600));
		Assert.Equal(0f, ui.Tut7Parmak.eulerAngles.z);
		Assert.True(GameHost.RunUntil(() => q.LevelController.FailCount == 3, 300));
		Engine.Step();
		Assert.Equal(270f, ui.Tut7Parmak.eulerAngles.z);
		GameHost.LevelContent = null;
	}
}
