/*
 * Drives the main menu. On enable it sets the life-feed alert, and a coroutine hides the first-run
 * objects for a logged-in, online player, then after a frame shows the tournament score and calls
 * Populate. Populate switches between the online and offline object sets and starts GradientCR,
 * which stretches the fade gradients to the camera width and sets them just past the social list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using P31RestKit;

/// <summary>
/// Screen_ main menu.
/// </summary>
public class Screen_MainMenu : FFScreen
{
    [SerializeField]
    private MainMenuButtonSlide optionsSlide;

    public TournamentCountdownScript countdownScript;
    public SocialList socialList;
    public List<GameObject> socialOnlineObjects;
    public List<GameObject> socialOfflineObjects;
    public List<GameObject> initialObjectHides;
    public List<Transform> GO_FadeGradients;
    public GameObject GO_LifeFeedAlert;

    public TextMesh TM_OfflineScore;
    public TextMesh TM_Version;

    private bool optionsShown;

    void OnEnable()
    {
        // The alert counts lives received plus lives requested.
        SetLifeFeed(LivesManager.Instance.LivesReceived.Count + LivesManager.Instance.LivesRequested.Count);

        StartCoroutine(EnableCR());

        TM_Version.text = string.Empty;
    }

    IEnumerator EnableCR()
    {
        if (SocialNetworkingManager.Instance.HasLoggedIn && NetworkComm.CheckForInternetConnection())
        {
            Debug.Log("BUG - HAS LOGGED IN...");
            SetInitial(false);
        }

        yield return new WaitForEndOfFrame();

        // The "N0" format gives a whole number with group separators, so 12345 shows as 12,345
        // under an English culture.
        TM_OfflineScore.text = ScoreManager.Instance.TournamentScore.ToString("N0");

        Populate(false);

        yield break;
    }

    override protected void BringInFinished()
    {
    }

    override protected void DismissFinished()
    {
    }

    override protected void BringInStarted()
    {

    }

    override protected void DismissStarted()
    {
    }

    public void Populate(bool populateList)
    {
        if (SocialNetworkingManager.Instance.IsLoggedIn())
        {
            foreach (GameObject go in socialOfflineObjects)
            {
                go.SetActive(false);
            }

            foreach (GameObject go in socialOnlineObjects)
            {
                go.SetActive(true);
            }

            // The social list is refilled only on request; EnableCR passes false.
            if (populateList)
            {
                socialList.Populate(false);
            }
        }
        else
        {
            foreach (GameObject go in socialOnlineObjects)
            {
                go.SetActive(false);
            }

            foreach (GameObject go in socialOfflineObjects)
            {
                go.SetActive(true);
            }
        }

        if (SocialNetworkingManager.Instance.HasLoggedIn && NetworkComm.CheckForInternetConnection())
        {
            SetInitial(false);
        }

        StartCoroutine(GradientCR());
    }

    IEnumerator GradientCR()
    {
        // Do(false) runs first, and a frame passes before CameraDimensions is read; the width used
        // is dimension z minus x.
        CameraSettings settings = Main.Instance.GetComponent<CameraSettings>();
        settings.Do(false);
        yield return null;

        foreach (Transform trans in GO_FadeGradients)
        {
            trans.localScale = new Vector3(settings.CameraDimensions.z - settings.CameraDimensions.x, 1f, trans.localScale.z);
            // Sets the gradient's near edge against the far edge of the list's bottom piece: the
            // bottom's centre plus half of each one's z scale.
            trans.position = new Vector3(trans.position.x, trans.position.y, socialList.GO_Bottom.transform.position.z + (socialList.GO_Bottom.transform.localScale.z / 2f) + (trans.localScale.z / 2f));
        }
    }


    public void SetLifeFeed(int notifications)
    {
		if (notifications == 0) {
			GO_LifeFeedAlert.SetActive (false);
		} else {
			GO_LifeFeedAlert.SetActive (true);

            // Counts of 100 or more show as 99, and a count of zero hides the alert.
            string txt = "99";

            if(notifications < 100)
            {
                txt = notifications.ToString();
            }

            TextMesh tm = GO_LifeFeedAlert.GetComponentInChildren<TextMesh>();
            if(tm != null) tm.text = txt;
		}
    }

    public void ToggleOptions(bool forceOff = false)
    {
        // forceOff always hides the options; otherwise each call flips their state.
        optionsShown = forceOff ? false : !optionsShown;
        optionsSlide.SetShown(optionsShown);
    }

    public void SetInitial(bool state)
    {
        foreach (GameObject go in initialObjectHides)
        {
            go.SetActive(state);
        }
    }
}
