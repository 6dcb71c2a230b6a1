/*
 * Plays whole games through the inputs a player uses. World points become screen points through
 * the game camera for touches and holds, buttons are tapped by name, and simulated time moves with
 * Host.Frame, Host.Run and Host.RunUntil; the last returns whether its condition held within the
 * given time. Most tests lay out a known board with Deal and a function from column and row to
 * bubble type, and the rest start from Boot or BootToMenu. The asserts show nine columns, rows 0
 * to 5 out of sight, visible rows from 6 and landing cells from row 11 on. They also show that the
 * first active ball after Deal is red.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Jobs J2, J3, J4, J5, J7, J8, J9, J10, J11 and J19: games started from the menu as a
/// player starts them, on the engine stand-in with the game's screens and popups.</summary>
public class GameplayTests : GameTest
{
	/// <summary>No red near the landing cells: the hidden rows and rows 6 to 10 cycle through the
	/// other four colours.</summary>
	static BubbleType NoRed(int x, int y)
	{
		// The colour index (x + 2y) mod 4 gives neighbours in a row different colours and shifts
		// each row by two. For example, cell (3, 6) gives 15 mod 4 = 3, which is Purple. Rows 11
		// and lower get None.
		BubbleType[] colours = { BubbleType.Blue, BubbleType.Green, BubbleType.Yellow, BubbleType.Purple };
		return y < 11 ? colours[(x + 2 * y) % 4] : BubbleType.None;
	}

	/// <summary>Row 11 holds a red pair at columns 3 and 4 under the launcher.</summary>
	static BubbleType RedPair(int x, int y)
	{
		// Rows above 11 come from NoRed and rows below stay None, so the pair sits among blues on
		// the lowest filled row.
		return y == 11 ? (x == 3 || x == 4 ? BubbleType.Red : BubbleType.Blue) : NoRed(x, y);
	}

	/// <summary>A finger down and up where the world point shows: in play it aims there and fires.</summary>
	static void TouchAt(Vector3 world)
	{
		// Program.Touch takes a screen point, so the world target goes through the game camera
		// first.
		Program.Touch(Main.Instance.camera.WorldToScreenPoint(world));
	}

	[Fact]
	public void PlayFromTheMenuSpendsALifeDealsTheBoardAndSaysReadyGo()
	{
		Main main = Play();

		// The bundled maxLives of 5, less the one that Play spends.
		Assert.Equal(4, LivesManager.Instance.Lives);
		Current<Screen_Game>();
		Assert.True(ScreenManager.Instance.DictOfSubScreens[SubScreen.SubScreen_GameTop].activeSelf);
		Assert.False(ScreenManager.Instance.DictOfSubScreens[SubScreen.SubScreen_MenuTop].activeSelf);
		for (int x = 0; x < 9; x++)
		{
			// Deal fills every column of the top visible row 6 and of row 11, and nothing from row
			// 12 down.
			Assert.NotEqual(BubbleType.None, At(x, 6));
			Assert.NotEqual(BubbleType.None, At(x, 11));
			Assert.Equal(BubbleType.None, At(x, 12));
		}
		GetReadyScript getReady = main.group_GetReady.GetComponent<GetReadyScript>();
		Assert.Equal("label_go", getReady.readyPlane.GetComponent<MaterialTexture>().assetName);
		Assert.Equal(1, StatsManager.Instance.GetStat(Stat.TotalPlays));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void WithoutLivesPlayAsksForLives()
	{
		Main main = BootToMenu();
		LivesManager.Instance.Add(-5);

		Tap("BTN_Play");

		Popup<Popup_Lives>();
		Assert.Contains("NamedEvent gameplay.roadblock.out_of_lives.hit", SwrveComponent.Instance.SDK.recorded);
		Assert.Equal(AppState.MainMenu, main.state);
	}

	[Fact]
	public void ATapAimsAndFiresTheBallWhichSnapsToTheNearestEmptyCellAndPopsThreeOfItsColour()
	{
		Main main = Deal(RedPair);

		// The red ball lands in the one empty cell by the pair, (4, 12). The wait ends once that
		// cell and the pair are all empty, which means the three reds popped, worth 100 each and
		// 300 in all.
		TouchAt(new Vector3(0, -20, 20));
		Assert.True(Host.RunUntil(() => At(3, 11) == BubbleType.None && At(4, 11) == BubbleType.None && At(4, 12) == BubbleType.None, 3f));

		Assert.Equal(BubbleType.Blue, At(5, 11));
		Assert.Equal(300, ScoreManager.Instance.LevelScore);
		Assert.Equal(1, main.combo);
		Assert.Equal(1, main.ballsShot);
	}

	[Fact]
	public void ABallBouncingOffAWallScoresTenAndComesBack()
	{
		Main main = Deal(NoRed);

		// This direction meets a wall before any bubble. The bounce alone scores 10 and spawns an
		// Explosion, and after that the shot must still finish with one ball counted.
		main.FireBubble(new Vector3(-40, -20, -10));
		Assert.True(Host.RunUntil(() => ScoreManager.Instance.LevelScore >= 10, 3f));

		Assert.Equal(10, ScoreManager.Instance.LevelScore);
		Assert.NotNull(GameObject.Find("Explosion(Clone)"));
		Assert.True(Host.RunUntil(() => !main.ballFiring && main.ballsShot == 1, 3f));
	}

	[Fact]
	public void ABallMeetingTheTopAndABubbleInOneStepTakesOneCell()
	{
		// Only the rows out of sight, 0 to 5, hold bubbles, so a straight shot crosses the empty
		// play area up to the top.
		Main main = Deal((x, y) => y < 6 ? BubbleType.Blue : BubbleType.None);
		main.FireBubble(new Vector3(0, -20, 60));
		GameObject ball = null;
		// The wait lasts until the fired ball, Active(Clone), is past z 33, so the two trigger
		// messages below reach it in flight.
		Assert.True(Host.RunUntil(() => (ball = GameObject.Find("Active(Clone)")) != null && ball.transform.position.z > 33, 3f));

		// Both contacts of one physics step, the top's first.
		ball.SendMessage("OnTriggerEnter", GameObject.Find("Top").collider);
		ball.SendMessage("OnTriggerEnter", BubbleManager.Instance.GetBubble(4, 5).collider);
		Host.Run(1f);

		// Both contacts settle into the single cell (4, 6). Nothing is left at (4, 7) below it,
		// and only one ball is counted.
		Assert.Equal(BubbleType.Red, At(4, 6));
		Assert.Equal(BubbleType.None, At(4, 7));
		Assert.Equal(1, main.ballsShot);
	}

	/// <summary>A finger held down where the world point shows: in play the aim line follows it.</summary>
	static void HoldAt(Vector3 world)
	{
		Input.mousePosition = Main.Instance.camera.WorldToScreenPoint(world);
		Input.SetMouseButton(0, true);
		// Two frames at 30 per second run with the button held, so the aim line has been updated
		// before the dots are counted.
		Host.Frame(1f / 30f);
		Host.Frame(1f / 30f);
	}

	static int DotsShown()
	{
		int shown = 0;
		foreach (Transform dot in Main.Instance.dotReflection.GO_DotParent.transform)
		{
			// Only visible instances named Dot(Clone) count, which leaves out the wall marker
			// ReflectionDot(Clone) and any other child.
			if (dot.name == "Dot(Clone)" && dot.gameObject.activeSelf && dot.renderer.enabled) { shown++; }
		}
		return shown;
	}

	[Fact]
	public void TheAimLineBouncesOffAWallWithItsMarkerAndShowsWholeAgainStraightUp()
	{
		Main main = Deal((x, y) => y < 6 ? BubbleType.Blue : BubbleType.None);
		HoldAt(new Vector3(0, -20, 30));
		// The straight-up count is the reference: after a bounced aim shows fewer dots, aiming
		// straight up again must show the same number.
		int straight = DotsShown();

		HoldAt(new Vector3(20, -20, 20));
		GameObject marker = GameObject.Find("ReflectionDot(Clone)");
		Assert.True(marker != null && marker.renderer.enabled);
		Assert.True(DotsShown() < straight);

		HoldAt(new Vector3(0, -20, 30));
		Assert.Equal(straight, DotsShown());

		// Dots a unit apart: a shallow aim fills the pool before it reaches the wall.
		main.dotReflection.distanceBetweenDots = 1f;
		HoldAt(new Vector3(10, -20, 28));
		Assert.Equal(59, DotsShown());
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void AMatchPopsTheGroupAndDropsWhatHangsOnlyFromIt()
	{
		// This is RedPair with (5, 11) emptied and a green at (5, 12). Once the reds at (4, 11)
		// and (4, 12) go, the green has nothing left holding it.
		Main main = Deal((x, y) => y == 12 && x == 5 ? BubbleType.Green : y == 11 && x == 5 ? BubbleType.None : RedPair(x, y));

		// BubbleHit puts a ball of the given type at the cell directly, without a flight, so the
		// asserts can follow at once.
		main.BubbleHit(4, 12, BubbleType.Red, PowerupType.NONE);

		// At this point the popped bubbles are only marked by WillBeDestroyed, while the dropped
		// green already reads None and shows up among DroppingBubbles.
		Assert.True(BubbleManager.Instance.GetBubble(3, 11).WillBeDestroyed());
		Assert.True(BubbleManager.Instance.GetBubble(4, 11).WillBeDestroyed());
		Assert.Equal(BubbleType.None, At(5, 12));
		Assert.Contains(main.DroppingBubbles, d => d.dropping);
		// The blue at (2, 11) stays, because it still hangs from the full row 10.
		Assert.Equal(BubbleType.Blue, At(2, 11));
	}

	[Fact]
	public void ABallTouchingOneOfItsColourStaysAndEndsTheCombo()
	{
		// With (3, 11) turned blue, only one red touches the ball, two reds in all, which is short
		// of the three a pop needs.
		Main main = Deal((x, y) => y == 11 && x == 3 ? BubbleType.Blue : RedPair(x, y));
		main.combo = 2;

		main.BubbleHit(4, 12, BubbleType.Red, PowerupType.NONE);

		Assert.Equal(BubbleType.Red, At(4, 12));
		Assert.Equal(BubbleType.Red, At(4, 11));
		// A shot that pops nothing resets combo from 2 to 0 and scores nothing.
		Assert.Equal(0, main.combo);
		Assert.Equal(0, ScoreManager.Instance.LevelScore);
	}

	[Fact]
	public void NeighboursFollowTheRowShiftThatEachNewLineFlips()
	{
		Main main = Deal(NoRed);
		BubbleScript shifted = BubbleManager.Instance.GetBubble(4, 10);
		BubbleScript unshifted = BubbleManager.Instance.GetBubble(4, 9);

		// Rows 9 and 10 differ in shift: up-right of (4, 10) is (3, 9), while up-right of (4, 9)
		// is (5, 8).
		Assert.Same(BubbleManager.Instance.GetBubble(3, 9), shifted.GetNeighbour(NeighbourDirection.UpRight));
		Assert.Same(BubbleManager.Instance.GetBubble(5, 8), unshifted.GetNeighbour(NeighbourDirection.UpRight));
		Assert.Same(BubbleManager.Instance.GetBubble(3, 10), shifted.GetNeighbour(NeighbourDirection.Left));
		Assert.Null(BubbleManager.Instance.GetBubble(0, 6).GetNeighbour(NeighbourDirection.Left));

		// Raising newLines by one flips the shift of every row, so (4, 10) now finds (5, 9)
		// up-right.
		main.newLines++;
		Assert.Same(BubbleManager.Instance.GetBubble(5, 9), shifted.GetNeighbour(NeighbourDirection.UpRight));
	}

	[Fact]
	public void OnTheTopVisibleRowOnlySideAndLowerNeighboursMatch()
	{
		// Row 5, out of sight, is all red, and so is (4, 6) above the ball at (4, 7): that makes
		// three reds in a line, yet they must not pop.
		Main main = Deal((x, y) => y == 5 || (y == 6 && x == 4) ? BubbleType.Red : NoRed(x, y));

		main.BubbleHit(4, 7, BubbleType.Red, PowerupType.NONE);

		// Both reds stay, because from the top visible row 6 the hidden row 5 does not count as a
		// matching neighbour.
		Assert.Equal(BubbleType.Red, At(4, 6));
		Assert.Equal(BubbleType.Red, At(4, 7));
	}

	[Fact]
	public void ClearingTheWholeTopRowIsAMegaPopAndBringsANewLine()
	{
		Main main = Deal((x, y) => y == 6 ? BubbleType.Red : NoRed(x, y));
		BubbleScript formerTop = BubbleManager.Instance.GetBubble(0, 0);

		// The nine reds of row 6 plus the ball at (4, 7) are the ten popped. Rows 7 to 10 hold 36
		// cells, and leaving out the ball's cell gives the 35 dropped, at 100 each.
		main.BubbleHit(4, 7, BubbleType.Red, PowerupType.NONE);

		// Ten popped, the mega pop bonus, and the 35 bubbles left hanging below the cleared row dropped.
		Assert.Equal(1000 + 10000 + 3500, ScoreManager.Instance.LevelScore);
		// The mega pop brings in a line: every row moves down one, so the old (0, 0) is now (0,
		// 1), and row 0 is refilled.
		Assert.Equal(1, main.newLines);
		Assert.Same(formerTop, BubbleManager.Instance.GetBubble(0, 1));
		Assert.NotEqual(BubbleType.None, At(0, 0));
		Assert.Equal("label_megapop", main.labels[0].GetComponentInChildren<MaterialTexture>().assetName);
	}

	[Fact]
	public void BombAndRainbowClearAroundThemWithoutAMatch()
	{
		Main main = Deal(NoRed);
		// A bomb clears around its cell without any match: (4, 9), two rows up, goes, while (0, 9)
		// at the far side stays.
		main.BubbleHit(4, 11, BubbleType.Bomb, PowerupType.Bomb);
		Assert.True(BubbleManager.Instance.GetBubble(4, 11).WillBeDestroyed());
		Assert.True(BubbleManager.Instance.GetBubble(4, 9).WillBeDestroyed());
		Assert.False(BubbleManager.Instance.GetBubble(0, 9).WillBeDestroyed());

		// A rainbow at (0, 11) takes its upper neighbours (0, 10) and (1, 10) with it.
		main.BubbleHit(0, 11, BubbleType.Rainbow, PowerupType.Rainbow);
		Assert.True(BubbleManager.Instance.GetBubble(0, 11).WillBeDestroyed());
		Assert.True(BubbleManager.Instance.GetBubble(0, 10).WillBeDestroyed());
		Assert.True(BubbleManager.Instance.GetBubble(1, 10).WillBeDestroyed());
	}

	[Fact]
	public void ASecondShotWithinTheSpeedTimeEarnsABonusAndASlowOneResetsIt()
	{
		Main main = Deal(NoRed);
		main.FireBubble(new Vector3(0, -20, 60));
		// Each shot is waited on until it has landed and the next ball is ready. The board holds
		// no red, so nothing pops and the score is the bonus alone.
		Assert.True(Host.RunUntil(() => main.ballsShot == 1 && main.ballReady, 3f));
		main.FireBubble(new Vector3(0, -20, 60));
		Assert.True(Host.RunUntil(() => main.ballsShot == 2 && main.ballReady, 3f));
		// The second shot, fired right after the first, earns a speed bonus of 50, which is the
		// whole level score.
		Assert.Equal(50, main.speedBonus);
		Assert.Equal(50, ScoreManager.Instance.LevelScore);

		// Moving the last fire time 5 seconds back makes the third shot slow, and that resets the
		// bonus to 0.
		main.ballFireTime = main.TimeNow() - 5;
		main.FireBubble(new Vector3(0, -20, 60));
		Assert.True(Host.RunUntil(() => main.ballsShot == 3, 3f));
		Assert.Equal(0, main.speedBonus);
	}

	[Fact]
	public void TappingTheSwapExchangesTheActiveAndNextColoursButNotABombOrRainbow()
	{
		Main main = Deal(NoRed);
		// The next colour is read first: after the swap the active ball has it, and the red moves
		// to next.
		BubbleType next = main.NextBubble.type;

		Tap("Swap");
		Assert.Equal(next, main.ActiveBubble.type);
		Assert.Equal(BubbleType.Red, main.NextBubble.type);
		Assert.False(main.ballFiring);

		// A bomb in the active slot stays put when Swap is tapped, and the red next ball stays
		// next.
		main.ActiveBubble.SetType(BubbleType.Bomb);
		Tap("Swap");
		Assert.Equal(BubbleType.Bomb, main.ActiveBubble.type);
		Assert.Equal(BubbleType.Red, main.NextBubble.type);
	}

	[Fact]
	public void WhenTheDropTimerRunsOutEveryRowMovesDownAndANewOneComesIn()
	{
		Main main = Deal(NoRed);
		BubbleScript lowest = BubbleManager.Instance.GetBubble(2, 10);
		// 12 seconds is the bundled initialDropTime.
		Assert.Equal(12f, main.dropDelay);

		// Half a second short of dropTime nothing has dropped, and one more second takes the timer
		// past it.
		Host.Run(main.dropTime - 0.5f);
		Assert.Equal(0, main.newLines);
		Host.Run(1f);

		Assert.Equal(1, main.newLines);
		// The bubble that was on row 10 at column 2 is now on row 11, and a fresh row 0 has come
		// in.
		Assert.Same(lowest, BubbleManager.Instance.GetBubble(2, 11));
		Assert.NotEqual(BubbleType.None, At(2, 0));
	}

	[Fact]
	public void ClearedBubblesShortenTheDropDelayDownToItsFloor()
	{
		Main main = Deal(NoRed);
		main.totalGemsClearedInLevel = 50;
		// A frame has to run before the delay is read: 50 cleared gives 7 seconds, and 500 cleared
		// gives the floor of 1.
		Host.Frame(0.1f);
		Assert.Equal(7f, main.dropDelay);

		main.totalGemsClearedInLevel = 500;
		Host.Frame(0.1f);
		Assert.Equal(1f, main.dropDelay);
	}

	[Fact]
	public void ABubbleOnTheWarningRowShowsTheGlass()
	{
		Main main = Deal(NoRed);
		Stack(15);

		main.RefreshAllBubbles();

		Assert.True(main.warning);
		Assert.True(main.glass.renderer.enabled);
		Assert.Equal("WarningThrob", main.glass.animation.lastPlayed);
	}

	[Fact]
	public void TheBackgroundColourMovesOnAsTheScorePassesEachThreshold()
	{
		Main main = Deal(NoRed);
		Color[] colours = GameManifest.Instance.ProgressionData.LST_BackgroundColours.ToArray();

		// The first threshold is 10000 and the next is 20000. 9999 keeps index 0, one more point
		// reaches index 1, and 10000 more reach index 2.
		main.IncrementScore(9999);
		Assert.Equal(0, main.ColourIndex);
		main.IncrementScore(1);
		Assert.Equal(1, main.ColourIndex);
		// Passing a threshold sets the game material's _TargetColor to the colour of the new
		// index.
		Assert.Equal(colours[1], main.gameMaterial.GetColor("_TargetColor"));
		Assert.Equal(20000, main.CurrentProgressionLimit);
		main.IncrementScore(10000);
		Assert.Equal(2, main.ColourIndex);
	}

	[Fact]
	public void PayingForTheSecondChanceClearsARowAndReachingTheDeathRowAgainEndsTheGame()
	{
		Main main = Deal(NoRed);
		// The balance after Deal is 500, as the coin shop test shows. Adding 1000 gives 1500, and
		// paying for the second chance leaves 500, so the price is 1000.
		CurrencyManager.Instance.Add(1000);
		ReachTheDeathRow(main);

		Tap("BTN_SecondChance");
		Assert.Equal(500, CurrencyManager.Instance.Coins);
		Assert.Equal(AppState.Game, main.state);
		// The row clearing is seen as (0, 14) being marked for destruction.
		Assert.True(Host.RunUntil(() => BubbleManager.Instance.GetBubble(0, 14).WillBeDestroyed(), 2f));
		Assert.False(main.gameover);
		Current<Screen_Game>();

		// A big score and Stack(17) reach the death row again. This time the game ends with 100
		// coins earned, where the tests below get 45 for 45678 and 3 for 3000.
		main.IncrementScore(500000);
		Stack(17);
		main.RefreshAllBubbles();
		Assert.True(main.gameover);
		Assert.Equal(100, main.coinsEarned);
	}

	[Fact]
	public void AScoreLabelThatStartsEmptyCountsUpToTheScoreAgainWhenTheGameComesBackFromTheBoostShop()
	{
		// Both prefs are set before Deal, so they are in place when the game starts.
		PlayerPrefs.SetInt("PUPUNLOCKED_1", 1);
		PlayerPrefs.SetInt("PUPACTIVE_1", 0);
		Main main = Deal(NoRed);
		GameObject label = new GameObject("Score");
		// The label is built inactive under GameTop and then switched on, so its ScoreScript
		// starts from an empty text and must count up to 300.
		label.SetActive(false);
		label.transform.parent = ScreenManager.Instance.DictOfSubScreens[SubScreen.SubScreen_GameTop].transform;
		label.AddComponent<ScoreScript>().LST_Score = new List<TextMesh> { label.AddComponent<TextMesh>() };
		label.SetActive(true);
		main.IncrementScore(300);
		Host.Run(1f);
		Assert.Equal("300", label.GetComponent<TextMesh>().text);

		// The trip through the boost shop leaves the game and comes back, and the label is
		// inactive in between. The count must reach 300 again once the label is back.
		Tap("BTN_Powerup_Game_Bomb");
		Settle();
		Tap("BTN_BuyPowerup");
		Settle();
		Tap("BTN_PurchasedPowerup");
		Assert.True(Host.RunUntil(() => main.state == AppState.Game && label.activeInHierarchy, 5f));
		Host.Run(1f);

		Assert.Equal("300", label.GetComponent<TextMesh>().text);
	}

	[Fact]
	public void WithoutCoinsTheSecondChanceOpensTheCoinShop()
	{
		Main main = Deal(NoRed);
		ReachTheDeathRow(main);

		Tap("BTN_SecondChance");

		// With the 500 coins left after Deal, short of the price, the coin shop opens and no coins
		// are taken.
		Popup<Popup_Coins>();
		Assert.Equal(500, CurrencyManager.Instance.Coins);
		Assert.Contains("NamedEvent gameplay.roadblock.2ndchance.out_of_coins.hit", SwrveComponent.Instance.SDK.recorded);
	}

	[Fact]
	public void DecliningTheSecondChanceEndsTheGameTheResultsArePaidAndRetryStartsTheNext()
	{
		Main main = Deal(NoRed);
		ReachTheDeathRow(main);
		main.IncrementScore(45678);

		Tap("BTN_QuitSecondChance");
		Assert.True(main.gameover);
		Assert.Equal(45, main.coinsEarned);
		Assert.True(Host.RunUntil(() => main.state == AppState.Rackup, 3f));
		Screen_GameOver results = Current<Screen_GameOver>();
		Assert.True(Host.RunUntil(() => results.HasFinished, 20f));

		// The level bonus of 1% a level is added to the score before it is kept.
		Assert.Equal(46134, ScoreManager.Instance.HighScore);
		// 45678 plus the 1% bonus at level 1 is 46134.78, which is kept as 46134. The coins are
		// the 500 start plus the 45 earned.
		Assert.Equal(545, CurrencyManager.Instance.Coins);
		// xpPercent starts at 0 in a new game, so it ends equal to the XP earned.
		Assert.Equal(main.xpEarned, main.xpPercent);
		Assert.Equal(1, PlayerPrefs.GetInt("PLAYS"));
		Assert.Empty(Debug.errors);

		Tap("BTN_Retry");
		// Retry spends another life: 5, less one for the first game, less one now, leaves 3.
		Assert.Equal(3, LivesManager.Instance.Lives);
		Assert.True(Host.RunUntil(() => main.state == AppState.Game && Current<Screen_Game>() != null, 5f));
		Assert.False(main.gameover);
		Assert.Equal(2, main.totalGamesPlayed);
	}

	[Fact]
	public void ATapSkipsTheResultsCountAndBackToMenuReturnsToTheMenu()
	{
		Main main = Deal(NoRed);
		ReachTheDeathRow(main);
		main.IncrementScore(3000);
		Tap("BTN_QuitSecondChance");
		Assert.True(Host.RunUntil(() => main.state == AppState.Rackup && !Main.BlockInput, 5f));
		Screen_GameOver results = Current<Screen_GameOver>();

		// A touch anywhere on the results skips the count at once and pays the 3 coins for 3000
		// points, so 500 becomes 503.
		Program.Touch(new Vector3(320, 480, 0));
		Assert.True(results.HasFinished);
		Assert.Equal(503, CurrencyManager.Instance.Coins);
		// A count of no time to the score shown keeps it.
		results.L_Score.GetComponent<TextRack>().SetTarget(3030, 0);
		Host.Frame(1f / 30f);
		// A zero duration sets the text within one frame, written with a thousands separator.
		Assert.Equal("3,030", results.L_Score.text);

		Tap("BTN_BackToMenu");
		Assert.Equal(AppState.MainMenu, main.state);
		Current<Screen_MainMenu>();
		Assert.False(main.group_Game.activeSelf);
	}

	[Fact]
	public void OneXPEarnedIsPaidAndTheLevelUpItBringsUnlocksTheBoostReachedAndShowsIt()
	{
		Main main = Deal(NoRed);
		// At 99% a single XP point fills the bar, and 5500 points earn exactly one, as the next
		// test shows.
		main.xpPercent = 99;
		ReachTheDeathRow(main);
		main.IncrementScore(5500);
		Tap("BTN_QuitSecondChance");
		Assert.True(Host.RunUntil(() => main.state == AppState.Rackup, 3f));
		Screen_GameOver results = Current<Screen_GameOver>();

		Assert.True(Host.RunUntil(() => results.CurrentOverlay == OverlayType.LevelUp, 20f));
		Assert.Equal(2, main.currentLevel);
		// The level-up overlay stays up for two seconds before it is dismissed. Level 2 is Bomb's
		// bundled unlockLevel, so the dismissal leads on to the overlay for the unlocked boost.
		Host.Run(2f);
		Tap("BTN_DismissXP");
		Assert.True(PowerupManager.Instance.IsUnlocked(PowerupType.Bomb));
		Assert.Equal(PowerupType.Bomb, results.PowerUnlocked);
		Assert.True(Host.RunUntil(() => results.GO_Overlay_Powerup.activeSelf, 3f));

		Tap("BTN_DismissXP");
		Assert.True(Host.RunUntil(() => results.HasFinished, 10f));
		Assert.False(results.GO_Overlay.activeSelf);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void XPLevelsThePlayerUpAtAHundredPercentUpToNinetyNineAndIsSaved()
	{
		Main main = Deal(NoRed);
		main.IncrementScore(5500);
		Assert.Equal(1, main.xpEarned);

		// From level 1 at 0%, 150 XP makes level 2 at 50%: each hundred percent is one level, and
		// the rest carries over.
		main.IncrementXP(150);
		Assert.Equal(2, main.currentLevel);
		Assert.Equal(50, main.xpPercent);
		Assert.Equal(2, PlayerPrefs.GetInt("XP_LEVEL"));

		// Level 99 is the cap: 100 more XP leaves the level at 99.
		main.currentLevel = 99;
		main.IncrementXP(100);
		Assert.Equal(99, main.currentLevel);
	}

	[Fact]
	public void TheMenusXPBarCountsUpToTheLevelAndPercentAboveTwoHundredFiftyFramesASecond()
	{
		Main main = BootToMenu();
		// The bar is built by hand under GO_MenuXP, with one text for both the level and its
		// shadow and one text for the percent.
		GameObject xp = new GameObject("XPBar");
		xp.transform.parent = GameObject.Find("GO_MenuXP").transform;
		XPBarScript bar = xp.AddComponent<XPBarScript>();
		bar.levelText = bar.levelShadow = xp.AddComponent<TextMesh>();
		bar.LST_Percent = new List<TextMesh> { new GameObject("Percent").AddComponent<TextMesh>() };

		main.IncrementXP(150);
		// Half a second in steps of 1/500 s, that is 500 frames a second, must be enough for the
		// count to land on level 2 and 50%.
		Host.Run(0.5f, 1f / 500f);

		Assert.Equal("2", bar.levelText.text);
		Assert.Equal("50%", bar.LST_Percent[0].text);
	}

	[Fact]
	public void PauseStopsTheTimersResumeGoesOnAfterReadyGoAndQuitReturnsToTheMenu()
	{
		Main main = Deal(NoRed);
		Tap("BTN_Pause");
		Popup<Popup_Pause>();
		// dropTime is read while the game is paused. 20 seconds later it has not moved, and after
		// the resume and ready-go it counts down.
		float dropTime = main.dropTime;
		Host.Run(20f);
		Assert.Equal(dropTime, main.dropTime);

		Tap("BTN_Pause_Resume");
		Assert.Equal(AppState.Game, main.state);
		Assert.True(main.isReadyGo);
		Assert.True(Host.RunUntil(() => !main.isReadyGo, 4f));
		Host.Run(1f);
		Assert.True(main.dropTime < dropTime);

		Tap("BTN_Pause");
		Tap("BTN_Pause_Exit");
		Popup<Popup_QuitToMenu>();
		Tap("BTN_Quit_No");
		Popup<Popup_Pause>();
		Tap("BTN_Pause_Exit");
		Tap("BTN_Quit_Yes");
		Assert.Equal(AppState.MainMenu, main.state);
		Assert.Empty(PopupManager.Instance.Stack);
		Current<Screen_MainMenu>();
		// Quitting to the menu empties the board and hides the game group.
		Assert.Equal(BubbleType.None, At(1, 7));
		Assert.False(main.group_Game.activeSelf);
	}

	[Fact]
	public void ThePauseButtonWithItsArtHiddenStillPauses()
	{
		Main main = Deal(NoRed);
		// Hiding the button's renderer must not stop the tap from reaching it.
		GameObject.Find("BTN_Pause").renderer.enabled = false;

		Tap("BTN_Pause");

		Popup<Popup_Pause>();
		Assert.Equal(AppState.Pause, main.state);
	}

	[Fact]
	public void GoingToTheBackgroundPausesARunningGameAndSaves()
	{
		Main main = Deal(NoRed);

		// Host.Pause(true) takes the app to the background: the running game pauses and the XP
		// level is saved.
		Host.Pause(true);

		Assert.Equal(AppState.Pause, main.state);
		Popup<Popup_Pause>();
		Assert.Equal(1, PlayerPrefs.GetInt("XP_LEVEL"));
	}

	static void BackKey()
	{
		// The key goes down and then up, and half a second is given for the press to be handled.
		Input.SetKey(KeyCode.Escape, true);
		Input.SetKey(KeyCode.Escape, false);
		Host.Run(0.5f);
	}

	[Fact]
	public void TheBackKeyPausesAGameAsksToQuitAndQuitsFromTheMenu()
	{
		Main main = Deal(NoRed);

		BackKey();
		Popup<Popup_Pause>();
		BackKey();
		Popup<Popup_QuitToMenu>();
		BackKey();
		Assert.Equal(AppState.MainMenu, main.state);
		// The next back key is sent only once input is no longer blocked, and on the menu it asks
		// the application to quit.
		Assert.True(Host.RunUntil(() => !Main.BlockInput, 2f));
		Assert.False(Application.quitRequested);

		BackKey();
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void AFirstStartPlaysTheTutorialOnTheLevelPatternToTheEndOfItsGame()
	{
		// A plain Boot starts the tutorial and records its start event.
		Main main = Boot();
		Assert.Contains("NamedEvent tutorial.start", SwrveComponent.Instance.SDK.recorded);
		Assert.True(Host.RunUntil(() => main.state == AppState.Tutorial_A_1, 3f));
		// The bundled pattern "111222333 112233444 223344551 334455112 445511223 000550000".
		Assert.Equal(new[] { BubbleType.Blue, BubbleType.Green, BubbleType.Red }, new[] { At(0, 6), At(3, 6), At(8, 6) });
		// The groups of nine digits are rows 6 to 11 in order. Row 6's 111222333 makes 1 Blue, 2
		// Green and 3 Red, and row 11's 000550000 puts Purple at column 4 and nothing at column 0.
		Assert.Equal(BubbleType.Purple, At(4, 11));
		Assert.Equal(BubbleType.None, At(0, 11));

		Tap("BTN_Tutorial_A_1");
		Assert.True(Host.RunUntil(() => main.state == AppState.Tutorial_A_2, 3f));
		// A touch at this point fires the single shot of step A_2.
		TouchAt(new Vector3(0, 0, 20));
		Assert.True(Host.RunUntil(() => main.state == AppState.Tutorial_A_3, 3f));
		Assert.Equal(1, main.ballsShot);
		Assert.True(Host.RunUntil(() => main.state == AppState.Tutorial_A_4, 6f));
		Tap("BTN_Tutorial_A_4");
		Assert.True(Host.RunUntil(() => main.state == AppState.Game && main.ballReady && !main.isReadyGo, 6f));

		// With no more input the game runs on its own, for up to 200 simulated seconds in 0.1 s
		// steps, until the results state.
		Assert.True(Host.RunUntil(() => main.state == AppState.Rackup, 200f, 0.1f));
		Assert.True(main.TutorialCompleted);
		Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_COMPLETED"));
		Current<Screen_GameOver>();
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ATutorialOverAGameBottomAboveItsFadeLeavesThePlayAreaWhereItWas()
	{
		Main main = Boot();
		// A layout whose game bottom sits above the steps' fade panel: no step lifts the play area.
		main.MT_GameBottom.transform.position = new Vector3(0, 10, 0);
		// The active ball's position is taken before any step, so it can be compared after the
		// tutorial.
		Vector3 active = main.ActiveBubble.transform.position;
		Assert.True(Host.RunUntil(() => main.state == AppState.Tutorial_A_1, 3f));
		Tap("BTN_Tutorial_A_1");
		Assert.True(Host.RunUntil(() => main.state == AppState.Tutorial_A_2, 3f));
		TouchAt(new Vector3(0, 0, 20));
		Assert.True(Host.RunUntil(() => main.state == AppState.Tutorial_A_4, 9f));
		Tap("BTN_Tutorial_A_4");
		Assert.True(Host.RunUntil(() => main.state == AppState.Game, 6f));

		// Both the game bottom and the active ball must still be where they were before the
		// tutorial.
		Assert.Equal(10, main.MT_GameBottom.transform.position.y);
		Assert.Equal(active, main.ActiveBubble.transform.position);
	}
}
