using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class CheatTests
{
	[Fact]
	public void AnEditedSaveIsDetectedAndLoggedOnTheNextStart()
	{
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
		PlayerPrefs.Save();

		// The player edits the saved banana state of the first episode: one byte of the stored value changes.
		string key = ObscuredPrefs.EncryptKey("BananaData_1");
		byte[] stored = Convert.FromBase64String(PlayerPrefs.GetString(key));
		stored[1] ^= 1;
		PlayerPrefs.SetString(key, Convert.ToBase64String(stored));
		PlayerPrefs.Save();

		TestGame.Boot(freshSave: false);
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
		Assert.True(TestGame.Logged("[CheatingDetectionController] Pref Cheat Detected!"));
	}
}
