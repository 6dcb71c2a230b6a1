// The start: does Unity's part on the engine stand-in. It loads the boot scene (the GameManifest
// object), builds the "Main" level when the game asks for it, runs the player loop for some seconds
// of game time and prints what the game did.
//   dotnet run --project example [data folder] [seconds]
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string dataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "game-example");
		float seconds = args.Length > 1 ? float.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture) : 10f;
		Directory.CreateDirectory(dataPath);

		Start(dataPath);
		Host.Run(seconds);
		Report();
		Host.Reset();
		return 0;
	}

	/// <summary>Points the game at its data folder and loads the boot scene.</summary>
	public static void Start(string dataPath)
	{
		Application.persistentDataPath = dataPath;
		Application.levelLoader = level =>
		{
			if (level == "Main") { MainScene.Build(); }
		};
		new GameObject("GameManifest").AddComponent<GameManifest>();
	}

	static void Report()
	{
		Main main = global::Main.Instance;
		Console.WriteLine("level loaded: " + Application.loadedLevelName);
		foreach (string line in UnityEngine.Debug.logs)
		{
			if (line.Contains("CONFIG")) { Console.WriteLine("config: " + line); }
		}
		if (main != null)
		{
			Console.WriteLine("state: " + main.state + (main.TutorialCompleted ? string.Empty : " (tutorial)"));
			Console.WriteLine("coins: " + CurrencyManager.Instance.Coins + "  lives: " + LivesManager.Instance.Lives + "  level: " + main.currentLevel + "  xp: " + main.xpPercent + "%");
		}
		Console.WriteLine("errors logged: " + UnityEngine.Debug.errors.Count);
		foreach (string error in UnityEngine.Debug.errors)
		{
			Console.WriteLine("  " + error);
		}
	}
}
