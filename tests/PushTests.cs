using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Controllers;
using UnityEngine;
using Xunit;

public class PushTests
{
	[Fact]
	public void AnAdvancedPlayerRegistersFreeBananasScheduleAReminderAndABananaPushCredits()
	{
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
		QuadaLia.Instance.MaxAchievedLevel = 8;
		PlayerPrefs.Save();

		// Past level 7 the next start registers for pushes and keeps the device's ids.
		TestGame.Boot(freshSave: false);
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("EPISODE IS LOADED") && QuadaLia.Instance.UiController.CurrentPanel == Panels.Welcome));
		Assert.Equal(OneSignal.PlayerId, OneSignalController.PushUserId);
		Assert.Equal(OneSignal.PushToken, OneSignalController.PushToken);

		// Free bananas from the main menu schedule the "ready again" push to this device.
		int bananas = QuadaLia.Instance.CharacterController.BananaCount;
		GameHost.Press("MainMenuManager.OnFreeBananaClicked");
		Assert.True(GameHost.RunUntil(() => OneSignal.PostedNotifications.Count == 1));
		Assert.Equal(bananas + 25, QuadaLia.Instance.CharacterController.BananaCount);
		Dictionary<string, object> push = OneSignal.PostedNotifications[0];
		Assert.Equal("25 free bananas are ready to pick up!", ((Dictionary<string, string>)push["contents"])["en"]);
		Assert.Equal(new List<string> { OneSignal.PlayerId }, push["include_player_ids"]);

		GameHost.RunUntil(() => false, 60);
		GameHost.Press("UIController.CloseCurrentQuadaLiaPopUp");
		Assert.True(GameHost.RunUntil(() => QuadaLia.Instance.UiController.CurrentPanel == Panels.Welcome));

		// A delivered push with "Banana" credits it and, on the main menu, says so.
		OneSignal.Deliver("Bananas for you", new Dictionary<string, object> { { "Banana", "15" } }, false);
		Assert.Equal(bananas + 40, QuadaLia.Instance.CharacterController.BananaCount);
		Assert.True(GameHost.RunUntil(() => QuadaLia.Instance.UiController.CurrentPanel == Panels.Info));
		Assert.Equal(QuadaliaGeneralInformationSubTypes.BananaEarned, QuadaLia.Instance.UiController.CurrentQuadaliaGeneralInformationSubType);

		// A "Banana" that is no number is ignored.
		OneSignal.Deliver("Bananas for you", new Dictionary<string, object> { { "Banana", "many" } }, true);
		Assert.Equal(bananas + 40, QuadaLia.Instance.CharacterController.BananaCount);
	}
}
