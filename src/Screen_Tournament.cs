/*
 * Shows the tournament result and pays out the player's prize. OnEnable turns off particle
 * emission, resets the animations, and reads the winner entries (dictionaries with user, rank and
 * score). It sets the player's rank and award label and fills the first two slots with names,
 * scores and downloaded pictures. BringInFinished starts a timed animation chain that ends by
 * turning the particles back on. Collect reports the prize to the analytics SDK and spawns five
 * coins. Update flies each coin toward the GO_MenuCoin object, fades it, and on arrival destroys
 * it and credits a fifth of the prize. userRank, set in SetWinners, is read by the animation,
 * Collect and Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Screen_Tournament : FFScreen
{
    public List<TextMesh> LST_Names;
    public List<TextMesh> LST_Scores;
    public List<GameObject> LST_Picture;

    public List<GameObject> LST_Coins;
    public GameObject GO_Coin;

    public Animation Anim_Title;

    public Animation Anim_Cell3;
    public Animation Anim_Cell2;
    public Animation Anim_Cell1;

    public Animation Anim_Starburst;
    public Animation Anim_Button;


    public ParticleSystem PS_Cell3;
    public ParticleSystem PS_Cell2;
    public ParticleSystem PS_Cell1;

    public TextMesh L_Award;

    /// <summary>
    /// Stays at its previous value, 0 at first, when the player is not in the winner list.
    /// </summary>
    private int userRank;

    #region OnEnable

    private void Awake()
    {
        // The list is replaced here so Update starts with no coins to move, whatever the inspector
        // held.
        LST_Coins = new List<GameObject>();
    }
    private void OnEnable()
    {
        // Emission stays off until StartAnimations has run through to its end.
        PS_Cell1.enableEmission = false;
        PS_Cell2.enableEmission = false;
        PS_Cell3.enableEmission = false;

        ResetAnim(Anim_Title);
        ResetAnim(Anim_Cell1);
        ResetAnim(Anim_Cell2);
        ResetAnim(Anim_Cell3);
        ResetAnim(Anim_Starburst);
        ResetAnim(Anim_Button);

        SetWinners(ScoreManager.Instance.TourneyWinnerData);
    }
    /// <summary>
    /// A null list leaves every label as it was. Ranks 1 and 2 whose user is in UserManager fill
    /// slot rank-1, so rank 2 writes LST_Names[1].
    /// </summary>
    private void SetWinners(List<object> users)
    {
        if (users != null)
        {
            foreach (object o in users)
            {
                Dictionary<string, object> userData = (Dictionary<string, object>)o;

                string userId = Convert.ToString(userData["user"]);
                int rank = Convert.ToInt32(userData["rank"]);
                if (userId == SocialNetworkingManager.Instance.UserID)
                {
                    int award = 0;
                    userRank = rank;
                    // Any rank under 3 reads a per-place key; other ranks read the default key.
                    if (rank < 3)
                    {
                        award = GameManifest.Instance.GetSwrveValue<int>("tournament", "tournament_prizes_place_" + rank);
                    }
                    else
                    {
                        award = GameManifest.Instance.GetSwrveValue<int>("tournament", "tournament_prizes_place_default");
                    }
                    // With a zero award the label keeps whatever text it already had.
                    if (award > 0)
                    {
                        L_Award.text = award.ToString("N0");
                    }
                }
                if (rank > 0 && rank < 3 && UserManager.Instance.DictionaryOfUserData.ContainsKey(userId))
                {
                    string name = UserManager.Instance.DictionaryOfUserData[userId].name;
                    // Keeps the name up to its last space; a name with no space stays whole.
                    name = name.LastIndexOf(" ") > 0 ? name.Substring(0, name.LastIndexOf(" ")) : name;
                    LST_Names[rank - 1].text = Helper.TruncateName(name, 12); 
                    LST_Scores[rank - 1].text = Convert.ToInt32(userData["score"]).ToString("N0");
                    StartCoroutine(GetPicture(userId, rank));
                }
            }
        }
    }
    #endregion

    #region FFScreen interface implementation

    protected override void BringInFinished()
    {
        // The chain is started only once the screen has finished coming in.
        StartCoroutine(StartAnimations());
    }
    protected override void DismissFinished()
    {
    }
    protected override void BringInStarted()
    {
    }
    protected override void DismissStarted()
    {
    }
    /// <summary>
    /// Each step plays one animation and a sound, then waits for that clip's length, so the order
    /// is title, cell 3, cell 2, cell 1, starburst, button. Rank 1 also plays the logo sound with
    /// cell 1.
    /// </summary>
    IEnumerator StartAnimations()
    {
        Anim_Title.Play();
        Main.Instance.PlaySound(Main.Instance.AC_Fanfare1, 0.6f);
        yield return new WaitForSeconds(Anim_Title.clip.length);

        Anim_Cell3.Play();
        Main.Instance.PlaySound(Main.Instance.AC_Fanfare2, 0.6f);
        yield return new WaitForSeconds(Anim_Cell3.clip.length);

        Anim_Cell2.Play();
        Main.Instance.PlaySound(Main.Instance.AC_Fanfare3, 0.6f);
        yield return new WaitForSeconds(Anim_Cell2.clip.length);

        Anim_Cell1.Play();
        Main.Instance.PlaySound(Main.Instance.AC_Fanfare4, 0.6f);
        if (userRank == 1)
        {
            Main.Instance.PlaySound(Main.Instance.AC_Logo, 0.6f);
        }
        yield return new WaitForSeconds(Anim_Cell1.clip.length);

        Anim_Starburst.Play();
        yield return new WaitForSeconds(Anim_Starburst.clip.length);

        Anim_Button.Play();
        Main.Instance.PlaySound(Main.Instance.AC_Pop, 0.6f);
        yield return new WaitForSeconds(Anim_Button.clip.length);

        PS_Cell1.enableEmission = true;
        PS_Cell2.enableEmission = true;
        PS_Cell3.enableEmission = true;
    }

    #endregion

    public void Collect()
    {
        StartCoroutine(CollectCR());
    }
    IEnumerator CollectCR()
    {
        // Input is blocked for the whole payout and only released on the last line.
        Main.BlockInput = true;
        Main.Instance.PlaySound(Main.Instance.AC_Pop, 0.6f);

        string givenCurrency = "coins";
        double givenAmount = 0;

        #region Cheat Protection
        // Ranks 1 and 2 read their own prize key; every other value, including 0, reads the
        // default prize.
        if (userRank > 0 && userRank < 3)
        {
            givenAmount = GameManifest.Instance.GetSwrveValue<int>("tournament", "tournament_prizes_place_" + userRank);
        }
        else
        {
            givenAmount = GameManifest.Instance.GetSwrveValue<int>("tournament", "tournament_prizes_place_default");
        }
        // Analytics receives the prize as the coin_balance attribute and as currency given. The
        // coins themselves are credited in Update as each one arrives.
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes.Add("coin_balance", givenAmount.ToString());
        SwrveComponent.Instance.SDK.UserUpdate(attributes);
        SwrveComponent.Instance.SDK.CurrencyGiven(givenCurrency, givenAmount);
        #endregion

        // The five coins are 0.1 s apart and match the division by 5 in Update. A prize of 1000
        // gives 200 per coin; 1001 gives ceil(200.2) = 201 each, so 1005 in total.
        for (int i = 0; i < 5; i++)
        {
            LST_Coins.Add(PrefabFactory.Instantiate(GO_Coin, GO_Coin.transform.position, GO_Coin.transform.rotation));
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.7f);
        ScreenManager.Instance.Pop(false, true);

        // The life feed popup opens only if any lives were received or requested.
        if (LivesManager.Instance.LivesReceived.Count + LivesManager.Instance.LivesRequested.Count > 0)
        {
            GameObject popup = PopupManager.Instance.Push(PopupLayout.Popup_LifeFeed);
            popup.GetComponent<Popup_LifeFeed>().SetUp(true);
        }

        Main.BlockInput = false;
    }
    /// <summary>
    /// Returns early when no coins are in flight. Each coin's step is scaled by the spawn point's
    /// distance to the counter, so the flight time stays about the same however far apart they are.
    /// Coins move only in x and z and keep their own height.
    /// </summary>
    void Update()
    {
        if (LST_Coins.Count == 0)
        {
            return;
        }

        bool playSound = false;
        float movementSpeed = 2;
        for (int i = 0; i < LST_Coins.Count; ++i)
        {
            GameObject obj = LST_Coins[i];
            // The counter is looked up by name once per coin on every frame.
            GameObject moneyCounter = GameObject.Find("GO_MenuCoin");

            float distance = Vector3.Distance(GO_Coin.transform.position, moneyCounter.transform.position);
            Vector3 desiredPosition = new Vector3(moneyCounter.transform.position.x, obj.transform.position.y, moneyCounter.transform.position.z);
            #region Move To Top
            obj.transform.position = Vector3.MoveTowards(obj.transform.position, desiredPosition, distance * movementSpeed * Time.deltaTime);
            #endregion

            #region Sink Into Counter
            obj.transform.localScale = Vector3.MoveTowards(obj.transform.localScale, moneyCounter.transform.localScale, distance * Time.deltaTime);
            #endregion

            // Distance calculation
            float distanceFromCounter = Vector3.Distance(obj.transform.position, moneyCounter.transform.position);
            float distanceToFade = 5.0f;
            float distanceToStartFade = 10.0f;

            if (distanceFromCounter < distanceToStartFade)
            {
                // Alpha runs from 1 at distance 10 down to 0 at distance 5; at 7.5 it is (7.5 - 5)
                // / 5 = 0.5.
                obj.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, (distanceFromCounter - distanceToFade) / (distanceToStartFade - distanceToFade));
            }

            #region Destruction
            // Within 5 units the coin is removed and a fifth of the prize, rounded up, is added,
            // using the same rank rule as CollectCR.
            if (distanceFromCounter < distanceToFade)
            {
                playSound = true;
                LST_Coins.Remove(obj);
                Destroy(obj);
                #region Cheat Protection
                if (userRank > 0 && userRank < 3)
                {
                    CurrencyManager.Instance.Add(Mathf.CeilToInt(
                        GameManifest.Instance.GetSwrveValue<int>(
                        "tournament", "tournament_prizes_place_" + userRank) / 5f), false);
                }
                else
                {
                    CurrencyManager.Instance.Add(Mathf.CeilToInt(
                        GameManifest.Instance.GetSwrveValue<int>(
                        "tournament", "tournament_prizes_place_default") / 5f), false);
                }
                #endregion
            }
            #endregion
        }

        // Only one coin sound plays per frame, however many coins arrived in it.
        if (playSound)
        {
            Main.Instance.PlaySound(Main.Instance.coinNoise, 1f);
        }
    }
    /// <summary>
    /// Uses the same download checks as the second-chance screen, and writes into picture slot
    /// rank-1, for ranks 1 and 2 only.
    /// </summary>
    IEnumerator GetPicture(string id, int rank)
    {
        string url = "https://graph.facebook.com/" + id + "/picture";
        WWW picwwww = new WWW(url);
        while (!picwwww.isDone)
        {
            yield return 0;
        }
        if (picwwww.texture == null) {  yield break;
        }
        if (picwwww.size < 500) {  yield break;
        }
        if (picwwww.text != null && picwwww.text.Contains("GIF89a2")) {  yield break;
        }
        if (picwwww.error != null) {  yield break;
        }

        LST_Picture[rank - 1].gameObject.renderer.material.mainTexture = picwwww.texture;
        LST_Picture[rank - 1].gameObject.renderer.material.mainTextureOffset = Vector2.zero;
        LST_Picture[rank - 1].gameObject.renderer.material.mainTextureScale = Vector2.one;
    }
}
