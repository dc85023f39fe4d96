using System;
using System.Collections.Generic;
using System.IO;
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
		GameHost.Boot();
	}

	public static bool Logged(string text)
	{
		return Log.Exists(line => line.Contains(text));
	}
}
