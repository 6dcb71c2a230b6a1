/*
 * Drives one friend row of a leaderboard. SetButton takes a UserData and its list index and picks
 * the row colour, name, score or "Send a Life" text, medal or position, and the state of the
 * send-life button. It then shows the cached picture or fetches one. SetButtonState swaps the
 * button material and renames the button object after the user and state. DoBlank clears a row,
 * and SetLifeAvailable toggles the button for other friends who have played.
 */
using UnityEngine;
using System.Collections;

public class FBLeaderboardScript : MonoBehaviour {

	private enum DisplayType { White, Blue, Player };

    /// <summary>
    /// Last state passed to SetButtonState.
    /// </summary>
    public FBButtonState ButtonState {get; private set;}

	public MaterialTexture MT_Main;     // The button
	public GameObject GO_NormalPic;     // Fb picture for this leaderboard row
	public MaterialTexture MT_background;      // The row itself
	public MaterialTexture MT_cup;		// Achievement medal

    public TextMesh L_Name;
    public TextMesh L_Score;
    public TextMesh L_Pos;

    /// <summary>
    /// Material given to every profile picture, cached or downloaded, with its texture, offset and
    /// scale replaced.
    /// </summary>
    public Material customPic;

    /// <summary>
    /// Row's user, set by SetButton; SetDisplay, SetButtonState and SetLifeAvailable read its ID.
    /// </summary>
    private UserData userData;
    private DisplayType displayType;
	
    public void DoBlank()
    {
        SetButtonState(FBButtonState.Off);
        MT_cup.renderer.enabled = false;
		GO_NormalPic.SetActive(false);
        L_Pos.text = string.Empty; L_Name.text = string.Empty; L_Score.text = string.Empty;
    }

    /// <summary>
    /// Only rows of other users who have played are affected; the button's visibility follows
    /// LivesManager's direct-send availability.
    /// </summary>
    public void SetLifeAvailable()
    {
        if (userData.ID != SocialNetworkingManager.Instance.UserID) {
            if (userData.hasPlayed) {
                MT_Main.gameObject.SetActive(LivesManager.Instance.DirectSendAvailable);
            }
        }
    }

    public void JustSetScore(int sc)
    {
        L_Score.text = Main.Instance.FormatNumber(sc);
    }

    private void SetDisplay(int index)
    {
        // Rows alternate by index, so 4 gives white and 5 gives blue; the player's own row always
        // uses the highlight with white text.
        this.displayType = ((index % 2) == 0 ? DisplayType.White : DisplayType.Blue);
        if (this.userData.ID == SocialNetworkingManager.Instance.UserID) { this.displayType = DisplayType.Player; }

        switch (this.displayType)
        {
            case DisplayType.White:
                MT_background.ApplyMaterialChanges("row_white");
                break;
            case DisplayType.Blue:
                MT_background.ApplyMaterialChanges("row_blue");
                break;
            case DisplayType.Player:
                MT_background.ApplyMaterialChanges("row_blue_highlight");
                this.L_Name.color = Color.white;
                this.L_Score.color = Color.white;
                this.L_Pos.color = Color.white;
                break;
        }
    }

    public void SetButtonState(FBButtonState state)
    {
        switch (state) {
            case FBButtonState.Off:
				// Off hides the button object; the other states only swap its material and do not
				// reactivate it.
				MT_Main.gameObject.SetActive(false);
                break;
            case FBButtonState.SendLife:
                MT_Main.ApplyMaterialChanges("button_life_send");
                break;
            case FBButtonState.SentLife:
                MT_Main.ApplyMaterialChanges("button_life_send_success");
                break; 
            case FBButtonState.WaitingLife:
                MT_Main.ApplyMaterialChanges("button_life_send_waiting");
                break;
        }

      
        this.ButtonState = state;
        // For example, user ID 42 in SendLife names the button BTN_Leaderboard_42-SendLife.
        MT_Main.name = "BTN_Leaderboard_" + this.userData.ID + "-" + state;
    }

    public void SetButton(UserData data, int index)
    {
        userData = data;
        SetDisplay(index);

        this.GO_NormalPic.SetActive(true);
        L_Name.text = Helper.TruncateName(data.name, 16);
        
        // The player's own row gets no send button.
        if (this.userData.ID == SocialNetworkingManager.Instance.UserID) {
            SetButtonState(FBButtonState.Off);
        }

        if (data.hasPlayed) {
            L_Score.text = data.score.ToString("N0");

            if (SocialNetworkingManager.Instance.UserID != data.ID) {
                // A friend found in a non-empty SendUsers gets SendLife, and one missing from it
                // gets SentLife; with an empty SendUsers every friend gets SendLife.
                if (UserManager.Instance.SendUsers.Count > 0) {
                    if (UserManager.Instance.SendUsers.ContainsKey(data.ID)) {
                        SetButtonState(FBButtonState.SendLife);
                    } else {
                        Debug.Log("**SENT**");
                        SetButtonState(FBButtonState.SentLife);
                    }
                } else {
                    SetButtonState(FBButtonState.SendLife);
                }
            }

            // The top three rows show a medal (index 0 loads medal_1, index 2 medal_3); later rows
            // hide it and show a 1-based position, so index 5 shows #6.
            if (index < 3) {
                MT_cup.ApplyMaterialChanges("medal_" + (index + 1));
                L_Pos.text = string.Empty;
            } else {
                MT_cup.renderer.enabled = false;
                L_Pos.text = "#" + (index + 1);
            }
        } else {
            // Friends who have not played show no score, medal or position.
            if (SocialNetworkingManager.Instance.UserID != data.ID) {
                SetButtonState(FBButtonState.SendLife);
            }

            L_Score.text = "Send a Life";
            L_Pos.text = string.Empty;
            MT_cup.renderer.enabled = false;
        }

        // A null picture means none is cached yet; GetPicture downloads it and stores it back in
        // UserManager so later rows reuse it.
        if (data.picture == null) {
            StartCoroutine(GetPicture(data.ID));
        } else {
            GO_NormalPic.renderer.material = customPic;
            GO_NormalPic.renderer.material.mainTexture = data.picture;
            GO_NormalPic.renderer.material.mainTextureOffset = new Vector2(0,0);
            GO_NormalPic.renderer.material.mainTextureScale = new Vector2(1,1);
        }
    }

    private IEnumerator GetPicture(string id)
    {
        string url = "https://graph.facebook.com/" + id + "/picture";
        WWW picwwww = new WWW(url);

        // Polls once per frame until the request completes.
        while (!picwwww.isDone) { yield return 0; }

        // Errors, missing textures, responses under 500 bytes and responses whose text contains
        // the marker string are dropped, leaving the row's current picture.
        if (string.IsNullOrEmpty(picwwww.error)) {
            if (picwwww.texture == null) { yield break; }
            if (picwwww.size < 500) { yield break; }
            if (picwwww.text != null && picwwww.text.Contains("GIF89a2")) { yield break; }
            if (picwwww.error != null) { yield break; }

            GO_NormalPic.renderer.material = customPic;
            GO_NormalPic.renderer.material.mainTexture = picwwww.texture;
            GO_NormalPic.renderer.material.mainTextureOffset = new Vector2(0,0);
            GO_NormalPic.renderer.material.mainTextureScale = new Vector2(1,1);

			// Cached only for users UserManager already holds.
			if (UserManager.Instance.DictionaryOfUserData.ContainsKey(id) && picwwww.texture != null) {
				UserManager.Instance.DictionaryOfUserData[id].picture = picwwww.texture;
			}
        }
    }
}
