using System;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Controllers;
using Assets.Scripts.Managers.LevelSelector;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class LocalizationTests
{
	private static void SetTurkishDevice()
	{
		Engine.Language = SystemLanguage.Turkish;
	}

	/// <summary>
	/// Boots on a Turkish device. Loc keeps the manager it met first in this process; a new process would meet the
	/// manager of this start, so the test points Loc at it.
	/// </summary>
	private static void BootOnTurkishDevice(bool freshSave)
	{
		Engine.Resetting += SetTurkishDevice;
		TestGame.Boot(freshSave);
		Engine.Resetting -= SetTurkishDevice;
		typeof(Loc).GetField("i", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, PanLocManager.Instance);
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
	}

	[Fact]
	public void DeviceLanguageWithoutItsFileShowsTermsUntilEnglishIsChosenWhichRelabelsAndIsKept()
	{
		BootOnTurkishDevice(freshSave: true);

		// There is no Turkish file: the choice is saved, and every term shows as itself.
		Assert.Equal("tr", PlayerPrefs.GetString("Language"));
		Assert.True(TestGame.Logged("Language file Languages/Localization-tr.po.txt could not found"));
		// The scene's fixed labels: the level selector's episode names and the main menu's free-banana label.
		Text river = Array.Find(Object.FindObjectsOfType<EpisodeItem>(), item => item.EpisodeType == EpisodeTypes.River).Name;
		Text freeBananas = QuadaLia.Instance.UiController.MainMenuManager.FreeBananaText;
		Assert.Equal("Episode_1", river.text);
		Assert.Equal("FREE_BANANAS", freeBananas.text);
		Assert.Equal(14 * 92 / 100, river.fontSize);
		Assert.Same(QuadaLia.MoonBold, river.font);

		// Choosing English loads its file and relabels the shown labels; the choice is saved.
		PanLocManager.Instance.CurrentLanguage = "en-US";
		Assert.Equal("River", river.text);
		Assert.Equal("Free bananas", freeBananas.text);
		Assert.Equal("en-US", PlayerPrefs.GetString("Language"));
		Assert.Equal("NoSuchTerm", Loc.Get("NoSuchTerm"));

		// The saved choice wins over the device language at the next start.
		PlayerPrefs.Save();
		BootOnTurkishDevice(freshSave: false);
		Assert.Equal("en-US", PanLocManager.Instance.CurrentLanguage);
		Assert.Equal("Log in", Loc.Login);
	}
}
