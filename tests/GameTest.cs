// Base of the tests: every test starts a fresh "process" on the engine stand-in (Host.Reset) with
// its own data folder, and no outside host is reachable unless a test starts the server stand-in.
using System;
using System.Collections.Generic;
using System.IO;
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
		FB.SignInAs(null, null);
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

	/// <summary>Taps where the active object of that name shows on the screen, as a finger does.</summary>
	protected static void Tap(string name)
	{
		Assert.True(Program.Tap(name), name + " is not on the screen");
	}

	/// <summary>Starts a game from the main menu's Play as the player does (tapping away the
	/// start-of-play hint) and waits for "Ready Go" to end; boots to the menu first unless
	/// <paramref name="main"/> is at it.</summary>
	protected Main Play(Main main = null)
	{
		main = main ?? BootToMenu();
		Tap("BTN_Play");
		Func<bool> ready = () => main.state == AppState.Game && main.ballReady && !main.isReadyGo;
		Assert.True(Host.RunUntil(() => ready() || PopupManager.Instance.GetCurrentPopup() is Popup_Tooltip, 8f));
		if (!ready())
		{
			Settle();
			Tap("BTN_Tooltip");
			Assert.True(Host.RunUntil(ready, 8f));
		}
		return main;
	}

	/// <summary>Plays a game from the menu, then picks the board for the test: every cell set in
	/// place to <paramref name="colour"/>, and the active ball's colour.</summary>
	protected Main Deal(Func<int, int, BubbleType> colour, BubbleType active = BubbleType.Red)
	{
		Main main = Play();
		for (int x = 0; x < 9; x++)
		{
			for (int y = 0; y < 23; y++)
			{
				BubbleManager.Instance.GetBubble(x, y).Go(x, y, colour(x, y), PowerupType.NONE);
			}
		}
		main.RefreshAllBubbles();
		main.ActiveBubble.SetType(active);
		return main;
	}

	/// <summary>Waits until taps are taken again: a screen blocks input while it comes in, and a
	/// popup takes no close for 0.2 s after it opens.</summary>
	protected static void Settle()
	{
		Host.Run(0.3f);
		Assert.True(Host.RunUntil(() => !Main.BlockInput && !PopupManager.Instance.IsBlocked, 3f));
	}

	/// <summary>Hangs blue bubbles in column 0 from row 11 down to <paramref name="row"/>.</summary>
	protected static void Stack(int row)
	{
		for (int y = 11; y <= row; y++)
		{
			BubbleManager.Instance.GetBubble(0, y).Go(0, y, BubbleType.Blue, PowerupType.NONE);
		}
	}

	/// <summary>A ball on the death row: the second chance screen comes in.</summary>
	protected static Screen_SecondChance ReachTheDeathRow(Main main)
	{
		Stack(17);
		main.RefreshAllBubbles();
		Assert.Equal(AppState.Pause, main.state);
		Assert.True(Host.RunUntil(() => !Main.BlockInput, 3f));
		return Current<Screen_SecondChance>();
	}

	/// <summary>Slides the settings buttons out of the menu's options button.</summary>
	protected static void OpenOptions()
	{
		Tap("BTN_Options");
		Host.Run(0.5f);
	}

	protected static T Current<T>() where T : FFScreen
	{
		return Assert.IsType<T>(ScreenManager.Instance.GetCurrentScreen());
	}

	protected static T Popup<T>() where T : FFPopup
	{
		return Assert.IsType<T>(PopupManager.Instance.GetCurrentPopup());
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
		// A popup lets go of the game's static events in its OnDestroy, which reaches the managers:
		// the popups close while those are up, as they would before a phone's process ends.
		if (Main.Instance != null)
		{
			PopupManager.Instance.PopAll();
			Host.Frame(1f / 30f);
		}
		Host.Reset();
		Directory.Delete(dataPath, true);
	}
}
