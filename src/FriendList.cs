using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Displays a list of players from the users friends list.
/// </summary>
public class FriendList : FFList
{
	[SerializeField] private GameObject friendPrefab = null;	//the friend pickers prefab
	
	private Dictionary<string, FriendCell> cells;				//all current friend cells
	
	public float horizontalSpacing;
	public float verticalSpacing;
	
	private string excludedUserID;
	
	/// <summary>
	/// Returns the dictionary.
	/// </summary>
	public Dictionary<string, FriendCell> Cells
	{
		get{ return cells; }
	}
	
	/// <summary>
	/// Gets the cell with the given ID.
	/// </summary>
	public FriendCell GetCellWithID(string ID)
	{
		if(cells.ContainsKey(ID))
		{
			return cells[ID];
		}
		return null;
	}
	
	
	/// <summary>
	/// Returns the list of selected cell IDs, plus the excluded user ID if one is set.
	/// </summary>
	public List<string> GetSelectedCellIDs()
	{
		List<string> selected = new List<string>();
		foreach(KeyValuePair<string, FriendCell> kvp in cells)
		{
			if(kvp.Value.IsSelected)
			{
				selected.Add(kvp.Key);
			}
		}
		
		if(!string.IsNullOrEmpty(excludedUserID)) {
			selected.Add(excludedUserID);
		}

		return selected;
	}
	
	/// <summary>
	/// Initialises the dictionary.
	/// </summary>
	void Awake()
	{
		cells = new Dictionary<string, FriendCell>();
	}
	
	void OnEnable()
	{
		ResetScroll();
	}
	
	/// <summary>
	/// Populates the list with friend cells. A user manager method is called to populate the friend gbs with friend names. This method sets up the objects.
	/// The bool is set inside the class that calls this method
	/// </summary>
	public void Populate(bool requesting, string excludedUserID)
	{


        this.excludedUserID = excludedUserID;

        SetCamera(Main.Instance.camera.orthographicSize);


        List<UserData> friends = new List<UserData>();

        if (requesting)
        {
            friends = UserManager.Instance.RequestUsers;
        }
        else
        {
            // Copied so that removing the excluded user leaves the manager's dictionary unchanged.
            Dictionary<string, UserData> SendUsers = new Dictionary<string, UserData>(UserManager.Instance.SendUsers);

            Debug.Log("SEND USERS: " + UserManager.Instance.SendUsers.Count);
            // A null excludedUserID leaves nobody out.
            if (excludedUserID != null && SendUsers.ContainsKey(excludedUserID))
            {
                SendUsers.Remove(excludedUserID);
            }
            
            friends = new List<UserData>(SendUsers.Values);
        }
       
		
		int count = friends.Count;
		
		if(count > 0)
		{
			float toggler=0;
			// startPos moves down only after a right-hand cell, so each left and right pair shares
			// one row.
			float startPos= verticalSpacing/2;
			for(int i=0; i < count; i++)
			{
		
				bool left = (i%2 == 0);											//if 0 or an even number place it on the left, else odd left etc...
				FriendCell friendCell = PrefabFactory.Instantiate(friendPrefab).GetComponent<FriendCell>();
				friendCell.transform.parent = cellParent.transform;				// Set cells parent as cell Parent
				// Column centres sit half a cell width plus half the spacing from the middle, e.g.
				// width 4 and spacing 1 gives x = plus or minus 2.5.
				float xPos = friendCell.GO_Background.transform.localScale.x/2 + horizontalSpacing/2;
				float xValue;
				if(left)
				{
					xValue = -xPos;
				}else{
					xValue = xPos;
				}
				
				float zValue = camera.orthographicSize-startPos;
				friendCell.transform.localPosition = new Vector3( xValue, -1, zValue); 	// Set cells position
				if(left)
					toggler+= (friendCell.GO_Background.transform.localScale.z+verticalSpacing/2);
				else {
					startPos+= (friendCell.GO_Background.transform.localScale.z+verticalSpacing/2);
				}
				
				// i never reaches friends.Count here, so this branch never runs.
				if(i >= friends.Count)
				{
					Dictionary<string, object> fakeData = new Dictionary<string, object>();
					fakeData.Add("userID", "1234" + i);
					fakeData.Add("name", "MY FRIEND OH MY!!");
					fakeData.Add("email", "friend@friend.example");
					fakeData.Add("added", "1234567890");
					fakeData.Add("played", true);
					UserData dummyData = new UserData(fakeData);
					
					friendCell.Setup(dummyData);
					
					cells.Add(dummyData.ID, friendCell);
				}
				else
				 {
					friendCell.Setup(friends[i]);
			
                    // A repeated ID destroys the earlier cell object and keeps the newest one in
                    // the dictionary.
                    if (!cells.ContainsKey(friends[i].ID))
					     cells.Add(friends[i].ID, friendCell);
                    else
                    {
                        Destroy(cells[friends[i].ID].gameObject);
                        cells[friends[i].ID] = friendCell;
                    }
			
				}
			}
			toggler+= verticalSpacing/2;
			
			// The scroll range is the content height beyond the visible area, which is twice
			// orthographicSize; a shorter list gives 0 and cannot scroll.
			float listSize= toggler - camera.orthographicSize*2;
			maxItemPos = Mathf.Max(0, listSize);

		}//end count > 0)
		else
		{
            if (requesting && UserManager.Instance.GettingRequesters || !requesting && UserManager.Instance.GettingSenders)
            {
                Debug.Log("REQUEST - Getting friends");
            }
            else
            {
    			Debug.Log("REQUEST - No friends AAAAAAAH");
            }
		}
	}
}
