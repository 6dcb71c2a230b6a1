/*
 * Runs the end-of-round screen. Awake reports the round to analytics, caches the earned coins, XP
 * and boosted score, and rewinds the animations it later plays. Once the screen has come in, the
 * StartAnimations coroutine counts up the score, shows the level-bonus badge and the fish, and
 * spawns flying pickups while Update pays the rewards out gradually; then it pops in the share,
 * quit and retry buttons. Skip jumps straight to that end state and pays everything at once. A
 * level-up diverts the sequence into an overlay, where Resume unlocks powerups and then either
 * shows the powerup panel or returns and restarts StartAnimations.
 */
using UnityEngine;
using System.Collections.Generic;
using P31RestKit;
using System.Collections;
using System;

/// <summary>
/// Screen_ game over.
/// 
/// </summary>
public class Screen_GameOver : FFScreen
{

    public List<Animation> LST_StartAnims;//List of Animations (The New High Score text at the top of the game over screen )
    public List<Animation> LST_CoinsAnims;//List of Animations
    public List<Animation> LST_XPAnims;// //List of Animations
    public List<Animation> LST_BTN_ShareAnims;//List of Animations - Share button
    public List<Animation> LST_BTN_QuitAnims;//List of Animations - Quit Button
    public List<Animation> LST_BTN_RetryAnims;//List of Animations - Retry Button
    public List<ParticleSystem> P_Music;//List of Particle Systems - music notes shown on a new high score
    public GameObject GO_ShareParent;//Parent object of the share button
    public GameObject GO_QuitParent;//Parent object of the quit button
    public GameObject GO_RetryParent;//Parent object of the retry button
    public GameObject GO_BadgeParent;//Parent object of badge
    public GameObject GO_CoinParent;//Parent object of coins
    public GameObject GO_XPParent;//Parent object of xp
    public GameObject GO_ScoreBackground;
    public ParticleSystem P_Starburst;//The Starburst, on the game over screen 
    public GameObject GO_FishParent;
    public GameObject GO_HighScoreFish;
    public GameObject GO_NormalFish;
    public GameObject GO_Starburst;

    public GameObject GO_Coin;
    public GameObject GO_XP;
    public GameObject GO_Main;
    public GameObject GO_Overlay;
    public GameObject GO_Overlay_Buttons;
    public GameObject GO_Overlay_LevelUp;
    public GameObject GO_Overlay_Powerup;

    public Animation AN_Fade;
    public Animation AN_FishBob_Normal;
    public Animation AN_FishBob_Highscore;
    public Animation AN_Speech;

    public TextMesh L_Score;
    public TextMesh L_Badge_Hiscore;
    public TextMesh L_XPEarned;
    public TextMesh L_CoinsEarned;
    public TextMesh L_Banner;
    public TextMesh L_Multiplier;
    public TextMesh L_MultiplierTitle;

    public MaterialTexture MT_Badge;

    /// <summary>
    /// Coin and XP pickups spawned by StartAnimations. Update flies each one toward its menu
    /// counterpart and removes and destroys it on arrival, and StartAnimations waits for both lists
    /// to empty.
    /// </summary>
    private List<GameObject> LST_Coins;
    private List<GameObject> LST_XP;

    /// <summary>
    /// Names which overlay panel is showing. It stays non-NONE after the overlay is dismissed,
    /// which stops Skip from bringing the level-up overlay in a second time.
    /// </summary>
    private OverlayType overlayType = OverlayType.NONE;
    /// <summary>
    /// Powerup chosen by Resume to show on the unlock panel, or NONE when that call unlocked
    /// nothing new.
    /// </summary>
    private PowerupType powerType = PowerupType.NONE;

    /// <summary>
    /// Set by Post when the tournament score equals this round's boosted level score.
    /// </summary>
    private bool isHighScore;
    private bool hasRewarded;
    /// <summary>
    /// Amounts still to pay out. They start at the round's coins and XP earned, and Update draws
    /// them down by that same amount per second, so each payout takes about one second.
    /// </summary>
    private float coinReward;
    private float xpReward;

    /// <summary>
    /// Fractional payout carried between frames. It can go negative after a whole amount is rounded
    /// up, and that overpay is taken back from later frames; Reward(true) pays it together with
    /// what is still owed.
    /// </summary>
    private float coinAward;
    private float xpAward;

    /// <summary>
    /// Boosted score shown in the second count-up and on skip. It is read in Awake, before Post
    /// changes LevelScore.
    /// </summary>
    private int modScore;

    /// <summary>
    /// State flags: rewarding is true while Update pays out, and posted, analytics and positioned
    /// make Post, SendAnalytics and PositionTitleAndFish return early after their first run.
    /// </summary>
    private bool rewarding;
    private bool posted;
    private bool analytics;

    /// <summary>
    /// Set by Skip. It also makes a restarted StartAnimations return at once.
    /// </summary>
    private bool skipped;
    private bool finished;
    private bool positioned;

    //for powerups and level unlocks.
    
    public OverlayType CurrentOverlay
    {
        get { return overlayType; }
    }
    
    public PowerupType PowerUnlocked
    {
        get { return powerType; }
    }

    /// <summary>
    /// Becomes true once the buttons are live, at the end of StartAnimations or in Skip.
    /// </summary>
    public bool HasFinished
    {
        get { return finished; }
    }

    /// <summary>
    /// Runs before the screen shows. It reports the coins earned, the resulting balance and the
    /// game-over event with score, coins and XP. Then it sets up the reward state and rewinds the
    /// animations, so none is mid-clip when StartAnimations plays it.
    /// </summary>
    void Awake()
    {

        // Record the coins earned.
        string key = "coins";
        double value = Main.Instance.coinsEarned;
        SwrveComponent.Instance.SDK.CurrencyGiven(key, value);

        // Manually update the user's current coin balance
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes.Add("coin_balance", (CurrencyManager.Instance.Coins + Main.Instance.coinsEarned).ToString());    // CurrencyManager's coins will never update mid-game or in this code context, so we need to manually total the added coins
        SwrveComponent.Instance.SDK.UserUpdate(attributes);

        // Record the fact that the gameover screen was reached along with the parameters.
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("score", ScoreManager.Instance.GetModifiedLevelScore().ToString());
        parameters.Add("coins", Main.Instance.coinsEarned.ToString());
        parameters.Add("xp", Main.Instance.xpEarned.ToString());
        SwrveComponent.Instance.SDK.NamedEvent("gameplay.gameover.enter", parameters);

        // Cached here, before StartAnimations or Skip calls Post and scales LevelScore.
        modScore = ScoreManager.Instance.GetModifiedLevelScore();

        LST_Coins = new List<GameObject>();
        LST_XP = new List<GameObject>();
        L_Banner.text = string.Empty;
        L_Badge_Hiscore.text = string.Empty;
        // The overlay panels stay hidden until a level-up brings them in.
        GO_Overlay.SetActive(false);
        GO_Overlay_LevelUp.SetActive(false);
        GO_Overlay_Powerup.SetActive(false);
        // Both start at the full amounts earned; Update or Reward(true) draws them down.
        coinReward = Main.Instance.coinsEarned;
        xpReward = Main.Instance.xpEarned;

        // The fade object stays inactive until BringInLevelUpCR switches it on.
        AN_Fade.gameObject.SetActive(false);
        ResetAnim(GO_ShareParent.animation);
        ResetAnim(GO_QuitParent.animation);
        ResetAnim(GO_RetryParent.animation);
        ResetAnim(GO_BadgeParent.animation);
        ResetAnim(GO_HighScoreFish.animation);
        ResetAnim(GO_NormalFish.animation);
        ResetAnim(MT_Badge.animation);
        ResetAnim(L_MultiplierTitle.animation);
        ResetAnim(L_Multiplier.animation);
        ResetAnim(GO_Starburst.animation);
        ResetAnim(AN_Speech);

        foreach (Animation gameover_start in LST_StartAnims)
        {
            ResetAnim(gameover_start);
        }

        foreach (Animation gameover_xp in LST_XPAnims)
        {
            ResetAnim(gameover_xp);
        }

        foreach (Animation gameover_coins in LST_CoinsAnims)
        {
            ResetAnim(gameover_coins);
        }

        foreach (Animation gameOver_share in LST_BTN_ShareAnims)
        {
            ResetAnim(gameOver_share);
        }

        foreach (Animation gameOver_retry in LST_BTN_RetryAnims)
        {
            ResetAnim(gameOver_retry);
        }

        foreach (Animation gameOver_quit in LST_BTN_QuitAnims)
        {
            ResetAnim(gameOver_quit);
        }
    }

    void OnEnable()
    {
        // When a level-up is already flagged on enable, posted is set, so Post neither scales nor
        // submits the score. StartAnimations then also skips its intro, because that block runs
        // only without a level-up.
        if (Main.Instance.hasLevelledUp)
        {
            posted = true;
        }
    }

    override protected void BringInFinished()
    {
        // Started by name so that Skip can stop it with StopCoroutine("StartAnimations"); a
        // coroutine started from an IEnumerator can't be stopped by name.
        StartCoroutine("StartAnimations");
    }

    override protected void DismissFinished()
    {
    }

    override protected void BringInStarted()
    {
    }

    /// <summary>
    /// Sends a level-up event only for the milestone levels listed. For example, reaching level 7
    /// records nothing, while reaching level 10 sends gameplay.levelup.10 with the games-played
    /// count.
    /// </summary>
    override protected void DismissStarted()
    {

        // If we reached a new level record the event.
        if (Main.Instance.hasLevelledUp)
        {
            switch (Main.Instance.currentLevel)
            {
                case 2:
                case 3:
                case 4:
                case 5:
                case 10:
                case 15:
                case 20:
                case 40:
                case 60:
                case 80:
                case 99:

                    // Record the level up
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("Games Played", Main.Instance.totalGamesPlayed.ToString());
                    SwrveComponent.Instance.SDK.NamedEvent("gameplay.levelup." + Main.Instance.currentLevel, parameters);
                    break;
            }
        }
    }


    /// <summary>
    /// Plays the intro. Without a level-up it counts the raw score up, shows the bonus badge,
    /// counts up to modScore, shows the fish, spawns pickups and pays the rewards, and then falls
    /// through to the button pop-ins. When hasLevelledUp is true it goes straight to the buttons,
    /// which is how the run restarted after the level-up overlay ends if that flag is still set.
    /// </summary>
    IEnumerator StartAnimations()
    {
        // A restart after Skip has nothing to play, since Skip has already set the end state.
        if (skipped)
        {
            yield break;
        }

        // Balance before any payout, used after the pickups to settle the rounding drift of the
        // frame-by-frame payout.
        int preCoinAmount = CurrencyManager.Instance.Coins;
        if (Main.Instance.hasLevelledUp == false)
        {
            Main.Instance.PlaySound(Main.Instance.AC_Harp, 0.6f);

            // Read before Post applies the level bonus, so the first count-up shows the raw score.
            int score = ScoreManager.Instance.LevelScore;
            Post();

            foreach (Animation anim in LST_StartAnims)
            {
                anim.Play();
            }

            yield return new WaitForSeconds(0.4f);

            L_XPEarned.text = "0%";
            L_CoinsEarned.text = "0";
            L_Score.text = "0";
            
            yield return new WaitForSeconds(0.25f);

            int scoreDuration = 1;
            L_Score.GetComponent<TextRack>().SetTarget(score, scoreDuration);
            // A tick plays once per clock clip length across the one-second count-up, so a 0.25 s
            // clip gives four ticks.
            float tickLength = Main.Instance.AC_TickClock.length;
            for (float i = 0; i < scoreDuration; i += tickLength)
            {
                Main.Instance.PlaySound(Main.Instance.AC_TickClock, 0.6f);
                yield return new WaitForSeconds(tickLength);
            }
            
            yield return new WaitForSeconds(0.5f);

            Main.Instance.PlaySound(Main.Instance.AC_Chime, 0.6f);

            GO_BadgeParent.animation.Play();
            MT_Badge.animation.Play();
            L_MultiplierTitle.animation.Play();
            L_Multiplier.animation.Play();

            // Shows the level bonus that Post applies: at level 12 this reads +12%, and Post
            // scales the score by 1.12.
            L_Multiplier.text = "+" + Main.Instance.currentLevel.ToString() + "%";

            yield return new WaitForSeconds(GO_BadgeParent.animation.clip.length);

            L_Score.GetComponent<TextRack>().SetTarget(modScore, scoreDuration);
            for (float i = 0; i < scoreDuration; i += tickLength)
            {
                Main.Instance.PlaySound(Main.Instance.AC_TickClock, 0.6f);
                yield return new WaitForSeconds(tickLength);
            }

            yield return new WaitForSeconds(0.5f);
            GO_BadgeParent.animation.Play("ScaleOut_Bounce");
            yield return new WaitForSeconds(GO_BadgeParent.animation.clip.length);
            
            foreach (Animation anim in LST_CoinsAnims)
            {
                anim.Play();
            }

            foreach (Animation anim in LST_XPAnims)
            {
                anim.Play();
            }

            Main.Instance.PlaySound(Main.Instance.buttonNoise, 0.6f);
            yield return new WaitForSeconds(1f);
            
            Main.Instance.PlaySound(Main.Instance.levelCompleteNoise, 0.6f);
            PositionTitleAndFish();

            // A new high score swaps the badge to the rosette and clears the multiplier text. It
            // then plays ScaleOut_Bounce backwards, so the badge comes back showing the high-score
            // label, and starts the music particles.
            if (isHighScore)
            {
                Main.Instance.confettiEmitter.Emit(true);

                MT_Badge.ApplyMaterialChanges("rosette");

                L_Multiplier.text = string.Empty;
                L_MultiplierTitle.text = string.Empty;

                L_Badge_Hiscore.text = Helper.BreakForTextMesh("NEW HIGH SCORE!", 6);
                Helper.ReverseAnim(GO_BadgeParent.animation, "ScaleOut_Bounce");
                yield return new WaitForSeconds(0.3f);

                GO_HighScoreFish.animation.Play();
                foreach (ParticleSystem ps in P_Music)
                {
                    ps.enableEmission = true;
                }
            }
            else
            {
                GO_NormalFish.animation.Play();
            }

            if (isHighScore)
            {
                AN_FishBob_Highscore.Play();
            }
            else
            {
                AN_FishBob_Normal.Play();
            }

            // The starburst plays its default clip first and switches to the rotating loop once
            // that clip's length has passed.
            GO_Starburst.animation.Play();
            yield return new WaitForSeconds(GO_Starburst.animation.clip.length);

            GO_Starburst.animation.Play("AnimationRotateBurst");

            // Both counters run over one second, matching how long the Update payout lasts.
            L_XPEarned.GetComponent<TextRack>().SetTarget(Main.Instance.xpEarned, 1, string.Empty, "%");
            L_CoinsEarned.GetComponent<TextRack>().SetTarget(Main.Instance.coinsEarned, 1);

            // Spawns up to five coins and five XP pickups, one of each per pass and 0.1 s apart. A
            // kind with nothing left to pay spawns none, and a pass that spawns nothing doesn't
            // wait.
            for (int i = 0; i < 5; ++i)
            {
                bool created = false;
                
                if (coinReward > 0f)
                {
                    LST_Coins.Add(PrefabFactory.Instantiate(GO_Coin, GO_Coin.transform.position, GO_Coin.transform.rotation));
                    created = true;
                }
                
                if (xpReward > 0f)
                {
                    LST_XP.Add(PrefabFactory.Instantiate(GO_XP, GO_XP.transform.position, GO_XP.transform.rotation));
                    created = true;
                }

                if (created)
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }

            // Starts the gradual payout in Update, then waits frame by frame until every pickup
            // has reached its menu target.
            Reward(false);
            while (LST_Coins.Count > 0 || LST_XP.Count > 0)
            {
                yield return 0;
            }

            yield return new WaitForSeconds(1.5f);

            // Ensure they number of coins in the CurrencyManager matches the user state cached (in Main).
            int target = preCoinAmount + Main.Instance.coinsEarned;
            // For example, 200 coins before and 37 earned give a target of 237. If the rounded-up
            // frame payouts added 38, the difference of -1 is passed to Add.
            if (CurrencyManager.Instance.Coins != target)
            {
                CurrencyManager.Instance.Add(target - CurrencyManager.Instance.Coins);
            }

            Main.Instance.PlaySound(Main.Instance.AC_Whoosh, 0.6f);

            // hasLevelledUp is checked again here, after the XP payout. When it is now set, the
            // main panel scales away and the level-up overlay takes over, and the buttons wait for
            // the restart from DismissLevelUpCR.
            if (Main.Instance.hasLevelledUp)
            {
                GO_Main.animation.Play("Dismiss_Scale");
                StartCoroutine(BringInLevelUpCR());
                yield break;
            }
        }

        //activate the play again button
        yield return new WaitForSeconds(0.2f);

        // Share, quit and retry pop in, each starting after a quarter of the previous parent's
        // clip length. Input is enabled only after the retry clip has fully played.
        Main.Instance.PlaySound(Main.Instance.AC_Pop, 0.6f);
        GO_ShareParent.animation.Play();

        foreach (Animation anim in LST_BTN_ShareAnims)
        {
            anim.Play();
        }

        yield return new WaitForSeconds(GO_ShareParent.animation.clip.length * 0.25f);

        Main.Instance.PlaySound(Main.Instance.AC_Pop, 0.6f);
        GO_QuitParent.animation.Play();

        foreach (Animation anim in LST_BTN_QuitAnims)
        {
            anim.Play();
        }

        yield return new WaitForSeconds(GO_QuitParent.animation.clip.length * 0.25f);

        Main.Instance.PlaySound(Main.Instance.AC_Pop, 0.6f);
        GO_RetryParent.animation.Play();

        foreach (Animation anim in LST_BTN_RetryAnims)
        {
            anim.Play();
        }

        yield return new WaitForSeconds(GO_RetryParent.animation.clip.length);

        EnableInput();

        yield return new WaitForSeconds(0.2f);
        // Analytics and the finished flag come last, 0.2 s after input is enabled.
        SendAnalytics();
        finished = true;
    }

    /// <summary>
    /// Marks the level-up overlay as current and activates the overlay, the panel and the fade. It
    /// rewinds the panel clips with Helper.ResetAnim, plays the fade, and plays the buttons and
    /// panel once the fade's length has passed.
    /// </summary>
    IEnumerator BringInLevelUpCR()
    {
        overlayType = OverlayType.LevelUp;

        GO_Overlay.SetActive(true);
        GO_Overlay_LevelUp.SetActive(true);
        Helper.ResetAnim(GO_Overlay_Buttons.animation);
        Helper.ResetAnim(GO_Overlay_LevelUp.animation);

        AN_Fade.gameObject.SetActive(true);

        AN_Fade.Play();
        yield return new WaitForSeconds(AN_Fade.clip.length);

        GO_Overlay_Buttons.animation.Play();
        GO_Overlay_LevelUp.animation.Play();

        yield break;

    }


    /// <summary>
    /// Reverses the fade, the buttons and whichever panel overlayType names, then waits the fade's
    /// length. It hides the overlay, brings the main panel back and restarts StartAnimations by
    /// name, so Skip can still stop that run; overlayType is left unchanged.
    /// </summary>
    IEnumerator DismissLevelUpCR()
    {
        Helper.ReverseAnim(AN_Fade, string.Empty);
        Helper.ReverseAnim(GO_Overlay_Buttons.animation, string.Empty);
        switch (overlayType)
        {
            case global::OverlayType.LevelUp:
                Helper.ReverseAnim(GO_Overlay_LevelUp.animation, string.Empty);
                break;

            case global::OverlayType.PowerupUnlocked:
                Helper.ReverseAnim(GO_Overlay_Powerup.animation, string.Empty);
                break;

        }
        
        yield return new WaitForSeconds(AN_Fade.clip.length);
        GO_Overlay.SetActive(false);
        GO_Main.animation.Play("BringIn_Scale");
        StartCoroutine("StartAnimations");

        yield break;

    }

    /// <summary>
    /// Swaps panels inside the overlay: the level-up panel plays backwards, and after its clip
    /// length the powerup panel appears. Because overlayType changes, a later Resume skips the
    /// unlock scan and dismisses.
    /// </summary>
    IEnumerator BringInPowerupCR()
    {

        Main.Instance.PlaySound(Main.Instance.levelCompleteNoise, 0.6f);
        

        overlayType = OverlayType.PowerupUnlocked;
        Helper.ReverseAnim(GO_Overlay_LevelUp.animation, string.Empty);

        yield return new WaitForSeconds(GO_Overlay_LevelUp.animation.clip.length);
        GO_Overlay_Powerup.SetActive(true);
        GO_Overlay_Powerup.animation.Play();
    }


    /// <summary>
    /// The unlock scan runs only while the level-up panel shows. Otherwise this goes straight to
    /// the dismiss.
    /// </summary>
    public void Resume()
    {
        // Cleared first, so a Resume from the powerup panel, where the scan is skipped, ends in
        // the dismiss.
        powerType = PowerupType.NONE;
        if (overlayType == OverlayType.LevelUp)
        {
            // Unlocks every powerup whose unlock level has been reached and that isn't unlocked
            // yet, and keeps the one with the highest unlock level to show; on a tie the first in
            // enum order stays. For example, at level 12 with locked powerups needing levels 5 and
            // 10, both unlock and the level-10 one is shown.
            foreach (PowerupType type in Enum.GetValues(typeof(PowerupType)))
            {
                PowerupData data = GameManifest.Instance.GetPowerupData(type);
                if (data != null)
                {
                    if (Main.Instance.currentLevel >= data.unlockLevel)
                    {
                        if (!PowerupManager.Instance.IsUnlocked(type))
                        {
                            PowerupManager.Instance.Unlock(type, true);

                            if (powerType != PowerupType.NONE)
                            {
                                PowerupData checkPowerup = GameManifest.Instance.GetPowerupData(powerType);
                                if (data.unlockLevel > checkPowerup.unlockLevel)
                                {
                                    powerType = type;
                                }
                            }
                            else
                            {
                                powerType = type;
                            }

                        }
                    }
                }
            }
        }

        if (powerType != PowerupType.NONE)
        {
            StartCoroutine(BringInPowerupCR());
        }
        else
        {
            StartCoroutine(DismissLevelUpCR());
        }
    }



    /// <summary>
    /// Does two separate jobs each frame: the gradual coin and XP payout while rewarding is set,
    /// and moving the pickups toward the menu counters.
    /// </summary>
    void Update()
    {
        if (rewarding)
        {
            if (coinReward > 0f)
            {
                float cr = coinReward;
                // Draws down coinsEarned per second, so the payout lasts about one second at any
                // frame rate. For example, 30 coins at 0.02 s frames add 0.6 a frame; the second
                // frame reaches 1.2, pays 2 and carries -0.8, and over five frames exactly 3 are
                // paid.
                coinReward -= Main.Instance.coinsEarned * Time.deltaTime;

                // On the last frame the remainder is added and the total is rounded up, so the
                // final whole coin is paid in this same step.
                if (coinReward < 0f)
                {
                    coinReward = 0f;
                    coinAward += cr;
                    coinAward = Mathf.CeilToInt(coinAward);
                }
                else
                {
                    coinAward += cr - coinReward;
                }

                if (coinAward >= 1f)
                {
                    int ca = Mathf.CeilToInt(coinAward);
                    CurrencyManager.Instance.Add(ca);
                    coinAward -= ca;
                }
            }

            if (xpReward > 0f)
            {
                float xr = xpReward;
                xpReward -= Main.Instance.xpEarned * Time.deltaTime;

                // On the last frame XP rounds to the nearest whole number, where coins round up.
                if (xpReward < 0f)
                {
                    xpReward = 0f;
                    xpAward += xr;
                    xpAward = Mathf.Round(xpAward);
                }
                else
                {
                    xpAward += xr - xpReward;
                }

                if (xpAward >= 1f)
                {
                    int xa = Mathf.CeilToInt(xpAward);
                    Main.Instance.IncrementXP(xa);
                    xpAward -= xa;
                }
            }

            // The exact zero test holds because each amount is clamped to 0f once it drops below
            // it.
            if (coinReward == 0f && xpReward == 0f)
            {
                rewarding = false;
            }
        }

        if (LST_Coins.Count > 0 || LST_XP.Count > 0)
        {
            bool sound = false;

            float speed = 2f;
            for (int i = 0; i < LST_Coins.Count; ++i)
            {
                GameObject go = LST_Coins[i];
                // The target is looked up by name on every frame, so an object named GO_MenuCoin
                // must exist in the scene while pickups fly.
                GameObject menuCoin = GameObject.Find("GO_MenuCoin");
                // The step size comes from the template's distance to the target rather than the
                // pickup's own, so every pickup moves at the same speed and covers that span in
                // about half a second at speed 2.
                float distance = Vector3.Distance(GO_Coin.transform.position, menuCoin.transform.position);
                Vector3 adjPos = new Vector3(menuCoin.transform.position.x, go.transform.position.y, menuCoin.transform.position.z);
                go.transform.position = Vector3.MoveTowards(go.transform.position, adjPos, distance * speed * Time.deltaTime);
                go.transform.localScale = Vector3.MoveTowards(go.transform.localScale, menuCoin.transform.localScale, distance * Time.deltaTime);

                float d = Vector3.Distance(go.transform.position, menuCoin.transform.position);
                float start = 3f;
                float end = 10f;
                // Fades over the last stretch with alpha (d - 3) / 7: at d = 6.5 alpha is 0.5, and
                // below d = 3 the pickup is removed and destroyed.
                if (d < end)
                {
                    go.renderer.material.color = new Color(1f, 1f, 1f, (d - start) / (end - start));
                }
                
                if (d < start)
                {
                    sound = true;
                    LST_Coins.Remove(go);
                    Destroy(go);
                }
            }

            for (int i = 0; i < LST_XP.Count; ++i)
            {
                GameObject go = LST_XP[i];
                GameObject menuXP = GameObject.Find("GO_MenuXP");
                // XP pickups follow the same path, step size and fade as the coins, toward
                // GO_MenuXP.
                float distance = Vector3.Distance(GO_XP.transform.position, menuXP.transform.position);
                Vector3 adjPos = new Vector3(menuXP.transform.position.x, go.transform.position.y, menuXP.transform.position.z);
                go.transform.position = Vector3.MoveTowards(go.transform.position, adjPos, distance * speed * Time.deltaTime);
                go.transform.localScale = Vector3.MoveTowards(go.transform.localScale, menuXP.transform.localScale, distance * Time.deltaTime);

                float d = Vector3.Distance(go.transform.position, menuXP.transform.position);
                float start = 3f;
                float end = 10f;
                if (d < end)
                {
                    go.renderer.material.color = new Color(1f, 1f, 1f, (d - start) / (end - start));
                }

                if (d < start)
                {
                    sound = true;
                    LST_XP.Remove(go);
                    Destroy(go);
                }
            }

            // The pickup sound plays at most once per frame, however many pickups arrive in it.
            if (sound)
            {
                Main.Instance.PlaySound(Main.Instance.coinNoise, 1f);
            }
        }
    }

    /// <summary>
    /// Ignored once skipped and while the overlay is up. It stops the intro, posts the score and
    /// pays everything owed at once, then stops the animations and sets them to their end state. It
    /// writes the final texts and destroys pickups still in flight, brings in the level-up overlay
    /// if one is due, and ends with the same input, analytics and banner steps as the intro.
    /// </summary>
    public void Skip()
    {
        if (skipped || GO_Overlay.activeInHierarchy)
        {
            return;
        }

        skipped = true;

        // This works only because StartAnimations is started by name; a BringInLevelUpCR already
        // running is not affected.
        StopCoroutine("StartAnimations");

        Post();
        // Pays the remaining amounts plus their carries in one step and stops the Update payout,
        // so no amount is paid twice.
        Reward(true);

        foreach (Animation anim in LST_StartAnims)
        {
            anim.Stop();
        }

        foreach (Animation anim in LST_BTN_ShareAnims)
        {
            anim.Stop();
        }

        foreach (Animation anim in LST_BTN_QuitAnims)
        {
            anim.Stop();
        }

        foreach (Animation anim in LST_BTN_RetryAnims)
        {
            anim.Stop();
        }

        GO_ShareParent.animation.Stop();
        GO_QuitParent.animation.Stop();
        GO_RetryParent.animation.Stop();
        GO_BadgeParent.animation.Stop();
        GO_CoinParent.animation.Stop();
        GO_XPParent.animation.Stop();

        GO_HighScoreFish.animation.Stop();
        GO_NormalFish.animation.Stop();

        GO_Starburst.animation.Stop();
        GO_Coin.animation.Stop();
        GO_XP.animation.Stop();
        AN_Speech.animation.Stop();
        L_Multiplier.animation.Stop();
        L_MultiplierTitle.animation.Stop();

        L_Multiplier.text = "+" + Main.Instance.currentLevel.ToString() + "%";

        MT_Badge.animation.Stop();

        // The score counter jumps straight to the boosted value.
        L_Score.GetComponent<TextRack>().Stop(modScore);
        L_CoinsEarned.text = Main.Instance.coinsEarned.ToString();
        L_XPEarned.text = Main.Instance.xpEarned.ToString() + "%";
        L_Multiplier.text = string.Empty;
        L_MultiplierTitle.text = string.Empty;

        foreach (Animation anim in LST_StartAnims)
        {
            FinishAnim(anim, string.Empty);
        }

        foreach (Animation anim in LST_XPAnims)
        {
            FinishAnim(anim, string.Empty);
        }

        foreach (Animation anim in LST_CoinsAnims)
        {
            FinishAnim(anim, string.Empty);
        }

        FinishAnim(GO_QuitParent.animation, string.Empty);
        FinishAnim(GO_RetryParent.animation, string.Empty);

        if (isHighScore)
        {
            Main.Instance.confettiEmitter.Emit(true);

            FinishAnim(GO_BadgeParent.animation, string.Empty);
            FinishAnim(MT_Badge.animation, string.Empty);
            MT_Badge.ApplyMaterialChanges("rosette");

            L_Badge_Hiscore.text = Helper.BreakForTextMesh("NEW HIGH SCORE", 6);
            FinishAnim(GO_HighScoreFish.animation, string.Empty);
            AN_FishBob_Highscore.Play();

            foreach (ParticleSystem ps in P_Music)
            {
                ps.enableEmission = true;
            }
        }
        else
        {
            // Without a high score the badge is hidden instead of being left on the multiplier.
            GO_BadgeParent.SetActive(false);
            FinishAnim(GO_NormalFish.animation, string.Empty);
            AN_FishBob_Normal.Play();
        }


        foreach (GameObject x in LST_Coins)
        {
            Destroy(x);
        }

        foreach (GameObject x in LST_XP)
        {
            Destroy(x);
        }

        LST_Coins.Clear();
        LST_XP.Clear();

        if (Main.Instance.hasLevelledUp)
        {
            // Brought in only when no overlay has shown yet; after one has been dismissed,
            // overlayType is no longer NONE.
            if (overlayType == OverlayType.NONE)
            {
                StartCoroutine(BringInLevelUpCR());
                FinishAnim(GO_Main.animation, string.Empty);
            }
        }

        FinishAnim(GO_ShareParent.animation, string.Empty);
        foreach (Animation anim in LST_BTN_ShareAnims)
        {
            FinishAnim(anim, string.Empty);
        }

        foreach (Animation anim in LST_BTN_RetryAnims)
        {
            FinishAnim(anim, string.Empty);
        }

        foreach (Animation anim in LST_BTN_QuitAnims)
        {
            FinishAnim(anim, string.Empty);
        }

        FinishAnim(GO_Starburst.animation, string.Empty);
        GO_Starburst.animation.Play("AnimationRotateBurst");

        EnableInput();
        SendAnalytics();
        finished = true;
        // Passing instant true finishes the speech and starburst clips instead of playing them.
        // The call does nothing if the intro already positioned them.
        PositionTitleAndFish(true);
    }
    #region ReportAnywhere Submission
    /// <summary>
    /// Post this instance.
    /// </summary>
    void Post()
    {
        // Runs once. For example, level 10 gives a bonus of 1.1, turning a LevelScore of 1234 into
        // 1357, since the cast truncates 1357.4. The tournament score is posted after GameOver(),
        // and the round counts as a high score when that score equals the boosted LevelScore.
        if (posted)
        {
            return;
        }
        posted = true;

        float bonus = 1f + (Main.Instance.currentLevel / 100f);
        ScoreManager.Instance.LevelScore = (int)(ScoreManager.Instance.LevelScore * bonus);

        ScoreManager.Instance.GameOver();

        // Submit level score to server
        NetworkComm.Instance.PostScore("postscore", ScoreManager.Instance.TournamentScore);
        isHighScore = (ScoreManager.Instance.TournamentScore == ScoreManager.Instance.LevelScore ? true : false);
    }
    #endregion

    #region Coin and XP Processing
    /// <summary>
    /// With force false, only the gradual payout in Update is switched on. With force true,
    /// everything still owed, the carry of the gradual payout included, is paid at once.
    /// </summary>
    void Reward(bool force)
    {
        if (force)
        {
            rewarding = false;
            // Round applies to the sum, so a carry of -0.8 with 5.0 still owed pays 4.
            CurrencyManager.Instance.Add((int)Mathf.Round(coinReward + coinAward));
            Main.Instance.IncrementXP((int)Mathf.Round(xpReward + xpAward));
        }
        else
        {

            rewarding = true;

        }
    }
    #endregion

    /// <summary>
    /// In this class the button colliders are switched on only here, at the end of the intro or in
    /// Skip.
    /// </summary>
    void EnableInput()
    {
        GO_ShareParent.collider.enabled = true;
        GO_QuitParent.collider.enabled = true;
        GO_RetryParent.collider.enabled = true;
    }

    /// <summary>
    /// Places the starburst between the top menu and the score background and picks the banner
    /// text; it runs once.
    /// </summary>
    void PositionTitleAndFish(bool instant = false)
    {
        if (positioned)
        {
            return;
        }
        positioned = true;

        // top is the z of the top menu's first child minus the menu's height from Size, and bottom
        // is the score background's upper edge (its centre plus half its z scale). middle lies
        // halfway between them, so top 10 and bottom 4 give 7.
        float top = ScreenManager.Instance.DictOfSubScreens[SubScreen.SubScreen_MenuTop].transform.GetChild(0).transform.position.z - ScreenManager.Instance.DictOfSubScreens[SubScreen.SubScreen_MenuTop].GetComponent<Size>().GetSize.y;
        float bottom = GO_ScoreBackground.transform.position.z + (GO_ScoreBackground.transform.localScale.z / 2f);
        float middle = bottom + ((top - bottom) / 2f);
        P_Starburst.transform.position = new Vector3(0f, -1f, middle);
        P_Starburst.enableEmission = true;

        string banner = "Well Done!";
        // Random.Range with int bounds excludes the maximum, so chance runs from 0 to 100. High
        // scores split 0–33, 34–66 and 67–100 among three banners; otherwise 0–50 gives "Nice!"
        // and the rest keep "Well Done!".
        int chance = UnityEngine.Random.Range(0, 101);
        if (isHighScore)
        {
            if (chance <= 33)
            {
                banner = "Great!";
            }
            else if (chance <= 66)
            {
                banner = "Fantastic!";
            }
            else
            {
                banner = "Excellent!";
            }

            L_Banner.text = banner;
        }
        else
        {
            if (chance <= 50)
            {
                banner = "Nice!";
            }

            L_Banner.text = banner;
			
        }

        if (instant)
        {
            Helper.FinishAnim(AN_Speech.animation, string.Empty);
            Helper.FinishAnim(GO_Starburst.animation, string.Empty);
            GO_Starburst.animation.Play("AnimationRotateBurst");

        }
        else
        {
            AN_Speech.Play();
        }
    }

    /// <summary>
    /// Reports the coins, the XP, the score after Post's bonus and the current level once; later
    /// calls return early.
    /// </summary>
    void SendAnalytics()
    {
        if (analytics)
        {
            return;
        }
        analytics = true;

        DebugUtils.Assert(Main.Instance.coinsEarned <= 300, "Reporting too many coins: " + Main.Instance.coinsEarned);

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("coins_earned", Main.Instance.coinsEarned.ToString());
        parameters.Add("xp_earned", Main.Instance.xpEarned.ToString());
        parameters.Add("score", ScoreManager.Instance.LevelScore.ToString());
        parameters.Add("new_xp_level", Main.Instance.currentLevel.ToString());
        AnalyticsController.Instance.GenericReportWithParameters("YOUR_EVENT_TOKEN", parameters);
    }
}
