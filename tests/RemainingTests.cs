// J25 ads, J27 level editor and J28 analytics on the stand-ins. The offers (J24: OfferManager.CheckOffer)
// and the rate prompt (J26: Popup_Rate) have no caller that shows them, so they are not started here.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RemainingTests : GameTest
{
	[Fact]
	public void TheInterstitialBeforeAGameIsAskedForAndTheGameStartsWithoutAnAd()
	{
		Main main = BootToMenu();
		Assert.False(ADManager.Instance.ADRetrieved);
		int requests = AdNetwork.requests;

		Play(main);

		Assert.Equal(requests + 1, AdNetwork.requests);
		Assert.False(ADManager.Instance.IsShowing);
		Assert.False(ADManager.Instance.ADRetrieved);
		Current<Screen_Game>();
	}

	[Fact]
	public void TheMenuHeaderAdFeedIsFetchedAndItsFailureKeepsTheDefaultBanner()
	{
		using GameServer server = GameServer.Start();
		Program.PointOutsideHostsAt(server.Url);
		BootToMenu();
		MenuHeaderAdScript ad = GameObject.Find("MenuHeaderTabGroup").GetComponent<MenuHeaderAdScript>();

		// Main.RefreshAds asks for the feed 2 s after Main.Start.
		// The server stand-in has no such feed and answers 404.
		Assert.True(Host.RunUntil(() => Array.Exists(server.Log, line => line.Contains("/advert_android.json")), 4f, 0.1f));
		Host.Run(0.5f, 0.1f);

		Assert.Equal(ad.defaultText, ad.strapline.GetComponent<TextMesh>().text);
		Assert.Equal(ad.defaultURL, ad.GetLink());
		Assert.NotNull(ad.defaultAd);
		Assert.Same(ad.defaultAd, ad.advert.renderer.material.mainTexture);
		Assert.True(ad.lockBanner);
		Assert.Equal(AppState.MainMenu, Main.Instance.state);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheLevelEditorCyclesAClickedCellAndTypedTextSetsTheGrid()
	{
		new GameObject("LevelEditor").AddComponent<LevelEditor>();
		Host.Frame(0.1f);
		Assert.Equal("{\"level\":\"000000000 000000000 000000000 000000000 000000000 000000000\"}", GUI.controls[0].text);

		Click(Cell(1, 1).rect.center);
		Assert.Equal("Blue", Cell(1, 1).text);
		Assert.Equal(Color.cyan, Cell(1, 1).color);
		Click(Cell(1, 1).rect.center);
		Assert.Equal("Green", Cell(1, 1).text);
		Assert.Equal("{\"level\":\"000000000 020000000 000000000 000000000 000000000 000000000\"}", GUI.controls[0].text);

		Click(GUI.controls[0].rect.center);
		Input.inputString = "\b\b\b5\"}";
		Host.Frame(0.1f);
		Assert.Equal("Purple", Cell(8, 5).text);
		Assert.Equal("Green", Cell(1, 1).text);

		// A digit past Purple is taken by the field but refused: the grid keeps its cells and
		// the next frame shows the grid's text again.
		Input.inputString = "\b\b\b7\"}";
		Host.Frame(0.1f);
		Assert.EndsWith("000000007\"}", GUI.controls[0].text);
		Assert.Equal("Purple", Cell(8, 5).text);
		Host.Frame(0.1f);
		Assert.Equal("{\"level\":\"000000000 020000000 000000000 000000000 000000000 000000005\"}", GUI.controls[0].text);
	}

	[Fact]
	public void TheLevelEditorRefusesATypedTextThatIsNotALevelOrOverrunsTheGrid()
	{
		new GameObject("LevelEditor").AddComponent<LevelEditor>();
		Host.Frame(0.1f);
		string blank = GUI.controls[0].text;
		Click(GUI.controls[0].rect.center);

		// An unclosed text, one without the level, a tenth digit in a row and a seventh row.
		foreach (string keys in new[] { "\b", new string('\b', 80) + "{}", "\b\b\b1111\"}", "\b\b\b 1\"}" })
		{
			Input.inputString = keys;
			Host.Frame(0.1f);
			Host.Frame(0.1f);
			Assert.Equal(blank, GUI.controls[0].text);
			Assert.Equal("None", Cell(8, 5).text);
		}
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void AFirstRunRecordsTheTutorialGameWithSwrveAppsFlyerAndAnalytics()
	{
		Main main = Boot();

		Assert.False(main.TutorialCompleted);
		List<string> swrve = SwrveComponent.Instance.SDK.recorded;
		Assert.Equal("Init 0 google", swrve[0]);
		Assert.Contains("CurrencyGiven coins 500", swrve);
		Assert.Equal("NamedEvent tutorial.start", swrve[swrve.Count - 1]);
		Assert.Equal(new[] { "setCustomerUserID " + SwrveComponent.Instance.SDK.UserId, "trackEvent 1games " }, AppsFlyer.recorded);
		Assert.Equal(new[] { "session level=1 games_played=0 coins=500 lives=5", "event 3ttfsu" }, AnalyticsService.recorded);
	}

	/// <summary>The button of cell (x, y) as drawn last frame: after the text field, column by column.</summary>
	static GUIControl Cell(int x, int y)
	{
		return GUI.controls[1 + x * 6 + y];
	}

	/// <summary>A mouse press and release at a point in GUI coordinates (y from the top), and a
	/// frame that draws the result.</summary>
	static void Click(Vector2 at)
	{
		Input.mousePosition = new Vector3(at.x, Screen.height - at.y, 0);
		Input.SetMouseButton(0, true);
		Host.Frame(0.1f);
		Input.SetMouseButton(0, false);
		Host.Frame(0.1f);
		Host.Frame(0.1f);
	}
}
