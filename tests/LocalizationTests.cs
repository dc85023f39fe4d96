using System;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.UI;
using Xunit;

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
		var label = new GameObject("LoginLabel");
		Text text = label.AddComponent<Text>();
		text.fontSize = 50;
		label.AddComponent<LocalizationHelper>();
		label.AddComponent<PanUILocalize>().Term = "Login";
		Engine.Step();
		Assert.Equal("Login", text.text);
		Assert.Equal(46, text.fontSize);
		Assert.Same(QuadaLia.MoonBold, text.font);

		// Choosing English loads its file and relabels the shown labels; the choice is saved.
		PanLocManager.Instance.CurrentLanguage = "en-US";
		Assert.Equal("Log in", text.text);
		Assert.Equal("en-US", PlayerPrefs.GetString("Language"));
		Assert.Equal("NoSuchTerm", Loc.Get("NoSuchTerm"));

		// The saved choice wins over the device language at the next start.
		PlayerPrefs.Save();
		BootOnTurkishDevice(freshSave: false);
		Assert.Equal("en-US", PanLocManager.Instance.CurrentLanguage);
		Assert.Equal("Log in", Loc.Login);
	}
}
