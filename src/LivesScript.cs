/*
 * Shows the life count and refill countdown. It greys out and disables the add-lives button once
 * lives are full. Update rewrites the count only when it changes, and switches between "Full" and
 * a minutes:seconds timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class LivesScript : MonoBehaviour
{
	public TextMesh lifeCount;
    public TextMesh lifeDrop;
    public List<TextMesh> LST_Full;
    public List<TextMesh> LST_Mins;
    public List<TextMesh> LST_Secs;

    public GameObject BTN_AddLives;
    public Shader SH_Normal;
    public Shader SH_Grey;

    /// <summary>
    /// -1 makes the first Update write the count.
    /// </summary>
    private int target = -1;

    void OnEnable() {
        SetLivesButton();
    }
    /// <summary>
    /// Also called by LivesManager.Add, so the button follows every change in the count.
    /// </summary>
    public void SetLivesButton()
    {
        bool livesNeeded = LivesManager.Instance.Lives < GameManifest.Instance.GeneralData.maxLives;
        BTN_AddLives.collider.enabled = livesNeeded;
        if (livesNeeded)
            BTN_AddLives.renderer.material.shader = SH_Normal;
        else
            BTN_AddLives.renderer.material.shader = SH_Grey;
    }
    
	void Update ()
	{
		if (target != LivesManager.Instance.Lives) {
            target = LivesManager.Instance.Lives;
            // Counts of 100 or more show as "99+".
            string value = LivesManager.Instance.Lives < 100 ? LivesManager.Instance.Lives.ToString() : "99+";
            lifeDrop.text = value;
            lifeCount.text = value;
        }
        if (LivesManager.Instance.Lives >= GameManifest.Instance.GeneralData.maxLives)
        {
            foreach (TextMesh t in LST_Full)
            {
                t.text = "Full";
            }
            foreach (TextMesh t in LST_Mins)
            {
                t.text = string.Empty;
            }
            foreach (TextMesh t in LST_Secs)
            {
                t.text = string.Empty;
            }
        }
        else
        {
            foreach (TextMesh t in LST_Full)
            {
                t.text = string.Empty;
            }
            foreach (TextMesh t in LST_Mins)
            {
                // Two-digit minutes and seconds, e.g. a Timer of 754.6 gives "12" and ":34".
                t.text = Mathf.FloorToInt((float)LivesManager.Instance.Timer / 60).ToString("D2");
            }
            foreach (TextMesh t in LST_Secs)
            {
                t.text = ":" + Mathf.FloorToInt((float)LivesManager.Instance.Timer % 60).ToString("D2");
            }
        }
        // Q takes a life and W adds one, with the chime.
        if (Input.GetKeyDown(KeyCode.Q)) LivesManager.Instance.RemoveLife();
		if (Input.GetKeyDown(KeyCode.W)) LivesManager.Instance.Add(1);
    }
}
