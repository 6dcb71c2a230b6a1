// Base of the tests: every test starts a fresh "process" on the engine stand-in (Host.Reset) with
// its own data folder, and no outside host is reachable unless a test starts the server stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Host.Reset();
		Directory.CreateDirectory(dataPath);
		Application.persistentDataPath = dataPath;
		// Nothing listens on port 9, so the game is offline until a test starts the server stand-in.
		Program.PointOutsideHostsAt("http://127.0.0.1:9");
		ResetStandIns();
	}

	/// <summary>The SDK and device stand-ins are static, like the native side they stand for, and
	/// outlive Host.Reset, as does the game's static input block: each test starts them afresh.</summary>
	static void ResetStandIns()
	{
		Main.BlockInput = false;
		FB.Logout();
		FB.calls.Clear();
		FB.dialogFriends.Clear();
		GoogleIAB.owned.Clear();
		GoogleIAB.calls.Clear();
		GoogleIAB.ApprovePurchasesForTest(0);
		NativeDevice.pushToken = null;
		NativeDevice.scheduled.Clear();
		NativeDevice.openedPages.Clear();
		NativeDevice.composed.Clear();
		AnalyticsService.recorded.Clear();
		AppsFlyer.recorded.Clear();
	}

	/// <summary>Loads the boot scene the way the example does and runs until Main has started.</summary>
	protected Main Boot()
	{
		Program.Start(dataPath);
		Assert.True(Host.RunUntil(() => Main.Instance != null && Main.Instance.state != AppState.Banner, 5f));
		Host.Frame(1f / 30f);
		return Main.Instance;
	}

	/// <summary>Boots past the tutorial: the main menu of a returning player.</summary>
	protected Main BootToMenu()
	{
		PlayerPrefs.SetInt("TUTORIAL_COMPLETED", 1);
		return Boot();
	}

	/// <summary>Starts a game as a retry from the game-over state (leaving the main menu needs the
	/// menu screen, which is not here) and deals a board. Two steps of the game's start need
	/// Resources prefabs that are not here: NewGame's ShowGame lays the game camera out against the
	/// game's top sub-screen (UI/Screens/Sub Screens) and stops there, after SetUpGame; StartGameCR
	/// pushes Screen_Game before the deal. This does what the game does after those steps: the rest
	/// of NewGame, then the dock bubbles from bubblePrefab, the grid cells primed with
	/// <paramref name="colour"/>, the board refreshed and the game launched.</summary>
	protected Main Deal(Func<int, int, BubbleType> colour)
	{
		Main main = BootToMenu();
		main.state = AppState.Rackup;
		Assert.Throws<KeyNotFoundException>(() => main.NewGame());
		main.gameStarted = true;
		main.SwitchState(AppState.Game);
		main.scoreMultiplier = 1;
		foreach (PowerupTabScript tab in main.powerupTabs)
		{
			tab.Setup();
		}
		main.isReadyGo = true;
		main.amountOfClearScreens = 1;
		main.bubblescore = 100;
		main.SetActive(main.barrier, false);
		// The screen's bring-in (FFScreen) is what unblocks input after the push.
		Main.BlockInput = false;
		Set(main, "primeBubble", Bubble(main, main.primedParent));
		BubbleScript next = Bubble(main, main.nextParent);
		Set(main, "nextBubble", next);
		Set(main, "nextBubbleType", BubbleType.Red);
		main.SpawnBubble();
		for (int x = 0; x < 9; x++)
		{
			for (int y = 0; y < 23; y++)
			{
				BubbleScript bubble = BubbleManager.Instance.GetBubble(x, y);
				bubble.Prime(x, y, colour(x, y));
				bubble.GoStart();
			}
		}
		main.RefreshAllBubbles();
		main.LaunchGame();
		Assert.True(Host.RunUntil(() => !main.isReadyGo, 5f));
		return main;
	}

	static BubbleScript Bubble(Main main, GameObject parent)
	{
		BubbleScript bubble = PrefabFactory.Instantiate(main.bubblePrefab).GetComponent<BubbleScript>();
		bubble.transform.parent = parent.transform;
		bubble.transform.localPosition = Vector3.zero;
		return bubble;
	}

	/// <summary>Sets a private field that only the blocked part of StartGameCR would set.</summary>
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}

	protected static BubbleType At(int x, int y)
	{
		return BubbleManager.Instance.GetBubble(x, y).GetBubbleType();
	}

	/// <summary>Goes to the background, quits the app and starts it again with the same data folder;
	/// <paramref name="whileAway"/> runs while it is away.</summary>
	protected Main Restart(Action whileAway = null)
	{
		Host.Pause(true);
		if (whileAway != null) { whileAway(); }
		Host.Reset();
		return Boot();
	}

	public virtual void Dispose()
	{
		Host.Reset();
		Directory.Delete(dataPath, true);
	}
}
