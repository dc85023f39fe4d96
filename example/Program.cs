// The start: boots the game from its entrance scene, then reads what a player's device would deliver, a line each:
//   frames N              run N frames (1/60 s each)
//   touch down|move|up X Y   a touch at screen point X Y in the next frame
//   key NAME              press a key (a UnityEngine.KeyCode name, e.g. Escape or Space)
//   press [OBJECT/]Component.Method [ARG...]   what a wired button does: call the public method on the scene object
//                         holding the component (the one named OBJECT or whose label shows OBJECT, where several hold
//                         it); a button that is not interactable ignores it
//   type [OBJECT/]Component.Field [TEXT]   what the keyboard does to an input field: put TEXT into that UI Text
//   gui LABEL             click the IMGUI button with that label (the debug console's)
//   push KEY=VALUE...     a push arriving with that additional data
//   quit
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Hosting;

public static class Program
{
	public static int Main()
	{
		GameHost.LevelContent = GameHost.PlainLevel;
		GameHost.Boot();
		GameHost.RunUntil(() => false, 120);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			try
			{
				switch (words[0])
				{
					case "frames":
						GameHost.RunUntil(() => false, int.Parse(words[1]));
						break;
					case "touch":
						var phase = words[1] == "down" ? TouchPhase.Began : words[1] == "up" ? TouchPhase.Ended : TouchPhase.Moved;
						Engine.Touch(phase, new Vector2(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture)));
						Engine.Step();
						break;
					case "key":
						Engine.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
						Engine.Step();
						break;
					case "press":
						GameHost.Press(words[1], words[2..]);
						Engine.Step();
						break;
					case "type":
						GameHost.Type(words[1], string.Join(" ", words[2..]));
						Engine.Step();
						break;
					case "gui":
						Engine.GuiClick(string.Join(" ", words[1..]));
						Engine.Step();
						break;
					case "push":
						var data = new Dictionary<string, object>();
						foreach (string pair in words[1..]) data[pair.Substring(0, pair.IndexOf('='))] = pair.Substring(pair.IndexOf('=') + 1);
						OneSignal.Deliver("", data, true);
						Engine.Step();
						break;
					case "quit":
						return 0;
					default:
						Console.WriteLine("? " + line);
						break;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("! " + (ex.InnerException ?? ex).Message);
			}
		}
		PlayerPrefs.Save();
		return 0;
	}
}
