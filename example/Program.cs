// The start: does Unity's part on the engine stand-in. It loads the boot scene (the GameManifest
// object), builds the "Main" level when the game asks for it, runs the player loop for some seconds
// of game time and prints what the game did. The game's outside hosts are pointed at the game-server
// stand-in, started on 127.0.0.1.
//   dotnet run --project example [data folder] [seconds]
using System;
using System.IO;
using System.Net;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string dataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "game-example");
		float seconds = args.Length > 1 ? float.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture) : 10f;
		Directory.CreateDirectory(dataPath);

		using (GameServer server = GameServer.Start())
		{
			PointOutsideHostsAt(server.Url);
			Start(dataPath);
			Host.RunUntil(() => Application.quitRequested, seconds);
			Report();
			Host.Pause(true);
			Host.Reset();
		}
		return 0;
	}

	/// <summary>The settings that send every outside host the game names (its server, the Facebook
	/// graph, the feeds, the connectivity check on www.google.com) to this machine.</summary>
	public static void PointOutsideHostsAt(string server)
	{
		WWW.hostOverride = server;
		WebRequest.DefaultWebProxy = new WebProxy(server);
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
		Console.WriteLine("config: " + (UnityEngine.Debug.logs.Contains("Config fallback") ? "saved or bundled file (server not reached)" : "game server stand-in"));
		if (main != null)
		{
			Console.WriteLine("state: " + main.state + (main.TutorialCompleted ? string.Empty : " (tutorial not completed)"));
			Console.WriteLine("coins: " + CurrencyManager.Instance.Coins + ", lives: " + LivesManager.Instance.Lives + ", level: " + main.currentLevel + ", xp: " + main.xpPercent + "%");
			Console.WriteLine("games played: " + main.totalGamesPlayed + ", launches: " + PlayerPrefs.GetInt("REVIEW_LAUNCHES"));
			Console.WriteLine("board: " + Board());
		}
		Console.WriteLine("errors logged: " + UnityEngine.Debug.errors.Count);
		foreach (string error in UnityEngine.Debug.errors)
		{
			string[] lines = error.Split('\n');
			string where = Array.Find(lines, l => l.Contains("/src/") && !l.Contains("PrefabFactory"));
			Console.WriteLine("  " + lines[0] + (where != null ? " (" + where.Trim() + ")" : string.Empty));
		}
	}

	/// <summary>The visible rows, one digit a bubble (its BubbleType), or why there is no board.</summary>
	static string Board()
	{
		int count = 0;
		string rows = string.Empty;
		for (int y = 6; y < 23; y++)
		{
			rows += "\n  ";
			for (int x = 0; x < 9; x++)
			{
				int type = (int)BubbleManager.Instance.GetBubble(x, y).GetBubbleType();
				rows += type;
				count += type != 0 ? 1 : 0;
			}
		}
		return count > 0 ? rows : "not dealt (the start stops at a screen prefab that is not here, before the deal)";
	}
}
