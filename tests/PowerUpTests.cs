using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Controllers;
using Assets.Scripts.EpisodeMechanics;
using Assets.Scripts.Helpers;
using Assets.Scripts.PowerUp;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

public class PowerUpTests
{
	/// <summary>The right-most power-up cell of the game panel's bottom-right row, as a finger taps it.</summary>
	private static readonly Vector2 LastCell = new Vector2(Screen.width - 96f, 50f);
	private static readonly Vector2 CellBeforeLast = new Vector2(Screen.width - 240f, 50f);

	private static BoxCollider2D _fire;

	/// <summary>Level 1 of River offers head start and stop fire, has a fire jet and water far below the start.</summary>
	private static void Level(int episode, int level, GameObject go)
	{
		if (episode != 1 || level != 1) return;
		var data = go.GetComponent<LevelData>();
		data.IsTutanBirdEnabled = true;
		data.IsStopFireEnabled = true;
		data.HeadStartTarget = new GameObject("HeadStartTarget").transform;
		data.HeadStartTarget.SetParent(go.transform, false);
		data.HeadStartTarget.position = new Vector3(10f, 0f, 0f);
		var jet = new GameObject("Fire") { IsBlank = true };
		jet.transform.SetParent(go.transform, false);
		_fire = jet.AddComponent<Puskurme>().FireCollision.GetComponent<BoxCollider2D>();
		var water = new GameObject("Water") { tag = "Water" };
		water.transform.SetParent(go.transform, false);
		water.transform.position = new Vector3(0f, -60f, 0f);
		water.AddComponent<BoxCollider2D>().size = new Vector2(300f, 2f);
	}

	/// <summary>The power-up cells of the game panel's row, one per type, as the entrance scene holds them.</summary>
	private static void Tap(Vector2 position)
	{
		Engine.Touch(TouchPhase.Began, position);
		Engine.Step();
		Engine.Touch(TouchPhase.Ended, position);
		Engine.Step();
	}

	/// <summary>Runs until the pop-up has scaled in, when its buttons take presses.</summary>
	private static bool PopUpOpen(QuadaLiaInformationPopUpTypes type, RectTransform window)
	{
		UIController ui = QuadaLia.Instance.UiController;
		return GameHost.RunUntil(() => ui.CurrentQuadaLiaInformationPopUpType == type && window.localScale == Vector3.one);
	}

	private static void StartLevelOneWithProgress(int bananas)
	{
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1") && QuadaLia.Instance.UiController.CurrentPanel == Panels.Game));
		QuadaLia.Instance.MaxAchievedLevel = 7;
		QuadaLia.Instance.CharacterController.SetBananaCount(bananas);
	}

	[Fact]
	public void PowerUpsAreTriedFreeOnceThenPaidWithBananasAndStayForTheLevelAfterADeath()
	{
		GameHost.LevelContent = Level;
		try
		{
			StartLevelOneWithProgress(100);
			new TutanBirdPowerUp().IsTrialUsed = true;
			UIController ui = QuadaLia.Instance.UiController;
			PowerUp_PopUp popUp = QuadaLia.Instance.PowerUpController.PowerUpPopUp;
			CharacterController player = QuadaLia.Instance.CharacterController;
			Assert.True(ui.ArePowerupsVisible);
			Assert.Equal(new List<PowerUpTypes> { PowerUpTypes.TutanBird, PowerUpTypes.StopFire }, QuadaLia.Instance.InputController.PowerUpsInThisLevel);

			// Stop fire: the one free trial.
			Tap(LastCell);
			Assert.True(PopUpOpen(QuadaLiaInformationPopUpTypes.PowerUpPopUp, ui.PowerUpPopUpTransform));
			Assert.Equal(Loc.PowerUp_StopFire, popUp.PowerUpName.text);
			Assert.Equal("0", popUp.PowerUpPrice.text);
			Assert.Equal(Loc.PowerUp_Try, popUp.BuyText.text);
			GameHost.Press("PowerUpController.UsePowerUp");
			Assert.True(GameHost.RunUntil(() => !_fire.enabled));
			Assert.Equal(100, player.BananaCount);
			Assert.True(new StopFirePowerUp().IsTrialUsed);

			// Head start: its trial is gone, so 25 bananas × episode 1; the bird carries the player to the target.
			Assert.Equal(new List<PowerUpTypes> { PowerUpTypes.TutanBird }, QuadaLia.Instance.InputController.PowerUpsInThisLevel);
			Tap(LastCell);
			Assert.True(PopUpOpen(QuadaLiaInformationPopUpTypes.PowerUpPopUp, ui.PowerUpPopUpTransform));
			Assert.Equal((Constants.PowerUpFees[PowerUpTypes.TutanBird] * 1).ToString(), popUp.PowerUpPrice.text);
			Assert.Equal(Loc.PowerUp_Use, popUp.BuyText.text);
			GameHost.Press("PowerUpController.UsePowerUp");
			Assert.True(GameHost.RunUntil(() => player.IsQuadaliaFlying));
			Assert.True(GameHost.RunUntil(() => !player.IsQuadaliaFlying));
			Assert.Equal(75, player.BananaCount);
			Assert.Equal(10f, player.transform.position.x, 2);
			Assert.Equal(0.6f, ui.TimeBar.fillAmount, 2);
			Assert.False(ui.ArePowerupsVisible);

			// A death keeps both for this level: the fire stays off and the player starts at the target.
			Assert.True(GameHost.RunUntil(() => QuadaLia.Instance.LevelController.FailCount == 1, 1200));
			Assert.False(_fire.enabled);
			Assert.Equal(10f, player.transform.position.x, 2);
			Assert.True(ObscuredPrefs.GetBool("ERiverL1SF") && ObscuredPrefs.GetBool("ERiverL1TB"));
			Assert.Equal(75, ObscuredPrefs.GetInt("Banana"));
		}
		finally
		{
			GameHost.LevelContent = null;
		}
	}

	[Fact]
	public void TooFewBananasTurnThePowerUpPopUpIntoOffersOfARewardedVideoOrTheStore()
	{
		GameHost.LevelContent = Level;
		try
		{
			StartLevelOneWithProgress(0);
			new StopFirePowerUp().IsTrialUsed = true;
			new TutanBirdPowerUp().IsTrialUsed = true;
			UIController ui = QuadaLia.Instance.UiController;
			CharacterController player = QuadaLia.Instance.CharacterController;
			Tap(LastCell);
			Assert.True(PopUpOpen(QuadaLiaInformationPopUpTypes.PowerUpPopUp, ui.PowerUpPopUpTransform));
			GameHost.Press("PowerUpController.UsePowerUp");
			Assert.True(PopUpOpen(QuadaLiaInformationPopUpTypes.NotEnoughBananaPopUp, ui.BananaWarningRectTransform));
			Assert.True(_fire.enabled);
			Assert.False(ObscuredPrefs.GetBool("ERiverL1SF"));

			// The video button: a rewarded video earns bananas, then the earned-bananas window leads back to the game.
			GameHost.Press("UIController.ShowRewardedVideoFromPowerup");
			Assert.True(GameHost.RunUntil(() => player.BananaCount == Constants.AdvertisementRewardBananaCount));
			Assert.True(PopUpOpen(QuadaLiaInformationPopUpTypes.GeneralInformationPopUp, ui.WindowPopUpGeneralInformation.RectTransformGeneralInformation));
			GameHost.Press("UIController.CloseCurrentQuadaLiaPopUp");
			Assert.True(GameHost.RunUntil(() => ui.CurrentPanel == Panels.Game && ui.ArePowerupsVisible));

			// Still too few for the head start (25): the store button opens the store.
			Tap(CellBeforeLast);
			Assert.True(PopUpOpen(QuadaLiaInformationPopUpTypes.PowerUpPopUp, ui.PowerUpPopUpTransform));
			Assert.Equal(Loc.PowerUp_HeadStart, QuadaLia.Instance.PowerUpController.PowerUpPopUp.PowerUpName.text);
			GameHost.Press("PowerUpController.UsePowerUp");
			Assert.True(PopUpOpen(QuadaLiaInformationPopUpTypes.NotEnoughBananaPopUp, ui.BananaWarningRectTransform));
			GameHost.Press("UIController.OpenStoreFromNotEnoughBananas");
			Assert.True(GameHost.RunUntil(() => ui.StoreManager.StoreCanvas.gameObject.activeSelf && ui.CurrentPanel == Panels.Store));
			Assert.Equal(Constants.AdvertisementRewardBananaCount, player.BananaCount);
			Assert.False(ObscuredPrefs.GetBool("ERiverL1TB"));
		}
		finally
		{
			GameHost.LevelContent = null;
		}
	}

	[Fact]
	public void ExtraTimeStopSwingJawStopperAndNoBatsEachApplyTheirEffect()
	{
		GameObject pendulum = null, upperChin = null, bat = null;
		GameHost.LevelContent = (episode, number, level) =>
		{
			if (episode != 1 || number != 1) return;
			var data = level.GetComponent<LevelData>();
			data.IsExtraTimeEnabled = data.IsStopSwingsEnabled = data.IsStopSpearEnabled = data.IsStopBatEnabled = true;
			GameHost.StartAndAnchor(level);
			// A pendulum and a golden jaw far from the swing; a bat trigger where the first swing passes, its bat waiting off the level.
			pendulum = GameHost.Box(level, "Pendulum", 20f, 0f, 1f, 1f, true);
			pendulum.AddComponent<SarkacScript>();
			var mouth = GameHost.Box(level, "GoldenMouth", 40f, 0f, 1f, 1f, true).AddComponent<GoldenMouth>();
			mouth.WaitAsOpenedDuration = 0.5f;
			var fields = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
			((Transform)typeof(GoldenMouth).GetField("lowerChin", fields).GetValue(mouth)).position = new Vector3(40f, -10f, 0f);
			upperChin = (GameObject)typeof(GoldenMouth).GetField("upperChin", fields).GetValue(mouth);
			GameHost.Box(level, "BatTrigger", -24.3f, -0.8f, 1f, 1f, true).AddComponent<BatTrigger>();
			bat = GameHost.Box(level, "Bat", -60f, -2f, 1f, 1f, false, "Dead");
			bat.AddComponent<BatController>();
		};
		try
		{
			StartLevelOneWithProgress(0);
			PowerUpController powerUps = QuadaLia.Instance.PowerUpController;
			LevelController level = QuadaLia.Instance.LevelController;
			Assert.Equal(new List<PowerUpTypes> { PowerUpTypes.ExtraTime, PowerUpTypes.StopSwing, PowerUpTypes.JawStopper, PowerUpTypes.NoBats },
				QuadaLia.Instance.InputController.PowerUpsInThisLevel);
			Quaternion swinging = pendulum.transform.localRotation;
			Vector3 chin = upperChin.transform.position;
			Engine.RunSeconds(1f);
			Assert.NotEqual(swinging, pendulum.transform.localRotation);
			Assert.NotEqual(chin, upperChin.transform.position);

			// Each one's free trial, as the player picks it from its cell and presses the pop-up's use button.
			foreach (PowerUpTypes type in new[] { PowerUpTypes.ExtraTime, PowerUpTypes.StopSwing, PowerUpTypes.JawStopper, PowerUpTypes.NoBats })
			{
				GameHost.Press("PowerUpController.Activate", type);
				Assert.True(PopUpOpen(QuadaLiaInformationPopUpTypes.PowerUpPopUp, QuadaLia.Instance.UiController.PowerUpPopUpTransform));
				GameHost.Press("PowerUpController.UsePowerUp");
				Assert.True(GameHost.RunUntil(() => powerUps.IsPowerUpUsed(type)), type.ToString());
			}
			Assert.Empty(QuadaLia.Instance.InputController.PowerUpsInThisLevel);

			// The pendulum hangs still and the jaw stays open.
			swinging = pendulum.transform.localRotation;
			chin = upperChin.transform.position;
			Engine.RunSeconds(3f);
			Assert.Equal(swinging, pendulum.transform.localRotation);
			Assert.Equal(chin, upperChin.transform.position);

			// Holding the first rope: the swing passes the bat trigger, but the bat stays put; the time runs out 5 s late.
			bool batTriggered = false;
			Vector3 batAt = bat.transform.position;
			level.BatTriggered += (x, y) => batTriggered = true;
			Engine.Touch(TouchPhase.Began, new Vector2(400f, 300f));
			Assert.True(GameHost.RunUntil(() => batTriggered, 600));
			Assert.False(GameHost.RunUntil(() => bat.transform.position != batAt, 60));
			int limit = Constants.LevelTimes[1];
			Assert.True(GameHost.RunUntil(() => TestGame.Logged("Time limit is reached!"), (limit + 10) * 60));
			Assert.InRange(level.GetElapsedTime(), limit + 5f, limit + 5.2f);
		}
		finally
		{
			GameHost.LevelContent = null;
		}
	}
}
