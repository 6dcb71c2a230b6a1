// Progress jobs on the stand-in: powerups (J6), tooltips (J12), lives (J13), deep links (J20),
// settings (J21), saving (J22) and stats (J23), through the game's screens, popups and buttons
// with the bundled swrve_manifest defaults.
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using Xunit;

public class ProgressTests : GameTest
{
	const int Refresh = 30 * 60; // lives_refresh (minutes) in seconds

	/// <summary>
	/// Read-only shortcuts to the singletons and to the analytics events recorded, used in
	/// assertions throughout.
	/// </summary>
	static PowerupManager Powerups { get { return PowerupManager.Instance; } }
	static int Coins { get { return CurrencyManager.Instance.Coins; } }
	static int Lives { get { return LivesManager.Instance.Lives; } }
	static List<string> Recorded { get { return SwrveComponent.Instance.SDK.recorded; } }

	/// <summary>
	/// Fills rows 0 to 11 with red and leaves every lower row empty; the column is ignored.
	/// </summary>
	Main DealRed() { return Deal((x, y) => y < 12 ? BubbleType.Red : BubbleType.None); }

	/// <summary>A link as the platform hands it over: the JSON escaped after the scheme.</summary>
	static string Link(string json) { return "bubbleshotfree://json?" + Uri.EscapeDataString(json); }

	/// <summary>Backdates the pause time LivesManager saved, as if the app had been away that long.</summary>
	static void Away(double seconds)
	{
		// PAUSE_TIME holds epoch seconds as a string. It is set between Host.Pause(true) and
		// Host.Pause(false), or inside a Restart action, so the value is in place when the game
		// reads it.
		PlayerPrefs.SetString("PAUSE_TIME", (Main.Instance.TimeSinceEpoch() - seconds).ToString());
	}

	static void AssertBubbles(int row, BubbleType type)
	{
		// A row is 9 bubbles wide.
		for (int x = 0; x < 9; x++) { Assert.Equal(type, At(x, row)); }
	}

	static string Ice(int x, int y)
	{
		// The asset name shows a bubble's look, such as "bubble_red", or "bubble_red_f" while
		// frozen.
		return BubbleManager.Instance.GetBubble(x, y).GetComponent<MaterialTexture>().assetName;
	}

	/// <summary>A row of the boost shop for the boost, as PowerupList holds them, shown on the shop.</summary>
	static PowerupButton ShopButton(PowerupType type)
	{
		GameObject row = new GameObject("BTN_Powerup_" + type);
		// The row stays inactive while its components are added, so Unity runs their Awake and
		// OnEnable only at SetActive(true) below, once every field is set.
		row.SetActive(false);
		row.transform.parent = Current<Screen_Powerup>().transform;
		row.AddComponent<Animation>().clip = new AnimationClip { name = "PowerupSelected" };
		row.AddComponent<GenericButtonScript>();
		PowerupButton button = row.AddComponent<PowerupButton>();
		button.type = type;
		button.GO_Unlocked = new GameObject("Unlocked");
		button.GO_Locked = new GameObject("Locked");
		button.LST_Price = new List<TextMesh>();
		button.LST_UnlockLvl = new List<TextMesh>();
		GameObject state = new GameObject("State");
		state.AddComponent<MeshFilter>();
		// The state renderer borrows the active bubble's material, so MaterialTexture has a
		// material to set.
		state.AddComponent<MeshRenderer>().sharedMaterial = Main.Instance.ActiveBubble.renderer.sharedMaterial;
		button.MT_State = state.AddComponent<MaterialTexture>();
		row.SetActive(true);
		return button;
	}

	// ---------------------------------------------------------------- J6 powerups

	[Fact]
	public void ATapOnAnUnlockedBoostWithNoneOwnedOffersItAndTheBoughtOneIsLoaded()
	{
		// These prefs make the bomb tab unlocked with none owned, so a tap offers it for sale.
		PlayerPrefs.SetInt("PUPUNLOCKED_1", 1);
		PlayerPrefs.SetInt("PUPACTIVE_1", 0);
		Main main = Play();

		Tap("BTN_Powerup_Game_Bomb");
		Settle();
		Current<Screen_Powerup>();
		Popup<Popup_PowerupBuy>();
		// The buy popup pauses the game.
		Assert.Equal(AppState.Pause, main.state);
		Tap("BTN_BuyPowerup");
		// 500 coins less the 300 price leaves 200, and one purchase gives three bombs.
		Assert.Equal(200, Coins);
		Assert.Equal(3, Powerups.GetAmount(PowerupType.Bomb));
		Assert.Contains("Purchase Bomb coins 300 x1", Recorded);
		Popup<Popup_PowerupPurchased>();

		Settle();
		Tap("BTN_PurchasedPowerup");
		// The bought bomb is loaded at once, and play resumes with no popup left.
		Assert.Equal(BubbleType.Bomb, main.ActiveBubble.type);
		Assert.True(Host.RunUntil(() => main.state == AppState.Game && main.ballReady && !main.isReadyGo, 5f));
		Current<Screen_Game>();
		Assert.Empty(PopupManager.Instance.Stack);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ALockedBoostIsUnlockedWithCoinsAndItsTipHandsItOn()
	{
		Main main = Play();
		// 500 plus 1000 makes 1500, the shield's unlock price recorded below.
		CurrencyManager.Instance.Add(1000);
		// A locked tab keeps its collider off; the game dispatches the tab by name.
		main.DoButton("BTN_Powerup_Game_Shield");
		Settle();
		Popup<Popup_PowerupUnlock>();
		PowerupButton button = ShopButton(PowerupType.Shield);
		Assert.False(button.GetComponent<GenericButtonScript>().enabled);

		Tap("BTN_UnlockPowerup");
		// Unlocking spends all 1500 and gives one shield.
		Assert.Equal(0, Coins);
		Assert.True(Powerups.IsUnlocked(PowerupType.Shield));
		Assert.Equal(1, Powerups.GetAmount(PowerupType.Shield));
		Assert.Contains("Purchase Shield coins 1500 x1", Recorded);
		Popup<Popup_PowerupUnlocked>();
		// The shop's button for it takes taps again when it shows next.
		button.gameObject.SetActive(false);
		button.gameObject.SetActive(true);
		Assert.True(button.GetComponent<GenericButtonScript>().enabled);
		Assert.True(button.GO_Unlocked.activeSelf);

		Settle();
		Tap("BTN_ContinuePowerup");
		// Continue leads to the shield's tip. Its tap uses the shield at once, raising the barrier
		// and spending the only one.
		Assert.True(Host.RunUntil(() => PopupManager.Instance.GetCurrentPopup() is Popup_Tooltip, 2f));
		Assert.Equal(TooltipType.Shield, Popup<Popup_Tooltip>().TooltipType);
		Settle();
		Tap("BTN_Tooltip");
		Assert.True(main.barrier.activeSelf);
		Assert.Equal(0, Powerups.GetAmount(PowerupType.Shield));
	}

	[Fact]
	public void WithoutEnoughCoinsTheBoostPopupsOpenTheCoinShopAndChangeNothing()
	{
		PlayerPrefs.SetInt("PUPUNLOCKED_1", 1);
		PlayerPrefs.SetInt("PUPACTIVE_1", 0);
		Main main = Play();
		// 500 less 400 leaves 100, short of the bomb's 300 price.
		CurrencyManager.Instance.Add(-400);

		Tap("BTN_Powerup_Game_Bomb");
		Settle();
		// Buy without enough coins opens the coin shop over the buy popup. Closing it returns to
		// the buy popup, whose Get Coins button opens the shop again.
		Tap("BTN_BuyPowerup");
		Popup<Popup_Coins>();
		Settle();
		Tap("BTN_PopupClose");
		Popup<Popup_PowerupBuy>();
		Settle();
		Tap("BTN_GetCoins");
		Popup<Popup_Coins>();

		Assert.Equal(100, Coins);
		Assert.Equal(0, Powerups.GetAmount(PowerupType.Bomb));
		Assert.DoesNotContain(Recorded, r => r.StartsWith("Purchase"));
	}

	[Fact]
	public void PowerupsUnlockByLevelOnLoad()
	{
		Main main = BootToMenu();
		// 300 XP takes a new player from level 1 to level 4.
		main.IncrementXP(300);
		Assert.Equal(4, main.currentLevel);

		// Unlocks are applied by Load, so the counts are read after it. Level 4 reaches only Bomb
		// and Freeze.
		main.Load();

		// unlock levels: Bomb 2, Freeze 4, Shield 6, Rainbow 8; each unlocks with its one free use
		Assert.Equal(1, Powerups.GetAmount(PowerupType.Bomb));
		Assert.Equal(1, Powerups.GetAmount(PowerupType.Freeze));
		Assert.False(Powerups.IsUnlocked(PowerupType.Shield));
		Assert.False(Powerups.IsUnlocked(PowerupType.Rainbow));
	}

	[Fact]
	public void BombAndRainbowLoadTheBallAndFiringSpendsOne()
	{
		Main main = DealRed();
		Powerups.Unlock(PowerupType.Bomb);
		Powerups.Unlock(PowerupType.Rainbow);
		// The colour loaded before any powerup, kept to check that the toggle restores it.
		BubbleType colour = main.ActiveBubble.type;

		Tap("BTN_Powerup_Game_Rainbow");
		Assert.Equal(BubbleType.Rainbow, main.ActiveBubble.type);
		// A second tap on the same tab unloads the rainbow, and nothing is spent because no ball
		// was fired.
		Tap("BTN_Powerup_Game_Rainbow");
		Assert.Equal(colour, main.ActiveBubble.type);
		Assert.Equal(1, Powerups.GetAmount(PowerupType.Rainbow));

		main.SetActiveToPowerup(PowerupType.Bomb);
		Assert.Equal(BubbleType.Bomb, main.ActiveBubble.type);
		Assert.Equal(1, Powerups.GetAmount(PowerupType.Bomb));
		// Firing up spends the bomb as the ball leaves. The bomb clears (4, 11), the middle of the
		// lowest red row, and the next ball is not a bomb.
		main.FireBubble(new Vector3(0, -20, 40));
		Assert.True(Host.RunUntil(() => main.ballFiring, 1f));
		Assert.Equal(0, Powerups.GetAmount(PowerupType.Bomb));
		Assert.True(Host.RunUntil(() => At(4, 11) == BubbleType.None, 2f));
		Assert.True(main.ballReady);
		Assert.NotEqual(BubbleType.Bomb, main.ActiveBubble.type);
	}

	[Fact]
	public void FreezeStopsTheDropTimerForItsTimeAndIcesTheBubbles()
	{
		Main main = DealRed();
		Powerups.Unlock(PowerupType.Freeze);

		// Freeze is spent when chosen, not on firing, and ices the bubbles at once.
		main.SetActiveToPowerup(PowerupType.Freeze);
		Host.Frame(1f / 30f);

		Assert.Equal(0, Powerups.GetAmount(PowerupType.Freeze));
		Assert.True(main.freeze);
		Assert.Equal("bubble_red_f", Ice(0, 6));
		float dropTime = main.dropTime;
		// After 9.5 s the freeze still holds and the drop timer has not moved. By 10.5 s it has
		// ended, so the freeze lasts between the two.
		Host.Run(9.5f);
		Assert.True(main.freeze);
		Assert.InRange(main.dropTime, dropTime - 0.01f, dropTime + 0.01f);

		Host.Run(1f);
		Assert.False(main.freeze);
		Assert.Equal("bubble_red", Ice(0, 6));
		Assert.True(main.dropTime < dropTime - 0.1f);
	}

	[Fact]
	public void ShieldClearsRow14InsteadOfTheDeathRow()
	{
		Main main = DealRed();
		Powerups.Unlock(PowerupType.Shield);
		// Choosing the shield raises the barrier and swaps the bottom frame's texture.
		main.SetActiveToPowerup(PowerupType.Shield);
		Assert.True(main.barrier.activeSelf);
		Assert.Equal("frame_bottom_barrier", main.MT_GameBottom.assetName);

		// Rows 12 to 16 filled with green, then a blue hit at row 17, bring the board down to the
		// death row.
		for (int y = 12; y < 17; y++)
		{
			for (int x = 0; x < 9; x++) { BubbleManager.Instance.GetBubble(x, y).Go(x, y, BubbleType.Green, PowerupType.NONE); }
		}
		main.BubbleHit(4, 17, BubbleType.Blue, PowerupType.NONE);
		Host.Run(1f);

		// The shield is used up on the clear: the game goes on, rows 14 and 17 are empty, and row
		// 13 keeps its green.
		Assert.False(main.barrier.activeSelf);
		Assert.Equal(AppState.Game, main.state);
		Assert.False(main.gameover);
		AssertBubbles(13, BubbleType.Green);
		AssertBubbles(14, BubbleType.None);
		AssertBubbles(17, BubbleType.None);
	}

	[Fact]
	public void PowerupUseIsCappedPerGame()
	{
		Main main = DealRed();
		Powerups.Unlock(PowerupType.Bomb);
		// The unlock gives one bomb and Add gives four more, five in all. Three are fired below,
		// leaving 2.
		Powerups.Add(PowerupType.Bomb, 4);
		for (int i = 0; i < 3; i++)
		{
			Tap("BTN_Powerup_Game_Bomb");
			Assert.Equal(BubbleType.Bomb, main.ActiveBubble.type);
			main.FireBubble(new Vector3(0, -20, 40));
			// 1.5 s lets each shot land and the next ball load.
			Host.Run(1.5f);
		}

		// bomb_max_usage is 3: the fourth tap pauses and says so instead of loading a bomb.
		Tap("BTN_Powerup_Game_Bomb");
		Popup<Popup_PowerupMaxed>();
		Assert.Equal(AppState.Pause, main.state);
		Assert.NotEqual(BubbleType.Bomb, main.ActiveBubble.type);
		Assert.Equal(2, Powerups.GetAmount(PowerupType.Bomb));
	}

	// ---------------------------------------------------------------- J12 tooltips

	[Fact]
	public void TheUnseenTipWithTheHighestPriorityIsShownOnce()
	{
		// One counted play makes the Swap tip due at this Play.
		StatsManager.Instance.SetStat(Stat.TotalPlays, 1);
		Main main = BootToMenu();
		Tap("BTN_Play");
		Assert.True(Host.RunUntil(() => PopupManager.Instance.GetCurrentPopup() is Popup_Tooltip, 5f));
		Assert.Equal(TooltipType.Swap, Popup<Popup_Tooltip>().TooltipType);
		Assert.Equal(AppState.Pause, main.state);
		Settle();
		Tap("BTN_Tooltip");
		Assert.True(Host.RunUntil(() => main.state == AppState.Game && main.ballReady, 5f));

		// A seen tip is saved under its type's name. After the restart Swap is skipped, and the
		// play just made brings Wall due.
		main = Restart();
		Assert.Equal(1, PlayerPrefs.GetInt("Swap"));
		Tap("BTN_Play");
		Assert.True(Host.RunUntil(() => PopupManager.Instance.GetCurrentPopup() is Popup_Tooltip, 5f));
		Assert.Equal(TooltipType.Wall, Popup<Popup_Tooltip>().TooltipType);
	}

	[Fact]
	public void TipsNeedTheirPlaysAndAnOwnedPowerup()
	{
		BootToMenu();
		TooltipManager tips = TooltipManager.Instance;
		StatsManager.Instance.SetStat(Stat.TotalPlays, 1);
		// With Swap marked seen, one play and no powerup make no other tip due.
		tips.DictionaryOfTips[TooltipType.Swap] = true;
		// Wall and Speed need 2 and 3 plays, the powerup tips an owned powerup; XP at the end 2 plays.
		Assert.Equal(TooltipType.NONE, tips.CheckTooltips(true));
		Assert.Equal(TooltipType.NONE, tips.CheckTooltips(false));

		Powerups.Add(PowerupType.Freeze, 1);
		Powerups.Add(PowerupType.Bomb, 1);
		// Owning a bomb and a freeze makes Bomb due at one play.
		Assert.Equal(TooltipType.Bomb, tips.CheckTooltips(true));

		StatsManager.Instance.SetStat(Stat.TotalPlays, 3);
		// At three plays Wall comes before Bomb, and XP is due for the false check.
		Assert.Equal(TooltipType.Wall, tips.CheckTooltips(true));
		Assert.Equal(TooltipType.XP, tips.CheckTooltips(false));
		tips.DictionaryOfTips[TooltipType.XP] = true;
		tips.DictionaryOfTips[TooltipType.Coins] = true;
		// Lives (priority 6) needs 4 plays.
		Assert.Equal(TooltipType.NONE, tips.CheckTooltips(false));
	}

	// ---------------------------------------------------------------- J13 lives

	[Fact]
	public void ALifeSpentComesBackAfterARefreshAway()
	{
		BootToMenu();
		LivesManager.Instance.RemoveLife();
		Assert.Equal(4, Lives);

		Host.Pause(true);
		Away(Refresh);
		Host.Pause(false);
		Assert.Equal(5, Lives);
		// After the life comes back, the timer is close to its full 1800 s.
		Assert.InRange(LivesManager.Instance.Timer, Refresh - 1, Refresh);
	}

	[Fact]
	public void LivesComeBackOneEveryRefreshUpToTheMax()
	{
		BootToMenu();
		LivesManager.Instance.Add(-3, false);

		// In 10 s steps, 1790 s leave the count at 2, and the next 10 s bring a third life and
		// reset the timer to 1800.
		Host.Run(Refresh - 10, 10f);
		Assert.Equal(2, Lives);
		Host.Run(10, 10f);
		Assert.Equal(3, Lives);
		Assert.Equal(Refresh, LivesManager.Instance.Timer);
		// Two more refreshes reach 5, and a further one adds nothing at the cap.
		Host.Run(2 * Refresh, 10f);
		Assert.Equal(5, Lives);
		Host.Run(Refresh, 10f);
		Assert.Equal(5, Lives);
	}

	[Fact]
	public void TimeAwayIsCountedAcrossARestart()
	{
		BootToMenu();
		LivesManager.Instance.Add(-4, false);

		// Two whole refreshes and 600 s: two lives, and the running timer loses the 600 s.
		Restart(() => Away(2 * Refresh + 600));
		Assert.Equal(3, Lives);
		Assert.InRange(LivesManager.Instance.Timer, Refresh - 602, Refresh - 598);

		// Away 1300 s with 1200 s left on the timer: one more life, and 100 s into the next one.
		Restart(() => Away(1300));
		Assert.Equal(4, Lives);
		Assert.InRange(LivesManager.Instance.Timer, Refresh - 102, Refresh - 98);

		Restart(() => Away(10 * 3600));
		Assert.Equal(5, Lives);
		// After ten hours away the lives are full and the timer reads its full 1800 s.
		Assert.Equal(Refresh, LivesManager.Instance.Timer);
	}

	[Fact]
	public void TimeAwayIsCreditedOnceWhenTheStartIsFollowedByAResume()
	{
		BootToMenu();
		LivesManager.Instance.Add(-3, false);

		Restart(() => Away(Refresh + 600));
		// 2400 s away brings one life, from 2 to 3, with 600 s into the next.
		Assert.Equal(3, Lives);
		// The resume the platform sends once the app has started.
		Host.Pause(false);
		Assert.Equal(3, Lives);
	}

	[Fact]
	public void LivesAreRefilledWithCoinsOnTheLivesPopupAndWithoutCoinsItOpensTheCoinShop()
	{
		BootToMenu();
		LivesManager.Instance.Add(-3, false);

		// 5 less 3 leaves 2 lives. BuyLives takes all 500 coins and fills to 5; with 0 coins the
		// next tap opens the coin shop and leaves 4 lives.
		Tap("BTN_AddLives");
		Popup<Popup_Lives>();
		Settle();
		Tap("BTN_BuyLives");
		Assert.Equal(0, Coins);
		Assert.True(Host.RunUntil(() => Lives == 5, 5f));
		Assert.True(Host.RunUntil(() => PopupManager.Instance.Stack.Count == 0, 2f));

		LivesManager.Instance.Add(-1, false);
		Tap("BTN_AddLives");
		Settle();
		Tap("BTN_BuyLives");
		Popup<Popup_Coins>();
		Assert.Equal(4, Lives);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void SpendingNeverGoesBelowZero()
	{
		Main main = BootToMenu();
		// Spending more than is held is refused whole rather than cut to zero: 500 stays 500,
		// while exactly 500 leaves 0.
		CurrencyManager.Instance.Add(-501);
		Assert.Equal(500, Coins);
		CurrencyManager.Instance.Add(-500);
		Assert.Equal(0, Coins);

		LivesManager.Instance.Add(-3, false);
		LivesManager.Instance.RemoveLife();
		LivesManager.Instance.RemoveLife();
		// From 5, Add(-3) leaves 2 and the first RemoveLife leaves 1. The second comes within 5 s
		// and is ignored.
		Assert.Equal(1, Lives); // once in 5 s
		Host.Run(5.1f);
		LivesManager.Instance.RemoveLife();
		Host.Run(5.1f);
		LivesManager.Instance.RemoveLife();
		// After 5.1 s one more life goes, reaching 0, and the last, also after 5.1 s, leaves it at
		// 0.
		Assert.Equal(0, Lives);
	}

	// ---------------------------------------------------------------- J20 deep links

	[Fact]
	public void DeepLinkFromTheNativeSideGivesGifts()
	{
		BootToMenu();
		LivesManager.Instance.Add(-3, false);
		string link = Link("{\"gift\":[{\"item\":\"lives\",\"amount\":2},{\"item\":\"coins\",\"amount\":250},"
			+ "{\"item\":\"bomb\",\"amount\":2},{\"item\":\"unlock_freeze\"}]}");

		XcodeMessageReceiver.Instance.gameObject.SendMessage("URLMessage", link);

		// Lives 2 plus 2 make 4, coins 500 plus 250 make 750, and bombs are added as 2.
		// unlock_freeze unlocks without the free use that a level unlock gives.
		Assert.Equal(4, Lives);
		Assert.Equal(750, Coins);
		Assert.Equal(2, Powerups.GetAmount(PowerupType.Bomb));
		Assert.True(Powerups.IsUnlocked(PowerupType.Freeze));
		Assert.Equal(0, Powerups.GetAmount(PowerupType.Freeze));
		// The raw link is kept as it was received.
		Assert.Equal(link, XcodeMessageReceiver.Instance.LaunchURLMessage);
	}

	[Fact]
	public void DeepLinkActionsOpenAPageStartAPurchaseAndAskForTheCoinShop()
	{
		BootToMenu();
		// An in-app message button.
		SwrveComponent.Instance.SDK.GlobalCustomButtonListener.OnAction("{\"link\":\"http://news.example/bubbles\",\"iap\":\"bubblepackfree2\"}");
		Assert.Equal(new[] { "http://news.example/bubbles" }, NativeDevice.openedPages);
		Assert.Contains("purchaseProduct bubblepackfree2", GoogleIAB.calls);

		// A push notification opened: the coin shop.
		Dictionary<string, object> push = new Dictionary<string, object> { { "deeplink", Link("{\"navigation\":\"coin_shop\"}") } };
		// A push opened with a coin_shop deeplink opens the coin shop.
		SwrveComponent.Instance.SDK.PushNotificationListener.OnOpenedFromPushNotification(push);
		Popup<Popup_Coins>();
	}

	[Fact]
	public void DeepLinksAreParsedStrictly()
	{
		Main main = BootToMenu();
		LivesManager.Instance.Add(-1, false);
		// A cut-off object, an array, a bare word and a gift that is not a list are each ignored
		// whole, so coins stay 500 and lives stay 4.
		foreach (string bad in new[] { Link("{\"gift\":[{\"item\":\"coins\""), Link("[1,2]"), Link("coins"), Link("{\"gift\":\"coins\"}") })
		{
			main.DeepLink(bad);
		}
		Assert.Equal(500, Coins);
		Assert.Equal(4, Lives);

		// amount defaults to 1, unknown items are skipped, lives stop at the max.
		main.DeepLink(Link("{\"gift\":[{\"item\":\"coins\"},{\"item\":\"gems\",\"amount\":9},{\"item\":\"lives\",\"amount\":3}]}"));
		// One coin from the default amount, gems skipped, and 4 plus 3 lives stopped at 5.
		Assert.Equal(501, Coins);
		Assert.Equal(5, Lives);
	}

	// ---------------------------------------------------------------- J21 settings

	[Fact]
	public void SettingsFlipAndPersist()
	{
		Main main = BootToMenu();
		AudioSource music = GameObject.Find("MainBackground").GetComponent<AudioSource>();
		// The scene's background music: a blank clip, so that playing shows.
		music.clip = new AudioClip();
		music.loop = true;
		main.PlayMusic(true);
		// All three settings start on, and with notifications on a push token is held.
		Assert.True(main.music && main.sound && main.notifications);
		Assert.NotNull(NativeDevice.pushToken);

		OpenOptions();
		Tap("BTN_Music");
		Tap("BTN_SFX");
		Tap("BTN_Notifications");
		Assert.False(music.isPlaying);
		// Turning notifications off drops the push token.
		Assert.Null(NativeDevice.pushToken);

		// All three settings read back as off after the restart. Turning notifications on again
		// gets a new token.
		main = Restart();
		Assert.False(main.music);
		Assert.False(main.sound);
		Assert.False(main.notifications);
		OpenOptions();
		Tap("BTN_Notifications");
		Assert.NotNull(NativeDevice.pushToken);
	}

	[Fact]
	public void RemindersAreScheduledOnPauseOnlyWithNotificationsOn()
	{
		Main main = BootToMenu();
		// The reminders come from the manifest's local_notifications value, a JSON list of entries
		// with text and days.
		List<object> reminders = (List<object>)Json.Deserialize(GameManifest.Instance.GetSwrveValue<string>("local_notifications", "notif"));

		// A pause, a resume and a second pause must leave one schedule per reminder, not two.
		Host.Pause(true);
		Host.Pause(false);
		Host.Pause(true);

		Assert.Equal(reminders.Count, NativeDevice.scheduled.Count);
		for (int i = 0; i < reminders.Count; i++)
		{
			Dictionary<string, object> reminder = (Dictionary<string, object>)reminders[i];
			NativeDevice.Notification scheduled = NativeDevice.scheduled[i];
			Assert.Equal(Convert.ToString(reminder["text"]), scheduled.text);
			// Each reminder fires its number of days after today, between 17:00 and 19:59.
			Assert.Equal(DateTime.Today.AddDays(Convert.ToInt32(reminder["days"])), scheduled.fireTime.Date);
			Assert.InRange(scheduled.fireTime.Hour, 17, 19);
		}

		Host.Pause(false);
		OpenOptions();
		Tap("BTN_Notifications");
		// Turning notifications off clears what was scheduled, and a later pause schedules
		// nothing.
		Assert.Empty(NativeDevice.scheduled);
		Host.Pause(true);
		Assert.Empty(NativeDevice.scheduled);
	}

	// ---------------------------------------------------------------- J22 saving

	[Fact]
	public void ProgressIsKeptAcrossARestart()
	{
		Main main = BootToMenu();
		CurrencyManager.Instance.Add(1234);
		LivesManager.Instance.RemoveLife();
		Powerups.Unlock(PowerupType.Shield);
		Powerups.Add(PowerupType.Rainbow, 2);
		main.IncrementXP(150);
		OpenOptions();
		Tap("BTN_SFX");
		ScoreManager.Instance.LevelScore = 4200;
		// GameOver keeps 4200 as both the tournament score and the high score.
		ScoreManager.Instance.GameOver();
		StatsManager.Instance.IncrementStat(Stat.TotalPlays);

		main = Restart();

		// 500 plus 1234 makes 1734 coins. 150 XP gives level 2 at 50%, in line with 300 XP giving
		// level 4.
		Assert.Equal(1734, Coins);
		Assert.Equal(4, Lives);
		Assert.Equal(1, Powerups.GetAmount(PowerupType.Shield));
		Assert.True(Powerups.IsUnlocked(PowerupType.Shield));
		Assert.Equal(2, Powerups.GetAmount(PowerupType.Rainbow));
		Assert.Equal(1, Powerups.GetAmount(PowerupType.Bomb)); // unlocked by level 2 on load
		Assert.Equal(2, main.currentLevel);
		Assert.Equal(50, main.xpPercent);
		Assert.False(main.sound);
		Assert.True(main.music);
		Assert.Equal(4200, ScoreManager.Instance.TournamentScore);
		Assert.Equal(4200, ScoreManager.Instance.HighScore);
		Assert.Equal(1, StatsManager.Instance.GetStat(Stat.TotalPlays));
	}

	// ---------------------------------------------------------------- J23 stats

	[Fact]
	public void TotalPlaysCountsGamesGatesTipsAndIsSavedOnPause()
	{
		Play();
		Assert.Equal(1, StatsManager.Instance.GetStat(Stat.TotalPlays));
		// At one play no end-of-game tip is due; at two plays the XP tip is.
		Assert.Equal(TooltipType.NONE, TooltipManager.Instance.CheckTooltips(false));
		Assert.Equal(2, StatsManager.Instance.IncrementStat(Stat.TotalPlays));
		Assert.Equal(TooltipType.XP, TooltipManager.Instance.CheckTooltips(false));

		// The count stays in memory until the pause writes it to prefs.
		Assert.Equal(0, PlayerPrefs.GetInt("TotalPlays"));
		Host.Pause(true);
		Assert.Equal(2, PlayerPrefs.GetInt("TotalPlays"));
	}
}
