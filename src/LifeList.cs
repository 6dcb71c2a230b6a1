/*
 * Rebuilds the life feed rows from LivesManager's ordered list each time Populate runs. Before it
 * destroys the old rows, it records their selection by requestID, so a rebuilt row keeps its
 * state. An empty feed instead hides this list's siblings and shows a login or no-messages
 * overlay.
 */
using UnityEngine;
using System.Collections.Generic;

public class LifeList : FFList
{
	public GameObject alertPrefab;
	public GameObject overlayPrefab;

	private List<LifeAlert> cells;
	
	/// <summary>
	/// Returns the list of cells.
	/// </summary>
	public List<LifeAlert> Cells
	{
		get{ return cells; }
	}
	


	void Awake()
	{
		cells = new List<LifeAlert>();
	}
	
	void OnEnable()
	{
		ResetScroll();
	}
	
	public void Populate(bool autoSelection)
	{
		// requestIDs must be unique among the current rows, or Dictionary.Add throws. With
		// autoSelection every recorded row is set to selected.
		Dictionary<string, bool> selection = new Dictionary<string, bool>();
		foreach(LifeAlert alert in cells)
		{
			selection.Add(alert.Data.requestID, autoSelection?true:alert.Selected);
			Debug.Log("ADDING TO SELECTION DICT: " + selection[alert.Data.requestID]);
		}

		DestroyCells();
		cells = new List<LifeAlert>();

		SetCamera(Main.Instance.camera.orthographicSize);
		
		List<LifeData> listLifeData = LivesManager.Instance.GetOrderedListOfLives();
		
		
		int count = listLifeData.Count;
		if(count > 0)
		{
			float toggler=0;
			for(int i=0; i < count; i++)
			{
				LifeAlert lifeCell = PrefabFactory.Instantiate(alertPrefab).GetComponent<LifeAlert>();
				lifeCell.transform.parent = cellParent.transform;				// Set cells parent as cell Parent
				// Rows stack downward in Z from the top of the camera view, each one background
				// depth below the previous one.
				lifeCell.transform.localPosition = new Vector3( 0, -4.8f, camera.orthographicSize-i*(lifeCell.GO_Background.transform.localScale.z)); 			// Set cells position

				if(i%2 == 0)
				{
					lifeCell.MT_Background.ApplyMaterialChanges("row_white");
				}
				else
				{
					lifeCell.MT_Background.ApplyMaterialChanges("row_blue");
				}
				
				toggler+= lifeCell.GO_Background.transform.localScale.z;
				// A request not seen in the last build starts selected.
				bool selected = true;
				
				if(selection.ContainsKey(listLifeData[i].requestID))
				{
					selected = selection[listLifeData[i].requestID];
					Debug.Log("SETTING SELECTED: " + selected);
				}
				
				lifeCell.Setup(listLifeData[i], i, selected);
				
				cells.Add(lifeCell);
			}
			
			// Example: 10 rows of depth 1.5 total 15; with orthographic size 5 the view is 10
			// deep, so maxItemPos is 5.
			float listSize= toggler - camera.orthographicSize*2;
			maxItemPos = Mathf.Max(0, listSize);
		}
		else
		{
            // Every child of the parent is deactivated, this list included, before the overlay is
            // added under the same parent.
            foreach (Transform cell in transform.parent)
            {
                cell.gameObject.SetActive(false);
            }

			Overlay_LifeFeed overlay = PrefabFactory.Instantiate(overlayPrefab).GetComponent<Overlay_LifeFeed>();
			overlay.transform.parent = transform.parent;
			overlay.transform.localPosition = new Vector3(0,0,0);
			
			if(SocialNetworkingManager.Instance.IsLoggedIn())
			{
				overlay.Setup(LifeFeedType.NoMessages);
			
			}else{
				
				overlay.Setup(LifeFeedType.Login);
			}
		}
		
	}
}
