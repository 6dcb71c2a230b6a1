/*
 * Runs a bubble-shooter round and the app around it: an AppState state machine, tap routing, dock
 * bubbles, row drops, scoring, XP, persistence and social or offer hooks. Awake and Start restore
 * settings, then either start the tutorial game or open the main menu. A round runs NewGame →
 * StartGameCR → LaunchGame, and each shot then settles through FireDelay → BubbleHit → AfterHit →
 * RefreshAllBubbles. Update drives the drop timer, freeze countdown, FPS estimate and background
 * fade each frame. Nearly every method reads or writes the shared state, the three dock bubbles,
 * the loader count and the static Instance, so call order matters throughout.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

using MiniJSON;

/// <summary>
/// Singleton MonoBehaviour: Awake assigns Instance to itself, so other scripts call back through
/// Main.Instance and only the most recently awakened copy is reachable.
/// </summary>
public class Main : MonoBehaviour {
    public GameObject managerParent;
    public GameObject bubbleParent;
    public GameObject GO_CameraAlignment;
    /// <summary>
    /// List order is meaningful: ArrangePowerups re-sorts it by unlock level at every new game
    /// while keeping the original screen slots, and LaunchGame staggers the tabs' scale-in in list
    /// order.
    /// </summary>
    public List<PowerupTabScript> powerupTabs;

    #region Static Variables
    public static Main Instance;
    #endregion

    #region Private Variables
    /// <summary>
    /// Orthographic size captured the first time StartGameCamera runs; zero means it has not been
    /// captured yet, and EndGameCamera only restores it when it is non-zero.
    /// </summary>
    private float normalCameraSize;
    private GameOverDirection currentGODirection;
    /// <summary>
    /// Depth halfway between the bottom of the game header and the aim dot, computed in
    /// StartGameCamera; ShowLabel always places labels at this depth.
    /// </summary>
    private float midGamePoint;
    [HideInInspector]
    public int loadCount;
    #endregion

    #region Public Variables
    /// <summary>
    /// Starts as Banner only until Start switches it to Prime.
    /// </summary>
    public AppState state = AppState.Banner;
    public GameObject primedParent;
    public GameObject nextParent;
    public Vector3 SPAWN = new Vector3(0.0f, -20.0f, -38.0f);
    public GameObject GO_ProgressionGraphic;
    public float maxFireSpeed = 100.0f;
    /// <summary>
    /// SetupGame overwrites this inspector value with 120 at startup.
    /// </summary>
    public int bubbleMultiplier = 100;
    public MaterialTexture MT_GameBottom, MT_FrameLeft, MT_FrameRight;
    public float xpStep = 0.25f;
    public int coinsEarned, xpEarned;
    public int coinsToAward = 0;
    public float MidGamePoint {
        get {
            return midGamePoint;
        }
    }
    /// <summary>
    /// Item name → amount collected from an "exclusive" deep link; the first amount seen for an
    /// item wins, and ExclusiveOfferRewards grants every entry.
    /// </summary>
    private Dictionary<string, int> deepLinkRewards;

    /// <summary>
    /// Persisted under PLAYS and bumped once at the end of every GameOverCR.
    /// </summary>
    private int numberOfPlays;
    private int playsSinceBanner;
    /// <summary>
    /// Counts launches and resumes while the player has not rated; stops counting once HAS_REVIEWED
    /// is set.
    /// </summary>
    private int reviewLaunches;
    /// <summary>
    /// User id → Unix time in seconds (UTC) after which a life may be sent to that user again;
    /// persisted as JSON under LifeSendEligble.
    /// </summary>
    private Dictionary<string, object> dictOfSendLocks;

    #region Facebook Text
    private string facebookShareMsg = "I just scored $ points popping bubbles in Bubble Shot! Can you beat me?! Check it out ";
    private string facebookBragMsg = "I just scored $ points popping bubbles in Bubble Shot! Can you beat me?! Check it out ";
    private string noScoreBrag = "I downloaded Bubble Shot! Get it now to join me popping some bubbles! Check it out ";
    private string facebookInviteText = "I just scored $ in Bubble Shot! See if you can beat my score. ";
    #endregion

    #region Twitter Text
    private string twitterMsg = "I just scored $ in Bubble Shot! by @SampleStudio, see if you can beat me! Check it out ";
    private string twitterHash = " #app #iphone #games";
    private string bitlyLink = string.Empty;
    #endregion

    #region Email Text
    private string emailTitle = "Try and beat me in Bubble Shot!";
    private string emailBody = "I just scored $ points popping bubbles in Bubble Shot! Can you beat me?! Check it out ";
    #endregion

    #region SMS Text
    private string smsBody = "I just scored $ points popping bubbles in Bubble Shot! Can you beat me?! Check it out ";
    #endregion

    /// <summary>
    /// Becomes true only when ReadyGoDelay finishes; ShowGame refuses to run while it is true and
    /// SpawnBubble only readies the ball once it is set.
    /// </summary>
    public bool gameStarted = false;
    private bool hasReviewed;
    private bool launchReport = false;
    private bool runLoginLogic = false;
    /// <summary>
    /// Cleared on entering the main menu and at round setup, set by FinalScreens.
    /// </summary>
    private bool finalScreenShown;
    /// <summary>
    /// True when no bubble pattern exists, when the persisted flag is set, or when a high score
    /// already exists; GameOver sets and persists it.
    /// </summary>
    private bool tutorialCompleted = false;
    private Tutorial tutorialPanel;
    public GameObject fadePanel; // Panel that can be used to block user input
    public GameObject group_Game;
    public GameObject group_GetReady; // Group of objects that animate when game starts. i.e. "Ready GO"
    public GameObject freezeBg; // Used when freeze powerup is activated

    private Mesh planeMesh;
    /// <summary>
    /// Loads the quad mesh from Resources once and caches it; if the load yields null the cache
    /// stays empty and the next call tries again.
    /// </summary>
    public Mesh GetQuad()
    {
        if ( planeMesh == null )
        {
            planeMesh = (Mesh)Resources.Load( "Custom/quad") ;
        }
        return planeMesh;
    }

    /// <summary>
    /// Captured in Awake; every FadeHeight offset applied by SetFadePanel is measured from this
    /// point.
    /// </summary>
    private Vector3 fadePanelOrigin;
    public AppState previousState;
    public int totalGamesPlayed;
    public LabelScript[] labels;
    public GameObject glass; // Barrier glass, appears when user is close to losing
    public GameObject shine; // Dot used to show slight aiming
    /// <summary>
    /// World point the fire arrow looks at while the finger is held; reset to (0, 0, 20) on each
    /// spawn.
    /// </summary>
    private Vector3 arrowTarget; // Used to detect angle to shine next to
    public GameObject fireArrow; // Arrow for bubble
    public GameObject explosionPrefab; // Prefab to attach bubble scores to
    public GameObject bombExplosion; // Non-scaled for bomb powerup
    public GameObject bubblePrefab;
    public GameObject droppingBubblePrefab;
    /// <summary>
    /// Remembers the colour the active bubble had before a Bomb or Rainbow was loaded, so choosing
    /// NONE can restore it.
    /// </summary>
    private BubbleType previousActiveBubbleType; // Used to swap bubble
    private BubbleScript cloneActiveBubble;
    private BubbleScript activeBubble;
    /// <summary>
    /// Seconds of freeze left; Freezy(true) sets it to 10 and Update counts it down.
    /// </summary>
    public float freezeTime; // Count down during freeze powerup
    public bool music, sound, notifications;
    private Renderer scoreRenderer;
    public AudioSource[] audioSources; // Contains all audio sources, only used when they are playing noises

    /// <summary>
    /// Score threshold of the previous background progression; 0 after NewGame.
    /// </summary>
    private int previousProgressionLimit;
    /// <summary>
    /// Score at which the next background progression happens; 0 means unset, and the next
    /// IncrementScore seeds it from ProgressionData.ScoreIncrement.
    /// </summary>
    private int currentProgressionLimit;

    /// <summary>
    /// timeleft starts at zero, so the very first Update closes an interval of one frame.
    /// </summary>
    private float updateInterval = 5.0f; // Update the estimated fps value every five seconds
    private float accum = 0;
    private int frames = 0;
    private float timeleft;
    private float averageFps;
    private int numberFps;

    /// <summary>
    /// Whether the second-chance screen has already been offered this round: the first time a
    /// bubble settles on the death row it is offered, later times end the game.
    /// </summary>
    private bool offeredRetry;
    /// <summary>
    /// Set from round setup until LaunchGame so points from building the board are not counted.
    /// </summary>
    private bool blockScore;
    public GameObject barrier;
    public RaycastReflection dotReflection;
    public GameObject leftWall; // Collider - can't remember why..
    public GameObject rightWall;// Collider - can't remember why..
    public ConfettiEmitter confettiEmitter; // Spawns confetti sprite in camera space using the mesh data
    public GameObject GO_Background;
    public Material menuMaterial, gameMaterial;
    /// <summary>
    /// Built in SetUpGame, one entry per grid row, 4.6 units apart.
    /// </summary>
    public float[] YPOS; // Values for the Y plane of the rows
    /// <summary>
    /// Second index 0 holds columns starting at GRID_HORIZ, index 1 columns starting at -18.7, for
    /// the two row offsets.
    /// </summary>
    public float[,] XPOS; // x values of the X plane of a row when its shifted to the left or right
    private float fingerX; // x position of a tap - not used currently
    public bool ballReady;
    public int ballsShot;
    public int newLines = 0;
    public bool isSetUp;
    public bool gameover;
    public bool isActiveHit;
    /// <summary>
    /// True from the moment a clone is fired until BubbleDock has rebuilt the dock; Update defers
    /// row drops while it is set.
    /// </summary>
    public bool ballFiring;
    /// <summary>
    /// Raised by NewLine while rows shift; FireDelay waits for it to clear before firing.
    /// </summary>
    public bool blockFire;
    /// <summary>
    /// Fixed pool of 40 falling-bubble objects created once in SetUpGame.
    /// </summary>
    private DroppingBubbleScript[] droppingBubbles;
    public bool quiver;
    public const int FACEBOOK_NONE = 0;
    public const int FACEBOOK_SHARE = 1;
    public const int FACEBOOK_BRAG = 2;
    public double FBresetTime;
    public string FBtourneyHash;
    public bool newFBTourney;
    public bool hasDoneScoreCount;
    public int amountOfClearScreens;
    public int totalGemsClearedInLevel;
    public int hasClearedGems;
    public int totelEliminationEvents;
    public bool magicButton;
    public int bubblescore;
    /// <summary>
    /// Seconds allowed between shots to keep a speed-bonus streak; SetupGame sets it to 1.2.
    /// </summary>
    public double speedShot;
    /// <summary>
    /// TimeNow value at the last shot; Update pushes it forward while paused or during Ready-Go so
    /// that time does not break the streak.
    /// </summary>
    public double ballFireTime;
    public int speedBonus;
    /// <summary>
    /// Lower bound in seconds for dropDelay; SetupGame sets it to 1.
    /// </summary>
    private float dropCap; // Limit the drop frequency 
    public int combo = 0;
    public int maxCombo = 0;
    /// <summary>
    /// Preview bubble in nextParent; its type becomes the active type on the next dock refill.
    /// </summary>
    private BubbleScript nextBubble;
    /// <summary>
    /// Bubble parked at primedParent's origin; BubbleDock shows it briefly with the next type
    /// during the refill.
    /// </summary>
    private BubbleScript primeBubble;
    private BubbleType nextBubbleType;
    private BubbleType primeBubbleType;
    public float gameTime = 0.0f;
    public int oldLevel;
    public int currentLevel;
    public int xpPercent;
    public bool warning;
    /// <summary>
    /// Seconds between row drops, recomputed each Game frame from gems cleared and clamped to
    /// dropCap.
    /// </summary>
    public float dropDelay;
    /// <summary>
    /// Countdown to the next NewLine; NewLine resets it to dropDelay.
    /// </summary>
    public float dropTime;
    private bool visitedPowerup = false;
    public bool freeze;
    /// <summary>
    /// Set when the drop timer expires during a shot or after game over; AfterHit performs the
    /// deferred drop.
    /// </summary>
    public bool waitingToDrop;
    public string xcodeMsg;
    public GameObject XPBarObj;
    /// <summary>
    /// True during the Ready-Go intro; the drop timer and game clock stand still and ballFireTime
    /// is pushed forward.
    /// </summary>
    public bool isReadyGo = false;
    public Vector3 pointAtWall;
    /// <summary>
    /// Mirrors fade-panel visibility; Update hides the panel whenever this is set during Game.
    /// </summary>
    public bool fadeEnabled;
    public int facebookType;
    public bool hasAskedForRank;
    /// <summary>
    /// Reset to 1 by NewGame and applied to every IncrementScore amount.
    /// </summary>
    public int scoreMultiplier;
    public bool isOptionsShown;
    public bool isShareShown;
    public int brickTrigger;
    public int xpTrigger;
    public int brickMax;
    public int xpMax;
    public bool hasLevelledUp = false;
    public bool hasUsedSecondChance = false;
    public int secondChanceCost = 1000;
    public bool isFacebookMenuShowing;
    public bool isAdShown = false;
    public GameObject firework;
    public bool isPro;
    public bool disableInterstitial;
    public TimeSpan FBCountdownTime;
    /// <summary>
    /// Guards against repeated Play or Retry taps between PlayCR starting and the next NewGame
    /// resetting it.
    /// </summary>
    private bool goingToGame = false;
    public RaycastHit activeHit;
    public float levelTimeElapsed = 0.0f;
    public float bottomFBButton = -2.164786f;
    public float FBButtonHeight = 1.05f;
    public int maxLevel = 60;
    public int lifeGiftAmount = 1;
    public float targetColliderSize = 0.462f;
    private string appID = "YOUR_FACEBOOK_APP_ID";

    public AnimationClip AnimClip_BringIn_Right;
    public AnimationClip AnimClip_BringIn_Left;
    public AnimationClip AnimClip_Dismiss_Right;
    public AnimationClip AnimClip_Dismiss_Left;
    public AudioClip NewGridClear;
    public AudioClip AC_Pop;
    public AudioClip gridClear;
    public AudioClip wallHit;
    public AudioClip powerupNoise;
    public AudioClip dropNoise;
    public AudioClip buttonNoise;
    public AudioClip levelCompleteNoise;
    public AudioClip levelFailedNoise;
    public AudioClip gemBurstNoise;
    public AudioClip euphoriaClearNoise;
    public AudioClip spree;
    public AudioClip newlineNoise;
    public AudioClip coinNoise;
    public AudioClip timeOverVoice;
    public AudioClip newHighScoreVoice;
    public AudioClip sweet;
    public AudioClip rankupVoice;
    public AudioClip unlockVoice;
    public AudioClip kerching;
    public AudioClip AC_Chime;
    public AudioClip AC_Whoosh;
    public AudioClip AC_Fanfare1;
    public AudioClip AC_Fanfare2;
    public AudioClip AC_Fanfare3;
    public AudioClip AC_Fanfare4;
    public AudioClip AC_Logo;
    public AudioClip AC_Swap;
    public AudioClip AC_Pause;
    public AudioClip AC_Harp;
    public AudioClip AC_TickClock;

    public TextAsset GameItemMeshFile;
    public Material GameItemAtlasMaterial;
    public Texture2D GameItemTextureAtlas;
    public Mesh[] GameItemMeshArray;
    public TextAsset PopupMeshFile;
    public Material PopupAtlasMaterial;
    public Texture2D PopupTextureAtlas;
    public Mesh[] PopupMeshes;
    /// <summary>
    /// Atlas region per file name; AddTextureCoord keeps the first value registered for a name.
    /// </summary>
    private Dictionary<string, Vector4> textureCoordDict;

    public Vector3 activeBubbleHit; // Used to record BubbleScore location
    public bool isLoading = false;
    public bool hasShownPupPopup = false;
    public bool hasStoreProducts;
    public bool autoSwitchToBuy = false;
    public bool scoreNeedsUpload = false;
    public float tapTime;
    public Material[] powerupSmall;
    public Material[] powerupDrop;
    public bool hasNetwork;

    // Popup
    public string popupOutUrl;
    public bool showPopup;
    public bool twoButtons;
    public string popupTitle;
    public string popupWords;
    public bool fullAdReady;
    /// <summary>
    /// Number of outstanding ShowLoader calls; HideLoader only hides the fade panel when it falls
    /// back to zero.
    /// </summary>
    public int loader = 0;
    public DoFacebook fbState;
    public float taptime;
    public float lastTap;
    public bool isPlayingCountdown;
    public double zeroLives;
    public System.DateTime epoch;
    public bool isReadyToMove;
    public bool shareBricksFacebook;
    public bool shareBricksTwitter;
    public float tapDifference;
    public string newsDrawerBannerUrl;
    public string houseInterstitialAdUrl;
    public bool playClearNoise;
    public bool gettingFBTime = false;
    public double productUpdateTime;
    public bool hasGiftedLives = false;
    public int gemsClearedInShot;
    public AppState endOfLevel;
    /// <summary>
    /// Set for the duration of a RefreshAllBubbles pass.
    /// </summary>
    public bool isRefreshing;

    #region Bubble Materials
    public Material blue;
    public Material green;
    public Material yellow;
    public Material red;
    public Material purple;
    public Material grey;
    public Material blue_ice;
    public Material green_ice;
    public Material yellow_ice;
    public Material red_ice;
    public Material purple_ice;
    public Material grey_ice;
    #endregion

    /// <summary>
    /// Mean of every 5-second FPS sample since launch, not only the latest one.
    /// </summary>
    public float FPS;
    public bool isWaitingForPurchaseReply = false;
    /// <summary>
    /// False once the powerup overlay has been dismissed, mirrored by the OVERLAY_POWERUP pref.
    /// </summary>
    private bool eligible;
    private bool finalToMenu;
    /// <summary>
    /// Index into ProgressionData.LST_BackgroundColours; wraps to 0 after the last colour.
    /// </summary>
    private int colourIndex;
    private int progressions;
    /// <summary>
    /// While true Update advances lerpAmount from 0 to 1 over one second and ShowLabel shows
    /// nothing.
    /// </summary>
    private bool lerpBackground;
    private float lerpAmount;
    #endregion
    /// <summary>
    /// Static flag raised for the length of AnimatePlay.
    /// </summary>
    public static bool BlockInput;

    // Events
    public static event Action cameraSizeAltered;
    /// <summary>
    /// Raised by the BTN_BuyLives handler after coins have been taken.
    /// </summary>
    public static event Action livesPurchasedEvent;

    public float GameHeaderHeight { get; set; }

    public int PreviousProgressionLimit {
        get {
            return previousProgressionLimit;
        }
    }

    public int CurrentProgressionLimit {
        get {
            return currentProgressionLimit;
        }
    }

    public DroppingBubbleScript[] DroppingBubbles {
        get {
            return droppingBubbles;
        }
    }

    public BubbleScript ActiveBubble {
        get {
            return activeBubble;
        }
    }

    public BubbleScript NextBubble {
        get {
            return nextBubble;
        }
    }

    public BubbleScript PrimedBubble {
        get {
            return primeBubble;
        }
    }

    public int Progressions {
        get {
            return progressions;
        }
    }

    public int ColourIndex {
        get {
            return colourIndex;
        }
    }

    public Dictionary<string, Vector4> GetDictionaryOfTextureCoords {
        get {
            return textureCoordDict;
        }
    }

    /// <summary>
    /// Adds only when the name is new, so the first coordinates registered for a file name are kept
    /// and later ones are ignored.
    /// </summary>
    public void AddTextureCoord(string fileName, Vector4 coords) {
        if (!textureCoordDict.ContainsKey(fileName)) {
            textureCoordDict.Add(fileName, coords);
        }
    }

    public bool TutorialCompleted {
        get {
            return tutorialCompleted;
        }
    }

    public Tutorial TutorialPanel {
        get {
            return tutorialPanel;
        }
    }

    public string GetAppID {
        get {
            return appID;
        }
    }

    /// <summary>
    /// Sets Instance first so code reached from here can already use Main.Instance, then restores
    /// persisted flags and subscribes to events.
    /// </summary>
    private void Awake() {
        Instance = this;
        textureCoordDict = new Dictionary<string, Vector4>();

        // These locals are never read; only the Instance property reads matter, and they happen
        // here in this order before any Start.
        GameManifest gameManifest = GameManifest.Instance;
        SocialNetworkingManager socialNetworkingManager = SocialNetworkingManager.Instance;
        ETCManager ETCM = ETCManager.Instance;
        IAPManager iapm = IAPManager.Instance;
        ADManager adManager = ADManager.Instance;
        PopupManager popupManager = PopupManager.Instance;
        LivesManager lm = LivesManager.Instance;
        ScoreManager sm = ScoreManager.Instance;
        OfferManager om = OfferManager.Instance;
        StatsManager statsm = StatsManager.Instance;
        NetworkComm networkComm = NetworkComm.Instance;
        UserManager userm = UserManager.Instance;
        PowerupManager powerupMan = PowerupManager.Instance;
        TooltipManager tooltipMan = TooltipManager.Instance;
        DebugUtils du = DebugUtils.Instance;
        AnalyticsManager am = AnalyticsManager.Instance;

        // Registers the Swrve SDK user id as the AppsFlyer customer id.
        AppsFlyer.setCustomerUserID(SwrveComponent.Instance.SDK.UserId);

        // Starts empty so a missing or empty pref still leaves a usable dictionary; a stored value
        // must deserialize to a JSON object or the cast throws.
        dictOfSendLocks = new Dictionary<string, object>();
        string sendLocks = PlayerPrefs.GetString("LifeSendEligble");
        if (!string.IsNullOrEmpty(sendLocks))
        {
            dictOfSendLocks = (Dictionary<string, object>)Json.Deserialize(sendLocks);
        }

        // The pref is 1 once the overlay has been shown, which makes eligible false.
        eligible = !Convert.ToBoolean(PlayerPrefs.GetInt("OVERLAY_POWERUP"));
        numberOfPlays = PlayerPrefs.GetInt("PLAYS");
        playsSinceBanner = PlayerPrefs.GetInt("PLAYS_SINCE_BANNER");
        hasReviewed = Convert.ToBoolean(PlayerPrefs.GetInt("HAS_REVIEWED"));

        // Without a bubble pattern the tutorial round cannot be built, so the tutorial counts as
        // completed.
        if (!string.IsNullOrEmpty(GameManifest.Instance.GetBubblePattern()))
        {
            tutorialCompleted = Convert.ToBoolean(PlayerPrefs.GetInt("TUTORIAL_COMPLETED"));
        } else {
            tutorialCompleted = true;
        }
        GO_Background.renderer.material = menuMaterial;
        // Must be captured before the first SetFadePanel, since every fade height is an offset
        // from it.
        fadePanelOrigin = fadePanel.transform.position;
        SetFadePanel(false, FadeHeight.Low);

        // Paired with Detach in OnDestroy; the events are static, so leaving handlers attached
        // would keep calling this destroyed object.
        Attach();

        if (!hasReviewed)
        {
            // Counts this launch towards the review prompt only while the player has not rated.
            reviewLaunches = PlayerPrefs.GetInt("REVIEW_LAUNCHES") + 1;
            PlayerPrefs.SetInt("REVIEW_LAUNCHES", reviewLaunches);
        }

        deepLinkRewards = new Dictionary<string, int>();
    }

	private void OnDestroy()
	{
        Detach();
    }

    #region Event Management

    /// <summary>
    /// Subscribes to network results and to URL messages that feed DeepLink.
    /// </summary>
    private void Attach()
    {
        NetworkComm.requestSuccessful += networkRequestSuccess;
        NetworkComm.requestFailed += networkRequestFailed;
        XcodeMessageReceiver.urlMessageReceivedEvent += DeepLink;
    }

    private void Detach()
    {
        NetworkComm.requestSuccessful -= networkRequestSuccess;
        NetworkComm.requestFailed -= networkRequestFailed;
        XcodeMessageReceiver.urlMessageReceivedEvent -= DeepLink;
    }

    #endregion

    #region Network Management

    /// <summary>
    /// A successful postscore request is followed by a register request; other ids are ignored.
    /// </summary>
    private void networkRequestSuccess(string id, string json)
    {
        if (id == "postscore")
        {
            NetworkComm.Instance.PostRegisterUser("register");
        }
    }

    private void networkRequestFailed(string id, string error)
    {
    }

    #endregion


    /// <summary>
    /// Runs after every Awake: builds the shared active bubble and atlases, loads settings, then
    /// decides between the tutorial game and the main menu.
    /// </summary>
    void Start() {
        // Skips Unity's OnGUI layout pass for this behaviour.
        base.useGUILayout = false;
        isPro = false;
        productUpdateTime = -1;
        fullAdReady = false;

        // GetFBResetTime refuses to run while the state is Prime, so no tournament time is fetched
        // during startup.
        state = AppState.Prime;
        loader = 0;

        // A single active-bubble object is created here and reused for the whole session; fired
        // bubbles are clones of it.
        activeBubble = PrefabFactory.Instantiate(bubblePrefab).GetComponent<BubbleScript>();
        activeBubble.gameObject.layer = LayerMask.NameToLayer("DockBubble");
        // Both atlases must be imported before any game-item or popup mesh is requested.
        ImportTextureAtlas(GameItemMeshFile, ref GameItemTextureAtlas, ref GameItemAtlasMaterial, ref GameItemMeshArray);
        ImportTextureAtlas(PopupMeshFile, ref PopupTextureAtlas, ref PopupAtlasMaterial, ref PopupMeshes);

        epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        SetupGame();
        StartCoroutine(RefreshAds());
        // isPro was just set to false and isAndroid returns true, so brickMax ends up 25.
        if (isPro == true) {
            brickMax = 25;
            bitlyLink = "http://bit.ly/MIyfY7";
        } else {
            brickMax = (isAndroid() == true) ? 25 : 50;
            bitlyLink = "http://bit.ly/OUtxqM";
        }


        // Load runs after the defaults above so persisted settings override them; CheckPowerups
        // inside it needs currentLevel loaded first.
        Load();
        // A recorded high score means the player already finished a game, so the tutorial is
        // marked done and persisted.
        if (!tutorialCompleted && ScoreManager.Instance.HighScore > 0)
        {
            tutorialCompleted = true;
            PlayerPrefs.SetInt("TUTORIAL_COMPLETED", 1);
        }


        if (!tutorialCompleted)
        {
            // When an in-app message is showing, the tutorial game is not started here.
            if (!GameManifest.Instance.ShowingIAM)
            {
                SwrveComponent.Instance.SDK.NamedEvent("tutorial.start", null);
                NewGame();
            }
        } else {
            SwitchState(AppState.MainMenu);
            // Handles a URL the app was launched with once the menu is up.
            DeepLink(XcodeMessageReceiver.Instance.LaunchURLMessage);
        }
    }

    /// <summary>
    /// Reorders the tabs by unlock level while keeping their on-screen slots: with slots A, B, C
    /// holding tabs of unlock levels 5, 1 and 3, the level-1 tab moves to A, level-3 to B and
    /// level-5 to C.
    /// </summary>
    private void ArrangePowerups()
    {
        Vector3[] positions = new Vector3[powerupTabs.Count];
        for (int i = 0; i < powerupTabs.Count; i++)
        {
            positions[i] = powerupTabs[i].transform.position;
        }

        powerupTabs.Sort(SortUnlockLevel);

        for (int i = 0; i < powerupTabs.Count; i++)
        {
            powerupTabs[i].transform.position = positions[i];
        }
    }

    /// <summary>
    /// Ascending comparison on Data.unlockLevel; equal levels return 0, and List.Sort does not keep
    /// their original order.
    /// </summary>
    private int SortUnlockLevel(PowerupTabScript x, PowerupTabScript y)
    {
        if ( x.Data.unlockLevel < y.Data.unlockLevel )
        {
            return -1;
        } else if ( x.Data.unlockLevel > y.Data.unlockLevel )
        {
            return 1;
        } 
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// NONE restores the colour saved before a powerup; Bomb or Rainbow recolour the active bubble;
    /// Freeze and Shield are spent at once.
    /// </summary>
    public void SetActiveToPowerup(PowerupType type) {
        if (type == PowerupType.NONE) {
            activeBubble.SetType(previousActiveBubbleType);
        } else {
            // Restores the real colour first so previousActiveBubbleType is never overwritten with
            // Bomb or Rainbow when switching between those two.
            if (activeBubble.type == BubbleType.Bomb || activeBubble.type == BubbleType.Rainbow) {
                activeBubble.SetType(previousActiveBubbleType);
            }
            previousActiveBubbleType = activeBubble.type;
            if (type == PowerupType.Bomb) {
                activeBubble.SetType(BubbleType.Bomb);
            } else if (type == PowerupType.Rainbow) {
                activeBubble.SetType(BubbleType.Rainbow);
            } else if (type == PowerupType.Freeze || type == PowerupType.Shield) {
                // Freeze and Shield use one charge the moment they are chosen, before their effect
                // starts.
                PowerupManager.Instance.Add(type, -1);
                DoPowerup(type);
            }
        }
        // Recolours the aim dots to match the new active type.
        dotReflection.ColourBubbles();
    }

    public void GetFBResetTime(bool force) {
        // Only one fetch runs at a time, and none while in Prime.
        if (!gettingFBTime && state != AppState.Prime) {
            StartCoroutine(GetFBReset(force));
        }
    }

    /// <summary>
    /// Expects a reply of the form hash|seconds: "abc|3600" stores hash "abc" and a reset time 3600
    /// seconds after the current TimeNow value.
    /// </summary>
    private IEnumerator GetFBReset(bool force) {
        gettingFBTime = true;
        WWW www = new WWW("http://tournament.example/facebook_weekly_tourny/remaining.php?appID=YOUR_FACEBOOK_APP_ID");
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            string str = www.text;
            string tempHash = str.Substring(0, str.IndexOf("|"));
            FBtourneyHash = tempHash;
            // Uses local DateTime.Now against the UTC epoch, the same basis as TimeNow, so compare
            // it with TimeNow and not with TimeSinceEpoch.
            FBresetTime = (System.DateTime.Now - epoch).TotalSeconds + double.Parse(str.Substring(str.IndexOf("|") + 1));
        } else {
            // On failure a stored value of 1000 or more is kept; anything smaller, including the
            // initial 0, becomes -1.
            if ( FBresetTime < 1000 )
            {
                FBresetTime = -1;
            }
        }
        gettingFBTime = false;
        // Persists the hash through Save; FBresetTime itself is not part of Save.
        Save();
    }

    /// <summary>
    /// The text asset holds OBJ chunks separated by '|', one mesh per chunk in order; the ref
    /// arrays are replaced and the material gets the atlas texture.
    /// </summary>
    public void ImportTextureAtlas(TextAsset sourceFile, ref Texture2D atlasTexture, ref Material atlasMaterial, ref Mesh[] meshArray) {
        string rawContent = sourceFile.text;
        string[] arrayOfObjStrings = rawContent.Split('|');
        atlasMaterial.mainTexture = atlasTexture;
        meshArray = new Mesh[arrayOfObjStrings.Length];
        ObjImporter newImporter = new ObjImporter();
        for (int i = 0; i < meshArray.Length; i++) {
            meshArray[i] = newImporter.ImportFile(arrayOfObjStrings[i]);
        }
    }

    /// <summary>
    /// Walks PowerupType values in declaration order and unlocks each whose unlock level the
    /// current level has reached; reaching NONE ends the whole walk.
    /// </summary>
    private void CheckPowerups() {
        foreach (PowerupType powerType in Enum.GetValues(typeof(PowerupType))) {
            if (powerType == PowerupType.NONE) { return; }
            PowerupData data = GameManifest.Instance.GetPowerupData(powerType);
            if (currentLevel >= data.unlockLevel) {
                PowerupManager.Instance.Unlock(powerType, true);
            }
        }
    }

    /// <summary>
    /// Does nothing while notifications are off; otherwise clears all local notifications and
    /// reschedules from the remote list, so repeated calls do not stack duplicates.
    /// </summary>
    private void ScheduleNotifications()
    {
        if (!notifications)
        {
            return;
        }
        ETCManager.Instance.CancelAllLocalNotifications();

        // Expects a JSON array of objects with "days" and "text".
        string json = GameManifest.Instance.GetSwrveValue<string>("local_notifications", "notif");
        List<object> list = (List<object>)Json.Deserialize(json);
        foreach(object l in list)
        {
            var d = (Dictionary<string, object>)l;
            DateTime newTime = DateTime.Now.AddDays(Convert.ToInt32(d["days"]));
            // Int Random.Range excludes the max, so each reminder lands between 17:00:00 and
            // 19:59:59 local time, the given number of days from now.
            DateTime scheduledTime = new DateTime(newTime.Year, newTime.Month, newTime.Day, UnityEngine.Random.Range(17, 20), UnityEngine.Random.Range(0, 60), UnityEngine.Random.Range(0, 60));
            ETCManager.Instance.SetLocalNotification(Convert.ToString(d["text"]), "a.wav", scheduledTime);
        }
    }

    /// <summary>
    /// Below 17 frames per second counts as Slow, which switches the warning glass from an
    /// animation to a fixed alpha.
    /// </summary>
    public Framerate GetFPS()
    {
        if (FPS < 17)
        {
            return Framerate.Slow;
        }
        return Framerate.OK;
    }

    /// <summary>
    /// Seconds since the Unix epoch in UTC; the life-send lock times use this basis.
    /// </summary>
    public double TimeSinceEpoch() {
        System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return (System.DateTime.UtcNow - epoch).TotalSeconds;
    }

    /// <summary>
    /// Input comes first so taps act on this frame's state, followed by the FPS sample, pause
    /// compensation, the Game-state timers and the background fade.
    /// </summary>
    void Update() {
        DoInput();

        timeleft -= Time.deltaTime;
        // Adds each frame's instantaneous rate; at steady 30 fps over the 5-second interval this
        // is about 150 frames × 30, so accum / frames gives 30.
        accum += Time.timeScale / Time.deltaTime;
        frames++;
        if (timeleft <= 0.0) {
            float fps = accum / frames;
            numberFps++;
            // averageFps is a running sum of interval samples and numberFps their count, so FPS is
            // the mean since launch, e.g. samples 60 and 40 give 50.
            averageFps += fps;
            FPS = averageFps / numberFps;
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
        // While paused or during Ready-Go, the last-shot time is moved forward by the elapsed
        // frame time so that time does not count against the speed bonus.
        if ((Instance.state != AppState.Game || isReadyGo)) {
            if (ballFireTime > 0) {
                if (Instance.state == AppState.Pause || isReadyGo) {
                    ballFireTime += Time.deltaTime;
                }

            }
        }
 
        if (state == AppState.Game) {
            levelTimeElapsed += Time.deltaTime;
            // During freeze dropTime gains deltaTime here and loses it again below, so the drop
            // countdown stands still until freezeTime runs out.
            if (freeze) {
                freezeTime -= Time.deltaTime;
                dropTime += Time.deltaTime;
                if (freezeTime <= 0) {
                    StartCoroutine(Freezy(false));
                }
            }
            // Any fade left up during play is dropped on the next Game frame.
            if (fadeEnabled) {
                SetFadePanel(false, FadeHeight.Low);
            }
            if (!isReadyGo) {
                // The countdown is decremented inside the condition; once it expires with a shot
                // in flight or after game over, the drop is handed to AfterHit via waitingToDrop.
                if ((dropTime -= Time.deltaTime) < 0 && !waitingToDrop) {
                    if (!ballFiring && !gameover) {
                        NewLine(true);
                    } else {
                        waitingToDrop = true;
                    }
                }
                bool continuousDecrease = GameManifest.Instance.GeneralData.dropTimeContinuousDecrease;
                // Shortens the drop interval as gems are cleared: initialDropTime 10, 30 gems
                // cleared and bubblesToDecreaseDrop 10 give 10 - 3 = 7 seconds.
                dropDelay = GameManifest.Instance.GeneralData.initialDropTime - (continuousDecrease ? (float)this.totalGemsClearedInLevel : (float)this.totalGemsClearedInLevel) / GameManifest.Instance.GeneralData.bubblesToDecreaseDrop;
                // Never drops below dropCap, 1 second after SetupGame.
                if (dropDelay < dropCap) {
                    dropDelay = dropCap;
                }
                gameTime += Time.deltaTime;
            }
        } else if (state == AppState.Pause) {
            // In Pause the tap timers keep running and the warning glass sound is silenced.
            taptime += Time.deltaTime;
            lastTap += Time.deltaTime;
            warning = false;
            glass.audio.Stop();
        }

        if (lerpBackground) 
        {
            // The fade lasts one second; at the end the target colour becomes the base colour so
            // the material stays correct once _LerpAmount is back at 1.
            lerpAmount += Time.deltaTime;
            if ( lerpAmount >= 1)
            {
                lerpAmount = 1;
                lerpBackground = false;
                gameMaterial.SetColor("_Color", GameManifest.Instance.ProgressionData.LST_BackgroundColours[colourIndex]);
            }
            gameMaterial.SetFloat("_LerpAmount", lerpAmount);
            
        }

    }

    /// <summary>
    /// Adds points to the level score, advances the background progression, and converts
    /// accumulated points into XP units.
    /// </summary>
    public void IncrementScore(int amount) {
        // blockScore is set during round setup, so points awarded then are dropped.
        if (blockScore) {
            return;
        }

        // Example: 120 points with scoreMultiplier 2 add 240.
        amount *= scoreMultiplier;
        ScoreManager.Instance.LevelScore += amount;

        if ( currentProgressionLimit == 0 )
        {
            // Seeds the first threshold after NewGame set it to 0.
            currentProgressionLimit = GameManifest.Instance.ProgressionData.ScoreIncrement;
        }

        // Passing the threshold moves it up by the multiplier: ScoreIncrement 5000 and
        // IncrementMultiplier 2 give thresholds 5000, 10000, 20000, each crossing one background
        // colour step.
        if ( ScoreManager.Instance.LevelScore >= currentProgressionLimit)
        {
            previousProgressionLimit = currentProgressionLimit;
            currentProgressionLimit = (int)(currentProgressionLimit * GameManifest.Instance.ProgressionData.IncrementMultiplier);
            ProgressBackgroundColour(false);
        }

        brickTrigger += amount;
        xpTrigger += amount;
        // The XP step grows with level: xpMaxBase 1000 and xpMaxMultiplier 100 at level 5 give
        // 1500 points per XP unit.
        xpMax = GameManifest.Instance.GeneralData.xpMaxBase + (currentLevel * GameManifest.Instance.GeneralData.xpMaxMultiplier);
        // Drains whole steps, so a single large award can earn several units: xpTrigger 3200 with
        // xpMax 1500 earns 2 and leaves 200.
        while (xpTrigger > xpMax - 1) {
            xpTrigger -= xpMax;
            xpEarned++;
        }
    }
    /// <summary>
    /// In play and in the aiming tutorial a press first checks hold-to-press buttons and Swap, a
    /// release fires or taps a GameButton, and a hold re-aims; other states only forward taps.
    /// </summary>
    private void DoInput() {
        if (state == AppState.Game || state == AppState.Tutorial_A_2) {
            // Nothing is read while a shot is in flight.
            if (!ballFiring ) {
                Ray ray = camera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit = new RaycastHit();

                    if (Input.GetMouseButtonDown(0) && !gameover)
                    {
                            if (Physics.Raycast(ray, out hit, 1000f))
                            {
                                // Buttons tagged GameButtonDOWN act on press, before any firing
                                // logic on release.
                                if (hit.collider.tag == "GameButtonDOWN")
                                {
                                    hit.collider.SendMessage("Tapped", TouchState.Override);
                                    return;
                                }
                                else if (hit.collider.gameObject.name == "Swap")
                                {
                                    SwapActive();
                                    return;
                                }
                            }
                    } 

                    // A release on a GameButton is a button tap, not a shot.
                    if (Input.GetMouseButtonUp(0) && !gameover) {
                        if (Physics.Raycast(ray, out hit, 1000f) && hit.collider.tag == "GameButton")
                        {
                            hit.collider.SendMessage("Tapped", TouchState.Override);
                            return;
                        }
                        else if (dotReflection.GetDotActive())
                        {
                            // A faded aim dot means aiming is not available, so the release is
                            // ignored.
                            if (dotReflection.faded)
                            {
                                return;
                            }

                            if (state == AppState.Tutorial_A_2)
                            {
                                Instance.TutorialPanel.GetComponent<Tutorial_A_2>().DismissAnims();
                            }

                            activeBubble.renderer.enabled = true;
                            // The wall bounce point is only used when all three components are
                            // non-zero; otherwise the shot goes at the finger's target.
                            if (pointAtWall.x != 0 && pointAtWall.y != 0 && pointAtWall.z != 0) {
                                FireBubble(pointAtWall);
                            } else {
                                FireBubble(arrowTarget);
                            }
                        }
                    }

                    // With a popup open, the tap and fire handling above still runs but aiming is
                    // frozen.
                    if (PopupManager.Instance.GetCurrentPopup() != null) {
                        return;
                    }

                    // Aiming needs a held button, no game over and a ready ball.
                    if (Input.GetMouseButton(0) && !gameover && ballReady) {
                        Vector3 input = camera.ScreenToWorldPoint(Input.mousePosition);
                        fireArrow.renderer.enabled = false;
                        // Keeps the arrow's own height so LookAt turns it only in the board plane.
                        arrowTarget = new Vector3(input.x, fireArrow.transform.position.y, input.z);
                        fireArrow.transform.LookAt(arrowTarget, Vector3.up);
                        float localRotation = fireArrow.transform.localEulerAngles.y;
                        float shinePos = 0.0f;
                        const float limit = 0.15f;
                        // The aim dot slides 0.15 units per degree: 30° puts it at 4.5, 330° at
                        // -4.5; angles of 72 to 288 degrees leave it at 0.
                        if (localRotation > 0 && localRotation < 72) {
                            shinePos = limit * localRotation;
                        } else if (localRotation > 360-72) {
                            shinePos = -(limit * (360-localRotation));
                        }
                        shine.transform.position = new Vector3(shinePos, shine.transform.position.y, shine.transform.position.z);
                    }
            }
        } else if (state == AppState.Rackup) {
            // Any release during the game-over count asks the game-over screen to skip ahead.
            if (Input.GetMouseButtonUp(0)) {
                Screen_GameOver screen = ScreenManager.Instance.GetCurrentScreen().GetComponent<Screen_GameOver>();
                if (screen != null)
                {
                    screen.Skip();
                }
            }
            CheckForButtonHit(false);
        }
        else if (state == AppState.MainMenu)
        {
            CheckForButtonHit(true);

            Ray ray = camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit = new RaycastHit();

            if (Input.GetMouseButtonUp(0) && Physics.Raycast(ray, out hit, 1000f))
            {
                if (hit.collider.tag == "GameButton")
                {
                    hit.collider.SendMessage("Tapped", TouchState.Override);
                    return;
                }
            }

        } else {
            CheckForButtonHit(true);
        }
    }

    /// <summary>
    /// Plays at normal pitch; the volume defaults to 0.6.
    /// </summary>
    public void PlaySound(AudioClip c, float volume = 0.6f)
    {
        PlaySound(c, 1f, volume);
    }

    /// <summary>
    /// Uses the first idle AudioSource in audioSources; when all are busy, or sound is off, or the
    /// clip is null, nothing plays.
    /// </summary>
    public void PlaySound(AudioClip c, float pitch, float volume) {
        if (c != null && sound) {
            int audioID = -1;
            for (int i = 0; i < audioSources.Length; i++) {
                if (!audioSources[i].isPlaying) {
                    audioID = i;
                    break;
                }
            }
            if (audioID > -1) {
                audioSources[audioID].clip = c;
                audioSources[audioID].pitch = pitch;
                audioSources[audioID].volume = volume;
                audioSources[audioID].Play();
            }
        }
    }

    /// <summary>
    /// Builds the board geometry and zooms the camera once per round; gameStarted stays true from
    /// ReadyGoDelay onward, so later calls do nothing.
    /// </summary>
    public void ShowGame() {
        if (gameStarted) {
            return;
        }

        SetActive(group_Game, true);
        SetUpGame();
        StartGameCamera();
    }

    // Check for button hit, if so send a tap message
    public void CheckForButtonHit(bool mouseup) 
    {
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
        {
            TouchState ts = Input.GetMouseButtonDown(0) ? TouchState.MouseDown : TouchState.MouseUp;
            InputBlocker(ts);
        }
    }

    /// <summary>
    /// Receivers without a Tapped method are ignored; on the main menu any hit other than the
    /// listed option buttons also asks the menu to close its options panel.
    /// </summary>
    private void InputBlocker(TouchState ts)
    {
        Ray ray = camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit = new RaycastHit();

        if (Physics.Raycast(ray, out hit, 1000f))
        {
            hit.collider.SendMessage("Tapped", ts, SendMessageOptions.DontRequireReceiver);
            if (hit.collider.gameObject.name != "BTN_Options" && hit.collider.gameObject.name != "BTN_Music" &&
                hit.collider.gameObject.name != "BTN_Notifications" && hit.collider.gameObject.name != "BTN_SFX" &&
                hit.collider.gameObject.name != "BTN_Awards" && hit.collider.gameObject.name != "BTN_LifeFeed" &&
                state == AppState.MainMenu)
            {
                FFScreen screen = ScreenManager.Instance.GetCurrentScreen();
                if (screen != null)
                {
                    Screen_MainMenu menu = screen.GetComponent<Screen_MainMenu>();
                    if (menu != null)
                    {
                        menu.ToggleOptions(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds XP percent; every 100 gives one level, and the overflow is applied recursively: 90 +
    /// 130 gives level +2 and 20 percent.
    /// </summary>
    public void IncrementXP (int amount) {
        xpPercent += amount;
        // Over 99 means the level has been reached; xpLeft carries the excess into the recursive
        // call.
        if (xpPercent > 99) {
            int xpLeft = xpPercent - 100;
            xpPercent = 0;
            currentLevel++;

            Dictionary<string, string> userAtts = new Dictionary<string, string>();
            userAtts.Add("level", currentLevel.ToString());
            // Reports the new level as a user attribute.
            SwrveComponent.Instance.SDK.UserUpdate(userAtts);

            GameObject go = GameObject.Find("PE_LevelUp");
            if (go != null) {
                (go.GetComponent("ParticleEmitter") as ParticleEmitter).Emit();
            }
            Instance.PlaySound(Instance.rankupVoice, 0.6f);
            IncrementXP(xpLeft);
            hasLevelledUp = true;
            GameObject gob = GameObject.Find("GameXPBurst");
            if (gob != null) {
                gob.animation.Play("RankUpBurst");
                if (sound) {
                    gob.audio.Play();
                }
            }
        }
        // Level is capped at 99 after any recursion.
        if (currentLevel > 99) {
            currentLevel = 99;
        }
        // Saves on every call, including each recursive level-up step.
        Save();
    }

    public void SetActive(GameObject obj, bool enabled)
    {
        obj.SetActive(enabled);
    }

    /// <summary>
    /// Waits two seconds before asking the menu header, if present, to fetch its ad.
    /// </summary>
    IEnumerator RefreshAds ( )
    {
        yield return new WaitForSeconds ( 2f );

        GameObject go = GameObject.Find( "MenuHeaderTabGroup" );
        if ( go != null )
        {
            MenuHeaderAdScript mhas = go.GetComponent<MenuHeaderAdScript>();
            if ( mhas != null )
            {
                mhas.GetAd();
            }
        }

    }

    /// <summary>
    /// Ignored when already paused; with showPopup the pause popup and a low fade panel appear
    /// before the state change.
    /// </summary>
    public void Pause(bool showPopup = true) {
        if (state == AppState.Pause) {
            return;
        }
        if (showPopup) {
            PopupManager.Instance.Push(PopupLayout.Popup_Pause);
            {
                SetFadePanel(true, FadeHeight.Low);
            }
        }


        SwitchState(AppState.Pause);
    }

    // Actions to perform when switching states

    /// <summary>
    /// Switches the state.
    /// </summary>
    /// <param name="newState">New state.</param>
    /// <param name="doPrevious">Whether to run some actions based on the previous state.</param>
    public void SwitchState(AppState newState, bool doPrevious = true) {
        if (state == newState) {
            return;
        }

        // previousState is recorded before any exit action runs.
        previousState = state;

        if (doPrevious) {
            switch (state) {
                case AppState.MainMenu:
                    // Leaving the menu refreshes tournament time and, while still on the menu, the
                    // social list.
                    DoFacebookMenu();
                    break;
                case AppState.Pause:
                    // Leaving pause drops the fade; going to the menu also ends any freeze and
                    // hides the board, while resuming play replays Ready-Go unless the
                    // second-chance screen is showing.
                    SetFadePanel(false, FadeHeight.Low);
                    if (newState == AppState.MainMenu) {
                        StartCoroutine(Freezy(false));
                        SetActive(group_Game, false);
                    } else if (newState == AppState.Game && !(ScreenManager.Instance.GetCurrentScreen() is Screen_SecondChance)) {
                        DelayGetReady();
                    }
                    break;
                case AppState.Tutorial_A_2:
                case AppState.Tutorial_A_3:
                    tutorialPanel.Dismiss();
                    break;
                case AppState.RankUp:
                case AppState.Rackup:
                case AppState.Banner:
                case AppState.LevelComplete:
                    // Leaving any celebration state stops the confetti.
                    confettiEmitter.Emit(false);
                    break;
            }
        }
        
        // The state changes between exit and entry actions, so entry code already sees the new
        // state.
        state = newState;
        
        switch (state) {
            case AppState.Tutorial_A_1:
            case AppState.Tutorial_A_2:
            case AppState.Tutorial_A_3:
            case AppState.Tutorial_A_4:
                // Each tutorial step loads a prefab named after the enum value from UI/Tutorials
                // and keeps its Tutorial component for later Dismiss calls.
                tutorialPanel = PrefabFactory.Instantiate ((GameObject)Resources.Load("UI/Tutorials/" + state)).GetComponent<Tutorial>();
                tutorialPanel.transform.position = new Vector3(0, 0, 0);
                break;
            case AppState.OverlayPowerup:
                {
                    GameObject go = PrefabFactory.Instantiate(((GameObject)Resources.Load("UI/Overlay_Powerup")));
                    // Places the overlay just above the fade panel, at the active bubble's depth.
                    go.transform.position = new Vector3(0, fadePanel.transform.position.y + 2f, activeBubble.transform.position.z);
                    break;
                }
            case AppState.MainMenu:
                {
                    GO_ProgressionGraphic.SetActive(false);
                    // Entering the menu clears every screen, restores the menu background, hides
                    // the board and runs login logic postponed by TourneyAndLifeFeedLoaded.
                    ScreenManager.Instance.PopAll();

                    SwrveComponent.Instance.SDK.NamedEvent("notification.permission", null);
                    SwrveComponent.Instance.SDK.NamedEvent("ui.mainmenu.enter", null);

                    GO_Background.renderer.material = menuMaterial;
                    SetActive(group_Game, false);

                    if (runLoginLogic)
                    {
                        runLoginLogic = false;
                        ShowLoader(FadeHeight.Low);
                        PostLoginLogic();
                    }

                    finalScreenShown = false;
                    break;
                }
            case AppState.Game:
                ShowGame();
                break;
            case AppState.Pause:
                {
                    // Pauses the Ready-Go voice if it is playing.
                    GameObject go = GameObject.Find("GetReadyPlane");
                    if (go != null)
                    {
                        go.audio.Pause();
                    }
                }
                break;
            case AppState.Rackup:
                {
                    // Rackup is the game-over count screen.
                    ScreenManager.Instance.Push(ScreenType.Screen_GameOver);
                    break;
                }
            case AppState.UnlockedPopup:
                {
                    PopupManager.Instance.Push(PopupLayout.Popup_PowerupUnlocked);

                    if (sound)
                    {
                        PlaySound(unlockVoice, 0.6f);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// A null name plays nothing, an empty string plays the default clip, anything else the named
    /// clip.
    /// </summary>
    private IEnumerator PlayAnimationWithDelay(GameObject g, string animation, float delay) {
        yield return new WaitForSeconds(delay);
        if (animation != null) {
            if (animation.Equals(string.Empty)) {
                g.animation.Play();
            } else {
                g.animation.Play(animation);
            }
        }
    }

    /// <summary>
    /// Formats with group separators and no decimals, e.g. 1234567 → "1,234,567" in an English
    /// culture.
    /// </summary>
    public string FormatNumber (int number) {
        return number.ToString ("N0");
    }

    public void PlayMusic(bool m) {
        // Music plays only when both the setting and the request are on; otherwise it stops.
        if (music && m) {
            GameObject.Find("MainBackground").GetComponent<AudioSource>().Play();
        } else {
            GameObject.Find("MainBackground").GetComponent<AudioSource>().Stop();
        }
    }

    public void DelayGetReady() {
        StartCoroutine(DelayGetReadyCR());
    }

    /// <summary>
    /// Sets isReadyGo at once so timers freeze during the half-second wait.
    /// </summary>
    private IEnumerator DelayGetReadyCR() {
        isReadyGo = true;
        yield return new WaitForSeconds(0.5f);
        PlayGetReady();
    }

    /// <summary>
    /// ReadyGoDelay was started by name in PlayGetReady, which is why it can be stopped by name
    /// here.
    /// </summary>
    public void StopGetReadyCR() {
        isReadyGo = false;
        StopCoroutine("ReadyGoDelay");
        group_GetReady.GetComponent<GetReadyScript>().Stop();
    }

    /// <summary>
    /// Must start ReadyGoDelay by string so StopGetReadyCR can cancel it.
    /// </summary>
    private void PlayGetReady() {
        SetActive(group_GetReady, true);
        group_GetReady.GetComponent<GetReadyScript>().Go();
        StartCoroutine("ReadyGoDelay");
    }

    /// <summary>
    /// After 2.5 seconds firing is allowed and the round counts as started; the glass alarm resumes
    /// if its animation is already playing.
    /// </summary>
    private IEnumerator ReadyGoDelay() {
        yield return new WaitForSeconds(2.5f);
        isReadyGo = false;
        ballReady = true;
        gameStarted = true;
        if (glass.animation.isPlaying && sound) {
            glass.audio.Play();
        }
    }

    /// <summary>
    /// Raises the loader while unused assets are released, then drops it.
    /// </summary>
    private IEnumerator Unload()
    {
        ShowLoader(FadeHeight.Low);
        yield return Resources.UnloadUnusedAssets();
        HideLoader();
    }

    /// <summary>
    /// Resets round counters, shows the board, enters Game, reorders tabs and hands over to
    /// StartGame; StartGameCR builds the bubbles.
    /// </summary>
    public void NewGame()
    {
        // The preview bubble is destroyed here and recreated in StartGameCR.
        if (nextBubble != null) {
            Destroy(nextBubble.gameObject);
        }
        offeredRetry = false;

        StartCoroutine(Unload());

        // Only the top popup is closed.
        if (PopupManager.Instance.IsVisible)
        {
            PopupManager.Instance.Pop();
        }


        // Resets background progression so IncrementScore seeds a new threshold.
        progressions = 0;
        currentProgressionLimit = 0;
        previousProgressionLimit = 0;
        colourIndex = 0;

        isPlayingCountdown = false;
        hasLevelledUp = false;
        gameStarted = false;
        goingToGame = false;
        // ShowGame runs before SwitchState(Game); ShowGame called from SwitchState then finds
        // nothing new to do.
        ShowGame();
        SwitchState(AppState.Game);
        ArrangePowerups();
        levelTimeElapsed = 0.0f;
        visitedPowerup = false;
        scoreMultiplier = 1;
        totalGamesPlayed++;
        
        // Only the 1st, 5th, 10th, 20th, 50th and 100th game send an event named like "5games".
        switch ( totalGamesPlayed)
        {
            case 1:
            case 5:
            case 10:
            case 20:
            case 50:
            case 100:
                Debug.Log( "AF - TRACK" );
                AppsFlyer.trackEvent( totalGamesPlayed + "games", string.Empty);
                break;
        }
        
        taptime = -1;
        // The tap timer starts four seconds ahead of the current time.
        lastTap = Time.time + 4.0f;

        ScoreManager.Instance.NewGame();

        foreach(PowerupTabScript p in powerupTabs )
        {
            p.Setup();
        }

        StartGame();
    }

    public void FlipMusic() {
        SetMusic(!music);
    }

    public void FlipSound() {
        SetSound(!sound);
    }

    public void FlipNotifications() {
        SetNotifications(!notifications);
    }

    /// <summary>
    /// Button presses default to playing the button sound.
    /// </summary>
    public void DoButton(string button)
    {
        DoButton(button, true);
    }

    /// <summary>
    /// Dispatches a button by name; most names go through one else-if chain, and a second group of
    /// independent checks after it runs for every name.
    /// </summary>
    public void DoButton(string button, bool noise)
    {
        // The fade panel and powerup-buy buttons are silent.
        if ( noise && !button.Equals("Fade Panel") && !button.Contains("BTN_Powerup_Buy") )
        {
            PlaySound(buttonNoise, 0.6f);
        }

        // Rating is remembered permanently and stops the review launch count.
        if ( button.Equals( "BTN_Rate" ))
        {
            hasReviewed = true;
            PlayerPrefs.SetInt("HAS_REVIEWED", 1);
            PopupManager.Instance.GetCurrentPopup().GetComponent<Popup_Rate>().Rate();
        }

        if ( button.Equals( "BTN_Options" ))
        {
            ScreenManager.Instance.GetCurrentScreen().GetComponent<Screen_MainMenu>().ToggleOptions(false);
        }
        else if ( button.Equals( "BTN_Share" ))
        {
            // Share opens the same life feed as BTN_LifeFeed.
            DoButton ("BTN_LifeFeed" );
        }
        else if (button.Equals("BTN_Collect"))
        {
            ScreenManager.Instance.GetCurrentScreen().GetComponent<Screen_Tournament>().Collect();
        }
        else if (button.Equals("OptionsPlane"))
        {
            // Re-raycasts through the options camera and forwards an OptionsTap to what lies under
            // the pointer.
            Ray ray = GameObject.Find("OptionsCamera").camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit = new RaycastHit();

            if (Physics.Raycast(ray, out hit, 1000f))
            {
                hit.collider.SendMessage("OptionsTap", SendMessageOptions.DontRequireReceiver);
            }
        }
        else if (button.Equals("BTN_Email"))
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("PRESSED", "EMAIL");

            string emailMessage = string.Empty;
            // With a tournament score the message includes it formatted with separators; otherwise
            // a plain invite is sent.
            if (ScoreManager.Instance.TournamentScore > 0)
            {
                emailMessage = Copy.Text(string.Format("I just scored {0} points in the free original Bubble Shot game. Can you beat me? Check it out http://app.adjust.io/np5d03", ScoreManager.Instance.TournamentScore.ToString("N0")));
            }
            else
            {
                emailMessage = Copy.Text("Get the free original Bubble Shot game & join me popping some bubbles! Check it out http://app.adjust.io/c885xp" );
            }

            ETCManager.Instance.ShowEmailComposer(string.Empty, Copy.Text("Try and beat me in Bubble Shot"), emailMessage, false);
        }
        else if (button.Equals("BTN_SMS"))
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("PRESSED", "SMS");

            string smsMessage = string.Empty;
            if (ScoreManager.Instance.TournamentScore > 0)
            {
                smsMessage = Copy.Text(string.Format("I just scored {0} points in the free original Bubble Shot game. Can you beat me? Check it out http://app.adjust.io/c885xp", ScoreManager.Instance.TournamentScore.ToString("N0")));
            }
            else
            {
                smsMessage = Copy.Text("Get the free original Bubble Shot game & join me popping some bubbles! Check it out http://app.adjust.io/c885xp");
            }

            ETCManager.Instance.ShowSMSComposer(smsMessage);
        }
        else if ( button.Equals( "PauseMenuQuitButton" )) 
        {
            PopupManager.Instance.Push(PopupLayout.Popup_QuitToMenu);
        }
        else if ( button.Equals( "BTN_Tooltip" ))
        {
            Popup_Tooltip pt = PopupManager.Instance.GetCurrentPopup().GetComponent<Popup_Tooltip>();
            // Any powerup the tooltip grants is loaded before the popup closes.
            if (pt.PowerToAward != PowerupType.NONE)
            {
                SetActiveToPowerup(pt.PowerToAward);
            }
            DoButton("BTN_PopupClose");
        }
        else if ( button.Equals( "BTN_InfoPowerup" ))
        {
            // Defaults to the Bomb tooltip when the purchasing type matches none of the cases.
            TooltipType t = TooltipType.Bomb;
            switch ( PowerupManager.Instance.PurchasingType)
            {
                case PowerupType.Bomb:
                    t = TooltipType.Bomb;
                    break;
                case PowerupType.Freeze:
                    t = TooltipType.Freeze;
                    break;
                case PowerupType.Rainbow:
                    t = TooltipType.Rainbow;
                    break;
                case PowerupType.Shield:
                    t = TooltipType.Shield;
                    break;
            }

            Popup_Tooltip pt = PopupManager.Instance.Push(PopupLayout.Popup_Tooltip).GetComponent<Popup_Tooltip>();
            pt.Setup( t );
        }
        else if ( button.Equals( "BTN_PurchasedPowerup" ))
        {
            PowerupData pd = GameManifest.Instance.GetPowerupData(PowerupManager.Instance.PurchasingType);

            SetActiveToPowerup( PowerupManager.Instance.PurchasingType);
            DoButton( "BTN_PopupClose" );
        }
        else if ( button.Equals( "BTN_BuyPowerup" ))
        {
            PowerupData pd = GameManifest.Instance.GetPowerupData ( PowerupManager.Instance.PurchasingType);

            // Coins are deducted and uses granted only when the balance covers the price;
            // otherwise the coin shop opens preset to that price.
            if ( CurrencyManager.Instance.Coins >= pd.coins )
            {
                CurrencyManager.Instance.Add(-pd.coins, true);
                Debug.Log("BUY USES: " + pd.buyUses);
                PowerupManager.Instance.Add( PowerupManager.Instance.PurchasingType,pd.buyUses );
                
                string itemName = PowerupManager.Instance.PurchasingType.ToString();
                string itemCurrency = "coins";
                int itemCost = pd.coins;
                int quantity = 1;
                SwrveComponent.Instance.SDK.Purchase(itemName, itemCurrency, itemCost, quantity);


                PopupManager.Instance.Push( PopupLayout.Popup_PowerupPurchased );
            } else {
                Popup_Coins p = PopupManager.Instance.Push(PopupLayout.Popup_Coins).GetComponent<Popup_Coins>();
                p.Setup( pd.coins );
            }
        }
        else if ( button.Equals( "BTN_UnlockPowerup" ))
        {
            PowerupData pd = GameManifest.Instance.GetPowerupData ( PowerupManager.Instance.PurchasingType);

            // Unlocking costs unlockCoins and follows the same pay-or-open-shop pattern.
            if ( CurrencyManager.Instance.Coins >= pd.unlockCoins )
            {
                CurrencyManager.Instance.Add ( -pd.unlockCoins, true );
                PowerupManager.Instance.Unlock( PowerupManager.Instance.PurchasingType, true);

                string itemName = PowerupManager.Instance.PurchasingType.ToString();
                string itemCurrency = "coins";
                int itemCost = pd.unlockCoins;
                SwrveComponent.Instance.SDK.Purchase(itemName, itemCurrency, itemCost, 1);

                PopupManager.Instance.Push( PopupLayout.Popup_PowerupUnlocked );
            } else {
                Popup_Coins p = PopupManager.Instance.Push(PopupLayout.Popup_Coins).GetComponent<Popup_Coins>();
                p.Setup( pd.unlockCoins );
            }
        }
        else if (button.Equals( "BTN_ContinuePowerup" ))
        {
            DoButton( "BTN_PopupClose");
        }
        else if ( button.Contains("BTN_BackToMenu"))
        {
            currentGODirection = GameOverDirection.Menu;
            FinalScreens();
        }
        else if (button.Equals("BTN_AddCoins"))
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            if (state == AppState.MainMenu )
            {
                data.Add("PRESSED", "MAIN_MENU");
            }
            else if (state == AppState.Pause )
            {
                data.Add("PRESSED", "SECOND_CHANCE");
            }
            else if (state == AppState.Rackup)
            {
                data.Add("PRESSED", "GAME_OVER");
            }
            PopupManager.Instance.Push( PopupLayout.Popup_Coins);
        }
        else if ( button.Equals ( "BTN_AddLives" ))
        {

            Dictionary<string, string> data = new Dictionary<string, string>();
            if (state == AppState.MainMenu)
            {
                data.Add("PRESSED", "MAIN_MENU");
            }
            else if (state == AppState.Pause)
            {
                data.Add("PRESSED", "SECOND_CHANCE");
            }
            else if (state == AppState.Rackup)
            {
                data.Add("PRESSED", "GAME_OVER");
            }
            BuyLives(true);
        }
        else if ( button.Equals ( "BTN_Tutorial_A_1" ))
        {
            tutorialPanel.Dismiss();
        }
        else if (button.Equals("BTN_Tutorial_A_4"))
        {
            tutorialPanel.Dismiss();
        }
        else if (button.Equals("BTN_BuyLives"))
        {
            // Ignored while the lives popup is animating.
            if (PopupManager.Instance.GetCurrentPopup().GetComponent<Popup_Lives>().IsTransitioning)
            {
                return;
            }

            Dictionary<string, string> data = new Dictionary<string, string>();
            if (CurrencyManager.Instance.Coins >= GameManifest.Instance.GeneralData.livesCost)
            {
                CurrencyManager.Instance.Add(-GameManifest.Instance.GeneralData.livesCost, true);

                string itemName = "lives";
                string itemCurrency = "coins";
                int itemCost = GameManifest.Instance.GeneralData.livesCost;
                // The reported quantity is the number of lives missing from the maximum.
                int quantity = GameManifest.Instance.GeneralData.maxLives - LivesManager.Instance.Lives;
                SwrveComponent.Instance.SDK.Purchase(itemName, itemCurrency, itemCost, quantity);

                // Listeners do the life refill; this method only takes the coins.
                if (livesPurchasedEvent != null)
                {
                    livesPurchasedEvent();
                }

                data.Add("PRESSED", "SUCCESS");

            }
            else
            {
                Popup_Coins p = PopupManager.Instance.Push(PopupLayout.Popup_Coins).GetComponent<Popup_Coins>();
                p.Setup(GameManifest.Instance.GeneralData.livesCost);
                SwrveComponent.Instance.SDK.NamedEvent("gameplay.roadblock.out_of_coins.hit", null);
                data.Add("PRESSED", "FAIL");
            }
        }
        else if (button.Equals("BTN_DismissXP"))
        {
            ScreenManager.Instance.GetCurrentScreen().GetComponent<Screen_GameOver>().Resume();
        }
        else if (button.Equals("BTN_Play") )
        {
            // Repeated Play taps are ignored once PlayCR has started.
            if ( goingToGame )
            {
                return;
            }
            // With no lives the lives popup opens instead of starting a game.
            if ( LivesManager.Instance.Lives == 0 )
            {
                SwrveComponent.Instance.SDK.NamedEvent("gameplay.roadblock.out_of_lives.hit", null);
                PopupManager.Instance.Push ( PopupLayout.Popup_Lives);
            }
            else
            {
                SwrveComponent.Instance.SDK.NamedEvent("gameplay.mainmenuplay", null);
                StartCoroutine( PlayCR() );
            }
        } 
        else if ( button.Equals( "BTN_Quit"))
        {
            SwrveComponent.Instance.SDK.NamedEvent("gameplay.gameover.home", null);
            currentGODirection = GameOverDirection.Menu;
            FinalScreens();
        }
        else if ( button.Equals( "BTN_PopupClose" ) && !PopupManager.Instance.IsBlocked)
        {
            PlaySound(buttonNoise, 0.6f);
            bool pop = true;

            if ( PopupManager.Instance.CurrentType == PopupLayout.Popup_Rackup)
            {
                currentGODirection = GameOverDirection.Menu;
                
                // FinalScreens reports whether it left something on screen; when it does, the
                // popup is not popped here.
                if (FinalScreens())
                {
                     pop = false;
                }
            } else if ( PopupManager.Instance.CurrentType == PopupLayout.Popup_PowerupMaxed ) 
            {
                SwitchState( AppState.Game );
            } else if ( PopupManager.Instance.CurrentType == PopupLayout.Popup_FacebookLikeSuccess ) 
            {
                FinalScreenCompleted(false);
            } else if ( PopupManager.Instance.CurrentType == PopupLayout.Popup_FacebookPostSuccessful)
            {
                FFPopup popup = PopupManager.Instance.GetPreviousPopup();
                if (popup != null)
                {
                    // Only closes the banner and completes the final screens when the popup
                    // underneath is a banner.
                    if ( popup is Popup_Banner )
                    {
                        PopupManager.Instance.Pop();
                        FinalScreenCompleted(true);
                    }
                }
            } else if ( PopupManager.Instance.CurrentType == PopupLayout.Popup_Banner )
            {
                BannerType bt = PopupManager.Instance.GetCurrentPopup().GetComponent<Popup_Banner>().Type;
                if ( state == AppState.Banner )
                {
                    FinalScreenCompleted(false);

                    if (bt == BannerType.Facebook_Like)
                    {
                        Dictionary<string, string> data = new Dictionary<string, string>();
                        data.Add("PRESSED", "CLOSE");

                        // Closing the like banner also stops listening for a like.
                        SocialNetworkingManager.likedUsEvent -= likedUsEvent;
                    }

                }

                if ( OfferManager.Instance.IsVisible )
                {
                    OfferManager.Instance.Dismiss();
                }

            }  else if ( PopupManager.Instance.CurrentType == PopupLayout.Popup_PowerupPurchased || PopupManager.Instance.CurrentType == PopupLayout.Popup_PowerupUnlocked )
            {
                PopupManager.Instance.PopAll();
            } else if ( PopupManager.Instance.CurrentType == PopupLayout.Popup_NoPowerups)
            {
            } else if ( PopupManager.Instance.CurrentType == PopupLayout.Popup_PowerupGift )
            {
            } else if ( PopupManager.Instance.CurrentType == PopupLayout.Popup_Pause )
            {
                GameObject go = GameObject.Find( "Footer" );
                // Resets the footer's horizontal scale; isAndroid is always true, so 35 is used.
                go.transform.localScale = new Vector3 (isAndroid() ? 35.0f : 35.1f, go.transform.localScale.y, go.transform.localScale.z );
            } else if ( PopupManager.Instance.CurrentType == PopupLayout.Popup_Lives || PopupManager.Instance.CurrentType == PopupLayout.Popup_Coins)
            {
                if ( Instance.state == AppState.Pause )
                {
                    FFScreen screen = ScreenManager.Instance.GetCurrentScreen();
                    if (!( screen is Screen_SecondChance) && !( screen is Screen_MainMenu))
                    {
                        Debug.Log( PopupManager.Instance.CurrentType );
                        // Closing the last lives or coins popup during a mid-game pause resumes
                        // play and puts the top menu bar back in place.
                        if ( PopupManager.Instance.Stack.Count == 1)
                        {
                            SwitchState ( AppState.Game );
                            ScreenManager.Instance.DictOfSubScreens [ SubScreen.SubScreen_MenuTop ].transform.localPosition = Vector3.zero;
                        }
                    }
                }
            }

            if (pop)
            {
                PopupManager.Instance.Pop();

                // When the last popup closes over the powerup screen, that screen is popped as
                // well.
                if (ScreenManager.Instance.GetCurrentScreen() is Screen_Powerup && PopupManager.Instance.Stack.Count == 0)
                {
                    ScreenManager.Instance.Pop(true, true);
                }
            }
        }

        // Declining second chance resumes Game only to close the screen, then forces game over;
        // offeredRetry stops another offer.
        if (button.Equals("BTN_QuitSecondChance"))
        {
            SwrveComponent.Instance.SDK.NamedEvent("gameplay.secondchance.end", null);
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("PRESSED", "END_GAME");

            SwitchState(AppState.Game);
            ScreenManager.Instance.Pop ( false, true);
            offeredRetry = true;
            GameOver ( );
        }

        if ( button.Equals( "BTN_SecondChance" ))
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            // Paying for second chance sets state directly, so SwitchState's exit and entry
            // actions do not run; BarrierActivate then clears row 14 and rescans the board.
            if ( CurrencyManager.Instance.Coins >= GameManifest.Instance.GeneralData.secondChancePrice)
            {
                SwrveComponent.Instance.SDK.NamedEvent("gameplay.secondchance.playon", null);
                CurrencyManager.Instance.Add ( -GameManifest.Instance.GeneralData.secondChancePrice, true);

                string itemName = "second_chance";
                string itemCurrency = "coins";
                int itemCost = GameManifest.Instance.GeneralData.secondChancePrice;
                int quantity = 1;
                SwrveComponent.Instance.SDK.Purchase(itemName, itemCurrency, itemCost, quantity);

                
                ScreenManager.Instance.Pop ( false, true);
                state = AppState.Game;
                StartCoroutine ( BarrierActivate ( ));
                glass.renderer.enabled = false;

                data.Add("PRESSED", "PLAY_SUCCESS");



                AnalyticsController.Instance.GenericReportWithParameters("lfphhc", null);
            }
            else
            {
                data.Add("PRESSED", "PLAY_FAIL");

                SwrveComponent.Instance.SDK.NamedEvent("gameplay.roadblock.2ndchance.out_of_coins.hit", null);
                Popup_Coins p = PopupManager.Instance.Push(PopupLayout.Popup_Coins).GetComponent<Popup_Coins>();
                p.Setup(GameManifest.Instance.GeneralData.secondChancePrice);
            }
        }

        if ( button.Equals( "BTN_GetCoins" ))
        {
            PopupManager.Instance.Pop();
            PopupManager.Instance.Push( PopupLayout.Popup_Coins);
        }

        if ( button.Equals("BTN_PowerupTutorial"))
        {
            PopupManager.Instance.Pop();
        }

        if ( button.Equals( "BTN_Pause_Resume" ))
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("PRESSED", "RESUME");

            PopupManager.Instance.Pop();
            SwitchState( AppState.Game);
        }

        if ( button.Equals( "BTN_Pause_Exit"))
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("PRESSED", "EXIT");

            PopupManager.Instance.Push(PopupLayout.Popup_QuitToMenu);
        }
        if ( button.Equals( "BTN_Quit_No"))
        {
            PopupManager.Instance.Pop();
        }
        if ( button.Equals( "BTN_Quit_Yes"))
        {
            // Walks every grid cell and makes its bubble disappear before leaving the round.
            for ( int y = 0; y < BubbleManager.GRID_HEIGHT; y++)
            {
                for ( int x = 0; x < BubbleManager.GRID_WIDTH; x++)
                {
                    BubbleManager.Instance.GetBubble( x,y ).Kill( KillType.Disappear);
                }
            }
            EndGameCamera();
            SwitchState( AppState.MainMenu );
            PopupManager.Instance.PopAll();
            ScreenManager.Instance.PopAll();
        }

        if ( button.Equals( "BTN_Highscore" ))
        {
            PopupManager.Instance.Pop();
            SwitchState( AppState.MainMenu );
        } else if ( button.Equals( "ShareHelpButton" ))
        {
            PopupManager.Instance.Push(PopupLayout.Popup_ShareGold );
        } else if ( button.Equals( "FullScreenAd"))
        {
        } else if ( button.Equals( "MenuHeaderAd" ))
        {
            Application.OpenURL( GameObject.Find ( "MenuHeaderTabGroup" ).GetComponent<MenuHeaderAdScript>().GetLink( ) );
        } else if ( button.Equals( "BTN_Notifications"))
        {
            FlipNotifications();
        } else if ( button.Equals( "BTN_Music"))
        {
            FlipMusic();
        } else if ( button.Equals( "BTN_SFX"))
        {
            FlipSound();
        } else if ( button.Equals( "BTN_Awards" ))
        {
        } else if ( button.Equals( "BTN_LifeFeed" ))
        {
            GameObject go = PopupManager.Instance.Push ( PopupLayout.Popup_LifeFeed);
            go.GetComponent<Popup_LifeFeed>().SetUp(true);

            SwrveComponent.Instance.SDK.NamedEvent("ui.messages", null);

        } else if ( button.Contains( "BTN_PowerupOverlay" ))
        {
            eligible = false;
            PlayerPrefs.SetInt("OVERLAY_POWERUP", 1);
            Destroy(GameObject.Find("Overlay_Powerup(Clone)" ));
            SetFadePanel(false, FadeHeight.Low);
            StartCoroutine(StartGameCR(false));
            SwitchState( AppState.Game );
        } else if ( button.Contains( "BTN_DismissPowerupUnlock" ))
        {
        } else if ( button.Equals( "FullScreenAdCloseButton" ))
        {
            NewGame();
        } else if ( button.Equals( "BTN_Retry" ))
        {
            // Retry follows the same life check as Play.
            if ( goingToGame )
            {
                return;
            }
            if ( LivesManager.Instance.Lives == 0 )
            {
                SwrveComponent.Instance.SDK.NamedEvent("gameplay.roadblock.out_of_lives.hit", null);
                PopupManager.Instance.Push(PopupLayout.Popup_Lives);
            }
            else
            {
                AnalyticsController.Instance.GenericReportWithParameters("rjxbik", null);
                SwrveComponent.Instance.SDK.NamedEvent("gameplay.gameover.play", null);
                StartCoroutine( PlayCR() );
            }
        } else if ( button.Equals( "BTN_Banner_Normal" )) 
        {
            Popup_Banner p = PopupManager.Instance.GetCurrentPopup().GetComponent<Popup_Banner>();
            switch ( p.Type)
            {
                case BannerType.Coin_Offer:
                    IAPManager.Instance.Purchase( "exclusiveoffer" );
                    break;
                case BannerType.Power_Offer:
                    PowerupType pt = (PowerupType)p.Objects[0];
                    int buttonNumber = 0;
                    switch ( pt )
                    {
                        case PowerupType.Bomb:
                            buttonNumber = 2;
                            break;
                        case PowerupType.Freeze:
                            buttonNumber = 3;
                            break;
                        case PowerupType.Shield:
                            buttonNumber = 4;
                            break;

                    }
                    DoButton("BTN_Powerup_Buy_" + buttonNumber );
                    break;
            }
        } else if ( button.Equals( "BTN_Banner_FB"))
        {
            Popup_Banner p = PopupManager.Instance.GetCurrentPopup().GetComponent<Popup_Banner>();
            switch ( p.Type )
            {
                case BannerType.Facebook_Like:
                    // Waits for the like callback before taking the loader down.
                    SocialNetworkingManager.likedUsEvent += likedUsEvent;
                    SocialNetworkingManager.Instance.Like();
                    ShowLoader (FadeHeight.High);
                    break;
                case BannerType.Facebook_Login:
                    break;
                case BannerType.Facebook_Share:
                    {
                        SocialNetworkingManager.Instance.ShowComposer(Copy.Text("http://app.adjust.io/c885xp"), Copy.Text("Bubble Shot"), Copy.Text("Beat that!"), string.Format(Copy.Text("I scored {0} in this week's tournament. Get the original Bubble Shot game to try and beat me!"), ScoreManager.Instance.TournamentScore.ToString("N0")));
                        break;
                    }
            }
        } else if ( button.Equals( "BTN_Brag_GameOver" ))
        {
            SwrveComponent.Instance.SDK.NamedEvent("gameplay.gameover.share", null);
            AnalyticsController.Instance.GenericReportWithParameters("d0uawy", null);

            SocialNetworkingManager.Instance.ShowComposer(Copy.Text("http://app.adjust.io/c885xp"), Copy.Text("Bubble Shot"), Copy.Text("Beat that!"), string.Format(Copy.Text("I scored {0} in this week's tournament. Get the original Bubble Shot game to try and beat me!"), ScoreManager.Instance.TournamentScore.ToString("N0")));
        } else if ( button.Equals( "BTN_Brag_Overlay" )) 
        {
            Screen_GameOver so = ScreenManager.Instance.GetCurrentScreen().GetComponent<Screen_GameOver>();

            switch ( so.CurrentOverlay )
            {
                case OverlayType.LevelUp:
                    {
                        SocialNetworkingManager.Instance.ShowComposer(Copy.Text("http://app.adjust.io/c885xp"), Copy.Text("Bubble Shot"), Copy.Text("Level Up"), string.Format(Copy.Text("I just reached level {0} in Bubble Shot."), Instance.currentLevel));
                        break;
                    }
                case OverlayType.PowerupUnlocked:
                    {
                        PowerupType pt = so.PowerUnlocked;
                        string p = GameManifest.Instance.GetPowerupData(pt).name;
                        SocialNetworkingManager.Instance.ShowComposer(Copy.Text("http://app.adjust.io/c885xp"), Copy.Text("Bubble Shot"), Copy.Text("Boost Unlocked"), string.Format(Copy.Text("I just unlocked the {0} in Bubble Shot."), p));
                        break;
                    }
            }
        } else if ( button.Contains( "BTN_AcceptAllLives" ))
        {
            PopupManager.Instance.GetCurrentPopup().GetComponent<Popup_LifeFeed>().AcceptAll();
        } else if ( button.Contains( "BTN_SelectAllLives" ))
        {
            PopupManager.Instance.GetCurrentPopup().GetComponent<Popup_LifeFeed>().SelectAll();
        } else if ( button.Contains( "BTN_Leaderboard" )) {
            int iFirstLocation = button.LastIndexOf("_") + 1;
            int iLastLocation = button.LastIndexOf("-");
            string sID = button.Substring(iFirstLocation, iLastLocation - iFirstLocation);
            string sState = button.Substring(iLastLocation + 1);
            Debug.Log("ID: " + sID + "    STATE: " + sState);
            // Enum.Parse throws when the state text is not an FBButtonState name.
            FBButtonState fs = (FBButtonState)System.Enum.Parse(typeof(FBButtonState), sState);
            switch (fs) {
                case FBButtonState.SendLife: { // Send Life
                        // Sending a life needs at least one eligible send user.
                        if (UserManager.Instance.SendUsers.Count > 0) {
                            Popup_FriendPicker selectFriends = PopupManager.Instance.Push(PopupLayout.Popup_FriendPicker).GetComponent<Popup_FriendPicker>();
                            selectFriends.SetUp(false, sID, true);
                        }
                        break;
                    }
                case FBButtonState.SentLife: { // Life Sent
                        List<string> names = new List<string>();
                        names.Add(sID);
                        ScreenManager.Instance.GetCurrentScreen().GetComponent<Screen_MainMenu>().socialList.ChangeButtonState(names, FBButtonState.WaitingLife);
                        
                        break;
                    }
                default: {
                        break;
                    }
            }
        } else if ( button.Equals( "BTN_RequestLives" )) 
        {
            // Requesting needs at least one known friend; otherwise a no-friends popup opens.
            if (UserManager.Instance.DictionaryOfUserData.Count > 0) {
                Popup_FriendPicker selectFriends = PopupManager.Instance.Push(PopupLayout.Popup_FriendPicker).GetComponent<Popup_FriendPicker>();
                selectFriends.SetUp(true, string.Empty, false);
                PopupManager.Instance.OverrideTitle("Request Lives");
            } else {
                PopupManager.Instance.Push( PopupLayout.Popup_NoFriends);
            }
        }
        else if ( button.Contains("BTN_FriendCell"))
        {
            // The friend id is whatever follows the last '_' in the cell name.
            string id = button.Substring(button.LastIndexOf("_") + 1);
            Popup_FriendPicker fp = PopupManager.Instance.GetCurrentPopup().GetComponent<Popup_FriendPicker>();
            fp.list.GetCellWithID(id).Select();
            fp.SetText();
        }
        else if ( button.Contains( "BTN_Picker" ))
        {
            Popup_FriendPicker fi = PopupManager.Instance.GetCurrentPopup().GetComponent<Popup_FriendPicker>();
            
            List<string> fids = fi.list.GetSelectedCellIDs();
            if (fids.Count > 0)
            {
                // Picker names containing "Request" request lives from the selected friends; all
                // others send lives.
                if (button.Contains("Request"))
                {
                    SocialNetworkingManager.Instance.RequestLives(fids);
                }
                else
                {
                    SocialNetworkingManager.Instance.SendLives(fids, fi.FromLeaderboard);
                }
            }
        }
        else if (button.Equals("BTN_Pause"))
        {
            // Pausing is ignored in every tutorial step.
            if (state == AppState.Tutorial_A_1 || state == AppState.Tutorial_A_2 || state == AppState.Tutorial_A_3 || state == AppState.Tutorial_A_4)
            {
                return;
            }
            PlaySound(AC_Pause, 0.6f);
            // The sound still plays, but pausing is refused during Ready-Go or after game over.
            if (!isReadyGo && !gameover)
            {
                isPlayingCountdown = false;
                Pause(true);
            }
        } 
        else if ( button.Equals( "BTN_Dismiss" )) {
            PopupManager.Instance.Pop();
            GameObject.Find("GO_Play").transform.parent.animation.Play();
        } else if ( button.Equals( "BTN_Login" ))
        {
            PopupManager.Instance.PopAll();
            SocialNetworkingManager.Instance.Login(true);
        } else if ( button.Equals( "BTN_Facebook"))
        {
                Debug.Log("PRESSED FB");
                SocialNetworkingManager.Instance.SendInvites();
        } else if ( button.Contains ("IAP") ) {
            // Any name containing "IAP" is a store button; without a connection a popup opens
            // instead.
            if (!NetworkComm.CheckForInternetConnection()) {
                PopupManager.Instance.Push(PopupLayout.Popup_NoConnection);
                return;
            }
            string productID = string.Empty;
            List<IAPButtonScript> list = PopupManager.Instance.GetCurrentPopup().GetComponent<Popup_Coins>().LST_Buttons;
            // Matches the pressed name against the coin popup's buttons; the last match wins.
            foreach ( IAPButtonScript ias in list )
            {
                if ( ias.name == button )
                {
                    productID = ias.GetData.id;
                }
            }

            // An unknown button reports a failed purchase rather than buying nothing.
            if ( string.IsNullOrEmpty( productID ))
            {
                IAPManager.Instance.PurchaseFailed("Empty product ID");
                return;
            }
            IAPManager.Instance.Purchase( productID );
        } else if ( button.Equals( "Fade Panel" )) {
        } else if ( button.StartsWith("BTN_Powerup_Info")) {
            // The name's last character selects the help page: 2 Bomb, 3 Freeze, 4 Shield.
            GameObject go = PopupManager.Instance.Push( PopupLayout.Popup_PowerupHelp);
            if ( button.EndsWith( "2" ))
            {
                go.GetComponent<Popup_PowerupHelp>().SetType( PowerupType.Bomb );
            } else if ( button.EndsWith( "3" ))
            {
                go.GetComponent<Popup_PowerupHelp>().SetType( PowerupType.Freeze );
            } else if ( button.EndsWith( "4" ))
            {
                go.GetComponent<Popup_PowerupHelp>().SetType( PowerupType.Shield );
            }
        } else if ( button.Contains ("BTN_Powerup_Game" )) {
            GameObject.Find(button).GetComponent<PowerupTabScript>().Tapped();
        } else if ( button.Contains("BTN_Powerup_Buy")) {
            Debug.Log("BUTTON PRESSED: " + button );
            bool needsIncrement = true;
            bool doNotification = false;
            bool hideCountdown = false;
            int bonus = 0;
            Dictionary<string, string> data = new Dictionary<string, string>();
            int uses = 1;
            if ( OfferManager.Instance.IsVisible )
            {
                Popup_Banner pb = PopupManager.Instance.GetCurrentPopup().GetComponent<Popup_Banner>();
                if ( pb != null) {
                    uses += System.Convert.ToInt32(pb.Objects[1]);
                } else {
                    OfferManager.Instance.Dismiss();
                }
            }

        }
    }

    /// <summary>
    /// Marks the game as starting, takes one life, pulses the pressed button and waits the clip
    /// length before starting.
    /// </summary>
    private IEnumerator PlayCR()
    {
        goingToGame = true;
        // The button name depends on whether this is the menu Play or the game-over Retry.
        string name = state == AppState.MainMenu ? "BTN_Play" : "BTN_Retry";
        GameObject go = GameObject.Find(name);
        go.animation.Play( "ButtonPulse_Spike" );
        PlaySound(AC_Chime, 0.6f);

        LivesManager.Instance.RemoveLife();

        AnimationClip clip = go.animation.GetClip("ButtonPulse_Spike");

        yield return new WaitForSeconds( clip.length);
        
        if ( state == AppState.MainMenu )
        {
            // The life was already taken above, so the start path is told not to take another.
            MenuToGame(false);
        } else {
            currentGODirection = GameOverDirection.Retry;
            FinalScreens();
        }
    }

    /// <summary>
    /// Lets the pulse finish its current loop before stopping: clip length 1.0 at time 2.3 leaves
    /// 0.7 seconds to wait.
    /// </summary>
    private IEnumerator StopPlay()
    {
        string name = state == AppState.MainMenu ? "BTN_Play" : "GO_Play";
        GameObject go = GameObject.Find(name);

        AnimationState AS = go.transform.parent.animation[go.transform.parent.animation.clip.name];
        float timeLeft = AS.length - (AS.time % AS.length);

        yield return new WaitForSeconds ( timeLeft );
        go.transform.parent.animation.Stop();
    }

    /// <summary>
    /// Takes a life, flies a copy of the menu heart into the play button while blocking input, then
    /// starts the game or the retry path.
    /// </summary>
    private IEnumerator AnimatePlay() {
        LivesManager.Instance.RemoveLife();
        bool menu = state == AppState.MainMenu;
        BlockInput = true;
        GameObject GO_Heart = GameObject.Find( "GO_Play" );
        GameObject go = GameObject.Find( "GO_MenuLife" );
        GameObject heart = (GameObject)Instantiate(go);
        GameObject heart2 = (GameObject)Instantiate(go);
        // The second copy follows the first exactly but sits on the Powerup layer, so it is also
        // drawn by cameras that render that layer.
        heart2.layer = LayerMask.NameToLayer("Powerup");
        heart.transform.position = new Vector3(go.transform.position.x, GO_Heart.transform.position.y - 0.1f, go.transform.position.z);
        heart2.transform.position = heart.transform.position;
        PlaySound ( AC_Chime, 0.6f);

        float speed = 2f;
        // The lerp factor grows 6 per second, so the heart accelerates; the loop ends once it is
        // within 1 unit of the button.
        while (Vector3.Distance(heart.transform.position, GO_Heart.transform.position) > 1) {
            speed += Time.deltaTime * 6;
            heart.transform.position = Vector3.Lerp(heart.transform.position, GO_Heart.transform.position, Time.deltaTime * speed);
            heart.transform.localScale = Vector3.Lerp(heart.transform.localScale, GO_Heart.transform.localScale, Time.deltaTime * 2f);

            heart2.transform.position = heart.transform.position;
            heart2.transform.localScale = heart.transform.localScale;
            yield return null;
        }
        GO_Heart.transform.parent.animation.Play("ButtonPulse_Spike", PlayMode.StopSameLayer);
        Destroy(heart);
        Destroy(heart2);
        yield return new WaitForSeconds(GO_Heart.transform.parent.animation.clip.length);
        BlockInput = false;
        if ( menu )
        {
            MenuToGame(false);
        } else {
            currentGODirection = GameOverDirection.Retry;
            FinalScreens();
        }
    }

    private IEnumerator WaitForGetCoins () {
        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// One-shot handler: unsubscribes itself, drops the loader, and shows a success popup only if
    /// the like registered.
    /// </summary>
    private void likedUsEvent()
    {
        SocialNetworkingManager.likedUsEvent -= likedUsEvent;

        HideLoader();

        if ( SocialNetworkingManager.Instance.HasLiked)
        {
            PopupManager.Instance.Push(PopupLayout.Popup_FacebookLikeSuccess);
        }
    }

    #region ButtonPress Actions

    public void PromptPowerupUnlock(string button) { }

    /// <summary>
    /// Starts the new game immediately after asking for an interstitial; nothing waits for the ad
    /// to close.
    /// </summary>
    public void IntersitialAd() {
        ADManager.Instance.ShowInterstitial();
        NewGame();
    }

    public void ScheduleLifeGift()
    {
    }

    /// <summary>
    /// Cancels every pending unlock coroutine, drops locks whose time has passed, restarts the
    /// rest, then resets buttons for the dropped ones and persists.
    /// </summary>
    public void RescheduleAllUserLifeSends() {
        StopCoroutine("ScheduleLifeSend");
        List<string> reset = new List<string>();
        foreach(KeyValuePair<string, object> kv in dictOfSendLocks)
        {
            int time = Convert.ToInt32(kv.Value);
            if (TimeSinceEpoch() > time)
            {
                // Expired ids are collected and removed after the loop, since the dictionary
                // cannot change while it is enumerated.
                reset.Add(kv.Key);
            } else {
                // modify is false, so restarting leaves the stored time untouched.
                ScheduleLifeSendEligible(kv.Key, time, false);
            }
        }

        foreach( string l in reset)
        {
            dictOfSendLocks.Remove(l);
        }

        Screen_MainMenu menu = ScreenManager.Instance.GetCurrentScreen( ).GetComponent<Screen_MainMenu> ( );
        if ( menu != null )
        {
            menu.socialList.ChangeButtonState(reset, FBButtonState.SendLife);
        }

        SaveLifeSendData();
    }

    public void ScheduleLifeSendEligible(string receivingUser, int time, bool modify)
    {
        // String-started coroutines take one argument, so the id and unlock time travel as
        // "id_time"; starting by name lets RescheduleAllUserLifeSends stop them all together.
        StartCoroutine("ScheduleLifeSend", receivingUser + "_" + time );
        if ( modify )
        {
            if ( !dictOfSendLocks.ContainsKey( receivingUser ))
            {
                dictOfSendLocks.Add ( receivingUser, time );
            } else {
                // An existing lock for the user is overwritten with the new time.
                dictOfSendLocks [ receivingUser ] = time;
            }
        }
    }

    public void SaveLifeSendData ( )
    {
        // Writes the whole lock dictionary as JSON under the key read back in Awake.
        PlayerPrefs.SetString ( "LifeSendEligble", Json.Serialize ( dictOfSendLocks ) );
    }

    private IEnumerator ScheduleLifeSend(string timeAndID) 
    {
        // Splits on the last '_' so ids that contain underscores stay whole.
        string id = timeAndID.Substring( 0, timeAndID.LastIndexOf("_"));
        int time = Convert.ToInt32(timeAndID.Substring(timeAndID.LastIndexOf("_") + 1));

        // Converts the unlock time into seconds left: unlock 1000 and now 940 wait 60 seconds
        // before the send button returns.
        time -= (int)TimeSinceEpoch();
        yield return new WaitForSeconds(time);
        List<string> ids = new List<string>( );
        ids.Add(id);
        Screen_MainMenu menu = ScreenManager.Instance.GetCurrentScreen().GetComponent<Screen_MainMenu>();
        if ( menu != null )
        {
            menu.socialList.ChangeButtonState(ids, FBButtonState.SendLife);
        }

        UserManager.Instance.GetSendUsers();
    }

    /// <summary>
    /// Starts a round from the menu; with removeLife it takes a life first, or opens the lives
    /// popup and stops when none are left.
    /// </summary>
    public void MenuToGame(bool removeLife = true) 
    {
        hasUsedSecondChance = false;
        if ( removeLife )
        {
            if (LivesManager.Instance.Lives > 0)
            {
                LivesManager.Instance.RemoveLife();
            } else {
                BuyLives( LivesManager.Instance.Lives < GameManifest.Instance.GeneralData.maxLives);
                return;
            }
        }

        // Reaching zero lives triggers the life-gift scheduler.
        if ( LivesManager.Instance.Lives == 0 )
        {
            ScheduleLifeGift();
        }
        // A zero drop timer is overwritten when LaunchGame sets dropTime from initialDropTime.
        dropTime = 0.0f;
        IntersitialAd();
        Save();
    }

    public void BuyLives(bool includeTime) {
        PopupManager.Instance.Push( PopupLayout.Popup_Lives);
    }

    // Used to add in a delay to login
    public void TourneyAndLifeFeedLoaded() {
                Debug.Log("APP STATE: " + state );
        loadCount++;
        if ( loadCount == 2)
        {
            if ( state == AppState.MainMenu )
            {
                Debug.Log("FROM HERP 2");
                PostLoginLogic();
            } else {
                runLoginLogic = true;
            }
        }
    }

    /// <summary>
    /// Reports the friend count, then, only when no popup is open, shows tournament winners or the
    /// life feed if it has entries.
    /// </summary>
    private void PostLoginLogic()
    {
        Debug.Log("POST LOGIN LOGIC...");
        Dictionary<string, string> userAtts = new Dictionary<string, string>();
        userAtts.Add("num_friends", UserManager.Instance.DictionaryOfUserData.Count.ToString());
        SwrveComponent.Instance.SDK.UserUpdate(userAtts);

        if (PopupManager.Instance.GetCurrentPopup() == null)
        {
            if ( ScoreManager.Instance.TourneyWinnerData.Count > 0) {
                Debug.Log("TLC - Show tourney");
                StartCoroutine( WaitToPushTourney());
            } else {
                Instance.PostFBLogin(true);
                if ( LivesManager.Instance.LivesReceived.Count + LivesManager.Instance.LivesRequested.Count > 0)
                {
                    StartCoroutine( WaitToPushLF( ));
                }
            }
        }
    }

    /// <summary>
    /// Waits a frame with the loader up before pushing the tournament screen.
    /// </summary>
    private IEnumerator WaitToPushTourney()
    {
        ShowLoader(FadeHeight.Low);
        yield return null;
        Instance.PostFBLogin(true);
        ScreenManager.Instance.Push(ScreenType.Screen_Tournament);
        HideLoader ( );
    }

    private IEnumerator WaitToPushLF()
    {

        yield return null;
        GameObject go = PopupManager.Instance.Push(PopupLayout.Popup_LifeFeed);
        go.GetComponent<Popup_LifeFeed>().SetUp(true);

    }

    /// <summary>
    /// Each call must be matched by one HideLoader; the counter keeps overlapping loaders from
    /// hiding each other.
    /// </summary>
    public void ShowLoader(FadeHeight height = FadeHeight.Low) 
    {
        loader++;
        SetFadePanel(true, height);
        ETCManager.Instance.ShowLoader(true);
    }

    public enum FadeHeight {
        Low, Medium, High
    }

    private enum GameOverDirection {
        Retry, Menu
    }

    /// <summary>
    /// Moves and toggles the input-blocking panel; hiding while a popup is visible only resets its
    /// position and keeps it blocking.
    /// </summary>
    public void SetFadePanel(bool show, FadeHeight height = FadeHeight.Low)
    {
        if (PopupManager.Instance.IsVisible && !show)
        {
            fadePanel.transform.position = fadePanelOrigin;
            return;
        }

        switch (height)
        {
            case FadeHeight.High:
                // High raises the panel 7 units above its origin and Medium 5.
                fadePanel.transform.position = fadePanelOrigin + (Vector3.up * 7);
                break;
            case FadeHeight.Medium:
                fadePanel.transform.position = fadePanelOrigin + (Vector3.up * 5);
                break;
            case FadeHeight.Low:
                fadePanel.transform.position = fadePanelOrigin;
                break;
        }
        fadePanel.collider.enabled = show;
        fadePanel.renderer.enabled = show;
        fadeEnabled = show;
    }

    /// <summary>
    /// Two ShowLoader calls give loader 2: the first HideLoader goes to 1 and re-shows the native
    /// spinner, the second reaches 0 and drops the fade unless the life feed popup is on top.
    /// </summary>
    public void HideLoader()
    {
        loader--;
        ETCManager.Instance.ShowLoader(false);
        if (loader < 1)
        {
            loader = 0;
            if (PopupManager.Instance.IsVisible)
            {
                if (PopupManager.Instance.GetCurrentPopup() is Popup_LifeFeed)
                {
                    FFPopup p = PopupManager.Instance.GetCurrentPopup();
                    Popup_LifeFeed plf = (Popup_LifeFeed)p;
                    if (plf != null)
                    {
                        return;
                    }
                }
            }
            SetFadePanel(false, FadeHeight.Low);
        } else {
            ETCManager.Instance.ShowLoader( true );
        }
    }

    #region Time Delay Coroutines
    /// <summary>
    /// Shows the loader for a fixed time unless a popup is already visible.
    /// </summary>
    private IEnumerator ShowLoaderFor ( float time)
    {
        if 
            ( PopupManager.Instance.IsVisible )
            {
                yield break;
            }
        ShowLoader();
        yield return new WaitForSeconds( time );
        HideLoader();
    }


    #endregion

    /// <summary>
    /// Uses local DateTime.Now against the UTC epoch, so it differs from TimeSinceEpoch by the
    /// local UTC offset; speed bonus and tournament timing use this basis.
    /// </summary>
    public double TimeNow()
    {
        return (System.DateTime.Now - epoch).TotalSeconds;
    }

    public void DoTwitterPost(bool success)
    {
        // The coin reward is paid once ever, guarded by a persisted flag; the success popup shows
        // every time.
        if ( success )
        {
            if ( !shareBricksTwitter )
            {
                shareBricksTwitter = true;
                CurrencyManager.Instance.Add ( 500, true);
                Save ( );
            }
            PopupManager.Instance.Push( PopupLayout.Popup_TweetSuccessful );
        } else {
            PopupManager.Instance.Push( PopupLayout.Popup_TweetFailed );
        }
    }

    /// <summary>
    /// Also called when leaving the menu, where the screen refresh is skipped.
    /// </summary>
    public void DoFacebookMenu()
    {
        GetFBResetTime(false);
        if (state == AppState.MainMenu) {
            ScreenManager.Instance.GetCurrentScreen().GetComponent<Screen_MainMenu>().Populate(true);
            HideLoader();
        }
    }
    /// <summary>
    /// Takes down the login loader first; FB_LOGGEDIN is written only once.
    /// </summary>
    public void PostFBLogin(bool success) {
        HideLoader ( );
        if (success) {
            DoFacebookMenu();
            if (PlayerPrefs.GetInt("FB_LOGGEDIN") == 0)
            {
                PlayerPrefs.SetInt("FB_LOGGEDIN", 1);
                PlayerPrefs.Save();
            }
        } else {
            fbState = DoFacebook.FBNone;
            DoFacebookMenu();
            PopupManager.Instance.Push( PopupLayout.Popup_FacebookLoginFailed );
        }
    }

    public void DoFacebookPost(bool success)
    {
        // The Facebook share reward is once only as well, 100 coins against 500 for Twitter.
        if ( success )
        {
            if ( !shareBricksFacebook )
            {
                shareBricksFacebook = true;
                CurrencyManager.Instance.Add ( 100, true);
                Save ( );
            }
            PopupManager.Instance.Push( PopupLayout.Popup_FacebookPostSuccessful );
        } else {
            PopupManager.Instance.Push( PopupLayout.Popup_FacebookPostFailed );
        }
    }
    #endregion

    #region Loading/Saving
    /// <summary>
    /// Returns at once while Load runs, because Load calls setters that call Save and would write
    /// half-loaded values.
    /// </summary>
    public void Save() {
        if (isLoading) { return; }

        PlayerPrefs.SetString("OPTIONS_NOTIFICATIONS", notifications ? "1" : "0");
        PlayerPrefs.SetString("OPTIONS_SOUND", sound ? "1" : "0");
        PlayerPrefs.SetString("OPTIONS_MUSIC", music ? "1" : "0");
        PlayerPrefs.SetInt("FB_LOGIN_GIFT", hasGiftedLives ? 1 : 0 );
        PlayerPrefs.SetInt("SCORE_GAMES", totalGamesPlayed);
        PlayerPrefs.SetString("ZEROLIVES", "" + zeroLives);
        PlayerPrefs.SetString("HAS_SHOWN_RATE", hasAskedForRank ? "1" : "0");
        PlayerPrefs.SetInt("XP_LEVEL", currentLevel);
        PlayerPrefs.SetInt("XP_PERCENT", xpPercent);
        PlayerPrefs.SetInt("BRICKS_FACEBOOK", shareBricksFacebook ? 1 : 0);
        PlayerPrefs.SetInt("BRICKS_TWITTER", shareBricksTwitter ? 1 : 0);
        PlayerPrefs.SetString("SHOWN_POWERUP", hasShownPupPopup ? "1" : "0" );
        PlayerPrefs.SetString("PRODUCT_LAST", string.Empty + productUpdateTime );
        PlayerPrefs.SetString("FB_HASH", FBtourneyHash);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Switching off also cancels scheduled local notifications, and Save persists the setting.
    /// </summary>
    public void SetNotifications(bool enabled)
    {
        notifications = enabled;
        if ( notifications)
        {
            ETCManager.Instance.SetUrbanAirshipNotificationTypes(NotificationMask.All);
        } else {
            ETCManager.Instance.SetUrbanAirshipNotificationTypes(NotificationMask.None);
            ETCManager.Instance.CancelAllLocalNotifications();
        }
        Save();
    }

    public void SetSound(bool enabled)
    {
        sound = enabled;
        Save();
    }

    public void SetMusic(bool enabled)
    {
        music = enabled;
        PlayMusic( enabled );
        Save();
    }

    /// <summary>
    /// Options default to on and level to 1; setters are used so their side effects, such as
    /// starting music, happen, while isLoading suppresses their saves.
    /// </summary>
    public void Load() {
        isLoading = true;

        string notifs = PlayerPrefs.GetString("OPTIONS_NOTIFICATIONS", "1");
        string sfx = PlayerPrefs.GetString("OPTIONS_SOUND", "1");
        string snd = PlayerPrefs.GetString("OPTIONS_MUSIC", "1");

        SetNotifications(notifs.Equals("1"));
        SetSound(sfx.Equals("1"));
        SetMusic(snd.Equals("1"));

        totalGamesPlayed = PlayerPrefs.GetInt("SCORE_GAMES", 0);
        hasGiftedLives = PlayerPrefs.GetInt("FB_LOGIN_GIFT", 0) == 1;
        hasAskedForRank = PlayerPrefs.GetString("HAS_SHOWN_RATE", "0").Equals("1");
        FBtourneyHash = PlayerPrefs.GetString("FB_HASH", "-1");
        currentLevel = PlayerPrefs.GetInt("XP_LEVEL", 1);
        xpPercent = PlayerPrefs.GetInt("XP_PERCENT", 0);
        oldLevel = currentLevel;
        totalGamesPlayed = PlayerPrefs.GetInt("SCORE_GAMES");
        shareBricksFacebook = PlayerPrefs.GetInt("BRICKS_FACEBOOK", 0) == 1;
        shareBricksTwitter = PlayerPrefs.GetInt("BRICKS_TWITTER", 0) == 1;
        // A missing or unparsable value leaves zeroLives at 0 from TryParse, or -1 when the key is
        // absent.
        double.TryParse(PlayerPrefs.GetString("ZEROLIVES", "-1"), out zeroLives);
        // Needs currentLevel, which is loaded just above.
        CheckPowerups();
        productUpdateTime = double.Parse( PlayerPrefs.GetString("PRODUCT_LAST", "-1") );
        hasShownPupPopup = PlayerPrefs.GetString("SHOWN_POWERUP", "0").Equals("1");

        isLoading = false;
        // Startup analytics are sent once per session even if Load runs again.
        if (!launchReport)
        {
            AnalyticsManager.Instance.SessionProperties();
            launchReport = true;
            AnalyticsController.Instance.GenericReportWithParameters("3ttfsu", null);
        }
    }
    #endregion
    /// <summary>
    /// Expects "#RRGGBBAA": "#FF8000FF" gives (1, 0.502, 0, 1); a shorter string makes Substring
    /// throw.
    /// </summary>
    public Color HexToColour(string hex) {
        string hexRed = hex.Substring(1, 2); // Hex value for Red
        string hexGreen = hex.Substring(3, 2); // Hex value  for Green
        string hexBlue = hex.Substring(5, 2); // Hex value for Blue
        string hexAlpha = hex.Substring(7, 2); // Hex value for Alpha

        float red = (float)(HexStringToInt(hexRed)) / 255f;
        float green = (float)(HexStringToInt(hexGreen)) / 255f;
        float blue = (float)(HexStringToInt(hexBlue)) / 255f;
        float alpha = (float)(HexStringToInt(hexAlpha)) / 255f;

        return new Color(red, green, blue, alpha);
    }

    /// <summary>
    /// Reads the string right to left with a rising power of 16: "8F" gives 15 × 1 + 8 × 16 = 143;
    /// any character outside 0-9 and A-F returns -1.
    /// </summary>
    private int HexStringToInt(string hexString) {
        int intVal = 0;
        int iPow = 1;

        hexString = hexString.ToUpper(); //Uppercase the input string
        char[] CharArray = hexString.ToCharArray(0, hexString.Length); //Get the hex as a char array for easier manipulation

        for (int i = hexString.Length - 1; i >= 0; i--) {
            int iVal = 0;

            if ((CharArray[i] >= 0x30) && (CharArray[i] <= 0x39)) //If we are a valid digit
                iVal = CharArray[i] - 48; //Subtract 48('0') to our value
            else if ((CharArray[i] >= 0x41) && (CharArray[i] <= 0x46)) // Received a hex char A-F, then
                iVal = CharArray[i] - 65 + 10; // subtract 65('A') and add 10
            else
                return -1; // Ooops an incorrect char, return -1

            //=> Shift the value to left base 16 ^ (power = hexString.Length - 1 - i)
            intVal += iVal * iPow;

            //=> Pow multiply by 16
            iPow *= 16;
        }
        return intVal;
    }

    /// <summary>
    /// Handles a URL-escaped JSON object, optionally behind the app's URL-scheme prefix; any
    /// exception in parsing or handling is caught and only logged.
    /// </summary>
    public void DeepLink (string link) {
        try {
            Debug.Log("DL: " + link);
            if (string.IsNullOrEmpty(link))
            {
                return;
            }

            link = WWW.UnEscapeURL(link);
            if (link.Contains("bubbleshotfree://json?"))
            {
                link = link.Replace("bubbleshotfree://json?", string.Empty);
            }
            // Each top-level key acts on its own: link opens a web page, iap buys, navigation can
            // open the coin shop, gift grants items, exclusive stores rewards and buys.
            Dictionary<string, object> wrapper = (Dictionary<string, object>)Json.Deserialize(link);
            if (wrapper == null) {
                return;
            }
            foreach(KeyValuePair<string, object> kvp in wrapper)
            {
                switch(kvp.Key)
                {
                    case "link":
                        ETCManager.Instance.ShowWebPage (Convert.ToString(kvp.Value));
                        break;
                    case "iap":
                        IAPManager.Instance.Purchase(Convert.ToString(kvp.Value));
                        break;
                    case "navigation":
                        string type = Convert.ToString(kvp.Value);
                        switch(type)
                        {
                            case "coin_shop":
                                // Opening the coin shop mid-game first leaves the round for the
                                // menu.
                                if ( gameStarted || ScreenManager.Instance.GetCurrentScreen() is Screen_Game ) 
                                {
                                    EndGameCamera();
                                    SwitchState(AppState.MainMenu);
                                }
                                PopupManager.Instance.PopAll();
                                PopupManager.Instance.Push(PopupLayout.Popup_Coins);
                                break;
                        }
                        break;
                    case "gift":
                        {
                            Debug.Log("DL 2");
                            // gift expects a list like [{"item":"coins","amount":50}], which
                            // grants 50 coins; a missing amount means 1.
                            List<object> gifts = (List<object>)kvp.Value;
                            foreach(object o in gifts )
                            {
                                Debug.Log( "DL 3" );
                                Dictionary<string, object> gift =(Dictionary<string, object>)o;
                                string item = Convert.ToString(gift["item"]);

                                int amount = 1;
                                if ( gift.ContainsKey ( "amount"))
                                {
                                    amount = Convert.ToInt32(gift["amount"]);
                                }
                                Gift (item, amount);
                            }
                            break;
                        }
                    case "exclusive":
                        {
                            Dictionary<string, object> idenfitied = (Dictionary<string, object>)kvp.Value;
                            List<object> rewards = (List<object>)idenfitied["rewards"];
                            foreach( object o in rewards )
                            {
                                Dictionary<string, object> gift = (Dictionary<string, object>)o;
                                string item = Convert.ToString(gift["item"]);
                                int amount = 1;
                                if ( gift.ContainsKey ( "amount" ))
                                {
                                    amount = Convert.ToInt32( gift["amount"] );
                                }

                                // Exclusive rewards are only recorded here; the item is bought
                                // next and ExclusiveOfferRewards grants the recorded amounts.
                                if ( !deepLinkRewards.ContainsKey ( item ))
                                {
                                    deepLinkRewards.Add ( item, amount );
                                }
                            }
                            IAPManager.Instance.Purchase( Convert.ToString ( idenfitied ["item"]));
                            break;
                        }
                }
            }
        } catch ( Exception ) {
            Debug.Log("***CAUGHT***");
        }
    }

    /// <summary>
    /// Grants every stored exclusive reward through Gift.
    /// </summary>
    public void ExclusiveOfferRewards()
    {
        Debug.Log("OFFER EXCLUSIVE REWARDS: " + deepLinkRewards.Count);

        foreach ( KeyValuePair<string, int> kvp in deepLinkRewards)
        {
            Gift ( kvp.Key, kvp.Value );
        }
    }

    /// <summary>
    /// Item names map to lives, coins, unlocks or powerup charges; unknown names are ignored.
    /// </summary>
    public static void Gift (string item, int amount)
    {
        switch ( item )
        {
            case "lives":
                LivesManager.Instance.Add(amount, true, true);
                break;
            case "coins":
                CurrencyManager.Instance.Add(amount, true);
                break;
            case "unlock_bomb":
                PowerupManager.Instance.Unlock(PowerupType.Bomb, false );
                break;
            case "unlock_shield":
                PowerupManager.Instance.Unlock(PowerupType.Shield, false);
                break;
            case "unlock_rainbow":
                PowerupManager.Instance.Unlock(PowerupType.Rainbow, false);
                break;
            case "unlock_freeze":
                PowerupManager.Instance.Unlock(PowerupType.Freeze, false);
                break;
            case "bomb":
                PowerupManager.Instance.Add(PowerupType.Bomb, amount);
                break;
            case "freeze":
                PowerupManager.Instance.Add(PowerupType.Freeze, amount);
                break;
            case "rainbow":
                PowerupManager.Instance.Add(PowerupType.Rainbow, amount);
                break;
            case "shield":
                PowerupManager.Instance.Add(PowerupType.Shield, amount);
                break;
        }
    }

    /// <summary>
    /// Resume counts a launch, restores life-send timers and finishes a pending Facebook action;
    /// backgrounding schedules notifications, saves, and pauses live gameplay.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (!paused) {
            if (!hasReviewed)
            {
                reviewLaunches++;
                PlayerPrefs.SetInt("REVIEW_LAUNCHES", reviewLaunches);
            }

            RescheduleAllUserLifeSends();
            if (fbState != DoFacebook.FBNone)
            {
                StartCoroutine(DoFacebookAfterLogin());
            }
        } else {
            ScheduleNotifications();
            Save();
            // Only pauses a started, non-tutorial round that is not over and not behind an ad.
            if (state == AppState.Game && tutorialCompleted && !gameover && !ADManager.Instance.IsShowing && gameStarted ) {
                Pause();
            }
        }
    }

    private void SendPowerAnalytics ( )
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("rainbow", PowerupManager.Instance.GetAmount( PowerupType.Rainbow).ToString());
        data.Add("bomb", PowerupManager.Instance.GetAmount( PowerupType.Bomb).ToString());
        data.Add("shield", PowerupManager.Instance.GetAmount( PowerupType.Shield).ToString());
        data.Add("freeze", PowerupManager.Instance.GetAmount( PowerupType.Freeze).ToString());
        AnalyticsController.Instance.GenericReportWithParameters("54kr6f", data);
    }

    /// <summary>
    /// Waits a second after resume, acts on the pending Facebook action, then clears it.
    /// </summary>
    private IEnumerator DoFacebookAfterLogin() 
    {
        yield return new WaitForSeconds(1f);
        switch ( fbState )
        {
            case DoFacebook.FBShare:
                break;
            case DoFacebook.FBBrag:
                SwitchState( AppState.LevelComplete );
                break;
        }
        fbState = DoFacebook.FBNone;
    }

    public void DoAfterNetwork(DoNetwork d) {
        switch (d) {
            case DoNetwork.NoNetwork: {
                    PopupManager.Instance.Push(PopupLayout.Popup_NetworkFail);
                    break;
                }
            case DoNetwork.FacebookLogin: {
                    break;
                }
            case DoNetwork.FacebookGetScores: {
                    break;
                }
            case DoNetwork.MoreGames: {
                    ETCManager.Instance.ShowWebPage(isAndroid() ? "http://games.example/apps-games.php?appid=274" : isPro ?"http://games.example/apps-games.php?appid=272" : "http://games.example/apps-games.php?appid=273");
                    break;
                }
            case DoNetwork.FacebookLike: {
                    break;
                }
            case DoNetwork.BuyBricks: {
                    break;
                }
            case DoNetwork.UploadScore: {
                    break;
                }
            case DoNetwork.FenreviaPopup: {
                    StartCoroutine(FenreviaPopup());
                    break;
                }
        }
    }

    /// <summary>
    /// Advances the end-of-round chain: Game or Pause shows a due tooltip or the game-over screen,
    /// HighScore leads to RankUp or LevelComplete, and RankUp may add the unlock popup.
    /// </summary>
    public void EndOfLevelPopups( AppState current )
    {
        switch ( current)
        {
            case AppState.Game:
            case AppState.Pause:
                TooltipType tt = TooltipManager.Instance.CheckTooltips(false);
                if ( tt != TooltipType.None )
                {
                    Pause(false);
                    Popup_Tooltip pt = PopupManager.Instance.Push(PopupLayout.Popup_Tooltip).GetComponent<Popup_Tooltip>();
                    pt.Setup( tt );
                } else { 
                    fadeEnabled = false;
                    SwitchState( AppState.Rackup );
                }
                break;
            case AppState.HighScore:
                if ( hasLevelledUp )
                {
                    SwitchState (AppState.RankUp);
                } else {
                    SwitchState( AppState.LevelComplete );
                }
                break;
            case AppState.RankUp:
                Instance.SwitchState( AppState.LevelComplete );

                int pinIndex = -1;
                // Checks enum values 1 to 3; a type counts as newly unlocked when the level
                // qualifies and its amount reads -1.
                for ( int i = 1; i < 4; i++)
                {
                    PowerupType type = (PowerupType)i;
                    if ( Instance.currentLevel >= GameManifest.Instance.GetPowerupData(type).unlockLevel && PowerupManager.Instance.GetAmount( type ) == -1 )
                    {
                        pinIndex = i;
                    }
                }

                if ( pinIndex > -1 )
                {
                    SwitchState(AppState.UnlockedPopup);
                }
                break;
            case AppState.UnlockedPopup:
                SwitchState( AppState.LevelComplete );
                break;
            case AppState.LevelComplete:
                break;
        }
    }

    private void AskForReview()
    {
        
    }

    private IEnumerator FenreviaPopup()
    {
        yield return new WaitForSeconds(5f);
        WWW www = new WWW(isAndroid() ? "http://messages.example/admin/message/get-alert.php?appid=274" : isPro ? "http://messages.example/admin/message/get-alert.php?appid=272" : "http://messages.example/admin/message/get-alert.php?appid=273");
        yield return www;
    }

    /// <summary>
    /// Returns true on every call.
    /// </summary>
    public bool isAndroid()
    {
        return true;
    }

    /// <summary>
    /// Fixed tuning applied once at startup.
    /// </summary>
    public void SetupGame() {
        speedShot = 1.2;
        bubbleMultiplier = 120;
        dropCap = 1;
        isSetUp = true;
    }

    /// <summary>
    /// Ends the round at once, computes coins, stops the alarm and freeze, and plays the collapse
    /// in GameOverCR.
    /// </summary>
    public void GameOver() {
        gameover = true;
        // Integer division then a cap: score 12345 with scale 1000 gives 12, capped to 10 when
        // coinsEarnedMax is 10.
        coinsEarned = Mathf.Min((ScoreManager.Instance.LevelScore / GameManifest.Instance.GeneralData.coinsEarnedScale), GameManifest.Instance.GeneralData.coinsEarnedMax);

        glass.audio.Stop();
        glass.renderer.enabled = false;

        dotReflection.SetDotActive(false);
        hasDoneScoreCount = false;
        StartCoroutine(Freezy(false));

        StartCoroutine(GameOverCR());

        // Finishing the first game also finishes the tutorial.
        if ( !tutorialCompleted )
        {
            tutorialCompleted = true;
            PlayerPrefs.SetInt("TUTORIAL_COMPLETED", 1);
            SwrveComponent.Instance.SDK.NamedEvent("tutorial.end", null);
        }
    }

    private IEnumerator GameOverCR()
    {
        if (Instance.sound) {
            Instance.PlaySound(Instance.levelFailedNoise, 0.6f);
        }
        // Pops the board one row at a time from row 22 upward, 0.04 seconds apart.
        for (int y = 22; y >= 0; y--) {
            for ( int x = 0; x < BubbleManager.GRID_WIDTH; x++)
            {
                BubbleScript bubble = BubbleManager.Instance.GetBubble(x, y);
                if ( bubble!= null )
                {
                    bubble.Kill(KillType.PopGameOver);
                }
            }

            yield return new WaitForSeconds(0.04f);
        }

        GameObject go = GameObject.Find( "AN_Timer" );
        if ( go != null )
        {
            go.animation.Play();
        }
        // Waits for the timer animation when it exists, otherwise continues at once.
        yield return new WaitForSeconds( go != null ? go.animation.clip.length : 0);

        numberOfPlays++;
        PlayerPrefs.SetInt("PLAYS", numberOfPlays);
        // Dock bubbles shrink only after the end-of-round chain has started.
        EndOfLevelPopups( AppState.Game );

        primeBubble.Shrink(true);
        activeBubble.Shrink(true);

        nextBubble.Shrink(true);
    }

    /// <summary>
    /// Builds row and column positions from the camera size and the shared pool of falling bubbles.
    /// </summary>
    private void SetUpGame() {
        YPOS = new float[BubbleManager.GRID_HEIGHT];
        XPOS = new float[BubbleManager.GRID_WIDTH, 2];
        float cameraSize = base.GetComponent<CameraSettings >( ).GetCamSize() - 1.0f;
        for (int i = 0; i < YPOS.Length; i++) {
            // Rows step 4.6 units down from the top: GetCamSize 11 gives cameraSize 10, so YPOS[0]
            // is 37.6 and YPOS[1] is 33.0.
            YPOS[i] = cameraSize + 27.599998f - i * 4.6f;
        }
        for (int i = 0; i < BubbleManager.GRID_WIDTH; i++) {
            XPOS[i, 0] = BubbleManager.GRID_HORIZ + i * BubbleManager.BUBBLE_SIZE;
            XPOS[i, 1] = -18.7f + i * BubbleManager.BUBBLE_SIZE;
        }

        // Creates 40 more falling bubbles each time this runs.
        droppingBubbles = new DroppingBubbleScript[40]; // Arbitrary number
        for (int i = 0; i < 40; i++) {
            droppingBubbles[i] = PrefabFactory.Instantiate(droppingBubblePrefab).GetComponent<DroppingBubbleScript>();
            droppingBubbles[i].name = "Dropping bubble";
            droppingBubbles[i].transform.parent = bubbleParent.transform;
        }
    }

    /// <summary>
    /// Zooms and shifts the camera so the play area fills the screen, and derives midGamePoint for
    /// labels.
    /// </summary>
    private void StartGameCamera()
    {
        if (normalCameraSize == 0)
        {
            normalCameraSize = camera.orthographicSize;
        }
        // The span runs from just above row 5, less the row gap, to the alignment object; the
        // header height is added and the total halved to give the orthographic size.
        float locNum = Instance.YPOS[5] - 2.5f - BubbleManager.BUBBLE_GAP_Y;
        float ratioNum = locNum - GO_CameraAlignment.transform.position.z;

        ratioNum += ScreenManager.Instance.DictOfSubScreens[SubScreen.SubScreen_GameTop].GetComponent<Size>().GetSize.y;

        ratioNum /= 2;

        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, GO_CameraAlignment.transform.position.z + ratioNum);

        camera.orthographicSize = ratioNum;

        float nextHeight = ScreenManager.Instance.DictOfSubScreens[SubScreen.SubScreen_GameTop].transform.GetChild(0).transform.position.z - ScreenManager.Instance.DictOfSubScreens[SubScreen.SubScreen_GameTop].GetComponent<Size>().GetSize.y;
        float bottomDeadzone = Instance.shine.transform.position.z;
        // midGamePoint lies halfway between the header's lower edge and the aim dot.
        float difNum = (nextHeight - bottomDeadzone) / 2;
        midGamePoint = bottomDeadzone + difNum;

    }

    /// <summary>
    /// Restores the menu zoom and centres the camera, then notifies listeners.
    /// </summary>
    private void EndGameCamera()
    {
        if (normalCameraSize != 0)
        {
            camera.orthographicSize = normalCameraSize;
        }
        transform.localPosition = new Vector3(0, transform.localPosition.y, 0);
        
        if (cameraSizeAltered != null)
        {
            cameraSizeAltered();
        }
    }

    /// <summary>
    /// Sets the first background colour; the board coroutine starts only if the state is already
    /// Game.
    /// </summary>
    public void StartGame()
    {
        ProgressBackgroundColour (true );
        if (Instance.state == AppState.Game)
        {
            StartCoroutine(StartGameCR());
        }
    }

    /// <summary>
    /// With setup, resets round counters and recreates the dock; then fills the grid and hands over
    /// to the tutorial, a tooltip, or LaunchGame.
    /// </summary>
    private IEnumerator StartGameCR(bool setup = true)
    {
        ScreenManager.Instance.Push( ScreenType.Screen_Game, true, null);
        GO_Background.renderer.material = gameMaterial;
        blockScore = true;
        if (setup)
        {
            StatsManager.Instance.IncrementStat(Stat.TotalPlays);
            dotReflection.Reset();
            oldLevel = currentLevel;

            GO_ProgressionGraphic.SetActive(false);
            finalScreenShown = false;
            isReadyGo = true;
            xpEarned = 0;
            coinsEarned = 0;
            amountOfClearScreens = 1;
            totalGemsClearedInLevel = 0;
            totelEliminationEvents = 0;
            glass.renderer.enabled = false;

            gameover = false;
            newLines = 0;
            ballsShot = 0;
            ballFireTime = 0;
            combo = 0;
            maxCombo = 0;
            gameTime = 0;
            bubblescore = 100;

            if ( primeBubble != null)
            {
                Destroy( primeBubble.gameObject );
            }
            primeBubble = PrefabFactory.Instantiate( bubblePrefab ).GetComponent<BubbleScript>();
            primeBubble.name = "Primed Bubble";
            primeBubble.transform.parent = primedParent.transform;
            primeBubble.transform.localPosition = new Vector3(0, 0, 0);
            primeBubble.renderer.enabled = false;
            primeBubble.gameObject.layer = LayerMask.NameToLayer("DockBubble");

            if (nextBubble != null) {
                Destroy(nextBubble.gameObject);
            }
            nextBubble = PrefabFactory.Instantiate(bubblePrefab).GetComponent<BubbleScript>();
            nextBubble.name = "Next Bubble";
            nextBubble.transform.parent = nextParent.transform;
            nextBubble.transform.localPosition = Vector3.zero;
            nextBubble.gameObject.layer = LayerMask.NameToLayer("DockBubble");

            MT_GameBottom.ApplyMaterialChanges("frame_bottom");
            MT_FrameLeft.ApplyMaterialChanges("frame_left");
            MT_FrameRight.ApplyMaterialChanges("frame_right");
            if ( !tutorialCompleted)
            {
                nextBubbleType = BubbleType.Purple;
            } else {
                // Int Random.Range excludes 5, so the first preview is type 1 to 4; later spawns
                // use 1 to 5.
                nextBubbleType = (BubbleType)UnityEngine.Random.Range(1, 5);
            }

            Instance.SetActive(barrier, false);

            primeBubble.Shrink(false);
            activeBubble.Shrink(false);
            nextBubble.Shrink(false);
        }

        SpawnBubble();
        yield return new WaitForSeconds(0.5f);

        int[,] initialData = new int[BubbleManager.GRID_WIDTH,BubbleManager.GRID_INITIAL];

        if (!tutorialCompleted)
        {
            int row = 0;
            int column = 0;
            // Each whitespace-separated line of the pattern is one grid row starting at
            // GRID_VISIBLE, and each digit is a bubble type along x.
            string pattern = GameManifest.Instance.GetBubblePattern();
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (char.IsNumber(c))
                {
                    initialData[row, column] = Convert.ToInt32(char.GetNumericValue(c));
                    row++;
                }
                else if (c == '\n' || c == ' ')
                {
                    column++;
                    row = 0;
                }
            }
        }

        for ( int x = 0; x < BubbleManager.GRID_WIDTH; x++ )
        {
            for ( int y = 0; y < BubbleManager.GRID_HEIGHT; y++ )
            {
                BubbleScript bubble = BubbleManager.Instance.GetBubble(x, y);
                if ( y < BubbleManager.GRID_INITIAL )
                {
                    BubbleType bt = BubbleType.None;
                    // Rows above GRID_VISIBLE, and every row once the tutorial is done, get random
                    // types 1 to 5.
                    if ( y < BubbleManager.GRID_VISIBLE || tutorialCompleted)
                    {
                        bt = (BubbleType)UnityEngine.Random.Range(1, 6);
                    } else {
                        bt = (BubbleType)initialData[x, y - BubbleManager.GRID_VISIBLE];
                    }
                    bubble.Prime(x, y, bt );
                } else {
                    bubble.Prime(x, y, BubbleType.None );
                }
                bubble.GoStart();
            }
        }

        RefreshAllBubbles();
        yield return new WaitForSeconds(0.5f);

        if ( !tutorialCompleted ) 
        {
            yield return null;
            SwitchState( AppState.Tutorial_A_1);
        } else {
            TooltipType tooltip = TooltipManager.Instance.CheckTooltips(true);
            if (tooltip != TooltipType.None)
            {
                Pause(false);
                Popup_Tooltip pt = PopupManager.Instance.Push(PopupLayout.Popup_Tooltip).GetComponent<Popup_Tooltip>();
                pt.Setup(tooltip);
            }
            else
            {
                LaunchGame();
            }
        }
    }

    /// <summary>
    /// Enters Game, optionally plays Ready-Go, arms the drop timer and scoring, parks the dock and
    /// scales in the powerup tabs.
    /// </summary>
    public void LaunchGame( bool playGetReady = true )
    {
        SwitchState( AppState.Game );
        if ( playGetReady )
        {
            PlayGetReady();
        }
        dropDelay = GameManifest.Instance.GeneralData.initialDropTime;
        dropTime = dropDelay;
        blockScore = false;
        ballReady = false;
        ballFiring = false;

        activeBubble.transform.localPosition = new Vector3(0, 1f, 0);
        primeBubble.transform.localPosition = new Vector3(0, 0, 0);

        float delay = 0.0f;

        foreach(PowerupTabScript p in powerupTabs)
        {
            StartCoroutine( p.ScaleCR(delay) );
            // Tabs appear 0.25 seconds apart in list order.
            delay += 0.25f;
        }
    }

    /// <summary>
    /// start sets the current colour at once; otherwise the index moves on, wrapping from the last
    /// colour to 0, and Update fades to it.
    /// </summary>
    void ProgressBackgroundColour (bool start) {
        Color c = GameManifest.Instance.ProgressionData.LST_BackgroundColours[colourIndex];
        if (!start) {
            if ( colourIndex >= GameManifest.Instance.ProgressionData.LST_BackgroundColours.Count - 1 )
            {
                colourIndex = 0;
            } else {
                colourIndex++;
            }

            lerpBackground = true;
            lerpAmount = 0f;
            c = GameManifest.Instance.ProgressionData.LST_BackgroundColours[colourIndex];
            GO_ProgressionGraphic.SetActive(true);
        }
        else
        {
            gameMaterial.SetColor("_Color", c);
        }
        gameMaterial.SetColor("_TargetColor", c);
        
        // Counts on every call, including the initial colour.
        progressions++;
    }

    /// <summary>
    /// Adds three rows over three frames and rescans only after the last.
    /// </summary>
    IEnumerator NewGrid() {
        for (int i = 0; i < 3; i++) {
            yield return 0;
            NewLine(i == 2 ? true : false);
        }
    }

    /// <summary>
    /// Shifts every column down one row and reuses the bubble from row 22 as a new random row 0.
    /// </summary>
    void NewLine(bool scan) {

        blockFire = true;

        dropTime = dropDelay;
        newLines++;

        BubbleScript[] bubbles = new BubbleScript[BubbleManager.GRID_WIDTH];
        for (int y = 22; y > -1; y--) {
            for (int x = 0; x < BubbleManager.GRID_WIDTH; x++) {
                // Row 22 is kept aside first, given a random type 1 to 5 and placed back at row 0
                // once row 0 has moved to row 1.
                if (y == 22) {
                    bubbles[x] = BubbleManager.Instance.GetBubble(x, 22);
                    bubbles[x].Go(x, 0, (BubbleType)UnityEngine.Random.Range(1, 6), PowerupType.NONE);
                } else {
                    BubbleManager.Instance.SetBubble(x, y + 1, BubbleManager.Instance.GetBubble(x, y));
                    BubbleManager.Instance.GetBubble(x, y + 1).MoveTo(x, y + 1);
                    if (y == 0) {
                        bubbles[x].MoveTo(x, 0);
                        BubbleManager.Instance.SetBubble(x, 0, bubbles[x]);
                    }
                }
            }
        }

        Instance.PlaySound(Instance.newlineNoise, 0.6f);

        if (scan) {
            RefreshAllBubbles();
        }

        blockFire = false;
    }

    /// <summary>
    /// Swaps active and preview colours; not allowed outside Game or while a Bomb or Rainbow is
    /// loaded.
    /// </summary>
    public void SwapActive() {
        if (state != AppState.Game || activeBubble.type == BubbleType.Bomb || activeBubble.type == BubbleType.Rainbow) {
            return;
        }

        BubbleType bt=  activeBubble.GetBubbleType();
        BubbleType next = nextBubble.GetBubbleType();
        activeBubble.SetType(next);
        primeBubble.SetType(next);
        if ( sound )
        {
            PlaySound(AC_Swap, 0.6f);
        }

        nextBubble.StationaryBall();
        nextBubbleType = bt;
        nextBubble.SetType(nextBubbleType);
        dotReflection.ColourBubbles();
    }

    /// <summary>
    /// Recentres the aim and reloads the active bubble from the preview type, then picks a new
    /// preview.
    /// </summary>
    public void SpawnBubble() {
        shine.transform.position = new Vector3(0, shine.transform.position.y, shine.transform.position.z);
        if (!gameover) {
            fireArrow.renderer.enabled = false;
            arrowTarget = new Vector3(0, 0, 20);
            if (gameStarted) {
                ballReady = true;
            }
            activeBubble.name = "Active";
            activeBubble.tag = "GameButton";
            activeBubble.transform.parent = primedParent.transform;
            activeBubble.transform.localPosition = new Vector3(0, 1f, 0);
            if ( !tutorialCompleted )
            {
                if ( state == AppState.Tutorial_A_2 || state == AppState.Tutorial_A_3)
                {
                    activeBubble.transform.localPosition += Vector3.up * 20;
                }
            }
            activeBubble.GoActive(nextBubbleType, true);
            BubbleType next = (BubbleType)UnityEngine.Random.Range(1, 6);
            // While the warning is up, about a third of spawns (rolls 66 to 99) pick the most
            // common colour in row 16, ties going to the lowest type number.
            if (warning && UnityEngine.Random.Range(0, 100) > 65) {
                int[] typeCounts = new int[7];
                for (int y = 16; y < 17; y++) {
                    for (int x = 0; x < BubbleManager.GRID_WIDTH; x++) {
                        BubbleScript bubble = BubbleManager.Instance.GetBubble(x, y);
                        if (bubble != null) {
                            int bt = (int)bubble.GetBubbleType();
                            // Types outside 0 to 6 are counted under 0, which the pick ignores.
                            if (bt < 0 || bt > 6) {
                                bt = 0;
                            }
                            typeCounts[bt]++;
                        }
                    }
                }
                int highest = -1;
                int highestNum = -1;
                for (int i = 1; i < typeCounts.Length; i++) {
                    if (typeCounts[i] > highestNum) {
                        highestNum = typeCounts[i];
                        highest = i;
                    }
                }
                next = (BubbleType)highest;
            }
            nextBubble.StationaryBall();
            nextBubbleType = next;
            nextBubble.SetType(nextBubbleType);
            dotReflection.ColourBubbles();
        }
    }

    /// <summary>
    /// Counts popped bubbles; AfterHit treats three or more as one elimination.
    /// </summary>
    public void ClearedIncrement(bool isPop) {
        if (isPop) {
            hasClearedGems++;
        }
    }

    /// <summary>
    /// Runs after every landing: scores a cleared top row, rescans, updates combo, and performs a
    /// deferred drop.
    /// </summary>
    public void AfterHit() {
        ballsShot++;
        int clearedInTopRow = 0;
        for (int x = 0; x < BubbleManager.GRID_WIDTH; x++) {
            BubbleScript bubble = BubbleManager.Instance.GetBubble(x, BubbleManager.GRID_VISIBLE);
            if (bubble != null) {
                if (bubble.WillBeDestroyed()) {
                    clearedInTopRow++;
                }
            }
        }

        // Clearing all of row GRID_VISIBLE scores 5000 plus 5000 per earlier clear: 10000 the
        // first time, then 15000.
        if (clearedInTopRow == BubbleManager.GRID_WIDTH) {
            ShowLabel(LabelType.MegaPop, new Vector3(0, 0, -7.5f));
            Instance.IncrementScore(5000 + (amountOfClearScreens * 5000));
            amountOfClearScreens++;
            Instance.PlaySound(Instance.NewGridClear, 0.6f);
            NewLine(true);
        }

        bool newLine = RefreshAllBubbles();

        // Three or more pops extend the combo; a shot that pops fewer resets it.
        if (hasClearedGems > 2) {
            hasClearedGems = 0;
            totelEliminationEvents++;
            combo++;
            if (combo > maxCombo) {
                maxCombo = combo;
            }
            if (newLine) {
                // Pitch rises 0.07 per combo step, so combo 3 plays at 1.21.
                float pitch = 1f + (combo * 0.07f);
                Instance.PlaySound(Instance.sweet, pitch, 0.6f);
                if (UnityEngine.Random.Range(0, 101) <= GameManifest.Instance.percentToShowSaved)
                {
                    if ( tutorialCompleted ) {
                        ShowLabel( LabelType.Saved, new Vector3(activeBubbleHit.x, 0, activeBubbleHit.z - 4));
                    }
                }
            } else if (combo > 1) {
                float pitch = 1f + (combo * 0.07f);
                Instance.PlaySound(Instance.sweet, pitch, 0.6f);
                if (combo == 2) {
                    ShowLabel(LabelType.Combo, new Vector3(activeBubbleHit.x, 0, activeBubbleHit.z - 4));
                } else {
                    LabelType l = (LabelType)UnityEngine.Random.Range(0, 3);
                    ShowLabel(l, new Vector3(activeBubbleHit.x, 0, activeBubbleHit.z - 4));
                }
            }
        } else {
            combo = 0;
        }

        if (waitingToDrop) {
            waitingToDrop = false;
            NewLine(true);
        }
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Uses the first label whose clip is not playing; nothing shows when all are busy or the
    /// background is fading.
    /// </summary>
    public void ShowLabel(LabelType lab, Vector3 position) {
        if (lerpBackground) { return; }

        int freeLabel = -1;
        for (int i = 0; i < labels.Length; i++) {
            if (!labels[i].animation.IsPlaying(labels[i].animation.clip.name)) {
                freeLabel = i;
                break;
            }
        }
        if (freeLabel != -1) {
            labels[freeLabel].Go(lab, new Vector3(0, 4, midGamePoint), lab == LabelType.MegaPop);
        }
    }

    /// <summary>
    /// Materialises the landed bubble in its grid cell, applies freeze, pops any matches, then runs
    /// AfterHit.
    /// </summary>
    public void BubbleHit(int bx, int by, BubbleType bt, PowerupType pt) {
        Instance.gemsClearedInShot = 0;
        BubbleScript bubble = BubbleManager.Instance.GetBubble(bx, by);
        bubble.Go(bx, by, bt, PowerupType.NONE);
        bubble.SetFreeze(freeze);
        bubble.BumpAndDestroy(bt, pt);
        AfterHit();
    }

    /// <summary>
    /// Shots fired within speedShot of the previous one raise the bonus 50 at a time up to 350 and
    /// score it; a slower shot resets it to 0.
    /// </summary>
    public void SpeedBonus() {
        double balltime = Instance.TimeNow() - ballFireTime;
        if (balltime < speedShot) {
            if (speedBonus < 350) {
                speedBonus += 50;
            }
            Instance.IncrementScore(speedBonus);
            cloneActiveBubble.SetSpeedy(true);
            GameObject go = PrefabFactory.Instantiate(explosionPrefab, new Vector3(0, -20, -33), new Quaternion(0, 0.5f, 0, 0));
            go.GetComponent<BubblePop>().Go(speedBonus.ToString(), new Vector3(0, -20, -33), false, true);
        } else {
            speedBonus = 0;
        }
        ballFireTime = Instance.TimeNow();
    }

    /// <summary>
    /// Waits while a row drop is shifting, fires a clone of the active bubble so the active bubble
    /// stays in the dock, and starts the dock refill.
    /// </summary>
    IEnumerator FireDelay(Vector3 tapPos) {
        while (blockFire) {
            yield return 0;
        }
        if (ballReady) {
            Instance.gemsClearedInShot = 0;
            ballFiring = true;
            ballReady = false;
            GameObject go = (GameObject)Instantiate(activeBubble.gameObject);
            go.transform.position = activeBubble.transform.position;
            go.transform.parent = bubbleParent.transform;
            go.layer = LayerMask.NameToLayer("Bubble");
            cloneActiveBubble = go.GetComponent<BubbleScript>();
            cloneActiveBubble.Fire(tapPos);
            SpeedBonus();
            activeBubble.renderer.enabled = false;
            activeBubble.flare.renderer.enabled = false;
            StartCoroutine(BubbleDock());
            bubblescore = 100;
        }
        yield return 0;
        ballReady = true;
    }

    public void FireBubble(Vector3 tapPos) {
        StartCoroutine(FireDelay(tapPos));
    }

    /// <summary>
    /// Hides the preview and primed bubble for 0.1 seconds, then gives the active bubble the
    /// preview type and spawns a new preview.
    /// </summary>
    IEnumerator BubbleDock() {
        nextBubble.targetSize = Vector3.zero;
        primeBubble.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.1f);
        primeBubble.gameObject.SetActive(true);
        primeBubble.GoActive(nextBubbleType, true);
        activeBubble.SetType(nextBubbleType);
        dotReflection.ColourBubbles();
        SpawnBubble();
        ballFiring = false;
    }
    /// <summary>
    /// Refreshes every cell, anchors row 0, kills detached bubbles, then checks the death and
    /// warning rows; returns false whenever the tutorial is completed.
    /// </summary>
    public bool RefreshAllBubbles() {
        if (!isRefreshing) {
            isRefreshing = true;
        }
        for (int y = 0; y < BubbleManager.GRID_HEIGHT; y++) {
            for (int x = 0; x < BubbleManager.GRID_WIDTH; x++) {
                BubbleManager.Instance.GetBubble(x, y).Refresh();
            }
        }
        // Row-0 bubbles are the anchors from which attachment is traced before CheckForKill.
        for (int x = 0; x < BubbleManager.GRID_WIDTH; x++) {
            BubbleScript bubble = BubbleManager.Instance.GetBubble(x, 0);
            if (bubble != null) {
                bubble.SetIsAttached();
            }
        }
        for (int y = BubbleManager.GRID_VISIBLE; y < BubbleManager.GRID_HEIGHT; y++) {
            for (int x = 0; x < BubbleManager.GRID_WIDTH; x++) {
                BubbleManager.Instance.GetBubble(x, y).CheckForKill();
            }
        }


        for (int y = 0; y < BubbleManager.GRID_HEIGHT; y++) {
            for (int x = 0; x < BubbleManager.GRID_WIDTH; x++) {
                BubbleManager.Instance.GetBubble(x, y).Refresh();
            }
        }

        // CALCULATE WARNING
        int count = 0;
        bool runBarrierAfter = false;
        for (int x = 0; x < BubbleManager.GRID_WIDTH; x++) {
            BubbleScript bubble = BubbleManager.Instance.GetBubble(x, BubbleManager.GRID_DEATH);
            BubbleScript warningBubble = BubbleManager.Instance.GetBubble(x, BubbleManager.GRID_WARNING);
            // A bubble surviving on the death row fires the shield if it is up, otherwise offers
            // second chance once, then ends the game.
            if (bubble != null) {
                if (!bubble.WillBeDestroyed()) {
                    if (barrier.activeInHierarchy) {
                        StartCoroutine(BarrierActivate());
                    }
                    else if (!offeredRetry) {
                        offeredRetry = true;
                        runBarrierAfter = true;
                    } else {
                        Debug.Log("CURRENT SCREEN: " + ScreenManager.Instance.GetCurrentScreen());
                        if (!( ScreenManager.Instance.GetCurrentScreen() is Screen_SecondChance)) {
                        GameOver();
                        }
                    }
                }
                // A surviving bubble on the warning row sounds the alarm and shows the glass; slow
                // devices get a fixed alpha instead of the throb.
                if (!warningBubble.WillBeDestroyed()) {
                    if (gameover) {
                        return false;
                    }
                    if (Instance.sound && !glass.audio.isPlaying) {
                        glass.audio.Play();
                    }
                    glass.renderer.enabled = true;
                    warning = true;

                    if (GetFPS() == Framerate.OK) {
                        glass.animation.Play("WarningThrob");
                    } else {
                        Color blah = glass.renderer.material.color;
                        blah.a = 0.7f;
                        glass.renderer.material.color = blah;
                    }
                }
                else
                {
                    count++;
                }
            }
        }

        // The second-chance screen opens after the scan, with state set directly to Pause.
        if ( runBarrierAfter )
        {
            state = AppState.Pause;
            ScreenManager.Instance.Push(ScreenType.Screen_SecondChance);
        }

        bool newLine = false;
        // When the warning clears, or outside active play, the glass and alarm are switched off.
        if ((count == BubbleManager.GRID_WIDTH && warning) || ( isReadyGo || ( state != AppState.Pause && state != AppState.Game))) {
            newLine = true;
            warning = false;
            if (GetFPS() == Framerate.OK) {
                glass.animation.Stop();
            } else {
                Color blah = glass.renderer.material.color;
                blah.a = 0;
                glass.renderer.material.color = blah;
            }

            glass.audio.Stop();
            glass.renderer.enabled = false;
        }
        isRefreshing = false;
        if ( Instance.tutorialCompleted )
        {
            newLine = false;
        }
        return newLine;
    }

    /// <summary>
    /// Waits until no shot is in flight and the ball is ready, pops the surviving bubbles in row
    /// 14, removes the shield visuals and rescans the board.
    /// </summary>
    IEnumerator BarrierActivate() {
        yield return 0;
        while ( ballFiring || !ballReady) {
            yield return 0;
        }
        for (int x = 0; x < BubbleManager.GRID_WIDTH; x++) {
            BubbleScript bubble = BubbleManager.Instance.GetBubble(x, 14);
            if ( bubble != null )
            {
                if (!bubble.WillBeDestroyed()) {
                    bubble.Kill(KillType.Pop);
                }
             }
        }
        MT_GameBottom.ApplyMaterialChanges("frame_bottom");
        MT_FrameRight.ApplyMaterialChanges("frame_right");
        MT_FrameLeft.ApplyMaterialChanges("frame_left");
        GameObject go = GameObject.Find("Barrier");
        if ( go != null )
        {
            go.animation.Stop( );
        }
        Instance.SetActive(barrier, false);
        foreach (PowerupTabScript pt in powerupTabs) {
            if (pt.type == PowerupType.Shield) {
                pt.Finished();
            }
        }
        AfterHit();
     }

    /// <summary>
    /// Enum values of 4 and above play the powerup sound.
    /// </summary>
    public void DoPowerup(PowerupType pt) {
        if ((int)pt >= 4) {
            Instance.PlaySound(Instance.powerupNoise, 0.6f);
        }
        switch (pt) {
            case PowerupType.Shield: {
                    // Raises the barrier, starts the shield tab timer and switches the frame to
                    // its barrier materials.
                    Instance.SetActive(barrier, true);
                    foreach (PowerupTabScript tab in powerupTabs) {
                        if (tab.type == PowerupType.Shield) {
                            tab.Started();
                        }
                    }
                    GameObject.Find("Barrier").animation.Play("Barrier");
                    MT_GameBottom.ApplyMaterialChanges("frame_bottom_barrier");
                    MT_FrameLeft.ApplyMaterialChanges("frame_left_barrier");
                    MT_FrameRight.ApplyMaterialChanges("frame_right_barrier");
                    break;
                }
            case PowerupType.Rainbow: case PowerupType.Bomb:
                {
                    activeBubble.SetPowerup(pt);
                    break;
                }
            case PowerupType.Freeze: {
                    StartCoroutine(Freezy(true));
                    break;
                }
        }
    }

    /// <summary>
    /// Waits a frame, toggles freeze with a 10-second timer and its tab state, then applies the
    /// flag to every non-empty bubble.
    /// </summary>
    private IEnumerator Freezy(bool en) {
        yield return 0;
        if (en) {
            freeze = true;
            freezeBg.renderer.enabled = true;
            freezeTime = 10;
            foreach (PowerupTabScript tab in powerupTabs) {
                if (tab.type == PowerupType.Freeze) {
                    Debug.Log("FU TYPE: " + tab.type);
                    tab.Started();
                }
            }
        } else {
            freezeTime = 0;
            freezeBg.renderer.enabled = false;
            freeze = false;
            foreach (PowerupTabScript pt in powerupTabs) {
                if (pt.type == PowerupType.Freeze) {
                    pt.Finished();
                }
            }
        }
        for (int y = 0; y < BubbleManager.GRID_HEIGHT; y++) {
            for (int x = 0; x < BubbleManager.GRID_WIDTH; x++) {
                BubbleScript bubble = BubbleManager.Instance.GetBubble(x, y);
                if (bubble != null && bubble.GetBubbleType() != BubbleType.None) {
                    bubble.SetFreeze(freeze);
                }
            }
        }
    }

    /// <summary>
    /// Marks the final screens as shown; displaying is false here, so it always finishes at once
    /// through FinalScreenCompleted.
    /// </summary>
    private bool FinalScreens()
    {
        bool displaying = false;
        
            if (!finalScreenShown)
            {
                finalScreenShown = true;
            }

        PlayerPrefs.SetInt("PLAYS_SINCE_BANNER", playsSinceBanner );
        if (!displaying)
        {
            FinalScreenCompleted(false);
        }

        return displaying;
    }

    /// <summary>
    /// Closes all popups, then goes to the menu or, for a retry, pops two screens and starts the
    /// next round without taking a life.
    /// </summary>
    public void FinalScreenCompleted( bool actionTaken )
    {
        if (actionTaken)
        {
            Popup_Banner pb = PopupManager.Instance.GetCurrentPopup().GetComponent<Popup_Banner>();
            switch ( pb.Type )
            {
                case BannerType.Facebook_Like:
                case BannerType.Facebook_Share:
                    PlaySound(sweet, 0.6f);
                    break;
            }
        }
        PopupManager.Instance.PopAll();
        if (currentGODirection == GameOverDirection.Menu) {
            EndGameCamera();
            SwitchState(AppState.MainMenu);
        } else {
            ScreenManager.Instance.Pop(true, true);
            ScreenManager.Instance.Pop(true, true);
            MenuToGame(false);
        }
    }

    public void SetLifeFeed(int notifications)
    {
        Screen_MainMenu menu = ScreenManager.Instance.GetCurrentScreen().GetComponent<Screen_MainMenu>();
        if (menu != null)
        {
            menu.SetLifeFeed(notifications);
        }
    }

    /// <summary>
    /// After the delay, logs the Social object's placement and moves its parent to a fixed local
    /// position.
    /// </summary>
    IEnumerator WaitForAnim(GameObject go, float time) {
        yield return new WaitForSeconds(time);
        if (go.name.Contains("Social")) {
            Debug.Log("Social is at: " + go.transform.localPosition + " enabled: " + go.transform.gameObject.activeInHierarchy);
            Debug.Log("Social Cam is at: " + go.transform.parent.localPosition + " enabled: " + go.transform.parent.gameObject.activeInHierarchy);
            Debug.Log("Social List is at: " + go.transform.parent.parent.localPosition + " enabled: " + go.transform.parent.parent.gameObject.activeInHierarchy);
            go.transform.parent.localPosition = new Vector3(0, 0, -11.7f);
        }
    }
}
