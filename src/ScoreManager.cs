/*
 * Keeps the level, best and tournament scores, and runs the tournament cycle against a server
 * through NetworkComm. Each request is tagged with an id string ("tournament", "tournamentdata" or
 * "postscore"), and the shared success and failure handlers branch on it. Update counts down to
 * the tournament's end and starts a new fetch when the countdown reaches zero and no request is
 * pending. When a new tournament is found, the stored score is reset and the previous tournament's
 * results are fetched before Main is told that loading has finished. Scores and the tournament id
 * are saved in PlayerPrefs.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
	private string tournamentID;

	/// <summary>
	/// Id the server returned for the last posted score; NewGame clears it.
	/// </summary>
	private string postedScoreID;

	private int tournamentScore;

	private int highScore;

	private int levelScore;

	private bool posted;

	private bool loaded;

	private DateTime endDateTime;

	/// <summary>
	/// Seconds left in the current tournament, reduced every frame.
	/// </summary>
	private double timer;

	private List<object> tourneyWinnerData;

	/// <summary>
	/// Starts true, so Update sends no request until a tournament response or failure clears it.
	/// The first fetch has to come from a RequestTournament call.
	/// </summary>
	private bool isRequesting = true;

	private static ScoreManager instance;

	public string PostedScoreID
	{
		get
		{
			return this.postedScoreID;
		}
	}

	public int TournamentScore
	{
		get
		{
			return this.tournamentScore;
		}
	}

	public int LevelScore
	{
		get
		{
			return this.levelScore;
		}
		set
		{
			this.levelScore = value;
		}
	}

	public int HighScore
	{
		get
		{
			return this.highScore;
		}
	}

	public double TimeLeftInTournament
	{
		get
		{
			return this.timer;
		}
	}

	public List<object> TourneyWinnerData
	{
		get
		{
			return this.tourneyWinnerData;
		}
	}

	public static ScoreManager Instance
	{
		get
		{
			if (ScoreManager.instance == null)
			{
				GameObject gameObject = new GameObject("HighscoreManager");
				ScoreManager.instance = gameObject.AddComponent<ScoreManager>();
				gameObject.transform.parent = Main.Instance.managerParent.transform;
			}
			return ScoreManager.instance;
		}
	}

	private ScoreManager()
	{
	}

	private void Attach()
	{
		// Attached in MyAwake and removed in OnDestroy. The handlers see every NetworkComm
		// response, including ones meant for other requests, and the id checks filter them.
		NetworkComm.requestSuccessful += this.networkRequestSuccessful;
		NetworkComm.requestFailed += this.networkRequestFailed;
	}

	private void Awake()
	{
		if (ScoreManager.instance != null && ScoreManager.instance != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		if (ScoreManager.instance == null)
		{
			ScoreManager.instance = base.GetComponent<ScoreManager>();
		}
		UnityEngine.Object.DontDestroyOnLoad(this);
		this.MyAwake();
	}

	private void Detach()
	{
		NetworkComm.requestSuccessful -= this.networkRequestSuccessful;
		NetworkComm.requestFailed -= this.networkRequestFailed;
	}

	private void OnDestroy()
	{
		this.Detach();
	}

	public int GetModifiedLevelScore()
	{
		// Scales the score by 1% per level: 1000 points at level 20 gives 1000 × 1.2 = 1200.
		return (int)(this.levelScore * (1f + Main.Instance.currentLevel / 100f));
	}

	public void GameOver()
	{
		// The two comparisons are separate, so one result can raise both the tournament score and
		// the high score.
		if (this.levelScore > this.tournamentScore)
		{
			this.SetAndSaveTournament(this.levelScore);
		}
		if (this.levelScore > this.highScore)
		{
			this.highScore = this.levelScore;
			PlayerPrefs.SetInt("SCOREMANAGER_HIGH", this.highScore);
			Dictionary<string, string> userData = new Dictionary<string, string>();
			userData.Add("highscore", this.highScore.ToString());
			SwrveComponent.Instance.SDK.UserUpdate(userData);
		}
	}

	private void GetTouranmentData()
	{
		NetworkComm.Instance.GetTournamentDataFromID("tournamentdata", this.tournamentID);
	}

	private void MyAwake()
	{
		this.tournamentID = PlayerPrefs.GetString("SCOREMANAGER_TOURNAMENTID");
		this.tournamentScore = PlayerPrefs.GetInt("SCOREMANAGER_TOURNAMENT");
		this.highScore = PlayerPrefs.GetInt("SCOREMANAGER_HIGH");
		this.tourneyWinnerData = new List<object>();
		this.Attach();
	}

	private void networkRequestFailed(string id, string error)
	{
		if (id == "tournament")
		{
			// A failed fetch clears isRequesting while the timer is still at or below zero, so
			// Update retries on the next frame.
			Debug.Log("Failed to retrieve tournament");
			this.isRequesting = false;
			return;
		}
		if (id == "tournamentdata")
		{
			Debug.Log(string.Concat("TOURNEY - COULD NOT RETRIEVE ENTERED TOURNEY DATA: ", error));
			// Loading is still reported as finished, so the menu is not left waiting.
			Main.Instance.TourneyAndLifeFeedLoaded();
			return;
		}
		if (id == "postscore" && SocialNetworkingManager.Instance.WaitingForScore)
		{
			// Stops waiting for the brag and shows the loader.
			SocialNetworkingManager.Instance.WaitingForScore = false;
			Main.Instance.ShowLoader(Main.FadeHeight.Low);
		}
	}

	private void networkRequestSuccessful(string id, string json)
	{
		if (id == "tournament")
		{
			this.isRequesting = false;
			Dictionary<string, object> response = Json.Deserialize(json) as Dictionary<string, object>;
			List<object> tournaments = (List<object>)response["tournaments"];
			// Only the first tournament in the list is used.
			Dictionary<string, object> tournament = (Dictionary<string, object>)tournaments[0];
			if (SocialNetworkingManager.Instance.IsLoggedIn())
			{
				string currentID = Convert.ToString(tournament["tournamentUUID"]);
				bool requestedOld = false;
				Debug.Log(string.Concat("STORED TOURNEY: ", this.tournamentID));
				Debug.Log(string.Concat("CURRENT TOURNEY: ", currentID));
				// Only a changed id is handled here; if no id was stored, the new one is simply
				// saved.
				if (this.tournamentID != currentID)
				{
					if (!string.IsNullOrEmpty(this.tournamentID))
					{
						Debug.Log("TOURNEY - NEW FROM OLD....gonna get old");
						requestedOld = true;
						// The old tournament's score is dropped and its results are fetched. The
						// "tournamentdata" response then reports loading finished, so this branch
						// skips that report.
						this.SetAndSaveTournament(0);
						this.GetTouranmentData();
						Screen_MainMenu mainMenu = ScreenManager.Instance.GetCurrentScreen().GetComponent<Screen_MainMenu>();
						if (mainMenu != null)
						{
							mainMenu.socialList.Populate(true);
						}
					}
					Debug.Log("SCORE POP");
					this.tournamentID = currentID;
					PlayerPrefs.SetString("SCOREMANAGER_TOURNAMENTID", currentID);
				}
				if (!requestedOld)
				{
					Debug.Log("CHECK RECEIVED 2");
					Main.Instance.TourneyAndLifeFeedLoaded();
				}
			}
			// Runs whether or not the player is logged in, so the countdown is always set.
			this.endDateTime = DateTime.Parse(Convert.ToString(tournament["ends"]));
			this.SetTimers();
			return;
		}
		if (id == "tournamentdata")
		{
			Debug.Log("CHECK RECEIVED 3");
			Debug.Log(string.Concat("TOURNEY - Data success json: ", json));
			Dictionary<string, object> response = Json.Deserialize(json) as Dictionary<string, object>;
			List<object> scores = (List<object>)response["scores"];
			// Replaces the stored winner list with the server's scores array.
			this.tourneyWinnerData = scores;
			Main.Instance.TourneyAndLifeFeedLoaded();
			return;
		}
		if (id == "postscore")
		{
			Dictionary<string, object> response = Json.Deserialize(json) as Dictionary<string, object>;
			this.postedScoreID = Convert.ToString(response["uuid"]);
			Debug.Log(string.Concat("BRAG - SUCCESSFUL POST...", SocialNetworkingManager.Instance.WaitingForScore));
			// A brag that was waiting on this post is sent now that postedScoreID is set.
			if (SocialNetworkingManager.Instance.WaitingForScore)
			{
				SocialNetworkingManager.Instance.Brag(BragType.GameOver);
			}
		}
	}

	public void NewGame()
	{
		this.levelScore = 0;
		this.postedScoreID = string.Empty;
	}

	public void RequestTournament()
	{
		this.isRequesting = true;
		NetworkComm.Instance.GetCurrentTournament("tournament");
	}

	private void SetAndSaveTournament(int score)
	{
		this.tournamentScore = score;
		PlayerPrefs.SetInt("SCOREMANAGER_TOURNAMENT", this.tournamentScore);
		// Also updates the main menu label, formatted with group separators, and the player's
		// entry in the user data when one exists.
		Screen_MainMenu mainMenu = ScreenManager.Instance.GetCurrentScreen().GetComponent<Screen_MainMenu>();
		if (mainMenu != null)
		{
			mainMenu.TM_OfflineScore.text = score.ToString("N0");
		}
		string userID = SocialNetworkingManager.Instance.UserID;
		if (userID != null && UserManager.Instance.DictionaryOfUserData.ContainsKey(userID))
		{
			UserManager.Instance.DictionaryOfUserData[userID].score = score;
		}
	}

	private void SetTimers()
	{
		// Seconds between the parsed end time and the device's local clock; the value is negative
		// once the end time has passed.
		this.timer = (this.endDateTime - DateTime.Now).TotalSeconds;
		// The countdown is shown only while time remains.
		if (this.timer > 0)
		{
			Screen_MainMenu mainMenu = ScreenManager.Instance.GetCurrentScreen().GetComponent<Screen_MainMenu>();
			if (mainMenu != null)
			{
				mainMenu.countdownScript.Set(this.timer);
			}
		}
	}

	public void SetTournamentScore()
	{
		string userID = SocialNetworkingManager.Instance.UserID;
		if (userID != null && UserManager.Instance.DictionaryOfUserData.ContainsKey(userID))
		{
			// Keeps the larger of the local and server scores: a lower server value is raised to
			// the local one, and a higher server value is saved locally.
			if (UserManager.Instance.DictionaryOfUserData[userID].score <= this.tournamentScore)
			{
				UserManager.Instance.DictionaryOfUserData[userID].score = this.tournamentScore;
			}
			else
			{
				this.SetAndSaveTournament(UserManager.Instance.DictionaryOfUserData[userID].score);
			}
		}
	}

	private void Update()
	{
		this.timer -= Time.deltaTime;
		// Once the countdown passes zero, a new fetch starts as soon as no other request is
		// pending.
		if (this.timer <= 0 && !this.isRequesting)
		{
			this.RequestTournament();
		}
	}
}
