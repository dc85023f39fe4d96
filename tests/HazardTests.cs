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
}
