/*
 * Keeps the player's life count and refills it one life per refresh interval, up to a maximum. It
 * also handles lives and life requests exchanged with friends through NetworkComm. Awake keeps a
 * single instance alive across scenes, and MyAwake loads the count and credits time spent away.
 * Update counts the refill timer down. A pause saves the clock so Resume can grant lives earned
 * meanwhile. List responses from the network fill the received and requested lists, and every
 * second response schedules the next poll.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MiniJSON;

public class LivesManager : MonoBehaviour
{
    public static event Action lifeChanged;
    /// <summary>
    /// Raised from CheckAllReceived after every second list response.
    /// </summary>
    public static event Action dataImported;
    private void MyAwake()
    {
        livesRequested = new List<LifeData>();
        livesReceived = new List<LifeData>();

        // Missing keys read as 0, so a first run starts from zero lives before the grant below.
        lives = PlayerPrefs.GetInt("LIFE_COUNT");
        if (PlayerPrefs.GetInt("NEW_USER") == 0)
        {
            PlayerPrefs.SetInt("NEW_USER", 1);
            int oldLives = PlayerPrefs.GetInt("LIVES"); // This key is outdate
            // For example, with 5 starting lives and 2 stored under the old key, 5 are granted.
            // Add caps the total at maxLives.
            int startingLives = Mathf.Max(GameManifest.Instance.GeneralData.startingLives, oldLives);
            Add(startingLives, true, true);
        }

        DirectSendAvailable = false;
        // Credits time away since the last saved PAUSE_TIME. If none is saved, nothing is credited
        // and the timer starts at a full interval.
        Resume();
        Attach();
    }

    void OnDestroy()
    {
        Detach();
    }

    void Update()
    {
        // Cooldown for RemoveLife, floored at 0.
        if (removeTimer > 0)
            removeTimer -= Time.deltaTime;
        else
            removeTimer = 0;

        // The refill clock runs only below the maximum. Add(1) at zero also resets the timer,
        // because Add resets it on any gain while it is at or below 0.
        if (lives < GameManifest.Instance.GeneralData.maxLives)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                Add(1, false, true);
            }
        }
        if (polling)
        {
            timePolling += Time.deltaTime;
        }
    }

    private void OnApplicationPause(bool paused)
    {
        // The wall-clock pause time and the remaining timer are saved as strings so Resume can
        // credit the time spent away. A resume with no pause before it (the one after the start,
        // whose time away MyAwake credited) credits nothing again.
        if (paused)
        {
            away = true;
            PlayerPrefs.SetString("PAUSE_TIME", Main.Instance.TimeSinceEpoch().ToString());
            PlayerPrefs.SetString("TIMER", timer.ToString());
        }
        else if (away)
        {
            away = false;
            Resume();
        }
    }

    /// <summary>
    /// Created on demand: AddComponent runs Awake at once, which registers the new component and
    /// runs MyAwake.
    /// </summary>
    public static LivesManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("LifeManager");
                instance = go.AddComponent<LivesManager>();
            }
            return instance;
        }
    }

    private static LivesManager instance = null;

    private LivesManager()
    {

    }

    private void Awake()
    {
        // A second copy destroys its whole GameObject, so only the first instance survives scene
        // loads.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else if (instance == null)
        {
            instance = this.GetComponent<LivesManager>();
        }

        DontDestroyOnLoad(this);

        MyAwake();
    }
	
	private void Attach()
	{
		NetworkComm.requestSuccessful += NetworkRequestSuccess;
	}
    
	private void Detach()
	{
		NetworkComm.requestSuccessful -= NetworkRequestSuccess;
	}
	
	/// <summary>
	/// Branches on the id string given when the request was made. A request made under
	/// "requestavailable" has no branch here.
	/// </summary>
	private void NetworkRequestSuccess(string id, string json)
	{
        if (id == "lifeavailable")
        {
            DirectSendAvailable = Convert.ToBoolean(json);
        }
        else if (id == "getusers")
        {
            PollLifeFeed();
        }
        else if (id == "getlives")
        {
            Dictionary<string, object> dict = (Dictionary<string, object>)Json.Deserialize(json);
            // Each response replaces the list rather than appending to it.
            livesReceived.Clear();
            if (dict.ContainsKey("lives"))
            {
                List<object> listOfLives = (List<object>)dict["lives"];
                foreach (object o in listOfLives)
                {
                    Dictionary<string, object> lifeDict = (Dictionary<string, object>)o;
                    livesReceived.Add(new LifeData(LifeCommState.Sent, lifeDict));
                }
            }
            CheckAllReceived();
        }
        else if (id == "getrequests")
        {
            Dictionary<string, object> dict = (Dictionary<string, object>)Json.Deserialize(json);
            livesRequested.Clear();
            if (dict.ContainsKey("request"))
            {
                List<object> listOfLives = (List<object>)dict["request"];
                foreach (object o in listOfLives)
                {
                    Dictionary<string, object> lifeDict = (Dictionary<string, object>)o;
                    livesRequested.Add(new LifeData(LifeCommState.Requested, lifeDict));
                }
            }
            CheckAllReceived();
        }
        else if (id == "multi")
        {
            // Expects StoredLives and ProcessedLives to be set before this request. It also
            // expects the current popup to carry Popup_LifeFeed.
            ETCManager.Instance.ShowLoader(false);
            Dictionary<string, object> multiDict = (Dictionary<string, object>)Json.Deserialize(json);
            
            if (multiDict.ContainsKey("received") && Convert.ToBoolean(multiDict["received"]))
            {
                SwrveComponent.Instance.SDK.NamedEvent("social.facebook.message.accept", null);

                // Add caps this grant at the maximum, so lives beyond it are lost.
                Add(storedLives, true, true);
            }
			
			if (multiDict.ContainsKey("sent"))
            {
                SwrveComponent.Instance.SDK.NamedEvent("social.facebook.message.sendlife", null);
            }

            // Each processed alert is dropped from both lists by its request id.
            foreach (LifeAlert item in processedLives)
            {
                RemoveLifeData(item.Data.requestID);
            }
            PopupManager.Instance.GetCurrentPopup().GetComponent<Popup_LifeFeed>().SetUp(false);
        }
	}
	
	/// <summary>
	/// Grants the whole refresh intervals elapsed since the pause and carries the remainder into
	/// the timer. With an interval R of 600 s, 1500 s away and a saved timer of 200: 2 lives,
	/// remainder 300, timer -100, so a 3rd life and a timer of 500. The total is then capped at the
	/// room left below maxLives.
	/// </summary>
	private void Resume()
	{
        double pauseTime = 0;
        string saved = PlayerPrefs.GetString("PAUSE_TIME");
        if (!string.IsNullOrEmpty(saved)) {
            pauseTime = double.Parse(saved);
        } else {
            pauseTime = Main.Instance.TimeSinceEpoch();
        }
            double dif = Main.Instance.TimeSinceEpoch() - pauseTime;
		
		int livesToAdd = Mathf.FloorToInt((float)(dif / Conversion.MinutesToSeconds(GameManifest.Instance.GeneralData.livesRefresh)));
		
		if (livesToAdd > 0) {
			dif %= Conversion.MinutesToSeconds(GameManifest.Instance.GeneralData.livesRefresh);
		}

        saved = PlayerPrefs.GetString("TIMER");
        if (!string.IsNullOrEmpty(saved)) {
            timer = double.Parse(saved) - dif;
        } else {
            timer = Conversion.MinutesToSeconds(GameManifest.Instance.GeneralData.livesRefresh);
        }
        if (timer < 0) {
            livesToAdd += 1;
            timer += Conversion.MinutesToSeconds(GameManifest.Instance.GeneralData.livesRefresh);						
		}
		
        livesToAdd = Mathf.Min(livesToAdd, GameManifest.Instance.GeneralData.maxLives - lives);
		if (livesToAdd > 0) {
			Add(livesToAdd, false, true);
		}
		
		// When full, the timer resets so the next refill starts from a whole interval.
		if (lives == GameManifest.Instance.GeneralData.maxLives)
		{
			timer = Conversion.MinutesToSeconds(GameManifest.Instance.GeneralData.livesRefresh);
		}
		
		if (SocialNetworkingManager.Instance.IsLoggedIn())
		{
			// Started and stopped by name, because StopCoroutine with a string only stops
			// coroutines started that way. With timePolling at the maximum, the restarted
			// coroutine polls after one frame.
			StopCoroutine("PollLifeFeedCR");
			timePolling = maxTimePolling;
			StartCoroutine("PollLifeFeedCR");
		}
	}
	
    /// <summary>
    /// amount may be negative, and RemoveLife passes -1. Only gains are capped, e.g. with max 5 and
    /// 4 lives, Add(3) adds 1.
    /// </summary>
    public void Add(int amount, bool chime = true, bool setLivesButton = true)
	{
        amount = Mathf.Min(amount, GameManifest.Instance.GeneralData.maxLives - lives);
			
        lives += amount;
		PlayerPrefs.SetInt("LIFE_COUNT", lives);
		PlayerPrefs.Save();
		
		Dictionary<string,string> attributes = new Dictionary<string, string>();
		attributes.Add("lives", lives.ToString());
		// Reports the new count to the Swrve SDK as the user attribute "lives".
		SwrveComponent.Instance.SDK.UserUpdate(attributes);

    	if (chime)
            Main.Instance.PlaySound(Main.Instance.timeOverVoice, 0.6f);

		if (amount > 0) {
			// A gain restarts the timer when it fills the lives or when the timer had already run
			// out.
			if (lives == GameManifest.Instance.GeneralData.maxLives || timer <= 0) {
				timer = Conversion.MinutesToSeconds(GameManifest.Instance.GeneralData.livesRefresh);
			}
		}
		
		if (lives == GameManifest.Instance.GeneralData.maxLives)
		{
			// Reaching the maximum closes the lives popup if it is on top.
			if (PopupManager.Instance.GetCurrentPopup() is Popup_Lives)
				PopupManager.Instance.Pop();
		}
		
        // Refreshes the add-lives button on the top menu, if that sub-screen exists.
        if (ScreenManager.Instance.DictOfSubScreens.ContainsKey(SubScreen.SubScreen_MenuTop))
        {
			LivesScript script = ScreenManager.Instance.DictOfSubScreens[SubScreen.SubScreen_MenuTop].GetComponentInChildren<LivesScript>();
			if (script != null)
			{
				script.SetLivesButton();
			}
        }
	}
	
    public void RemoveLife()
	{
		bool spartanAlwaysSoldierUp = false;
		// At most one life is taken per 5 seconds. The cooldown restarts even when no life is left
		// to take.
		if (removeTimer <= 0 || spartanAlwaysSoldierUp)
		{
			removeTimer = 5;
			
            if (lives > 0)
            {
                Add(-1, false, true);
            }
		}
	}
	
	public void RemoveLifeData(string requestID)
	{
		foreach (LifeData ld in livesReceived)
		{
			if (ld.requestID == requestID)
			{
				livesReceived.Remove(ld);
				// Leaving the loop right after Remove avoids enumerating a list that has just
				// changed, which would throw.
				break;
			}
		}
		
		foreach (LifeData ld in livesRequested)
		{
			if (ld.requestID == requestID)
			{
				livesRequested.Remove(ld);
				break;
			}
		}
		Main.Instance.SetLifeFeed(livesReceived.Count + livesRequested.Count);
	}
	
    /// <summary>
    /// Returns a new list, so sorting it leaves both source lists in arrival order.
    /// </summary>
    public List<LifeData> GetOrderedListOfLives()
	{
		List<LifeData> newLst = new List<LifeData>();
		
		foreach (LifeData ld in livesReceived)
		{
			newLst.Add(ld);
		}

        foreach (LifeData ld in livesRequested)
		{
			newLst.Add(ld);
		}
		
        // Newest first: SortByDate puts the later sentDate ahead.
        newLst.Sort(SortByDate);
		
		return newLst;
	}
	
	private void CheckAllReceived()
	{
		dataImportedCount++;
		// Counts list responses and acts on every second one. The loaded flag makes
		// TourneyAndLifeFeedLoaded run only once per instance.
		if (dataImportedCount == 2)
		{
            if (!loaded)
            {
                loaded = true;
                Main.Instance.TourneyAndLifeFeedLoaded();
            }

			dataImportedCount = 0;
			
			if (dataImported != null)
				dataImported();
			
			// Restarts the poll loop: PollLifeFeed leads to the two list responses, which lead
			// back here.
			StartCoroutine("PollLifeFeedCR");
			
			Main.Instance.SetLifeFeed(livesReceived.Count + livesRequested.Count);
		}
	}
	
	//=========
    public bool DirectSendAvailable { get; set; }
    private int dataImportedCount = 0;
    private int lives;
    private int storedLives;
    private double timer;
    /// <summary>
    /// Seconds left before RemoveLife may take another life.
    /// </summary>
    private double removeTimer;
    private bool polling;
    private double timePolling;
    private bool loaded;
    private bool away;

    private List<LifeData> livesRequested;
    public List<LifeData> LivesRequested
    {
        get { return livesRequested; }
    }
    private List<LifeData> livesReceived;
    public List<LifeData> LivesReceived
    {
        get { return livesReceived; }
    }
    /// <summary>
    /// Alerts whose request ids are removed when the "multi" response arrives.
    /// </summary>
    private List<LifeAlert> processedLives;
    public List<LifeAlert> ProcessedLives
    {
        set { processedLives = value; }
    }

	/// <summary>
	/// Sends four requests. Only the list responses "getlives" and "getrequests" feed
	/// CheckAllReceived.
	/// </summary>
	private void PollLifeFeed()
	{
		NetworkComm.Instance.GetLifeAvailability("lifeavailable");
		NetworkComm.Instance.GetRequestAvailability("requestavailable");
		NetworkComm.Instance.GetLives("getlives");
        NetworkComm.Instance.GetRequests("getrequests");
	}
	private double maxTimePolling = 30.0f;
	private IEnumerator PollLifeFeedCR()
	{
		// Waits one frame, then the whole seconds of maxTimePolling not yet used by timePolling,
		// e.g. 30 - 12 = 18. At zero or less it polls at once.
		yield return null;
		
		int timeLeft = (int)maxTimePolling - (int)timePolling;

		if (timeLeft > 0)
		{
			yield return new WaitForSeconds(timeLeft);
		}
		
		polling = false;
		timePolling = 0;
		
		PollLifeFeed();
	}

	//=========
	
	private int SortByDate(LifeData x, LifeData y)
	{
		// DateTime.Parse throws on text it cannot read, so every sentAt must be a parseable date.
		DateTime dtx = DateTime.Parse(x.sentDate);
		DateTime dty = DateTime.Parse(y.sentDate);
		if (dtx < dty)
			return 1;
		else if (dtx > dty)
			return -1;
		else
			return 0;
	}

	public int Lives 
    {
		get {
            return lives;
        }
	}
    public int StoredLives
    {
        set { storedLives = value; }
    }

	public double Timer  {
		get {
			return timer;
		}
	}
}

/// <summary>
/// Built from one JSON entry of a life or a life request. A request carries "requestUUID" and
/// "user", and a life carries "lifeUUID" and "sendingUser". "sentAt" must be present in both, since
/// the dictionary indexer throws for a missing key.
/// </summary>
public class LifeData
{
    public readonly LifeCommState type;
    public readonly string requestID;
    public readonly string sentDate;
	
    public readonly string userFacebookID;
	private string userName;
	
	public LifeData(LifeCommState type, Dictionary<string, object> dict)
	{
		this.type = type;
        if (dict.ContainsKey("requestUUID")) {
            requestID = Convert.ToString(dict["requestUUID"]);
            userFacebookID = Convert.ToString(dict["user"]);
        } else {
            requestID = Convert.ToString(dict["lifeUUID"]);
            userFacebookID = Convert.ToString(dict["sendingUser"]);
        }
		
        // Unknown senders get a placeholder name and a fetch of their user data. UserName can be
        // set later when the data arrives.
        if (UserManager.Instance.DictionaryOfUserData.ContainsKey(userFacebookID))
        {
            userName = UserManager.Instance.DictionaryOfUserData[userFacebookID].name;
        }
        else {
            Debug.Log("UNKNOWN - FOUND UNKNOWN USER");
            userName = "Unknown user";
            NetworkComm.Instance.GetUser("unknown", userFacebookID);
        }
        sentDate = Convert.ToString(dict["sentAt"]);
	}
	
	public string UserName
	{
		get { return userName; }
		set { userName = value; }
	}
}
