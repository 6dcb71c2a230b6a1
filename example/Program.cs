// The start: does Unity's part on the engine stand-in. It loads the boot scene (the GameManifest
// object), builds the "Main" level when the game asks for it, runs the player loop and prints what
// the game did. The game's outside hosts are pointed at the game-server stand-in, started on
// 127.0.0.1. With standard input redirected it reads a phone's touches and app events, one a line:
//   tap NAME | tap X Y | wait SECONDS | key NAME | background | foreground | print
// what the phone and the Swrve SDK hand the game (a link it was opened by, a push opened, an
// in-app message's button):
//   link URL | push JSON | message ACTION
// and what the world outside the phone does (the accounts and friends on the server stand-ins):
//   signin ID NAME | friend ID NAME | score ID POINTS | life ID | ask ID | week
// Without it, it runs some seconds of game time.
//   dotnet run --project example [data folder] [seconds]
// "editor" in place of the data folder opens the level editor's scene instead (Editor below).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using UnityEngine;

public static class Program
{
	const float FrameTime = 1f / 30f;

	static GameServer server;
	/// <summary>The account the sign-in dialog signs in, chosen by "signin".</summary>
	static string player;
	static int week = 1;

	public static int Main(string[] args)
	{
		if (args.Length > 0 && args[0] == "editor") { return Editor(); }
		string dataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "game-example");
		float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 10f;
		Directory.CreateDirectory(dataPath);

		using (server = GameServer.Start())
		{
			PointOutsideHostsAt(server.Url);
			Start(dataPath);
			if (Console.IsInputRedirected)
			{
				Host.RunUntil(() => global::Main.Instance != null && global::Main.Instance.state != AppState.Banner, 5f, FrameTime);
				Host.Run(1f, FrameTime);
				string line;
				while ((line = Console.ReadLine()) != null && !Application.quitRequested)
				{
					Command(line.Trim());
				}
			}
			else
			{
				Host.RunUntil(() => Application.quitRequested, seconds, FrameTime);
			}
			Report();
			Host.Pause(true);
			Host.Reset();
		}
		return 0;
	}

	/// <summary>Stands in for opening the level editor's scene: one object with LevelEditor and the
	/// frames the scene runs. It reads tap X Y, wait SECONDS, type TEXT (keys typed into the
	/// focused field in one frame; \b is a backspace) and print.</summary>
	static int Editor()
	{
		new GameObject("LevelEditor").AddComponent<LevelEditor>();
		Host.Frame(FrameTime);
		string line;
		while (Console.IsInputRedirected && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			switch (words.Length > 0 ? words[0] : string.Empty)
			{
				case "type" when words.Length > 1:
					Input.inputString = Rest(line).Replace("\\b", "\b");
					Host.Frame(FrameTime);
					break;
				case "print":
					EditorReport();
					break;
				case "tap" when words.Length == 3:
				case "wait":
					Command(line);
					break;
				default:
					if (words.Length > 0 && !words[0].StartsWith("#")) { Console.WriteLine("unknown input: " + line); }
					break;
			}
		}
		EditorReport();
		Host.Reset();
		return 0;
	}

	/// <summary>The editor's screen as it draws it two frames on, once it has taken or refused typed
	/// keys: its cells row by row, as their buttons read, and the text field.</summary>
	static void EditorReport()
	{
		Host.Run(2 * FrameTime, FrameTime);
		// The text field is drawn first, then the cells column by column, six to a column.
		for (int y = 0; y < 6; y++)
		{
			string row = y % 2 != 0 ? "   " : string.Empty;
			for (int x = 0; x < 9; x++)
			{
				row += GUI.controls[1 + x * 6 + y].text.PadRight(7);
			}
			Console.WriteLine("row " + (y + 1) + ": " + row.TrimEnd());
		}
		Console.WriteLine("text: " + GUI.controls[0].text);
		Errors();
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

	/// <summary>One line of the phone's input.</summary>
	public static void Command(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) { return; }
		switch (words[0])
		{
			case "tap" when words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y):
				Touch(new Vector3(x, y, 0));
				break;
			case "tap" when words.Length == 2:
				if (!Tap(words[1])) { Console.WriteLine("tap: no active object " + words[1] + " on the screen"); }
				break;
			case "wait" when words.Length == 2:
				Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture), FrameTime);
				break;
			case "key" when words.Length == 2:
				KeyCode key = Enum.Parse<KeyCode>(words[1]);
				Input.SetKey(key, true);
				Host.Frame(FrameTime);
				Input.SetKey(key, false);
				Host.Frame(FrameTime);
				break;
			case "background":
			case "foreground":
				Host.Pause(words[0] == "background");
				Host.Frame(FrameTime);
				break;
			case "print":
				Report();
				break;
			case "link" when words.Length > 1:
				GameObject receiver = GameObject.Find("XcodeMessageReceiver");
				if (receiver == null) { Console.WriteLine("link: no XcodeMessageReceiver object yet"); }
				else { receiver.SendMessage("URLMessage", Rest(line)); }
				break;
			case "push" when words.Length > 1:
				if (MiniJSON.Json.Deserialize(Rest(line)) is Dictionary<string, object> push) { SwrveComponent.Instance.SDK.PushNotificationListener.OnOpenedFromPushNotification(push); }
				else { Console.WriteLine("push: not a JSON object: " + Rest(line)); }
				break;
			case "message" when words.Length > 1:
				SwrveComponent.Instance.SDK.GlobalCustomButtonListener.OnAction(Rest(line));
				break;
			case "signin" when words.Length > 2:
				player = words[1];
				Account(player, line, false);
				FB.SignInAs(player, "token-" + player);
				break;
			case "friend" when words.Length > 2 && player != null:
				Account(words[1], line, true);
				server.AddFriendship(player, words[1]);
				break;
			case "score" when words.Length == 3:
				server.AddScore(words[1], int.Parse(words[2], CultureInfo.InvariantCulture));
				break;
			case "life" when words.Length == 2 && player != null:
				server.SendLife(words[1], player);
				break;
			case "ask" when words.Length == 2 && player != null:
				server.RequestLife(words[1], player);
				break;
			case "week":
				week++;
				server.SetTournament("tournament-" + week, DateTime.UtcNow.AddDays(7));
				break;
			default:
				Console.WriteLine("unknown input: " + line);
				break;
		}
	}

	/// <summary>The line after its first word.</summary>
	static string Rest(string line) => line.Substring(line.IndexOf(' ') + 1);

	/// <summary>A Facebook account named by the rest of the line after "WORD ID ".</summary>
	static void Account(string id, string line, bool joined)
	{
		string name = line.Substring(line.IndexOf(id, line.IndexOf(' ')) + id.Length).Trim();
		server.AddFacebookUser(id, name, id + "@mail.example", null, "token-" + id, joined);
	}

	/// <summary>Touches the screen where the active object of that name shows (its collider's centre).</summary>
	public static bool Tap(string name)
	{
		GameObject target = GameObject.Find(name);
		if (target == null) { return false; }
		Vector3 centre = target.collider != null ? target.collider.bounds.center : target.transform.position;
		Touch(global::Main.Instance.camera.WorldToScreenPoint(centre));
		return true;
	}

	/// <summary>A finger down and up at a screen point, a frame apart; then the frames the tap
	/// sets going.</summary>
	public static void Touch(Vector3 screenPoint)
	{
		Input.mousePosition = screenPoint;
		Input.SetMouseButton(0, true);
		Host.Frame(FrameTime);
		Input.SetMouseButton(0, false);
		Host.Frame(FrameTime);
		Host.Run(0.2f, FrameTime);
	}

	static void Report()
	{
		Main main = global::Main.Instance;
		Console.WriteLine("level loaded: " + Application.loadedLevelName);
		Console.WriteLine("config: " + (UnityEngine.Debug.logs.Contains("Config fallback") ? "saved or bundled file (server not reached)" : "game server stand-in"));
		if (main != null)
		{
			FFScreen screen = ScreenManager.Instance.GetCurrentScreen();
			Console.WriteLine("state: " + main.state + (main.TutorialCompleted ? string.Empty : " (tutorial not completed)"));
			Console.WriteLine("screen: " + (screen != null ? screen.GetType().Name : "none") + ", popups: " + string.Join(", ", PopupManager.Instance.Stack.ConvertAll(p => p.type.ToString())));
			Console.WriteLine("coins: " + CurrencyManager.Instance.Coins + ", lives: " + LivesManager.Instance.Lives + ", level: " + main.currentLevel + ", xp: " + main.xpPercent + "%");
			Console.WriteLine("score: " + ScoreManager.Instance.LevelScore + ", high score: " + ScoreManager.Instance.HighScore);
			SocialNetworkingManager social = SocialNetworkingManager.Instance;
			Console.WriteLine("signed in: " + (social.IsLoggedIn() ? social.UserName + ", leaderboard: " + string.Join(", ", UserManager.Instance.GetSortedListOfUsers(100).ConvertAll(u => u.name + " " + u.score)) : "no"));
			Console.WriteLine("games played: " + main.totalGamesPlayed + ", launches: " + PlayerPrefs.GetInt("REVIEW_LAUNCHES"));
			Console.WriteLine("board: " + Board());
		}
		Console.WriteLine("phone: pages opened: " + List(NativeDevice.openedPages) + "; composed: " + List(NativeDevice.composed)
			+ "; reminders: " + List(NativeDevice.scheduled.ConvertAll(n => n.text + " (" + n.fireTime.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + ")")));
		Errors();
	}

	static string List(List<string> items) => items.Count > 0 ? string.Join(", ", items) : "none";

	static void Errors()
	{
		Console.WriteLine("errors logged: " + UnityEngine.Debug.errors.Count);
		foreach (string error in UnityEngine.Debug.errors)
		{
			string[] lines = error.Split('\n');
			string where = Array.Find(lines, l => l.Contains("/src/") && !l.Contains("PrefabFactory"));
			Console.WriteLine("  " + lines[0] + (where != null ? " (" + where.Trim() + ")" : string.Empty));
		}
	}

	/// <summary>The visible rows, one digit a bubble (its BubbleType), or none.</summary>
	static string Board()
	{
		int count = 0;
		string rows = string.Empty;
		for (int y = BubbleManager.GRID_VISIBLE; y < BubbleManager.GRID_HEIGHT; y++)
		{
			rows += "\n  ";
			for (int x = 0; x < BubbleManager.GRID_WIDTH; x++)
			{
				int type = (int)BubbleManager.Instance.GetBubble(x, y).GetBubbleType();
				rows += type;
				count += type != 0 ? 1 : 0;
			}
		}
		return count > 0 ? rows : "none";
	}
}
