/*
 * Fills the second-chance screen each time it is enabled, writing the price into every cost label
 * and then choosing a message and layout. When the player is logged in and has an entry in
 * UserManager, it searches for the friend with the smallest score above both the current run and
 * the player's stored score, and shows a two-row comparison with profile pictures. The message
 * says how many points it takes to pass that friend. When no message has been set by that path,
 * the offline panel shows the run against the tournament score, with a message about the high
 * score. The FFScreen hooks do nothing; all the work happens in OnEnable.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Screen_SecondChance : FFScreen
{

    private enum ChanceState
    {
        Online_Normal,
        Online_First,
        Online_InactiveFriends,
        Offline_Normal,
        Offline_Highscore
    }
    private ChanceState state;

    public GameObject GO_CellParent;
    public GameObject GO_OfflineImage;

    /// <summary>
    /// Pic1 and Pic3 both show the player's picture and Pic2 the friend's, as SetPicture routes
    /// them.
    /// </summary>
    public GameObject GO_Pic1;
    public GameObject GO_Pic2;
    public GameObject GO_Pic3;

    public TextMesh L_Body;

    /// <summary>
    /// Row 2 holds the friend being chased and row 3 the player directly below them.
    /// </summary>
    public TextMesh L_Rank2;
    public TextMesh L_Rank3;

    public TextMesh L_Name1;
    public TextMesh L_Name2;
    public TextMesh L_Name3;
    

    public TextMesh L_Score2;
    public TextMesh L_Score3;

    /// <summary>
    /// Offline panel labels, filled by SetOfflineScores.
    /// </summary>
    public TextMesh L_OfflineScore;
    public TextMesh L_OfflineHiscore;

    public List<TextMesh> LST_Cost; 

    #region FFScreen interface implementation

    protected override void BringInFinished() {}
    protected override void DismissFinished() {}
	protected override void BringInStarted(){}
	protected override void DismissStarted(){}

    #endregion

    #region OnEnable

    private void OnEnable()
    {
        SwrveComponent.Instance.SDK.NamedEvent("gameplay.secondchance.enter", null);
        Main.Instance.PlaySound(Main.Instance.AC_Pop, 0.6f);

        // An empty text is the signal to use the offline layout near the end of the method.
        string text = string.Empty;
        foreach (TextMesh L in LST_Cost)
        {
            // "N0" adds group separators and drops decimals, so 1500 is shown as 1,500 under an
            // English culture.
            L.text = GameManifest.Instance.GeneralData.secondChancePrice.ToString("N0");
        }
        if (SocialNetworkingManager.Instance.IsLoggedIn())
        {
            UserData above = null;
            UserData mine = null;
            // The player's own entry is looked up by social user ID; without one, no comparison is
            // made and above stays null.
            if (UserManager.Instance.DictionaryOfUserData.ContainsKey(SocialNetworkingManager.Instance.UserID))
            {
                mine = UserManager.Instance.DictionaryOfUserData[SocialNetworkingManager.Instance.UserID];
            }
            if (mine != null)
            {
                // The friend being chased must beat both the current run and the stored best, so
                // the higher of the two is the starting bar.
                int minimumScoreToBeat = Mathf.Max(ScoreManager.Instance.GetModifiedLevelScore(), mine.score);
                bool noFriendsPlayed = true;
                foreach (KeyValuePair<string, UserData> entry in UserManager.Instance.DictionaryOfUserData)
                {
                    if (entry.Value.score > 0)
                    {
                        noFriendsPlayed = false;
                    }
                    // The test is against the fixed bar, while the inner test keeps the lowest
                    // qualifying score. With a bar of 1000 and friends at 3000, 1500 and 2000,
                    // above becomes 3000, then 1500, and stays at 1500.
                    if (entry.Value.score > Mathf.Max(ScoreManager.Instance.GetModifiedLevelScore(), mine.score))
                    {
                        if (above == null || entry.Value.score < minimumScoreToBeat)
                        {
                            above = entry.Value;
                            minimumScoreToBeat = above.score;
                        }
                    }

                }

                // no friends have played yet, time to blame your fb friends
                if (noFriendsPlayed)
                {
                    GO_CellParent.SetActive(false);
                    SetOfflineScores();
                    text = Copy.Text("Beat your score to stay ahead of your friends.");
                }
                // you are the winner!
                else if (mine.score > 0)
                {
                    // These layout and text choices are overwritten further down if a friend above
                    // was found.
                    GO_CellParent.SetActive(false);
                    GO_OfflineImage.SetActive(true);
                    SetOfflineScores();
                    text = Copy.Text("You are #1 in the leaderboard, see if you can increase your lead.");
                }
            }

            // above is only ever assigned inside the mine != null block, so mine is set whenever
            // this runs.
            if (above != null)
            {
                // A cached picture is applied at once; otherwise it is downloaded, and the slot
                // keeps its previous texture until the download completes.
                if (mine.picture == null)
                {
                    StartCoroutine(GetPicture(mine.ID, true));
                }
                else
                {
                    SetPicture(mine.picture, true);
                }
                if (above.picture == null)
                {
                    StartCoroutine(GetPicture(above.ID, false));
                }
                else
                {
                    SetPicture(above.picture, false);
                }

                GO_OfflineImage.SetActive(false);
                GO_CellParent.SetActive(true);

                L_Name1.text = "Me";
                L_Rank2.text = "#" + above.position.ToString();
                L_Name2.text = above.name;
                L_Score2.text = above.score.ToString("N0");

                // A position of 0 or less falls back to one place below the friend, so a friend at
                // #4 gives "#5".
                L_Rank3.text = "#" + (mine.position > 0 ? mine.position : above.position + 1).ToString();
                L_Name3.text = "Me";
                // This row shows the current run's score, not the stored best.
                L_Score3.text = ScoreManager.Instance.GetModifiedLevelScore().ToString("N0");

                // The gap is measured from the current run, and the +1 makes it a strict win: a
                // friend at 1500 against a run of 1200 gives 301.
                int beat = above.score - ScoreManager.Instance.GetModifiedLevelScore() + 1;
                // Keeps the name up to its last space; a name with no space stays whole.
                string otherGuyName = above.name.LastIndexOf(" ") > 0 ? above.name.Substring(0, above.name.LastIndexOf(" ")) : above.name;  
                text = string.Format(Copy.Text("Just {0} Pts to beat {1}!"), beat.ToString("N0"), otherGuyName);
            }
        }

        // offline or logged out/error
        if (string.IsNullOrEmpty(text))
        {
            // Reached when the player is logged out, has no own entry, or no other message
            // applied.
            GO_OfflineImage.SetActive(true);
            GO_CellParent.SetActive(false);
            SetOfflineScores();
            if (ScoreManager.Instance.GetModifiedLevelScore() > ScoreManager.Instance.HighScore)
            {
                text = Copy.Text("Great score! Can you do even better?");
            }
            else
            {
                // With a high score of 5000 and a run of 4200 this reads "Just 800 Pts"; equal
                // scores give 0.
                int beat = ScoreManager.Instance.HighScore - ScoreManager.Instance.GetModifiedLevelScore();
                text = string.Format(Copy.Text("Just {0} Pts away from your High-Score!"), beat.ToString("N0"));
            }
        }

        L_Body.text = Helper.BreakForTextMesh(text, 24);
    }
    /// <summary>
    /// The high-score label shows the larger of the run and TournamentScore, so 1200 against 900
    /// shows 1200.
    /// </summary>
    void SetOfflineScores()
    {
        int score = ScoreManager.Instance.GetModifiedLevelScore();
        L_OfflineScore.text = score.ToString("N0");

        if (score > ScoreManager.Instance.TournamentScore)
        {
            L_OfflineHiscore.text = score.ToString("N0");
        }
        else
        {
            L_OfflineHiscore.text = ScoreManager.Instance.TournamentScore.ToString("N0");
        }
    }
    /// <summary>
    /// Polls once per frame until the download ends, then gives up without changing anything if
    /// there is no texture, the payload is under 500 bytes, the text contains the listed marker, or
    /// there is an error.
    /// </summary>
    IEnumerator GetPicture(string id, bool isPlayer)
    {
        Debug.Log("GETTING PICTURE FOR PLAYER: " + isPlayer);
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

        SetPicture(picwwww.texture, isPlayer);
    }
    /// <summary>
    /// Renderer.material hands back a per-object material instance, so these changes touch only
    /// this slot. Resetting the offset and using a scale of 1 maps the whole texture onto the slot.
    /// </summary>
    void SetPicture(Texture2D texture, bool isPlayer)
    {
        if (isPlayer)
        {
            GO_Pic1.renderer.material.mainTexture = texture;
            GO_Pic1.renderer.material.mainTextureOffset = new Vector2(0, 0);
            GO_Pic1.renderer.material.mainTextureScale = new Vector2(1, 1);

            GO_Pic3.renderer.material.mainTexture = texture;
            GO_Pic3.renderer.material.mainTextureOffset = new Vector2(0, 0);
            GO_Pic3.renderer.material.mainTextureScale = new Vector2(1, 1);
        }
        else
        {
            GO_Pic2.renderer.material.mainTexture = texture;
            GO_Pic2.renderer.material.mainTextureOffset = new Vector2(0, 0);
            GO_Pic2.renderer.material.mainTextureScale = new Vector2(1, 1);
        }
    }

    #endregion
}
