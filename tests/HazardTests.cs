using System;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Controllers;
using Assets.Scripts.EpisodeMechanics;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

public class HazardTests
{
	private static GameObject Blank(GameObject level, string name, float x, float y)
	{
		var go = new GameObject(name);
		go.IsBlank = true;
		go.transform.SetParent(level.transform, false);
		go.transform.position = new Vector3(x, y, 0f);
		return go;
	}

	/// <summary>An inspector reference the hazard keeps private.</summary>
	private static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
	}

	[Fact]
	public void EachHazardMovesIntoThePlayerAndKillsWithItsDeathReason()
	{
		var hazards = new (string name, Action<GameObject> build, bool swing, DeathReason reason)[]
		{
			// A flame that scales in next to the start.
			("Fire", level =>
			{
				GameObject flame = GameHost.Box(level, "Flame", -26.8f, -1.6f, 2f, 1f, true, "Fire");
				flame.transform.localScale = Vector3.zero;
				flame.AddComponent<Fire>();
			}, false, DeathReason.Fire),
			// A fire jet under the start whose flame collider rises through the player.
			("Puskurme", level =>
			{
				var jet = Blank(level, "Puskurme", -28f, -3f).AddComponent<Puskurme>();
				jet.FireCollision.SetParent(jet.transform, false);
				jet.FireCollision.localPosition = new Vector3(0f, -0.35f, 0f);
				var flame = jet.FireCollision.gameObject.AddComponent<BoxCollider2D>();
				flame.isTrigger = true;
				flame.gameObject.tag = "Fire";
			}, false, DeathReason.Fire),
			// A pendulum at the bottom of the first swing.
			("SarkacScript", level =>
			{
				GameHost.Box(level, "Pendulum", -24.3f, -0.8f, 1f, 1f, false, "Pendulum").AddComponent<SarkacScript>();
			}, true, DeathReason.Pendulum),
			// A golden jaw above the start that bites down to the player's height.
			("GoldenMouth", level =>
			{
				var mouth = Blank(level, "GoldenMouth", -28f, 0f).AddComponent<GoldenMouth>();
				mouth.WaitAsOpenedDuration = 0.5f;
				Field<Transform>(mouth, "lowerChin").position = new Vector3(-28f, -1.6f - 7.63f, 0f);
				GameObject upperChin = Field<GameObject>(mouth, "upperChin");
				upperChin.transform.SetParent(level.transform, false);
				upperChin.transform.position = new Vector3(-28f, 1.5f, 0f);
				upperChin.AddComponent<BoxCollider2D>().size = new Vector2(2f, 1f);
			}, false, DeathReason.Block),
			// A spear below the start that moves up into the player.
			("GoldenSpear", level =>
			{
				var spear = GameHost.Box(level, "Spear", -28f, -6.6f, 0.5f, 2f, false, "Dead").AddComponent<GoldenSpear>();
				spear.MovementDistance = 5f;
				spear.MoveDownward = false;
				spear.Delay = 0.2f;
			}, false, DeathReason.Block),
			// A bat trigger at the start that sends the bat flying back through the player.
			("BatTrigger", level =>
			{
				GameHost.Box(level, "BatTrigger", -28f, -1.6f, 1f, 1f, true).AddComponent<BatTrigger>().BatY = -2;
				GameHost.Box(level, "Bat", -60f, -2f, 1f, 1f, false, "Dead").AddComponent<BatController>();
			}, false, DeathReason.Block),
		};
		try
		{
			foreach (var hazard in hazards)
			{
				GameHost.LevelContent = (episode, number, level) =>
				{
					if (episode != 1 || number != 1) return;
					GameHost.StartAndAnchor(level);
					hazard.build(level);
				};
				TestGame.Boot();
				Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
				LevelController level = QuadaLia.Instance.LevelController;
				var player = QuadaLia.Instance.CharacterController;
				if (hazard.swing) Engine.Touch(TouchPhase.Began, new Vector2(400f, 300f));

				Assert.True(GameHost.RunUntil(() => level.FailCount > 0, 600), hazard.name);
				Assert.Equal((hazard.name, hazard.reason), (hazard.name, player.LastDeathReason));
				Assert.Equal(GameHost.Start, player.transform.position);
			}
		}
		finally
		{
			GameHost.LevelContent = null;
		}
	}

	/// <summary>
	/// River's level 1 holds a bat and a spear, left behind when level 2 starts: level 2's bat trigger sends out only its
	/// own level's bats. Then Swamp's scene replaces River's: the jaw stopper used there and a death in its water restart
	/// the player as usual.
	/// </summary>
	[Fact]
	public void HazardsOfALevelLeftBehindStayOutOfPlay()
	{
		GameObject leftBat = null;
		GameHost.LevelContent = (episode, number, level) =>
		{
			if (number > 2) return;
			GameHost.StartAndAnchor(level);
			if (episode == 1 && number == 1)
			{
				GameHost.Finish(level, episode, number);
				leftBat = GameHost.Box(level, "Bat", -60f, -2f, 1f, 1f, false, "Dead");
				leftBat.AddComponent<BatController>();
				var spear = GameHost.Box(level, "Spear", 20f, 0f, 0.5f, 2f, false, "Dead").AddComponent<GoldenSpear>();
				spear.MovementDistance = 5f;
			}
			else if (episode == 1) GameHost.Box(level, "BatTrigger", -28f, -1.6f, 1f, 1f, true).AddComponent<BatTrigger>();
			else
			{
				level.GetComponent<LevelData>().IsStopSpearEnabled = true;
				GameHost.Box(level, "Water", -24f, -8f, 30f, 1f, false, "Water");
			}
		};
		try
		{
			TestGame.Boot();
			Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
			UIController ui = QuadaLia.Instance.UiController;
			Engine.Touch(TouchPhase.Began, new Vector2(400f, 300f));
			Assert.True(GameHost.RunUntil(() => ui.CurrentPanel == Panels.Victory));
			GameHost.Press("VictoryManager.OnNextClicked");
			Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 2") && ui.CurrentPanel == Panels.Game));
			// The player starts on level 2's bat trigger.
			Vector3 leftAt = leftBat.transform.position;
			Engine.RunSeconds(2f);
			Assert.Equal(leftAt, leftBat.transform.position);

			// Swamp's level 1, from the pause panel's level selector; there the jaw stopper, then a rope let go over the water.
			QuadaLia.Instance.MaxAchievedLevel = 16;
			GameHost.Press("UIController.PauseButtonPressed");
			GameHost.RunUntil(() => false, 30);
			LevelSelectTests.Click(EpisodeTypes.Swamp);
			LevelSelectTests.Click(1);
			Assert.True(GameHost.RunUntil(() => Application.loadedLevelName == "Episode2" && ui.CurrentPanel == Panels.Game));
			GameHost.Press("PowerUpController.Activate", PowerUpTypes.JawStopper);
			Assert.True(GameHost.RunUntil(() => ui.CurrentQuadaLiaInformationPopUpType == QuadaLiaInformationPopUpTypes.PowerUpPopUp && ui.PowerUpPopUpTransform.localScale == Vector3.one));
			GameHost.Press("PowerUpController.UsePowerUp");
			Assert.True(GameHost.RunUntil(() => QuadaLia.Instance.PowerUpController.IsPowerUpUsed(PowerUpTypes.JawStopper)));
			Engine.Touch(TouchPhase.Began, new Vector2(400f, 300f));
			Engine.Step(20);
			Engine.Touch(TouchPhase.Ended, new Vector2(400f, 300f));
			Assert.True(GameHost.RunUntil(() => QuadaLia.Instance.LevelController.FailCount > 0, 600));
			Assert.False(TestGame.Logged("Exception"));
			Assert.False(QuadaLia.Instance.PowerUpController.IsSpearStopped);
		}
		finally
		{
			GameHost.LevelContent = null;
		}
	}

	[Fact]
	public void AJawOpensBackToWhereItRestsOnAMouthAboveTheGround()
	{
		GoldenMouth mouth = null;
		GameHost.LevelContent = (episode, number, level) =>
		{
			if (episode != 1 || number != 1) return;
			GameHost.StartAndAnchor(level);
			mouth = Blank(level, "GoldenMouth", 40f, 5f).AddComponent<GoldenMouth>();
			mouth.WaitAsOpenedDuration = 0.5f;
			Field<Transform>(mouth, "lowerChin").position = new Vector3(40f, -10f, 0f);
		};
		try
		{
			TestGame.Boot();
			Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
			GameObject upperChin = Field<GameObject>(mouth, "upperChin");
			Vector3 rest = upperChin.transform.position;
			// Bitten shut, then opened: as the next bite is set, the jaw is back where it rests.
			Assert.True(GameHost.RunUntil(() => upperChin.tag == "Block", 1200));
			Assert.Equal(-10f + 7.63f, upperChin.transform.position.y, 3);
			Assert.True(GameHost.RunUntil(() => upperChin.tag == "Dead", 1200));
			Assert.Equal(rest.y, upperChin.transform.position.y, 3);
		}
		finally
		{
			GameHost.LevelContent = null;
		}
	}
}
