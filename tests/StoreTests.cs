/*
 * Tests buying a banana pack from the store: BootAndOpenStore boots a fresh game and opens the
 * store panel, and each test presses banana_pack_2's buy button. The first test subscribes to the
 * static PaymentCompleted event and walks through three attempts: offline, where an internet error
 * shows; unpaid, giving Cancel and no credit; and paid after BillingService.PayNextPurchase,
 * giving Success, 300 bananas and the paid-user flag. The second signs the receipt with an unknown
 * key through an environment variable, expecting a general error and no credit.
 */
using System;
using System.Collections.Generic;
using Assets.Dranolio.PanInAppBilling.Models;
using Assets.Scripts;
using Assets.Scripts.Controllers;
using Billing;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Object = UnityEngine.Object;

public class StoreTests
{
	[Fact]
	public void APackIsCreditedAndMakesAPaidUserOnlyWhenTheStorePaysAndTheServerValidates()
	{
		var results = new List<StoreController.PaymentResult>();
		// Only the result is recorded; the list's order checks that the unpaid attempt came first
		// and that no extra event follows the success.
		Action<StoreController.PaymentResult, string, PaymentCompletedEventArgs> completed = (result, id, args) => results.Add(result);
		StoreController.PaymentCompleted += completed;
		try
		{
			UIController ui = BootAndOpenStore();
			Assert.Equal(4, Object.FindObjectsOfType<Button_Store_BuyItem>().Length);
			var pack = GameObject.Find("banana_pack_2").GetComponent<Button_Store_BuyItem>();
			int bananas = QuadaLia.Instance.CharacterController.BananaCount;
			Assert.Equal("+15", ui.StoreManager.BananaRewardAmount.text);
			Assert.Equal("300", pack.TextBananaAmount.text);
			Assert.Equal("$1.99", pack.TextBananaPrice.text);

			// InternetReachable is set back to true right after the error shows, before any later
			// purchase.
			Engine.InternetReachable = false;
			GameHost.Press("banana_pack_2/Button_Store_BuyItem.BuyBanana");
			Assert.Equal(Loc.Error_InternetConnection, TestGame.PopUpText(ui));
			Engine.InternetReachable = true;
			GameHost.Press("UIController.CloseCurrentQuadaLiaPopUp");
			Engine.Step(30);

			// The billing stand-in answers unpaid.
			GameHost.Press("banana_pack_2/Button_Store_BuyItem.BuyBanana");
			Engine.Step(30);
			Assert.Equal(new[] { StoreController.PaymentResult.Cancel }, results);
			Assert.False(ui.IsLoadingScreenOpen);
			Assert.Equal(bananas, QuadaLia.Instance.CharacterController.BananaCount);
			Assert.False(QuadaLia.Instance.IsPaidUser);
			// A button calls public methods only: no property setter makes a paid user.
			Assert.Throws<ArgumentException>(() => GameHost.Press("QuadaLia.set_IsPaidUser", "True"));

			BillingService.PayNextPurchase();
			GameHost.Press("banana_pack_2/Button_Store_BuyItem.BuyBanana");
			Assert.True(ui.IsLoadingScreenOpen);
			Assert.True(GameHost.RunUntil(() => results.Count == 2));
			// Runs 120 more steps after the success, so a late second event or credit would show
			// up in the checks below.
			GameHost.RunUntil(() => false, 120);
			Assert.Equal(StoreController.PaymentResult.Success, results[1]);
			Assert.Equal(2, results.Count);
			Assert.False(ui.IsLoadingScreenOpen);
			Assert.Equal(string.Format(Loc.EarnedBanana, 300), ui.WindowPopUpGeneralInformation.TextGeneralInformationDescription.text);
			Assert.Equal(bananas + 300, QuadaLia.Instance.CharacterController.BananaCount);
			Assert.True(QuadaLia.Instance.IsPaidUser);
			Assert.True(ObscuredPrefs.GetBool("IsP"));
		}
		finally
		{
			StoreController.PaymentCompleted -= completed;
		}
	}

	[Fact]
	public void AReceiptTheValidationServerRejectsCreditsNothingAndShowsTheError()
	{
		UIController ui = BootAndOpenStore();
		int bananas = QuadaLia.Instance.CharacterController.BananaCount;

		// A paid purchase whose receipt is signed with a key the validation server does not know.
		BillingService.PayNextPurchase();
		// The variable is cleared in finally so that it does not carry over to other tests in the
		// same process.
		Environment.SetEnvironmentVariable("BILLING_SIGNING_KEY", "forged-key");
		try
		{
			GameHost.Press("banana_pack_2/Button_Store_BuyItem.BuyBanana");
			Assert.Equal(Loc.Common_Error, TestGame.PopUpText(ui));
		}
		finally
		{
			Environment.SetEnvironmentVariable("BILLING_SIGNING_KEY", null);
		}

		Assert.Equal(bananas, QuadaLia.Instance.CharacterController.BananaCount);
		Assert.False(QuadaLia.Instance.IsPaidUser);
	}

	/// <summary>A first start that has loaded its data and started level 1, then the store opened from the game.</summary>
	private static UIController BootAndOpenStore()
	{
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("SaveGameDataFile > versioning") && TestGame.Logged("Starting level 1")));
		GameHost.Press("UIController.OpenStore");
		Engine.Step(60);
		// This panel check makes both tests fail early if the store is not showing before buy is
		// pressed.
		Assert.Equal(Panels.Store, QuadaLia.Instance.UiController.CurrentPanel);
		return QuadaLia.Instance.UiController;
	}
}
