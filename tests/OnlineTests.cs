// The online jobs (J1 online part, J9, J14-J18) run through the game's own code against the game
// server stand-in (stubs/GameServer.cs) started by each test, with the Facebook, billing and device
// stand-ins. Screens and popups from Resources have no prefab here: a job is run up to such a step.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class OnlineTests : GameTest
{
	const string Ann = "1001", Bob = "1002", Cat = "1003", Dan = "1004";

	readonly GameServer server = GameServer.Start();
	readonly List<string> answered = new List<string>();
	readonly List<string> failed = new List<string>();

	public OnlineTests()
	{
		server.AddFacebookUser(Ann, "Ann Lee", "ann@mail.example", "female", "tok-ann");
		server.AddFacebookUser(Bob, "Bob Stone", "bob@mail.example", "male", "tok-bob", true);
		server.AddFacebookUser(Cat, "Cat Moss", "cat@mail.example", "female", "tok-cat", true);
		server.AddFriendship(Ann, Bob);
		server.AddFriendship(Ann, Cat);
		NetworkComm.requestSuccessful += Answered;
		NetworkComm.requestFailed += Failed;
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
		FB.SignInAs(Ann, "tok-ann");
		main.DoButton("BTN_Login");
		string[] chain = { "register", "getusers", "getscores", "getlives", "getrequests", "getsendusers", "getrequestusers" };
		Assert.True(Host.RunUntil(() => chain.All(answered.Contains), 5f));
		return main;
	}

	[Fact]
	public void BootTakesTheLevelPatternFromTheServer()
	{
		server.Level = "543215432 432154321 321543215 215432154 154321543 000111000";

		Main main = Boot();

		Assert.Equal(server.Level, GameManifest.Instance.GetBubblePattern());
		Assert.Contains("MORGAN - CONFIG SUCCESS", Debug.logs);
		Assert.False(main.TutorialCompleted);
	}

	[Fact]
	public void LoginRegistersAndLoadsFriendsScoresAndTheLeaderboard()
	{
		server.AddScore(Bob, 3000);
		server.AddScore(Cat, 800);
		PlayerPrefs.SetInt("SCOREMANAGER_TOURNAMENT", 1200);

		SignIn();

		Assert.NotNull(server.GetAccount(Ann).Joined);
		Assert.NotNull(NativeDevice.pushToken);
		Assert.Equal(NativeDevice.pushToken, server.GetAccount(Ann).PushToken);
		Assert.Equal("Ann Lee", SocialNetworkingManager.Instance.UserName);
		Assert.Equal(Gender.female, SocialNetworkingManager.Instance.UserGender);
		Assert.Equal(new[] { "Bob Stone 3000", "Ann Lee 1200", "Cat Moss 800" }, UserManager.Instance.GetSortedListOfUsers(10).Select(u => u.name + " " + u.score));
		Assert.Equal(1200, ScoreManager.Instance.TournamentScore);
	}

	[Fact]
	public void LivesAreSentToAndRequestedFromFriends()
	{
		SignIn();

		SocialNetworkingManager.Instance.SendLives(new List<string> { Bob }, false);
		SocialNetworkingManager.Instance.RequestLives(new List<string> { Cat });
		Assert.True(Host.RunUntil(() => answered.Contains("postsend") && answered.Contains("postrequest") && answered.Count(id => id == "getsendusers") == 2 && answered.Count(id => id == "getrequestusers") == 2, 5f));

		GameServer.LifeEntry life = Assert.Single(server.Lives);
		GameServer.RequestEntry request = Assert.Single(server.Requests);
		Assert.Equal(new[] { Ann, Bob }, new[] { life.From, life.To });
		Assert.Equal(new[] { Ann, Cat }, new[] { request.From, request.To });
		Assert.Equal(new[] { Cat }, UserManager.Instance.SendUsers.Keys);
		Assert.Equal(new[] { Bob }, UserManager.Instance.RequestUsers.Select(u => u.ID));
		Assert.Contains(Bob, PlayerPrefs.GetString("LifeSendEligble"));
	}

	[Fact]
	public void TheLifeFeedIsPolledAndAcceptingStopsAtTheMissingFeedPopup()
	{
		server.AddFacebookUser(Dan, "Dan Oak", "dan@mail.example", "male", "tok-dan", true);
		server.AddFriendship(Ann, Dan);
		server.SendLife(Bob, Ann);
		server.SendLife(Dan, Ann);
		server.RequestLife(Cat, Ann);
		Main main = SignIn();

		Assert.Equal(new[] { Bob, Dan }, LivesManager.Instance.LivesReceived.Select(l => l.userFacebookID).OrderBy(id => id));
		Assert.Equal(Cat, Assert.Single(LivesManager.Instance.LivesRequested).userFacebookID);
		// Accepting is done by Popup_LifeFeed, whose prefab is not here.
		Assert.Throws<NullReferenceException>(() => main.DoButton("BTN_AcceptAllLives"));
		Assert.DoesNotContain(server.Lives, l => l.Received);
	}

	/// <summary>Boots to the menu and waits for the store's products; returns the coins held.</summary>
	int BootToStore()
	{
		BootToMenu();
		Assert.True(Host.RunUntil(() => IAPManager.Instance.Products.Count > 0, 2f));
		return CurrencyManager.Instance.Coins;
	}

	[Fact]
	public void ACoinPackPurchaseIsVerifiedByTheServerAndPaid()
	{
		int coins = BootToStore();

		GoogleIAB.ApprovePurchasesForTest(1);
		IAPManager.Instance.Purchase("bubblepackfree1");
		Assert.True(Host.RunUntil(() => answered.Contains("iap"), 5f));

		GameServer.PurchaseEntry purchase = Assert.Single(server.Purchases);
		Assert.Equal("bubblepackfree1", purchase.Product);
		Assert.True(purchase.Accepted);
		Assert.Empty(GoogleIAB.owned);
		Assert.Equal(coins + 1000, CurrencyManager.Instance.Coins);
		Assert.Equal(string.Empty, PlayerPrefs.GetString("IAP_TransitJson"));
	}

	[Fact]
	public void AReceiptTheServerDidNotGetIsResentOnTheNextStart()
	{
		Program.PointOutsideHostsAt("http://127.0.0.1:9");
		int coins = BootToStore();
		GoogleIAB.ApprovePurchasesForTest(1);
		IAPManager.Instance.Purchase("bubblepackfree2");
		Assert.True(Host.RunUntil(() => failed.Contains("iap: No Internet Connection"), 2f));
		string pending = PlayerPrefs.GetString("IAP_TransitJson");

		Program.PointOutsideHostsAt(server.Url);
		Restart();
		Assert.True(Host.RunUntil(() => answered.Contains("iap"), 5f));

		Assert.Contains("bubblepackfree2", pending);
		Assert.True(Assert.Single(server.Purchases).Accepted);
		Assert.Equal(coins + 2250, CurrencyManager.Instance.Coins);
		Assert.Equal(string.Empty, PlayerPrefs.GetString("IAP_TransitJson"));
	}

	[Fact]
	public void AnUnpaidPurchasePaysNothingAndReportsTheFailure()
	{
		int failures = 0;
		Action onFailure = () => failures++;
		IAPManager.purchaseFailedEvent += onFailure;
		try
		{
			int coins = BootToStore();

			IAPManager.Instance.Purchase("bubblepackfree1");
			Assert.True(Host.RunUntil(() => failures > 0, 2f));

			Assert.Equal(coins, CurrencyManager.Instance.Coins);
			Assert.Empty(server.Purchases);
			Assert.Contains("NamedEvent monetization.store.purchase_failed", SwrveComponent.Instance.SDK.recorded);
		}
		finally
		{
			IAPManager.purchaseFailedEvent -= onFailure;
		}
	}

	[Fact]
	public void TheTournamentCountsDownAndLastWeeksWinnersLoadWhenItEnds()
	{
		server.SetTournament("week-1", DateTime.UtcNow.AddSeconds(20));
		server.AddScore(Ann, 5000);
		server.AddScore(Bob, 3000);
		server.AddScore(Cat, 800);
		Main main = SignIn();
		Assert.True(Host.RunUntil(() => ScoreManager.Instance.TimeLeftInTournament > 0 && main.FBtourneyHash == "week-1", 2f));
		double countdown = ScoreManager.Instance.TimeLeftInTournament;
		double resetIn = main.FBresetTime - main.TimeNow();

		server.SetTournament("week-2", DateTime.UtcNow.AddDays(7));
		Assert.True(Host.RunUntil(() => ScoreManager.Instance.TourneyWinnerData.Count > 0, 30f, 1f));

		Assert.InRange(countdown, 15, 20);
		Assert.InRange(resetIn, 15, 20);
		Assert.Equal(new[] { Ann + " 5000 1", Bob + " 3000 2", Cat + " 800 3" },
			ScoreManager.Instance.TourneyWinnerData.Cast<Dictionary<string, object>>().Select(w => w["user"] + " " + w["score"] + " " + w["rank"]));
	}

	[Fact]
	public void InvitesAndSharePostsGoToFacebookAndEmailAndSmsToTheDevice()
	{
		PlayerPrefs.SetInt("SCOREMANAGER_TOURNAMENT", 1200);
		Main main = SignIn();
		FB.dialogFriends.AddRange(new[] { Bob, Cat });

		main.DoButton("BTN_Facebook");
		main.DoButton("BTN_Brag_GameOver");
		main.DoButton("BTN_Email");
		main.DoButton("BTN_SMS");
		Assert.True(Host.RunUntil(() => FB.calls.Any(c => c.StartsWith("Feed")) && AnalyticsService.recorded.Any(r => r.StartsWith("event hwdc2b")), 1f));

		string score = 1200.ToString("N0");
		Assert.Contains("event hwdc2b invited_userID=" + Bob + "," + Cat, AnalyticsService.recorded);
		Assert.Contains(FB.calls, c => c.StartsWith("Feed http://app.adjust.io/c885xp Beat that! I scored " + score + " in this week's tournament."));
		Assert.Equal(2, NativeDevice.composed.Count);
		Assert.StartsWith("mail  | ", NativeDevice.composed[0]);
		Assert.Contains("I just scored " + score + " points", NativeDevice.composed[0]);
		Assert.EndsWith("Check it out http://app.adjust.io/np5d03", NativeDevice.composed[0]);
		Assert.StartsWith("sms I just scored " + score + " points", NativeDevice.composed[1]);
	}

	[Fact]
	public void TheGameOverScoreIsSavedAndPostedAndAWaitingBragFollows()
	{
		SignIn();
		SocialNetworkingManager.Instance.Brag(BragType.GameOver);
		ScoreManager.Instance.LevelScore = 1200;

		// The week's best is saved, then the menu screen's label is read: no screen here.
		Assert.Throws<NullReferenceException>(() => ScoreManager.Instance.GameOver());
		NetworkComm.Instance.PostScore("postscore", ScoreManager.Instance.TournamentScore);
		Assert.True(Host.RunUntil(() => server.Scores.Any(s => s.Bragged), 5f));

		GameServer.ScoreEntry posted = Assert.Single(server.Scores);
		Assert.Equal(new[] { Ann, "1200", "tournament-1" }, new[] { posted.User, posted.Score.ToString(), posted.Tournament });
		Assert.Equal(posted.Uuid, ScoreManager.Instance.PostedScoreID);
		Assert.Equal(1200, PlayerPrefs.GetInt("SCOREMANAGER_TOURNAMENT"));
	}

	[Fact]
	public void AnErrorAnswerFromTheServerIsARequestFailure()
	{
		BootToMenu();

		NetworkComm.Instance.PostScore("postscore", 900);
		Assert.True(Host.RunUntil(() => failed.Count > 0, 2f));
		Host.Run(0.5f);

		Assert.Equal(new[] { "postscore: Unknown error" }, failed);
		Assert.Empty(server.Scores);
		Assert.DoesNotContain(server.Log, line => line.StartsWith("POST") && line.Contains("/api/user/"));
	}

	[Fact]
	public void AUserErrorAnswerAtTheDailyLifeLimitIsARequestFailure()
	{
		SignIn();

		NetworkComm.Instance.PostLife("postsend", Bob, "7", false);
		Assert.True(Host.RunUntil(() => answered.Contains("postsend"), 2f));
		NetworkComm.Instance.PostLife("postsend", Bob, "8", false);
		Assert.True(Host.RunUntil(() => failed.Count > 0, 2f));

		Assert.Equal(new[] { "postsend: Unknown error" }, failed);
		Assert.Single(server.Lives);
	}

	[Fact]
	public void ARequestTheServerDoesNotAnswerTimesOut()
	{
		server.Hang("api/tournament");

		BootToMenu();
		Assert.True(Host.RunUntil(() => failed.Count > 0, 30f, 1f));

		Assert.Equal(new[] { "tournament: Request timed out..." }, failed);
		Assert.True(Time.time >= 20f);
	}
}
