/*
 * Drives the store's promo-code flow: each test boots a fresh game, opens the store and enters
 * codes through Claim, which fills the coupon field and presses the promo button. The second test
 * runs its own GameServer, spends one code from another device over HTTP first, then checks every
 * failure message and an unchanged balance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Assets.Scripts;
using Assets.Scripts.Controllers;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

public class PromoCodeTests
{
	[Fact]
	public void AGoodCodeEnteredInTheStoreCreditsItsBananas()
	{
		UIController ui = BootAndOpenStore();
		int bananas = QuadaLia.Instance.CharacterController.BananaCount;

		Claim("BANANA100");

		Assert.Equal(string.Format(Loc.EarnedBanana, 100), TestGame.PopUpText(ui));
		Assert.Equal(bananas + 100, QuadaLia.Instance.CharacterController.BananaCount);
	}

	[Fact]
	public void EmptyInvalidUsedOverTheLimitAndExpiredCodesEndAsTheServerSays()
	{
		// A promo server of this test's own, so that the codes' uses so far are known.
		using (GameServer server = GameServer.Start(Path.Combine(AppContext.BaseDirectory, "GameServerData")))
		{
			UIController ui = BootAndOpenStore();
			// Switched after boot; the finally block restores the shared server's address so later
			// tests do not call this disposed one.
			Engine.GameServer = server.Address;
			try
			{
				ClaimOnAnotherDevice(server, "FIRSTONLY");
				// BANANA100 is claimed once here so its repeat below counts as already used; the
				// balance is read only after its popup closes.
				Claim("BANANA100");
				TestGame.PopUpText(ui);
				TestGame.ClosePopUp();
				int bananas = QuadaLia.Instance.CharacterController.BananaCount;

				// Each code is paired with the popup text the game must show; an empty code gets
				// the description instead of an error.
				var answers = new[]
				{
					new KeyValuePair<string, string>("", Loc.PromoCode_Description),
					new KeyValuePair<string, string>("NOPE", Loc.PromoCode_InvalidCode),
					new KeyValuePair<string, string>("BANANA100", Loc.PromoCode_AlreadyUsed),
					new KeyValuePair<string, string>("FIRSTONLY", Loc.PromoCode_UseLimitReached),
					new KeyValuePair<string, string>("SUMMER2016", Loc.PromoCode_Expired)
				};
				foreach (KeyValuePair<string, string> answer in answers)
				{
					Claim(answer.Key);
					Assert.Equal(answer.Value, TestGame.PopUpText(ui));
					TestGame.ClosePopUp();
				}
				Assert.Equal(bananas, QuadaLia.Instance.CharacterController.BananaCount);
			}
			finally
			{
				Engine.GameServer = GameHost.Server.Address;
			}
		}
	}

	/// <summary>A first start that has started level 1, then the store opened.</summary>
	private static UIController BootAndOpenStore()
	{
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("SaveGameDataFile > versioning") && TestGame.Logged("Starting level 1")));
		GameHost.Press("UIController.OpenStore");
		Engine.Step(60);
		return QuadaLia.Instance.UiController;
	}

	/// <summary>Types the code into the store's promo-code field and presses the promo button.</summary>
	private static void Claim(string code)
	{
		GameHost.Type("StoreController.CouponCodeText", code);
		GameHost.Press("Button_Store_OpenPromeCode.OpenPromotionCodePopUp");
	}

	private static void ClaimOnAnotherDevice(GameServer server, string code)
	{
		using (var client = new HttpClient())
		{
			var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "promo", code }, { "userID", "another-device" } });
			// Only the host is swapped for the test server, while the path comes from
			// CouponCodeController.Url; EnsureSuccessStatusCode makes a failed setup fail the
			// test.
			client.PostAsync("http://" + server.Address + new Uri(CouponCodeController.Url).AbsolutePath, form).Result.EnsureSuccessStatusCode();
		}
	}
}
