/*
 * A leaderboard of up to 100 users, built from UserManager's sorted list. On each enable it waits
 * for the end of the frame and then repopulates. Cells are kept by user ID. When UserManager
 * reports the eligible send users, retrievedSendUsers sets each cell's button to SendLife or
 * SentLife.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SocialList : FFList
{
    private Dictionary<string, FBLeaderboardScript> cells;				//all current points cells
    public GameObject fbPrefab;
    private bool cameraSet = false;
    public SocialList()
    {
    	
    }

    void Awake()
    {
        if (cells == null)
        {
            cells = new Dictionary<string, FBLeaderboardScript>();
        }

        // Subscribed for the object's whole lifetime; OnDestroy removes the handler from the
        // static event.
        UserManager.retrievedEligibleSendUsers += retrievedSendUsers;
    }

    void OnDestroy()
    {
        UserManager.retrievedEligibleSendUsers -= retrievedSendUsers;
    }

    private void OnEnable()
    {
        StartCoroutine(EnableCR());
    }

    private IEnumerator EnableCR()
    {
        // Waiting for the end of the frame lets Populate run after everything else has finished
        // this frame.
        yield return new WaitForEndOfFrame();
        ResetScroll();
        Populate();
    }

    public void ChangeButtonState(List<string> ids, FBButtonState state)
    {
        foreach (string id in ids)
        {
            if (cells.ContainsKey(id))
            {
                cells[id].SetButtonState(state);
            }
        }
    }

    public void Populate(bool wipe = false)
    {
        // An inactive list skips the rebuild entirely, so it is repopulated on the next enable.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (cells == null)
        {
            cells = new Dictionary<string, FBLeaderboardScript>();
        }
        
        // A wipe zeroes every known user's score before sorting, so all users rank with score 0.
        if (wipe) {
        	foreach (KeyValuePair<string,UserData> kvp in UserManager.Instance.DictionaryOfUserData) {
        		kvp.Value.score=0;
        	}
        }

        // The camera is fitted only on the first populate; later calls reuse that fit.
        if (!cameraSet)
        {
            cameraSet = true;
            SetCamera(Main.Instance.camera.orthographicSize);
        }

        int count = Mathf.Min(UserManager.Instance.DictionaryOfUserData.Count, 100);

        List<UserData> listUsers = UserManager.Instance.GetSortedListOfUsers(count);

        float toggler = 0;

        float startPos = 0;

        for (int i = 0; i < count; i++)
        {
            // If the sorted list is shorter than count, placeholder users with the row index as ID
            // pad it out.
            if (i >= listUsers.Count)
            {
                Dictionary<string, object> fakeData = new Dictionary<string, object>();
                fakeData.Add("userID", i.ToString());
                fakeData.Add("name", "NAME");
                fakeData.Add("email", "my@name");
                fakeData.Add("added", "12394209");
                fakeData.Add("played", "false");

                listUsers.Add(new UserData(fakeData));
            }

            {
                FBLeaderboardScript cell = PrefabFactory.Instantiate(fbPrefab).GetComponent<FBLeaderboardScript>();
                cell.transform.parent = cellParent.transform;				// Set cells parent as cell Parent
                // Rows step down in Z by one background depth each, starting at the top of the
                // view.
                cell.transform.localPosition = new Vector3(0, -1, camera.orthographicSize - i * (cell.MT_background.gameObject.transform.localScale.z) - startPos);

                toggler += cell.MT_background.gameObject.transform.localScale.z;
                cell.SetButton(listUsers[i], i);

                // Only an ID that appears again has its previous cell destroyed and replaced;
                // cells for other IDs stay in place.
                if (!cells.ContainsKey(listUsers[i].ID))
                {
                    cells.Add(listUsers[i].ID, cell);
                }
                else
                {
                    Destroy(cells[listUsers[i].ID].gameObject);
                    cells[listUsers[i].ID] = cell;
                }
            }


        }
        Main.Instance.RescheduleAllUserLifeSends();
        // Scroll range is the stacked height beyond the camera's view, never below 0.
        float listSize = toggler - camera.orthographicSize * 2;
        maxItemPos = Mathf.Max(0, listSize);
    }

    private void retrievedSendUsers()
    {
        Debug.Log("Sent users retrieved...");

        foreach (KeyValuePair<string, FBLeaderboardScript> kvp in cells)
        {
            // A user already in SendUsers, or one who has not played, gets SendLife; any other
            // user gets SentLife.
            if (UserManager.Instance.SendUsers.ContainsKey(kvp.Key) || !UserManager.Instance.DictionaryOfUserData[kvp.Key].hasPlayed)
            {
                kvp.Value.SetButtonState(FBButtonState.SendLife);
            }
            else
            {
                Debug.Log("Setting sent life on: " + kvp.Key);
                kvp.Value.SetButtonState(FBButtonState.SentLife);
            }
        }
    }
}
/// <summary>
/// Read-only bundle of one leaderboard row's values; the score is kept as text.
/// </summary>
public struct SocialCellData
{
    public readonly string id;
    public readonly string name;
    public readonly string score;
    public readonly bool isPlaying;

    public SocialCellData(string id, string name, string score, bool isPlaying)
    {
     	this.id = id;
     	this.name = name;
     	this.score = score;
     	this.isPlaying = isPlaying;
    }
}
