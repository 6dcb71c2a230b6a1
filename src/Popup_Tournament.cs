/*
 * Shows the weekly tournament podium. SetUp fires confetti and passes ScoreManager's winner list
 * to SetWinners. SetWinners pays coins if the local player placed in the top three and fills each
 * podium slot with a name and score. For each podium user it also starts a coroutine that
 * downloads a profile picture. A second coroutine plays a voice clip and then the award animation
 * for the player's rank.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Popup_Tournament : FFPopup
{
    public List<TextMesh> LST_Names;
    public List<TextMesh> LST_Scores;
    public List<GameObject> LST_Picture;

    public List<Animation> LST_AwardAnims;
    public GameObject GO_Fish;
    public TextMesh L_Award;

    public override void Initialise()
    {
        size = 45.0f;
        showDismiss = true;
        anchor = Anchor.Center;
        title = "This Week's Winner";
    }

    public void SetUp()
    {
        Main.Instance.confettiEmitter.Emit(true);

        SetWinners(ScoreManager.Instance.TourneyWinnerData);
    }

    /// <summary>
    /// Each entry must be a dictionary with "user", "rank" and "score" keys. A null list changes
    /// nothing, and the fish keeps its current state.
    /// </summary>
    private void SetWinners(List<object> users)
    {
        if (users != null)
        {
            int playerRank = 0;

            foreach (object user in users)
            {
                Dictionary<string, object> u = (Dictionary<string, object>)user;

                string uid = Convert.ToString(u["user"]);
                int rank = Convert.ToInt32(u["rank"]);

                if (uid == SocialNetworkingManager.Instance.UserID) // If the winner is the human player...
                {
                    // Rank 1 pays 1000 coins, rank 2 pays 400 and rank 3 pays 100. With N0
                    // formatting 1000 shows as "+1,000". Any other rank pays nothing and leaves
                    // L_Award unchanged.
                    int award = 0;

                    playerRank = rank;

                    if (rank == 1)
                    {
                        award = 1000;
                    }
                    else if (rank == 2)
                    {
                        award = 400;
                    }
                    else if (rank == 3)
                    {
                        award = 100;
                    }

                    if (award > 0)
                    {
                        L_Award.text = "+" + award.ToString("N0");
                        CurrencyManager.Instance.Add(award, true);
                        Main.Instance.PlaySound(Main.Instance.kerching, 0.6f);
                    }
                }

                // Only ranks 1 to 3 fill a slot, at index rank - 1, and only for users found in
                // UserManager's data. A later entry with the same rank overwrites that slot.
                if (rank > 0 && rank < 4)
                {
                    if (UserManager.Instance.DictionaryOfUserData.ContainsKey(uid))
                    {
                        string fullname = UserManager.Instance.DictionaryOfUserData[uid].name;
                        // The last word is dropped, so "Ann Lee Park" becomes "Ann Lee". A
                        // one-word name (index -1) or a name whose only space is at index 0 is
                        // kept whole before it is truncated to 12.
                        int indexOfLast = fullname.LastIndexOf(" ");

                        if (indexOfLast > 0)
                        {
                            fullname = fullname.Substring(0, indexOfLast);
                        }

                        LST_Names[rank - 1].text = Helper.TruncateName(fullname, 12);
                        LST_Scores[rank - 1].text = Convert.ToInt32(u["score"]).ToString("N0");

                        StartCoroutine(GetPicture(uid, rank));
                    }
                }
            }

            // playerRank stays 0 when the player isn't listed. The fish is then hidden and no
            // delayed sound or animation plays.
            if (playerRank > 0 && playerRank < 4)
            {
                StartCoroutine(PlayAudio(playerRank));
            }
            else
            {
                GO_Fish.SetActive(false);
            }
        }

    }

    /// <summary>
    /// The second sound waits for the voice clip's length plus 0.5 s, so a 2.0 s clip gives 2.5 s.
    /// </summary>
    private IEnumerator PlayAudio(int rank)
    {
        Main.Instance.PlaySound(Main.Instance.newHighScoreVoice, 0.6f);

        yield return new WaitForSeconds(Main.Instance.newHighScoreVoice.length + 0.5f);

        Main.Instance.PlaySound(Main.Instance.kerching, 0.6f);
        LST_AwardAnims[rank - 1].Play();
    }

    /// <summary>
    /// Requests the user's profile picture from the Facebook Graph API and checks the result once
    /// per frame until the download is done.
    /// </summary>
    private IEnumerator GetPicture(string id, int rank)
    {
        string url = "https://graph.facebook.com/" + id + "/picture";   
        WWW picwwww = new WWW(url);
	
        while (!picwwww.isDone) yield return 0;
        if (picwwww.texture != null)
        {
            // A response under 500 bytes, one whose text contains the marker string, or one with
            // an error leaves the slot's current picture in place.
            if (picwwww.size < 500)
            {
                yield break;
            }
	
            if (picwwww.text != null && picwwww.text.Contains("GIF89a2"))
            {
                yield break;
            }
		if(picwwww.error != null) {
                yield break;
            }

            // Offset zero and scale one make the whole downloaded image fill the slot, whatever
            // tiling the material had before.
            LST_Picture[rank - 1].gameObject.renderer.material.mainTexture = picwwww.texture;
            LST_Picture[rank - 1].gameObject.renderer.material.mainTextureOffset = Vector2.zero;
            LST_Picture[rank - 1].gameObject.renderer.material.mainTextureScale = Vector2.one;
        }
    }
}
