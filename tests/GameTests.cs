using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Controllers;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the program the way example/ does, with a save folder of the test's own, and keeps the game's log.</summary>
public static class TestGame
{
	public static readonly List<string> Log = new List<string>();

	static TestGame()
	{
		Engine.EchoLog = false;
		Engine.Logged += (condition, stack, type) => Log.Add(condition);
	}

	/// <summary>Boots from the entrance scene; a fresh save folder unless the last one is kept.</summary>
	public static void Boot(bool freshSave = true)
	{
		if (freshSave)
		{
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH",
				Path.Combine(Path.GetTempPath(), "rope-tests", Guid.NewGuid().ToString("N")));
		}
		Log.Clear();
		// What a new process starts with: an earlier test's win into the next episode leaves this static changed, and
		// QuadaLia's hazard switches (static delegates, which the host's boot does not clear as it does events) hold
		// no earlier test's hazards.
		EnteranceScene.StartInfo = EpisodeStartInfo.Free;
		foreach (FieldInfo f in typeof(QuadaLia).GetFields(BindingFlags.Public | BindingFlags.Static))
		{
			if (f.FieldType == typeof(Action)) f.SetValue(null, null);
		}
		GameHost.Boot();
	}

	/// <summary>The text of the general information pop-up, once it is open.</summary>
	public static string PopUpText(UIController ui)
	{
		Assert.True(GameHost.RunUntil(() => ui.CurrentQuadaLiaInformationPopUpType == QuadaLiaInformationPopUpTypes.GeneralInformationPopUp));
		return ui.WindowPopUpGeneralInformation.TextGeneralInformationDescription.text;
	}

	/// <summary>Read, then closed: the close button works once the pop-up has opened.</summary>
	public static void ClosePopUp()
	{
		Engine.RunSeconds(1f);
		GameHost.Press("UIController.CloseCurrentQuadaLiaPopUp");
		Engine.RunSeconds(0.5f);
	}

	public static bool Logged(string text)
	{
		return Log.Exists(line => line.Contains(text));
	}
}
