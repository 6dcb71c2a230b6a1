/*
 * Keeps one persistent game-wide object that loads bundled default tuning values, sets up Swrve
 * listeners, requests a level config from the network and then loads the Main scene. Awake keeps a
 * single instance and runs MyAwake, which registers listeners and creates the collections. Start
 * then reads the bundled defaults, builds the powerup, tooltip, product and progression objects,
 * requests the config, and initialises Swrve. NetworkComm callbacks send the config response to
 * PopulateConfig or ConfigFallback, and both paths reach LoadMain. The data classes at the bottom
 * store only a key fragment and read most values through GetSwrveValue on each access, which gives
 * bundled defaults until Swrve reports its first resource update and live Swrve values after that.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

using MiniJSON;

using Swrve;
using Swrve.Messaging;

public class GameManifest : MonoBehaviour {
	#region Variables
	/// <summary>
	/// Keys are "uid.attribute_name" from the bundled swrve_manifest, for example
	/// "general.start_coins", and values are the raw default strings. GetSwrveData fills it once,
	/// and the first entry for a repeated key is kept.
	/// </summary>
	Dictionary<string, string> dictionaryOfSwrveData;
	
	string swrveDeepLink;
	/// <summary>
	/// Loaded from PlayerPrefs in MyAwake and overwritten by SetUID. CompareAndSaveData uses it as
	/// the key into the "groups" object.
	/// </summary>
	string UID;
	
	/// <summary>
	/// Pairs a group weight with the group name. Only SetUID uses it.
	/// </summary>
	struct ProbabilityStruct {
		public readonly float probability;
		public readonly string UID;
		
		public ProbabilityStruct(float probability, string UID) {
			this.probability = probability;
			this.UID = UID;
		}
	}
	
	/// <summary>
	/// Set only by swrveInitializedEvent. While it is false, GetSwrveValue never queries the Swrve
	/// ResourceManager.
	/// </summary>
	bool swrveInitialized = false;
	public bool ShowingIAM {
		get { return showingIAM; }
	}
	bool showingIAM = false;
	
	// Game load
	bool inGame;
	
	// General data
	FileLocation manifestLocation = FileLocation.Server;
	/// <summary>
	/// ConfigFallback moves this from Server to Permanent to Bundle and never moves it back, so
	/// later failures start from where the last fallback stopped.
	/// </summary>
	FileLocation configLocation = FileLocation.Server;
	
	public GeneralData GeneralData {
		get { return general; }
	}
	GeneralData general;
	
	public GeneralCopy GeneralCopy {
		get { return copy; }
	}
	GeneralCopy copy;
	
	public ProgressionData ProgressionData {
		get { return progression; }
	}
	ProgressionData progression;
	
	Dictionary<PowerupType, PowerupData> dictionaryOfPowerups;
	
	Dictionary<TooltipType, TooltipData> dictionaryOfTooltips;
	
	public List<ProductData> ListOfProductData {
		get { return listOfProductData; }
	}
	List<ProductData> listOfProductData;
	
	public List<string> ListOfBubblePatterns {
		get { return listOfBubblePatterns; }
	}
	List<string> listOfBubblePatterns;
	
	// Refresh data
	int refreshTime = 3600; // 1 Hour
	
	// Constants
	public int coinVisitsUntilLike = 8;
	public int percentToShowSaved = 20;
	public int endGameBannerProbability = 20;
	#endregion
	
	#region Methods
	/// <summary>
	/// The dictionary is filled in Start, so this returns null before Start runs and for any type
	/// other than the four added in PopulatePowerups. Callers must handle null.
	/// </summary>
	public PowerupData GetPowerupData(PowerupType type) {
		if(dictionaryOfPowerups.ContainsKey(type)) {
			return dictionaryOfPowerups[type];
		} else {
			Debug.Log("NULL POWERUP DATA: " + type);
			return null;
		}
	}
	
	/// <summary>
	/// Like GetPowerupData, this returns null for types that were not populated, but it logs
	/// nothing.
	/// </summary>
	public TooltipData GetTooltipData(TooltipType type) {
		if(dictionaryOfTooltips.ContainsKey(type)) {
			return dictionaryOfTooltips[type];
		} else {
			return null;
		}
	}
	
	public string GetBubblePattern() {
		if(listOfBubblePatterns.Count > 0) {
			// Random.Range with int arguments excludes the upper bound, so every pattern can be
			// picked; with one pattern the range is (0, 1) and returns index 0.
			return listOfBubblePatterns[UnityEngine.Random.Range(0, listOfBubblePatterns.Count)];
		} else {
			// This happens until a config has been parsed, and also when ConfigFallback found no
			// config at any location.
			return string.Empty;
		}
	}
	#endregion
	
	#region MonoBehaviour Functions
	/// <summary>
	/// Runs only on the instance that survives Awake. It sets the listeners and the push event set
	/// before Start calls Init. The retrieval time is stored here so that OnApplicationPause
	/// measures the refresh interval from launch.
	/// </summary>
	void MyAwake() {
		HashSet<string> customEvents = new HashSet<string>();
		customEvents.Add("notification.permission");
		SwrveComponent.Instance.Config.PushNotificationEvents = customEvents;
		
		SwrveComponent.Instance.SDK.GlobalMessageListener = new CustomMessageListener();
		SwrveComponent.Instance.SDK.GlobalCustomButtonListener = new CustomButtonListener();
		SwrveComponent.Instance.SDK.PushNotificationListener = new CustomPushNotificationListener();
		// The handler removes itself, so only the first resource update sets swrveInitialized.
		SwrveComponent.Instance.SDK.ResourcesUpdatedCallback += swrveInitializedEvent;
		
		UID = PlayerPrefs.GetString("UID");
		
		dictionaryOfPowerups = new Dictionary<PowerupType, PowerupData>();
		dictionaryOfTooltips = new Dictionary<TooltipType, TooltipData>();
		listOfBubblePatterns = new List<string>();
		listOfProductData = new List<ProductData>();
		
		// These are static events, so OnDestroy must remove these handlers or the events keep a
		// reference to a destroyed component.
		NetworkComm.requestSuccessful += requestSuccessful;
		NetworkComm.requestFailed += requestFailed;
		
		PlayerPrefs.SetInt ("ManifestRetrieval", TimeSinceEpoch());
	}
	
	// Use this for initialization
	void Start () {
		// Runs before Swrve Init, so the defaults and data objects exist before any Swrve value
		// can be read and before the config response can arrive.
		GetAllData ();
		
		SwrveComponent.Instance.Config.AppStore = "google";
		SwrveComponent.Instance.Config.GCMSenderId = "YOUR_GCM_SENDER_ID";
		Debug.Log("SWRVE - LIVE DASH");
		SwrveComponent.Instance.Init(0, "YOUR_SWRVE_API_KEY");
	}
	
	void OnDestroy() {
		NetworkComm.requestSuccessful -= requestSuccessful;
		NetworkComm.requestFailed -= requestFailed;
	}
	
	/// <summary>
	/// Persists "SWRVE_INITIALIZED" as 1 and switches GetSwrveValue over to live Swrve values.
	/// </summary>
	void swrveInitializedEvent() {
		SwrveComponent.Instance.SDK.ResourcesUpdatedCallback -= swrveInitializedEvent;
		PlayerPrefs.SetInt("SWRVE_INITIALIZED", 1);
		swrveInitialized = true;
	}
	
	/// <summary>
	/// Only responses with the id "config" are handled. The "manifest" request sent from
	/// OnApplicationPause is ignored here.
	/// </summary>
	void requestSuccessful(string id, string json) {
		if(id == "config") {
			PopulateConfig(json);
		}
	}
	
	/// <summary>
	/// A failed "config" request starts the Server to Permanent to Bundle fallback chain.
	/// </summary>
	void requestFailed(string id, string error) {
		if(id == "config") {
			ConfigFallback();
		}
	}
	#endregion
	
	#region GameManifest Functions
	/// <summary>
	/// GetSwrveData must run first, because the config response that GetData triggers leads to
	/// LoadMain, and the game reads the data objects from there.
	/// </summary>
	void GetAllData() {
		GetSwrveData();
		GetData();
	}
	
	/// <summary>
	/// The inGame guard loads the Main scene at most once, even if several config paths each call
	/// this.
	/// </summary>
	void LoadMain() {
		if(!inGame) {
			inGame = true;
			Application.LoadLevel("Main");
		}
	}
	
	/// <summary>
	/// Builds cumulative weights from the group probabilities and picks the first total greater
	/// than a random value. For example, weights A 0.2, B 0.5 and C 0.3 sort to A, C, B and give
	/// totals 0.2, 0.5 and 1.0, so a roll of 0.35 selects C. If no total exceeds the roll, UID
	/// stays unchanged. A zero weight repeats the previous total, and the dictionary Add then
	/// throws.
	/// </summary>
	void SetUID(Dictionary<string, object> dict) {
		List<object> list = (List<object>)dict["probabilities"];
		List<ProbabilityStruct> probabilities = new List<ProbabilityStruct>();
		foreach(object item in list) {
			Dictionary<string, object> probabilityDictionary = (Dictionary<string, object>)item;
			probabilities.Add(new ProbabilityStruct(Convert.ToSingle(probabilityDictionary["probability"]), Convert.ToString(probabilityDictionary["group"])));
		}
		
		probabilities.Sort(SortProbability);
		
		float weight = 0f;
		Dictionary<float, string> runningTotals = new Dictionary<float, string>();
		foreach(ProbabilityStruct struc in probabilities) {
			weight += struc.probability;
			runningTotals.Add(weight, struc.UID);
		}
		
		// The float form of Random.Range includes both ends, so the roll lies in 0.01 to 1.
		float rnd = UnityEngine.Random.Range(0.01f, 1f);
		foreach(KeyValuePair<float, string> keyValue in runningTotals) {
			if (rnd < keyValue.Key) {
				UID = keyValue.Value;
				PlayerPrefs.SetString("UID", UID);
				break;
			}
		}
	}
	
	/// <summary>
	/// Sorts ascending by probability. Equal weights return 0, and List.Sort does not keep a fixed
	/// order for them.
	/// </summary>
	int SortProbability(ProbabilityStruct x, ProbabilityStruct y) {
        if (x.probability < y.probability) {
			return -1;
		}

		if (x.probability > y.probability) {
			return 1;
		}

		return 0;
    }
	
	/// <summary>
	/// Keeps whichever manifest has the higher "version" under groups[UID]. If nothing is saved,
	/// the incoming manifest is saved and returned. For example, saved 3 and incoming 4 saves and
	/// returns the incoming manifest, while saved 4 and incoming 4 replaces dict with the saved
	/// copy. A missing UID group in either manifest throws KeyNotFoundException.
	/// </summary>
	Dictionary<string, object> CompareAndSaveData(ref Dictionary<string, object> dict) {
		// Check to see if the file is newer than what we previously had
		string data = FileStorage.GetText(FileLocation.Permanent, "manifest", string.Empty);
		if(string.IsNullOrEmpty(data)) {
			FileStorage.Save("manifest", true, FileType.Text, Json.Serialize(dict));
		} else {
			Dictionary<string, object> savedDict = (Dictionary<string, object>)Json.Deserialize(data);
			Dictionary<string, object> groups = (Dictionary<string, object>)savedDict["groups"];
			Dictionary<string, object> group = (Dictionary<string, object>)groups[UID];
			int savedVersion = Convert.ToInt32(group["version"]);
			
			groups = (Dictionary<string, object>)dict["groups"];
			group = (Dictionary<string, object>)groups[UID];
			int newVersion = Convert.ToInt32(group["version"]);
			
			if(savedVersion < newVersion) {
				FileStorage.Save("manifest", true, FileType.Text, Json.Serialize(dict));
			} else {
				dict = savedDict;
			}
		}
		
		return dict;
	}
	
	/// <summary>
	/// Each config that is parsed appends its "level" string, so GetBubblePattern chooses among all
	/// patterns collected so far. It then loads Main.
	/// </summary>
	void PopulateConfig(string json) {
		Dictionary<string, object> dict = (Dictionary<string, object>)Json.Deserialize(json);
		string pattern = Convert.ToString(dict["level"]);
		
		listOfBubblePatterns.Add(pattern);
		Debug.Log("MORGAN - CONFIG SUCCESS");
		LoadMain();
	}
	
	/// <summary>
	/// Each index maps to a name and a type. The name becomes the prefix of the Swrve attribute, so
	/// "bomb" reads "boosts.bomb_coins". A second call would throw on Dictionary.Add because the
	/// keys already exist.
	/// </summary>
	void PopulatePowerups() {
		for(int i = 0; i < 4; ++i) {
			string name = string.Empty;
			PowerupType type = PowerupType.NONE;
			if(i == 0) { 
				name = "bomb";
				type = PowerupType.Bomb;
			}
			
			if(i == 1) { 
				name = "freeze";
				type = PowerupType.Freeze;
			}
			
			if(i == 2) { 
				name = "shield";
				type = PowerupType.Shield;
			}
			
			if(i == 3) { 
				name = "rainbow";
				type = PowerupType.Rainbow;
			}
			
			PowerupData data = new PowerupData(name);
			dictionaryOfPowerups.Add(type, data);
		}
	}
	
	/// <summary>
	/// Same pattern for ten tooltip types. The name, not the enum, forms the key, so
	/// TooltipType.Wall reads attributes prefixed "walls".
	/// </summary>
	void PopulateTooltips() {
		for(int i = 0; i < 10; ++i) {
			string name = string.Empty;
			TooltipType type = TooltipType.NONE;
			if(i == 0) { 
				name = "bomb";
				type = TooltipType.Bomb;
			}
			
			if(i == 1) { 
				name = "freeze";
				type = TooltipType.Freeze;
			}
			
			if(i == 2) { 
				name = "shield";
				type = TooltipType.Shield;
			}
			
			if(i == 3) { 
				name = "rainbow";
				type = TooltipType.Rainbow;
			}
			
			if(i == 4) { 
				name = "xp";
				type = TooltipType.XP;
			}
			
			if(i == 5) { 
				name = "speed";
				type = TooltipType.Speed;
			}
			
			if(i == 6) { 
				name = "swap";
				type = TooltipType.Swap;
			}
			
			if(i == 7) { 
				name = "coins";
				type = TooltipType.Coins;
			}
			
			if(i == 8) { 
				name = "walls";
				type = TooltipType.Wall;
			}
			
			if(i == 9) { 
				name = "lives";
				type = TooltipType.Lives;
			}
			
			TooltipData data = new TooltipData(name);
			dictionaryOfTooltips.Add(type, data);
		}
	}
	
	/// <summary>
	/// Indexes 1 to 6 give six products, read as "bubblepackfree1_..." through
	/// "bubblepackfree6_...".
	/// </summary>
	void PopulateProducts() {
		for(int i = 1; i < 7; ++i) {
			ProductData data = new ProductData(i);
			listOfProductData.Add(data);
		}
	}
	
	/// <summary>
	/// Each call advances the location one step and then reads it. If the text is empty, the method
	/// calls itself until it reaches Bundle. For example, a server failure tries Permanent, and if
	/// that is empty it tries Bundle. If Bundle is also empty, Main loads with no bubble pattern.
	/// When the location is already Bundle, the switch leaves it there.
	/// </summary>
	void ConfigFallback() {
		Debug.Log("INIT - CONFIG FALLBACK");
		switch(configLocation) {
		case FileLocation.Server:
			configLocation = FileLocation.Permanent;
			break;
		case FileLocation.Permanent:
			configLocation = FileLocation.Bundle;
			break;
		}
		
		string data = FileStorage.GetText(configLocation, "config", string.Empty);
		if(string.IsNullOrEmpty(data)) {
			if(configLocation != FileLocation.Bundle) {
				ConfigFallback();
			} else {
				Debug.Log("MORGAN - CONFIG FALLBACK");
				Debug.LogError("ERROR: No config file found at any location. Proceeding without tutorial.");
				LoadMain();
			}
		} else {
			Debug.Log("Config fallback");
			PopulateConfig(data);
		}
	}
	
	void GetData() {
		Debug.Log("INIT - GETTING CONFIG");
		NetworkComm.Instance.GetConfig("config");
	}
	
	/// <summary>
	/// Whole seconds since the Unix epoch in UTC. The cast drops any fractional second.
	/// </summary>
	int TimeSinceEpoch() {
		DateTime Time1970 = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		TimeSpan timespan = DateTime.UtcNow - Time1970;
		int totalsec = (int)timespan.TotalSeconds;
		return totalsec;
	}
	
	/// <summary>
	/// On resume, refetches the manifest if at least refreshTime seconds have passed. For example,
	/// a stored time of 1000 and a current time of 4700 give 3700, which is at least 3600, so the
	/// request is sent and the timestamp is reset.
	/// </summary>
	void OnApplicationPause(bool paused) {
		if(!paused) {
			int oldTime = PlayerPrefs.GetInt("ManifestRetrieval");
			int newTime = TimeSinceEpoch();
			int refreshDif = newTime - oldTime;
			if(refreshDif >= refreshTime) {
				NetworkComm.Instance.GetGameManifest("manifest");
				PlayerPrefs.SetInt("ManifestRetrieval", TimeSinceEpoch());
			}
		}
	}
	
	/// <summary>
	/// Expects the bundled file to be a JSON array of objects with "uid", "attribute_name" and
	/// "default_value". Afterwards it creates the data objects whose getters read these defaults.
	/// </summary>
	void GetSwrveData() {
		dictionaryOfSwrveData = new Dictionary<string, string>();
		
		string data = FileStorage.GetText(FileLocation.Bundle, "swrve_manifest", string.Empty);
        List<object> list = (List<object>)Json.Deserialize(data);
        foreach(object item in list) {
			Dictionary<string, object> dict = (Dictionary<string, object>)item;
			string uuid = Convert.ToString(dict["uid"]) + "." + Convert.ToString(dict["attribute_name"]);
			if(!dictionaryOfSwrveData.ContainsKey(uuid)) {
				dictionaryOfSwrveData.Add(uuid, Convert.ToString(dict["default_value"]));
			}
		}
		
		PopulatePowerups();
		PopulateTooltips();
		PopulateProducts();
		progression = new ProgressionData();
	}
	
	/// <summary>
	/// Converts the stored default string to T. A missing key logs an error and falls back to
	/// default(T), which is 0, false or null. Once Swrve is initialised, that default is passed to
	/// the ResourceManager as its fallback value.
	/// </summary>
	public T GetSwrveValue<T>(string uuid, string attributeName) {
		string dataKey = uuid + "." + attributeName;
		
		T defaultValue;
		defaultValue = default(T);
		if(dictionaryOfSwrveData.ContainsKey(dataKey)) {
			// Parsed with the invariant culture, so a float default such as "0.5" reads the same
			// whatever the device's decimal separator.
			defaultValue = (T)Convert.ChangeType(dictionaryOfSwrveData[dataKey], typeof(T), CultureInfo.InvariantCulture);
		} else {
			Debug.LogError("ERROR: Key not found in default swrve data: " + dataKey);
		}
		
		if(swrveInitialized) {
			return SwrveComponent.Instance.SDK.ResourceManager.GetResourceAttribute<T>(uuid, attributeName, defaultValue);
		} else {
			return defaultValue;
		}
	}
	#endregion
	
	#region Singleton Definition
	/// <summary>
	/// Reading Instance when no instance exists creates a new GameObject, and AddComponent runs
	/// Awake and MyAwake on it immediately.
	/// </summary>
	static GameManifest instance = null;
	private GameManifest() { }
	public static GameManifest Instance {
		get {
			if(instance == null) {
				GameObject gameObject = new GameObject("GameManifest");
				instance = gameObject.AddComponent<GameManifest>();
			}
			
			return instance;
		}
	}
	
	/// <summary>
	/// A second copy is destroyed before MyAwake runs, so only one instance subscribes to events
	/// and registers Swrve listeners.
	/// </summary>
	void Awake () {
		if(instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		
		if(instance == null) {
			instance = GetComponent<GameManifest>();
		}
		
		DontDestroyOnLoad(this);
		MyAwake();
	}
	#endregion
}

/// <summary>
/// Blocks game input while a Swrve in-app message is shown, makes its background transparent,
/// pauses the game if it is in the Game state, and unblocks input on dismiss.
/// </summary>
class CustomMessageListener : ISwrveMessageListener {
	public void OnShow(SwrveMessageFormat format) {
		Main.BlockInput = true;
		format.Message.BackgroundAlpha = 0.0f;
	}
	
	public void OnShowing(SwrveMessageFormat format) {
		if(Main.Instance != null && Main.Instance.state == AppState.Game) {
			Main.Instance.Pause(false);
		}
	}
	
	public void OnDismiss(SwrveMessageFormat format) {
		Main.BlockInput = false;
	}
}

/// <summary>
/// Passes the custom button's action string straight to Main.DeepLink.
/// </summary>
class CustomButtonListener : ISwrveCustomButtonListener {
	public void OnAction(string customAction) {
		Main.Instance.DeepLink(customAction);
	}
}

/// <summary>
/// Both push callbacks look for a top-level "deeplink" key and pass its value to Main.DeepLink.
/// Other keys are ignored.
/// </summary>
public class CustomPushNotificationListener : ISwrvePushNotificationListener {
	public void OnNotificationReceived(Dictionary<string, object> notificationJson) {
		Debug.Log("--- Hello world --- " + Json.Serialize(notificationJson));
		ParseJson(notificationJson);
	}
	
	public void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson) {
		Debug.Log("*** Hello world *** " + Json.Serialize(notificationJson));
		ParseJson(notificationJson);
	}
	
	void ParseJson(Dictionary<string, object> dict) {
		foreach(KeyValuePair<string, object> item in dict) {
			if(item.Key == "deeplink") {
				Main.Instance.DeepLink(Convert.ToString(item.Value));
			}
		}
	}
}

/// <summary>
/// Reads the "general_text" object. A missing key throws KeyNotFoundException.
/// </summary>
public struct GeneralCopy {
	public readonly string maxPowerupsTitle;
	public readonly string maxPowerupsBody;
	
	public GeneralCopy(Dictionary<string, object> dict) {		
		Dictionary<string, object> general_text = (Dictionary<string, object>)dict["general_text"];
		maxPowerupsTitle = Convert.ToString(general_text["max_powerups_title"]);
		maxPowerupsBody = Convert.ToString(general_text["max_powerups_body"]);
	}
}

/// <summary>
/// Only showAds is stored, and it is set from the "start_coins" entry of the given dictionary.
/// Every other member is read through GetSwrveValue under the "general" uid on each access.
/// </summary>
public struct GeneralData {
	public bool showAds;
	
	/* Swrve */
	public int startingCoins {
		get { return GameManifest.Instance.GetSwrveValue<int>("general", "start_coins"); }
	}
	
	public int startingLives {
		get { return GameManifest.Instance.GetSwrveValue<int>("general", "start_lives"); }
	}
	
	public int maxLives {
		get { return GameManifest.Instance.GetSwrveValue<int>("general", "max_lives"); }
	}
	
	public int livesCost {
		get { return GameManifest.Instance.GetSwrveValue<int>("general", "lives_cost"); }
	}
	
	public int livesRefresh {
		get { return GameManifest.Instance.GetSwrveValue<int>("general", "lives_refresh"); }
	}
	
	public int coinsEarnedMax {
		get { return GameManifest.Instance.GetSwrveValue<int>("general", "coins_earned_max"); }
	}
	
	public int coinsEarnedScale {
		get { return GameManifest.Instance.GetSwrveValue<int>("general", "coins_earned_scale"); }
	}
	
	public int secondChancePrice {
		get { return GameManifest.Instance.GetSwrveValue<int>("general", "second_chance_price"); }
	}
	
	public int xpMaxBase {
		get { return GameManifest.Instance.GetSwrveValue<int>("general", "xp_max_base"); }
	}
	
	public int xpMaxMultiplier {
		get { return GameManifest.Instance.GetSwrveValue<int>("general", "xp_max_multiplier"); }
	}
	
	public int bubblesToDecreaseDrop {
		get { return GameManifest.Instance.GetSwrveValue<int>("general", "bubbles_to_decrease_drop"); }
	}
	
	public float initialDropTime {
		get { return GameManifest.Instance.GetSwrveValue<float>("general", "initial_drop_time"); }
	}
	
	public bool tempUnlockAllPowerups {
		get { return GameManifest.Instance.GetSwrveValue<bool>("general", "temp_unlock_all_powerups"); }
	}
	
	public bool dropTimeContinuousDecrease {
		get { return GameManifest.Instance.GetSwrveValue<bool>("general", "drop_time_continuous_decrease"); }
	}
	
	/* Dictionary */
	public GeneralData(Dictionary<string, object> dict) {
		showAds = Convert.ToBoolean(dict["start_coins"]);
	}
}

/// <summary>
/// Holds only the name from PopulatePowerups. Each property reads "boosts" plus that name and a
/// suffix on each access, for example "bomb_unlock_level".
/// </summary>
public class PowerupData {
	string swrveName;
	
	/* Swrve */
	public int coins {
		get { return GameManifest.Instance.GetSwrveValue<int>("boosts", swrveName + "_coins"); }
	}
	
	public int maxUses {
		get { return GameManifest.Instance.GetSwrveValue<int>("boosts", swrveName + "_max_usage"); }
	}
	
	public int buyUses {
		get { return GameManifest.Instance.GetSwrveValue<int>("boosts", swrveName + "_per_purchase"); }
	}
	
	public int unlockUses {
		get { return GameManifest.Instance.GetSwrveValue<int>("boosts", swrveName + "_free"); }
	}
	
	public int unlockCoins {
		get { return GameManifest.Instance.GetSwrveValue<int>("boosts", swrveName + "_unlock_price"); }
	}
	
	public int unlockLevel {
		get { return GameManifest.Instance.GetSwrveValue<int>("boosts", swrveName + "_unlock_level"); }
	}
	
	public string name {
		get { return GameManifest.Instance.GetSwrveValue<string>("boosts", swrveName + "_name"); }
	}

	public string buyDescription {
		get { return GameManifest.Instance.GetSwrveValue<string>("boosts", swrveName + "_tooltip"); }
	}
	
	/* Constructor */
	public PowerupData(string name) {
		this.swrveName = name;
	}
}

/// <summary>
/// The index from PopulateProducts selects the attribute set, so index 3 reads
/// "coins.bubblepackfree3_coins".
/// </summary>
public class ProductData {
	int index;
	
	/* Swrve */
	public int coins {
		get { return GameManifest.Instance.GetSwrveValue<int>("coins", "bubblepackfree" + index + "_coins"); }
	}
	
	public string id {
		get { return GameManifest.Instance.GetSwrveValue<string>("coins", "bubblepackfree" + index + "_productid"); }
	}
	
	public bool bestValue {
		get { return GameManifest.Instance.GetSwrveValue<bool>("coins", "bubblepackfree" + index + "_bestvalue"); }
	}
	
	public bool mostPopular {
		get { return GameManifest.Instance.GetSwrveValue<bool>("coins", "bubblepackfree" + index + "_mostpopular"); }
	}
	
	public bool sale {
		get { return GameManifest.Instance.GetSwrveValue<bool>("coins", "bubblepackfree" + index + "_sale"); }
	}
	
	/* Constructor */
	public ProductData(int index) {
		this.index = index;
	}
}

/// <summary>
/// Reads background settings from the "background" uid on each access.
/// </summary>
public class ProgressionData {
	/* Structs */
	List<Color> colours;
	
	/* Swrve */
	public List<Color> LST_BackgroundColours {
		get { return GetColours (); }
	}
	
	public int ScoreIncrement {
		get { return GameManifest.Instance.GetSwrveValue<int>("background", "score_increment"); }
	}
	
	public float IncrementMultiplier {
		get { return GameManifest.Instance.GetSwrveValue<float>("background", "increment_multiplier"); }
	}
	
	/* GameManifest Methods */
	List<Color> GetColours() {
		// Clears and refills the same list, so a list returned earlier changes on the next call.
		// The JSON is an array of [r, g, b] values in 0 to 255. For example, [255, 128, 0] becomes
		// Color(1, 0.502, 0) with alpha 1.
		colours.Clear ();
		string data = GameManifest.Instance.GetSwrveValue<string>("background", "colours");
		object obj = Json.Deserialize(data);
		List<object> list = (List<object>)obj;
		foreach(object item in list) {
			List<object> coloursList = (List<object>)item;
			colours.Add(new Color((Convert.ToSingle(coloursList[0]) / 255.0f), (Convert.ToSingle(coloursList[1]) / 255.0f), (Convert.ToSingle(coloursList[2]) / 255.0f)));
		}
		
		return colours;
	}
	
	/* Constructor */
	public ProgressionData () {
		colours = new List<Color>();
	}
}

/// <summary>
/// Holds only the name from PopulateTooltips. Each property reads "tooltips" plus that name and a
/// suffix. Priority is fixed at 1 for names containing "shield" and is not read from Swrve.
/// </summary>
public class TooltipData {
	string swrveName;
	
	/* Swrve */
	public int priority {
		get { return swrveName.Contains("shield") ? 1 : GameManifest.Instance.GetSwrveValue<int>("tooltips", swrveName + "_priority"); }
	}
	
	public int session {
		get { return GameManifest.Instance.GetSwrveValue<int>("tooltips", swrveName + "_session"); }
	}
	
	public bool startOfPlay {
		get { return GameManifest.Instance.GetSwrveValue<bool>("tooltips", swrveName + "_start_of_play"); }
	}
	
	public string title {
		get { return GameManifest.Instance.GetSwrveValue<string>("tooltips", swrveName + "_title"); }
	}

	public string description {
		get { return GameManifest.Instance.GetSwrveValue<string>("tooltips", swrveName + "_description"); }
	}
	
	/* Constructor */
	public TooltipData(string name) {
		this.swrveName = name;
	}
}
