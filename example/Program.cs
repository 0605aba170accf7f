// The start: boots the engine stand-in with the game's scenes and plays input lines from stdin.
using System;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Game.Boot("playerprefs.json");
		Console.WriteLine(Game.StartUp());
		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			if (line.Trim().ToLowerInvariant() == "quit")
				break;
			if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
				continue;
			Console.WriteLine("> " + line.Trim());
			Console.WriteLine(Game.Do(line));
		}
		PlayerPrefs.Save();
	}
}
