// The game's own enums. Names that the code turns into Resources paths, PlayerPrefs keys,
// GameObject names or Enum.Parse input are spelled as the code needs them.

public enum AdPosition { Top, Bottom, Hidden }

public enum Anchor { Center, Top, TopLeft, TopRight, Left, Right, Bottom, BottomLeft, BottomRight }

/// <summary>
/// The Tutorial_A_ names are the prefabs under UI/Tutorials.
/// </summary>
public enum AppState {
	Banner,
	Prime,
	MainMenu,
	Game,
	Pause,
	Rackup,
	RankUp,
	HighScore,
	LevelComplete,
	UnlockedPopup,
	OverlayPowerup,
	Tutorial_A_1,
	Tutorial_A_2,
	Tutorial_A_3,
	Tutorial_A_4
}

public enum BadgeType { }

public enum BannerType { Coin_Offer, Power_Offer, Power_None, Facebook_Like, Facebook_Login, Facebook_Share }

public enum BragType { GameOver }

public enum BubbleState { Bubble, Active, Firing }

/// <summary>
/// None is 0 and the five plain colours are 1 to 5: random colours are drawn as ints and the
/// level pattern's digits are these values.
/// </summary>
public enum BubbleType { None, Blue, Green, Red, Yellow, Purple, Rainbow, Bomb, Inactive, Marked }

public enum DoFacebook { FBNone, FBShare, FBBrag }

public enum DoNetwork { NoNetwork, FacebookLogin, FacebookGetScores, MoreGames, FacebookLike, BuyBricks, UploadScore, FenreviaPopup }

public enum FBButtonState { Off, SendLife, SentLife, WaitingLife }

public enum FileLocation { Server, Permanent, Bundle }

/// <summary>
/// The names are folder names under Resources and persistentDataPath.
/// </summary>
public enum FileType { Text, Image, CustomMesh }

public enum FishTextType { MainMenu, Powerup }

public enum FishType { NoFish, NormalFish, HappyFish, SadFish }

public enum FontColour { }

/// <summary>
/// Slow is 0: effects are skipped when the frame rate reads as 0.
/// </summary>
public enum Framerate { Slow, Basic, OK }

public enum GameItemMeshes { }

/// <summary>
/// Spelled as Facebook sends the gender.
/// </summary>
public enum Gender { male, female }

public enum KillType { Pop, PopBomb, PopGameOver, Drop, Disappear }

/// <summary>
/// The first three are the praise labels drawn at random for long combos.
/// </summary>
public enum LabelType { Good, Great, Awesome, Combo, MegaPop, Saved }

public enum LifeCommState { Sent, Requested }

public enum LifeFeedType { Login, NoMessages }

/// <summary>
/// Indexes the six slots of BubbleScript.neighbours; Up (0) and UpRight (4) face the row above.
/// </summary>
public enum NeighbourDirection { Up, Down, Left, Right, UpRight, DownRight }

/// <summary>
/// Empty is the default that a fresh neighbours array holds.
/// </summary>
public enum NeighbourType { Empty, Matched, Different }

public enum OfferType { Extra_Coins, Extra_Powerups }

public enum OverlayType { NONE, LevelUp, PowerupUnlocked }

/// <summary>
/// The names are the prefabs under UI/Popups.
/// </summary>
public enum PopupLayout {
	None,
	Popup_Banner,
	Popup_Coins,
	Popup_FacebookLikeSuccess,
	Popup_FacebookLogin,
	Popup_FacebookLoginFailed,
	Popup_FacebookPostFailed,
	Popup_FacebookPostSuccessful,
	Popup_FriendPicker,
	Popup_LifeFeed,
	Popup_Lives,
	Popup_NetworkFail,
	Popup_NoConnection,
	Popup_NoFriends,
	Popup_NoPowerups,
	Popup_Pause,
	Popup_PostLifeFailed,
	Popup_PostLifeSuccess,
	Popup_PostRequestFailed,
	Popup_PostRequestSuccess,
	Popup_PowerupBuy,
	Popup_PowerupGift,
	Popup_PowerupHelp,
	Popup_PowerupMaxed,
	Popup_PowerupPurchased,
	Popup_PowerupUnlock,
	Popup_PowerupUnlocked,
	Popup_ProductsFailed,
	Popup_PurchaseFailed,
	Popup_PurchaseSuccessful,
	Popup_PurchasesUnsupported,
	Popup_QuitToMenu,
	Popup_Rackup,
	Popup_ShareGold,
	Popup_Tooltip,
	Popup_TweetFailed,
	Popup_TweetSuccessful
}

public enum PopupMeshPointer { }

public enum PopupType { None, TextOnly, ExtendHelpPopup, FreezeHelpPopup, BombHelpPopup, BarrierHelpPopup }

/// <summary>
/// The values match the PUPACTIVE_n and PUPUNLOCKED_n keys; NONE sorts after the four powerups.
/// </summary>
public enum PowerupType { Bomb = 1, Shield = 2, Freeze = 3, Rainbow = 4, NONE }

public enum ScoreState { Initial, ScoreEnter, ScoreAddXP, CoinsEnter, CoinsCount, RankEnter, RankCount, BlueBarEntry, Done }

/// <summary>
/// The names are the prefabs under UI/Screens.
/// </summary>
public enum ScreenType { Screen_MainMenu, Screen_Game, Screen_GameOver, Screen_Powerup, Screen_SecondChance, Screen_Tournament }

/// <summary>
/// Each name is the PlayerPrefs key of its count.
/// </summary>
public enum Stat { TotalPlays, GamesWithoutPowerup, GamesWithPowerup1, GamesWithPowerup2, GamesWithPowerup3, GamesWithPowerup4, PlaysSinceCoinOffer }

/// <summary>
/// The names are the prefabs under UI/Screens/Sub Screens.
/// </summary>
public enum SubScreen { SubScreen_MenuTop, SubScreen_GameTop }

/// <summary>
/// None is the same value as NONE. Every other name is the PlayerPrefs key of its seen flag.
/// </summary>
public enum TooltipType { NONE, None = NONE, Bomb, Freeze, Shield, Rainbow, XP, Speed, Swap, Coins, Wall, Lives }

/// <summary>
/// Main sends MouseDown and MouseUp; the buttons read them as Down and Up. In play Main sends
/// Override to the game buttons it hits: a button reads it as a press that fires once the finger
/// is up.
/// </summary>
public enum TouchState { Down, Up, Canceled, MouseDown = Down, MouseUp = Up, Override = Down }

public enum UserCommState { }
