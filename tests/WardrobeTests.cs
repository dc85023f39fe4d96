/*
 * Drives the wardrobe through the game's UI as a player would: it pauses to the main menu, opens
 * the store and then the wardrobe, centres costumes in the carousel and presses its action button.
 * One test buys a costume with bananas, wears it, and reboots from the saved data to see that it
 * is kept. The other wins level 1 to have a costume granted and follows its pop-up into the
 * wardrobe. Both check the results through UI texts and the obscured saved values.
 */
using System;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Controllers;
using Assets.Scripts.Managers.Wardrobe;
using Assets.Scripts.Models;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Object = UnityEngine.Object;

public class WardrobeTests
{
	/// <summary>
	/// Single throws unless exactly one item in the scene has this costume type.
	/// </summary>
	private static CostumeItem Item(CostumeTypes type)
	{
		return Object.FindObjectsOfType<CostumeItem>().Single(item => item.Costume.CostumeType == type);
	}

	/// <summary>The costume the carousel holds in its middle, where the item sits at x = 0.</summary>
	private static bool Centred(CostumeTypes type)
	{
		WardrobeManager wardrobe = QuadaLia.Instance.UiController.WardrobeManager;
		CostumeItem item = Item(type);
		// The item is in the middle when its own x and the content's x cancel out within one unit,
		// for example 300 and -300.5, which sum to -0.5.
		return wardrobe.CenteredCostumeItem == item &&
			Mathf.Abs(item.transform.localPosition.x + wardrobe.ContentRectTransform.localPosition.x) < 1f;
	}

	private static bool PopUpOpen(QuadaLiaInformationPopUpTypes type, RectTransform window)
	{
		UIController ui = QuadaLia.Instance.UiController;
		// Waits until the pop-up of this type is current and its window has reached full scale, so
		// its opening tween has finished.
		return GameHost.RunUntil(() => ui.CurrentQuadaLiaInformationPopUpType == type && window.localScale == Vector3.one);
	}

	[Fact]
	public void ACostumeBoughtWithBananasInTheWardrobeIsWornFromTheNextStart()
	{
		TestGame.Boot();
		UIController ui = QuadaLia.Instance.UiController;
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1") && ui.CurrentPanel == Panels.Game));
		CharacterController player = QuadaLia.Instance.CharacterController;
		// 150 bananas are enough for the biker at 100 but not for the king at 500.
		player.SetBananaCount(150);

		GameHost.Press("UIController.PauseButtonPressed");
		// This also waits for the pause slider bar's tween to stop, so that the main menu press
		// comes after the panel has settled.
		Assert.True(GameHost.RunUntil(() => ui.CurrentPanel == Panels.Pause && !LeanTween.isTweening(ui.PauseManager.PauseSliderBar.gameObject)));
		GameHost.Press("PauseManager.OnMainMenuClicked");
		Assert.True(GameHost.RunUntil(() => ui.CurrentPanel == Panels.Welcome));
		GameHost.Press("MainMenuManager.OnStoreClicked");
		Assert.True(GameHost.RunUntil(() => ui.CurrentPanel == Panels.Store));
		GameHost.Press("StoreManager.OnWardrobeClicked");
		Assert.True(GameHost.RunUntil(() => ui.CurrentPanel == Panels.Wardrobe));
		WardrobeManager wardrobe = ui.WardrobeManager;
		Assert.True(Centred(CostumeTypes.NORMAL));
		Assert.Equal(Loc.CURRENT_COSTUME, wardrobe.CostumeStatusText.text);

		// The king costume costs 500: the not-enough-bananas pop-up replaces the wardrobe, and Back returns to it.
		Item(CostumeTypes.KING).OnButtonClick();
		Assert.True(GameHost.RunUntil(() => Centred(CostumeTypes.KING)));
		GameHost.Press("WardrobeManager.OnActionButtonClicked");
		Assert.True(PopUpOpen(QuadaLiaInformationPopUpTypes.NotEnoughBananaPopUp, ui.BananaWarningRectTransform));
		Assert.False(wardrobe.WardrobeCanvas.gameObject.activeSelf);
		Engine.Key(KeyCode.Escape);
		// Escape acts as Back here: it brings back both the wardrobe panel and its canvas.
		Assert.True(GameHost.RunUntil(() => ui.CurrentPanel == Panels.Wardrobe && wardrobe.WardrobeCanvas.gameObject.activeSelf));

		Item(CostumeTypes.BIKER).OnButtonClick();
		Assert.True(GameHost.RunUntil(() => Centred(CostumeTypes.BIKER)));
		Assert.True(wardrobe.ActionButton.gameObject.activeSelf);
		Assert.Equal(Loc.Store_Buy, wardrobe.CostumeActionText.text);
		Assert.Equal("100", wardrobe.CostumePriceText.text);
		Costume bought = null;
		Action<Costume, int> onBought = (costume, price) => bought = costume;
		WardrobeController.CostumeBought += onBought;
		GameHost.Press("WardrobeManager.OnActionButtonClicked");
		// The event is static, so the handler is removed right after the press to keep it out of
		// other tests.
		WardrobeController.CostumeBought -= onBought;
		Assert.Equal(CostumeTypes.BIKER, bought.CostumeType);
		// 150 minus the biker's price of 100 leaves 50.
		Assert.Equal(50, player.BananaCount);
		Assert.Equal("|0|1", ObscuredPrefs.GetString("BCostumes"));
		Assert.Equal(Loc.USE, wardrobe.CostumeActionText.text);

		GameHost.Press("WardrobeManager.OnActionButtonClicked");
		// Pressing the action button a second time uses the costume, because its text turned to
		// Use after the purchase.
		Assert.Equal((int)CostumeTypes.BIKER, ObscuredPrefs.GetInt("UsedCostumeId"));
		Assert.Equal(Loc.CURRENT_COSTUME, wardrobe.CostumeStatusText.text);

		PlayerPrefs.Save();
		// This restarts without a fresh save, so the worn skin and the 50 bananas must come from
		// the saved data.
		TestGame.Boot(freshSave: false);
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
		Assert.Equal("Biker", QuadaLia.Instance.CharacterController.ActorAnimator.GetComponent<SkeletonAnimator>().skeleton.Skin.Name);
		Assert.Equal(50, QuadaLia.Instance.CharacterController.BananaCount);
	}

	[Fact]
	public void WinningAtACostumesRequiredLevelGrantsItAndItsPopUpOpensTheWardrobeOnIt()
	{
		// Level 1's end banana lies just below the start, so the player falls onto it and wins.
		GameHost.LevelContent = (episode, level, go) =>
		{
			// Only episode 1, level 1 gets the end banana; every other level is left as the host
			// builds it.
			if (episode != 1 || level != 1) return;
			var end = new GameObject("Banana") { IsBlank = true };
			end.transform.SetParent(go.transform, false);
			end.transform.position = new Vector3(-28f, -6f, 0f);
			end.AddComponent<Banana>();
			var area = end.AddComponent<BoxCollider2D>();
			area.isTrigger = true;
			area.size = new Vector2(4f, 2f);
		};
		try
		{
			TestGame.Boot();
			UIController ui = QuadaLia.Instance.UiController;
			Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1") && ui.CurrentPanel == Panels.Game));
			QuadaLia.Instance.MaxAchievedLevel = 8;
			// The player falls onto the end banana with no input at all.
			Assert.True(GameHost.RunUntil(() => ui.CurrentPanel == Panels.Victory));
			Assert.True(PlayerPrefs.HasKey("SAMURAIUnlocked"));
			Assert.Equal("|0|26", ObscuredPrefs.GetString("BCostumes"));

			GameHost.Press("VictoryManager.OnNextClicked");
			Assert.True(PopUpOpen(QuadaLiaInformationPopUpTypes.CostumeUnlockedPopup, ui.CostumeUnlockedPopup));
			// Next has already moved the game on to level 2 while the pop-up is showing.
			Assert.Equal(2, QuadaLia.Instance.LevelController.CurrentLevel);
			var window = ui.CostumeUnlockedPopup.GetComponent<Window_Popup_CostumeUnlocked>();
			Assert.Equal("Samurai", window.SkeletonAnimation.skeleton.Skin.Name);
			Assert.Equal(string.Format(Loc.CONGRATZ_YOU_HAVE_UNLOCKED_COSTUME, Loc.Get("SAMURAI")), window.Description.text);

			GameHost.Press("Window_Popup_CostumeUnlocked.OnTryItNowButtonClicked");
			Assert.True(GameHost.RunUntil(() => ui.CurrentPanel == Panels.Wardrobe && Centred(CostumeTypes.SAMURAI)));
			Assert.Equal(Loc.USE, ui.WardrobeManager.CostumeActionText.text);
			GameHost.Press("WardrobeManager.OnActionButtonClicked");
			Assert.Equal((int)CostumeTypes.SAMURAI, ObscuredPrefs.GetInt("UsedCostumeId"));
			// Using a granted costume leaves the bought-costume list unchanged.
			Assert.Equal("|0|26", ObscuredPrefs.GetString("BCostumes"));
		}
		finally
		{
			// This runs even when an assert throws, so that later boots build levels without the
			// extra banana.
			GameHost.LevelContent = null;
		}
	}
}
