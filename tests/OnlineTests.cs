// The online jobs (J1 online part, J9, J14-J18) run through the game's screens, popups and buttons
// against the game server stand-in (stubs/GameServer.cs) started by each test, with the Facebook,
// billing and device stand-ins.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class OnlineTests : GameTest
{
	/// <summary>
	/// Facebook user ids of the test accounts. Only Bob and Cat are made Ann's friends here; Dan
	/// joins only in the tests that add him.
	/// </summary>
	const string Ann = "1001", Bob = "1002", Cat = "1003", Dan = "1004";

	readonly GameServer server = GameServer.Start();
	/// <summary>
	/// Request ids that NetworkComm reported as answered, in arrival order. The tests wait on these
	/// ids rather than on server state.
	/// </summary>
	readonly List<string> answered = new List<string>();
	/// <summary>
	/// Each failure is kept as "id: error", so assertions compare whole messages such as
	/// "postscore: 401 Error".
	/// </summary>
	readonly List<string> failed = new List<string>();

	public OnlineTests()
	{
		server.AddFacebookUser(Ann, "Ann Lee", "ann@mail.example", "female", "tok-ann");
		server.AddFacebookUser(Bob, "Bob Stone", "bob@mail.example", "male", "tok-bob", true);
		server.AddFacebookUser(Cat, "Cat Moss", "cat@mail.example", "female", "tok-cat", true);
		// Both friendships start from Ann and none links Bob and Cat, so any list built for Ann
		// holds exactly those two.
		server.AddFriendship(Ann, Bob);
		server.AddFriendship(Ann, Cat);
		// NetworkComm's events are static and outlive this instance. The handlers are hooked here
		// and must come off in Dispose, or a later test's requests would land in this test's
		// lists.
		NetworkComm.requestSuccessful += Answered;
		NetworkComm.requestFailed += Failed;
		// Points the game's outside hosts at this test's server before anything boots, so every
		// request in the test reaches it.
		Program.PointOutsideHostsAt(server.Url);
	}

	void Answered(string id, string json) { answered.Add(id); }

	void Failed(string id, string error) { failed.Add(id + ": " + error); }

	public override void Dispose()
	{
		NetworkComm.requestSuccessful -= Answered;
		NetworkComm.requestFailed -= Failed;
		server.Dispose();
		base.Dispose();
	}

	/// <summary>Boots to the menu, chooses Ann in the sign-in stand-in and presses Login; runs until
	/// what the login starts (register, friends, scores, life feed, eligible friends) is answered.</summary>
	Main SignIn()
	{
		Main main = BootToMenu();
		// Ann is chosen before the tap so that Login finds an account; without this the login
		// stays signed out, as ALoginWithNoAccountChosenStaysSignedOut checks.
		FB.SignInAs(Ann, "tok-ann");
		Tap("BTN_Login");
		// The ids NetworkComm reports for the requests the login sets off. All with
		// answered.Contains needs every one of them, in any order, within 5 s.
		string[] chain = { "register", "getusers", "getscores", "getlives", "getrequests", "getsendusers", "getrequestusers" };
		Assert.True(Host.RunUntil(() => chain.All(answered.Contains), 5f));
		return main;
	}

	[Fact]
	public void BootTakesTheLevelPatternFromTheServer()
	{
		// The test only checks that the manifest hands back the server's string unchanged.
		server.Level = "543215432 432154321 321543215 215432154 154321543 000111000";

		Main main = Boot();

		Assert.Equal(server.Level, GameManifest.Instance.GetBubblePattern());
		Assert.Contains("MORGAN - CONFIG SUCCESS", Debug.logs);
		Assert.False(main.TutorialCompleted);
	}

	[Fact]
	public void LoginRegistersAndLoadsFriendsScoresAndTheLeaderboard()
	{
		// The server holds scores only for Bob and Cat. Ann's entry takes the locally saved
		// tournament score of 1200.
		server.AddScore(Bob, 3000);
		server.AddScore(Cat, 800);
		PlayerPrefs.SetInt("SCOREMANAGER_TOURNAMENT", 1200);

		SignIn();

		Assert.NotNull(server.GetAccount(Ann).Joined);
		// Registration must carry the device's push token into Ann's account on the server.
		Assert.NotNull(NativeDevice.pushToken);
		Assert.Equal(NativeDevice.pushToken, server.GetAccount(Ann).PushToken);
		Assert.Equal("Ann Lee", SocialNetworkingManager.Instance.UserName);
		Assert.Equal(Gender.female, SocialNetworkingManager.Instance.UserGender);
		// Sorted highest first: 3000, 1200, 800. The cap of 10 is well above the three users.
		Assert.Equal(new[] { "Bob Stone 3000", "Ann Lee 1200", "Cat Moss 800" }, UserManager.Instance.GetSortedListOfUsers(10).Select(u => u.name + " " + u.score));
		Assert.Equal(1200, ScoreManager.Instance.TournamentScore);
		FBLeaderboardScript[] rows = Current<Screen_MainMenu>().socialList.GetComponentsInChildren<FBLeaderboardScript>();
		Assert.Equal(new[] { "Bob Stone", "Ann Lee", "Cat Moss" }, rows.Select(r => r.L_Name.text));
		// The row shows the score with a thousands separator, so 3000 appears as "3,000".
		Assert.Equal("3,000", rows[0].L_Score.text);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ALoginThatDeclinedTheEmailRegistersAndLoadsTheFriends()
	{
		// With the account's email removed, registration must still go on, and UserEmail ends up
		// an empty string rather than null.
		server.GetAccount(Ann).Email = null;

		SignIn();

		Assert.Equal(new[] { "Ann Lee", "" }, new[] { SocialNetworkingManager.Instance.UserName, SocialNetworkingManager.Instance.UserEmail });
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ABragAskedForTwiceWhileSignedOutSignsInAndThenWaitsForTheScore()
	{
		BootToMenu();
		FB.SignInAs(Ann, "tok-ann");

		// Ann is chosen but Login is never tapped, so the first Brag has to sign in itself. The
		// second call, made while that sign-in runs, must not raise an error.
		SocialNetworkingManager.Instance.Brag(BragType.GameOver);
		SocialNetworkingManager.Instance.Brag(BragType.GameOver);
		Assert.True(Host.RunUntil(() => answered.Contains("getscores"), 5f));

		// No game score exists yet, so the brag is left holding WaitingForScore.
		Assert.True(SocialNetworkingManager.Instance.WaitingForScore);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ALoginWithNoAccountChosenStaysSignedOut()
	{
		BootToMenu();

		// No FB.SignInAs came first, so the Login tap has no account to use.
		Tap("BTN_Login");
		// One second gives a login time to start requests; none may reach the server.
		Host.Run(1f);

		Assert.False(FB.IsLoggedIn);
		Assert.Null(server.GetAccount(Ann).Joined);
		Assert.DoesNotContain("register", answered);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void LivesAreSentFromTheLeaderboardAndRequestedThroughTheFriendPicker()
	{
		SignIn();
		Settle();

		// The leaderboard's send button is named by the friend's id, here Bob's.
		Tap("BTN_Leaderboard_" + Bob + "-SendLife");
		Popup<Popup_FriendPicker>();
		Settle();
		// The friend the leaderboard row is for is left off the list and always sent to; the
		// others start picked, and a tap unpicks one.
		Assert.Null(GameObject.Find("BTN_FriendCell_" + Bob));
		// Cat starts picked, so this tap unpicks her and the send goes to Bob alone.
		Tap("BTN_FriendCell_" + Cat);
		Tap("BTN_Picker_Send");
		Assert.True(Host.RunUntil(() => answered.Contains("postsend"), 5f));
		// Closes every popup so that the menu's BTN_RequestLives can be tapped.
		PopupManager.Instance.PopAll();
		Settle();

		Tap("BTN_RequestLives");
		Popup<Popup_FriendPicker>();
		Settle();
		// Unpicks Bob, so the request goes to Cat alone.
		Tap("BTN_FriendCell_" + Bob);
		Tap("BTN_Picker_Request");
		Assert.True(Host.RunUntil(() => answered.Contains("postrequest"), 5f));

		// Exactly one life, Ann to Bob, and one request, Ann to Cat, show that both unpicks took
		// effect.
		GameServer.LifeEntry life = Assert.Single(server.Lives);
		Assert.Equal(new[] { Ann, Bob }, new[] { life.From, life.To });
		GameServer.RequestEntry request = Assert.Single(server.Requests);
		Assert.Equal(new[] { Ann, Cat }, new[] { request.From, request.To });
		// The id a life was sent to is written into the LifeSendEligble pref.
		Assert.Contains(Bob, PlayerPrefs.GetString("LifeSendEligble"));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheLifeFeedOpensAfterLoginAndAcceptingAllTakesTheLivesAndAnswersTheRequest()
	{
		// Dan becomes Ann's friend so that two different friends have sent lives.
		server.AddFacebookUser(Dan, "Dan Oak", "dan@mail.example", "male", "tok-dan", true);
		server.AddFriendship(Ann, Dan);
		server.SendLife(Bob, Ann);
		server.SendLife(Dan, Ann);
		server.RequestLife(Cat, Ann);
		// A player who has two lives left.
		PlayerPrefs.SetInt("NEW_USER", 1);
		PlayerPrefs.SetInt("LIFE_COUNT", 2);
		SignIn();

		Assert.True(Host.RunUntil(() => PopupManager.Instance.GetCurrentPopup() is Popup_LifeFeed, 3f));
		Settle();
		Tap("BTN_AcceptAllLives");
		// Accept all must take both lives and answer Cat's request. The answer is itself a life
		// from Ann to Cat, checked below.
		Assert.True(Host.RunUntil(() => server.Lives.Count(l => l.Received) == 2 && server.Requests.All(r => r.Answered), 5f));

		// Two saved lives plus the two received make 4.
		Assert.Equal(4, LivesManager.Instance.Lives);
		Assert.Contains(server.Lives, l => l.From == Ann && l.To == Cat);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheSendPickerWithNobodyLeftOffListsEveryFriendWhoCanGetALife()
	{
		SignIn();
		Settle();

		Popup_FriendPicker picker = PopupManager.Instance.Push(PopupLayout.Popup_FriendPicker).GetComponent<Popup_FriendPicker>();
		picker.SetUp(false, null);

		// Cells is keyed by friend id. OrderBy makes the comparison independent of the
		// dictionary's order, and Dan is absent because he is no friend here.
		Assert.Equal(new[] { Bob, Cat }, picker.list.Cells.Keys.OrderBy(id => id));
	}

	/// <summary>A finger pressed at a screen point, moved up by <paramref name="up"/> pixels over ten
	/// frames and lifted.</summary>
	static void Drag(Vector3 from, float up)
	{
		Input.mousePosition = from;
		Input.SetMouseButton(0, true);
		// Ten frames of 1/30 s. After each frame the finger moves up a tenth of up, so with up at
		// 300 it sits 30, 60 … 300 pixels above the start, and the last move lands just as the
		// button is released.
		for (int i = 1; i <= 10; i++)
		{
			Host.Frame(1f / 30f);
			Input.mousePosition = from + new Vector3(0, up * i / 10f, 0);
		}
		Input.SetMouseButton(0, false);
		// Half a second after the release lets the list settle before positions are read.
		Host.Run(0.5f);
	}

	[Fact]
	public void TheLifeFeedScrollsOnlyForADragThatStartsOnIt()
	{
		// Three lives each from Bob and Cat put six cells in the feed to scroll through.
		for (int i = 0; i < 3; i++) { server.SendLife(Bob, Ann); server.SendLife(Cat, Ann); }
		SignIn();
		Assert.True(Host.RunUntil(() => PopupManager.Instance.GetCurrentPopup() is Popup_LifeFeed, 3f));
		Settle();
		LifeList list = Popup<Popup_LifeFeed>().list;
		Transform cells = list.cellParent.transform;

		// The first drag starts on the first cell's screen point and moves up 300 pixels; the cell
		// parent must move up with it.
		Drag(Main.Instance.camera.WorldToScreenPoint(list.Cells[0].transform.position), 300);
		float scrolled = cells.localPosition.y;
		Assert.True(scrolled > 0);
		// This drag starts at a screen point off the feed and must leave the scroll where the
		// first drag left it.
		Drag(new Vector3(20, 900, 0), -300);

		Assert.Equal(scrolled, cells.localPosition.y);
	}

	/// <summary>Boots to the menu, waits for the store's products and opens the coin shop; returns
	/// the coins held.</summary>
	int OpenTheCoinShop()
	{
		BootToMenu();
		// The shop is opened only after the store has reported at least one product.
		Assert.True(Host.RunUntil(() => IAPManager.Instance.Products.Count > 0, 2f));
		Tap("BTN_AddCoins");
		Popup<Popup_Coins>();
		Settle();
		return CurrencyManager.Instance.Coins;
	}

	[Fact]
	public void ACoinPackPurchaseIsVerifiedByTheServerAndPaid()
	{
		int coins = OpenTheCoinShop();

		// Lets the billing library approve the next purchase. Without this the purchase fails, as
		// AnUnpaidPurchasePaysNothingAndShowsTheFailure checks.
		GoogleIAB.ApprovePurchasesForTest(1);
		Tap("BTN_IAP_1");
		Assert.True(Host.RunUntil(() => answered.Contains("iap"), 5f));

		GameServer.PurchaseEntry purchase = Assert.Single(server.Purchases);
		Assert.Equal("bubblepackfree1", purchase.Product);
		Assert.True(purchase.Accepted);
		// Nothing stays owned in the store once the server has accepted the receipt.
		Assert.Empty(GoogleIAB.owned);
		// Pack 1 pays 1000 coins.
		Assert.True(Host.RunUntil(() => CurrencyManager.Instance.Coins == coins + 1000, 5f));
		// The saved receipt is cleared once paid. A leftover receipt is sent again at the next
		// start, as the next test checks.
		Assert.Equal(string.Empty, PlayerPrefs.GetString("IAP_TransitJson"));
	}

	[Fact]
	public void AReceiptTheServerDidNotAnswerIsResentOnTheNextStart()
	{
		// The purchase post never gets an answer from this server.
		server.Hang("api/purchase");
		int coins = OpenTheCoinShop();
		GoogleIAB.ApprovePurchasesForTest(1);
		Tap("BTN_IAP_2");
		// A post times out after 60 s.
		Assert.True(Host.RunUntil(() => failed.Contains("iap: Request timed out..."), 70f, 1f));
		// The receipt still waiting to be verified, kept across the restart.
		string pending = PlayerPrefs.GetString("IAP_TransitJson");

		using GameServer next = GameServer.Start();
		Program.PointOutsideHostsAt(next.Url);
		// The restart must find the saved receipt and post it to the new server without any tap.
		Restart();
		Assert.True(Host.RunUntil(() => answered.Contains("iap"), 5f));

		Assert.Contains("bubblepackfree2", pending);
		Assert.True(Assert.Single(next.Purchases).Accepted);
		// Pack 2 pays 2250 coins.
		Assert.Equal(coins + 2250, CurrencyManager.Instance.Coins);
		Assert.Equal(string.Empty, PlayerPrefs.GetString("IAP_TransitJson"));
	}

	[Fact]
	public void AnUnpaidPurchasePaysNothingAndShowsTheFailure()
	{
		int coins = OpenTheCoinShop();

		// No approval was given, so the purchase fails and the game shows a popup.
		Tap("BTN_IAP_1");
		Assert.True(Host.RunUntil(() => PopupManager.Instance.GetCurrentPopup() is Popup_Template, 2f));

		// One more second, to make sure no late payment or server post follows.
		Host.Run(1f);
		Assert.Equal(coins, CurrencyManager.Instance.Coins);
		Assert.Empty(server.Purchases);
		Assert.Contains("NamedEvent monetization.store.purchase_failed", SwrveComponent.Instance.SDK.recorded);
	}

	/// <summary>A tournament that ends then, in which Ann, Bob and Cat have played.</summary>
	void WeekOne(DateTime ends)
	{
		server.SetTournament("week-1", ends);
		// 5000, 3000 and 800 put Ann first, Bob second and Cat third.
		server.AddScore(Ann, 5000);
		server.AddScore(Bob, 3000);
		server.AddScore(Cat, 800);
	}

	[Fact]
	public void LastWeeksWinnersShowAtTheNextLoginAndCollectPaysThePlayersPrize()
	{
		WeekOne(DateTime.UtcNow.AddDays(7));
		SignIn();

		// The next start signs in again with the session Facebook kept.
		Restart(() => server.SetTournament("week-2", DateTime.UtcNow.AddDays(7)));
		// BlockInput must be off as well, so that the Collect tap below is taken.
		Assert.True(Host.RunUntil(() => ScreenManager.Instance.GetCurrentScreen() is Screen_Tournament && !Main.BlockInput, 5f));
		Screen_Tournament prize = Current<Screen_Tournament>();
		int coins = CurrencyManager.Instance.Coins;

		// Only first names show, "Ann" and "Bob", and the third slot is empty.
		Assert.Equal(new[] { "Ann", "Bob", "" }, prize.LST_Names.Select(n => n.text));
		// Ann's first place shows 1,000, the amount Collect must add to the coins.
		Assert.Equal("1,000", prize.L_Award.text);
		Host.Run(8f);
		Tap("BTN_Collect");
		Assert.True(Host.RunUntil(() => ScreenManager.Instance.GetCurrentScreen() is Screen_MainMenu && !Main.BlockInput, 10f));
		Host.Run(3f);

		Assert.Equal(coins + 1000, CurrencyManager.Instance.Coins);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheTournamentCountsDownAndLastWeeksWinnersLoadWhenItEnds()
	{
		// Week 1 ends 20 s from now, so its countdown runs out within the test.
		WeekOne(DateTime.UtcNow.AddSeconds(20));
		Main main = SignIn();
		Assert.True(Host.RunUntil(() => ScoreManager.Instance.TimeLeftInTournament > 0 && main.FBtourneyHash == "week-1", 2f));
		double countdown = ScoreManager.Instance.TimeLeftInTournament;
		// Seconds until the game's own reset, taken from its reset time and its clock.
		double resetIn = main.FBresetTime - main.TimeNow();

		// Week 2 is set while week 1 still counts down; the winners load only once that countdown
		// has ended.
		server.SetTournament("week-2", DateTime.UtcNow.AddDays(7));
		// Up to 30 s in 1 s steps covers the 20 s countdown.
		Assert.True(Host.RunUntil(() => ScoreManager.Instance.TourneyWinnerData.Count > 0, 30f, 1f));

		// Both readings come a few seconds after setup, so each lies between 15 and 20.
		Assert.InRange(countdown, 15, 20);
		Assert.InRange(resetIn, 15, 20);
		// Each winner is shown as user id, score and rank, ranked by score: 5000 first, 3000
		// second, 800 third.
		Assert.Equal(new[] { Ann + " 5000 1", Bob + " 3000 2", Cat + " 800 3" },
			ScoreManager.Instance.TourneyWinnerData.Cast<Dictionary<string, object>>().Select(w => w["user"] + " " + w["score"] + " " + w["rank"]));
	}

	[Fact]
	public void ANewWeekStartsTheTournamentScoreAtZeroAndTheLoginEndsThoughLastWeeksResultsFailToLoad()
	{
		// Last played in a week this server does not know; a friend has sent a life.
		PlayerPrefs.SetString("SCOREMANAGER_TOURNAMENTID", "week-0");
		PlayerPrefs.SetInt("SCOREMANAGER_TOURNAMENT", 5000);
		server.SendLife(Bob, Ann);
		SignIn();

		Assert.True(Host.RunUntil(() => PopupManager.Instance.GetCurrentPopup() is Popup_LifeFeed, 3f));
		// The server does not know week-0, so last week's results fail with this message, yet the
		// login finishes and the life feed opens.
		Assert.Contains("tournamentdata: Unknown error", failed);
		// The new tournament id drops the saved 5000 to 0, both in memory and in prefs.
		Assert.Equal(0, ScoreManager.Instance.TournamentScore);
		Assert.Equal(0, PlayerPrefs.GetInt("SCOREMANAGER_TOURNAMENT"));
	}

	[Fact]
	public void AFriendWithAOneWordNameIsNamedWholeOnTheSecondChanceAndAmongLastWeeksWinners()
	{
		server.AddFacebookUser(Dan, "Dan", "dan@mail.example", "male", "tok-dan", true);
		server.AddFriendship(Ann, Dan);
		server.SetTournament("week-1", DateTime.UtcNow.AddDays(7));
		server.AddScore(Ann, 1000);
		server.AddScore(Dan, 3000);
		// This week Ann has 1000 and Dan 3000.
		Main main = Play(SignIn());

		Screen_SecondChance chance = ReachTheDeathRow(main);
		// Line breaks are removed because the body wraps. 3,001 is one more than Dan's 3000, and
		// his one-word name is shown whole.
		Assert.Equal("Just 3,001 Pts to beat Dan!", chance.L_Body.text.Replace("\n", string.Empty));

		Restart(() => server.SetTournament("week-2", DateTime.UtcNow.AddDays(7)));
		Assert.True(Host.RunUntil(() => ScreenManager.Instance.GetCurrentScreen() is Screen_Tournament && !Main.BlockInput, 5f));
		// Dan's 3000 puts him above Ann's 1000.
		Assert.Equal(new[] { "Dan", "Ann", "" }, Current<Screen_Tournament>().LST_Names.Select(n => n.text));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void InvitesGoToFacebookAndEmailAndSmsToTheDevice()
	{
		PlayerPrefs.SetInt("SCOREMANAGER_TOURNAMENT", 1200);
		SignIn();
		Settle();
		// The friends the Facebook invite dialog returns as chosen.
		FB.dialogFriends.AddRange(new[] { Bob, Cat });

		Tap("BTN_Facebook");
		OpenOptions();
		Tap("BTN_Email");
		// Any tap but the settings' own closes the options.
		OpenOptions();
		Tap("BTN_SMS");
		Assert.True(Host.RunUntil(() => AnalyticsService.recorded.Any(r => r.StartsWith("event hwdc2b")), 1f));

		// Formatted with N0 like the game does, so the expected text follows the machine's culture
		// rather than a fixed "1,200".
		string score = 1200.ToString("N0");
		// The invited ids are joined by a comma, in the dialog's order.
		Assert.Contains("event hwdc2b invited_userID=" + Bob + "," + Cat, AnalyticsService.recorded);
		// Only mail and SMS are composed on the device, mail first, in the order they were tapped.
		Assert.Equal(2, NativeDevice.composed.Count);
		Assert.StartsWith("mail  | ", NativeDevice.composed[0]);
		Assert.Contains("I just scored " + score + " points", NativeDevice.composed[0]);
		Assert.EndsWith("Check it out http://app.adjust.io/np5d03", NativeDevice.composed[0]);
		Assert.StartsWith("sms I just scored " + score + " points", NativeDevice.composed[1]);
	}

	[Fact]
	public void TheGameOverScoreIsPostedAndTheBragIsFedToFacebook()
	{
		Main main = Play(SignIn());
		ReachTheDeathRow(main);
		// Adds 1200 to the game score while the second chance is showing.
		main.IncrementScore(1200);
		Tap("BTN_QuitSecondChance");
		Assert.True(Host.RunUntil(() => main.state == AppState.Rackup && Current<Screen_GameOver>().HasFinished, 20f));
		// The score is posted only after the rackup has finished.
		Assert.True(Host.RunUntil(() => answered.Contains("postscore") && !Main.BlockInput, 5f));

		// The level bonus of 1% a level is added before the score is kept and posted.
		GameServer.ScoreEntry posted = Assert.Single(server.Scores);
		// 1200 plus a bonus of 12 is posted as 1212 under tournament-1, and the same total is
		// saved locally.
		Assert.Equal(new[] { Ann, "1212", "tournament-1" }, new[] { posted.User, posted.Score.ToString(), posted.Tournament });
		// The uuid of the posted entry is what the game keeps as PostedScoreID.
		Assert.Equal(posted.Uuid, ScoreManager.Instance.PostedScoreID);
		Assert.Equal(1212, PlayerPrefs.GetInt("SCOREMANAGER_TOURNAMENT"));

		Tap("BTN_Brag_GameOver");
		Assert.True(Host.RunUntil(() => PopupManager.Instance.GetCurrentPopup() is Popup_Template, 2f));
		// The feed text quotes the posted 1212, formatted with N0.
		Assert.Contains(FB.calls, c => c.StartsWith("Feed http://app.adjust.io/c885xp Beat that! I scored " + 1212.ToString("N0") + " in this week's tournament."));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void AnErrorAnswerFromTheServerIsARequestFailure()
	{
		BootToMenu();

		// Posted before any sign-in, so the server answers with an error status, and NetworkComm
		// must report that as a failure.
		NetworkComm.Instance.PostScore("postscore", 900);
		Assert.True(Host.RunUntil(() => failed.Count > 0, 2f));
		// Half a second more catches any second failure or follow-up request.
		Host.Run(0.5f);

		Assert.Equal(new[] { "postscore: 401 Error" }, failed);
		Assert.Empty(server.Scores);
		// No POST to /api/user/ follows the refused score.
		Assert.DoesNotContain(server.Log, line => line.StartsWith("POST") && line.Contains("/api/user/"));
	}

	[Fact]
	public void AUserErrorAnswerAtTheDailyLifeLimitIsARequestFailure()
	{
		SignIn();

		NetworkComm.Instance.PostLife("postsend", Bob, "7", false);
		Assert.True(Host.RunUntil(() => answered.Contains("postsend"), 2f));
		// A second life to Bob on the same day is refused with 403. That must count as a failure,
		// and the server keeps only the first.
		NetworkComm.Instance.PostLife("postsend", Bob, "8", false);
		Assert.True(Host.RunUntil(() => failed.Count > 0, 2f));

		Assert.Equal(new[] { "postsend: 403 Error" }, failed);
		Assert.Single(server.Lives);
	}

	[Fact]
	public void AConnectionLostWhileTheFriendsToAskLoadIsAFailure()
	{
		// Requests whose address contains filter=request hang, so the friends-to-ask load is still
		// open when the server stops.
		server.Hang("filter=request");
		BootToMenu();
		FB.SignInAs(Ann, "tok-ann");
		Tap("BTN_Login");
		// Only getscores is awaited, because getrequestusers is the request left hanging.
		Assert.True(Host.RunUntil(() => answered.Contains("getscores"), 5f));

		// The phone goes offline while the friends it may ask for lives load.
		server.Stop();
		Assert.True(Host.RunUntil(() => failed.Contains("getrequestusers: No Internet Connection"), 2f));
	}

	[Fact]
	public void ARequestTheServerDoesNotAnswerTimesOut()
	{
		// The tournament request is made at boot, with no sign-in.
		server.Hang("api/tournament");

		BootToMenu();
		Assert.True(Host.RunUntil(() => failed.Count > 0, 30f, 1f));

		Assert.Equal(new[] { "tournament: Request timed out..." }, failed);
		// The failure comes no earlier than 20 s of game time and within the 30 s waited, sooner
		// than the 60 s of a purchase post.
		Assert.True(Time.time >= 20f);
	}
}
