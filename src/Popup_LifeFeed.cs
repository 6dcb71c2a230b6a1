/*
 * Message feed popup for received life gifts and life requests, where the player selects cells and
 * accepts them in one network call. SetUp populates the list and syncs the select-all marker.
 * SelectCell and SelectAll toggle cells and keep GO_Selection active only while every cell is
 * selected. AcceptAll collects selected items, records them on LivesManager, posts them and blocks
 * input while loading.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
/// <summary>
/// Popup_Life feed.
/// </summary>
public class Popup_LifeFeed : FFPopup {
	public LifeList list;
	public GameObject blocker;
	public GameObject GO_Selection;
	// Use this for initialization
	public override void Initialise ()
	{
		title = "New Messages";
		size = 55;
		anchor = Anchor.Center;
		showDismiss = true;
	}

	public void SetUp(bool autoSelection)
	{
		BlockInput(false);
		list.Populate(autoSelection);
		CheckSelection();
	}

	public void CheckSelection()
	{
		bool selected = true;
		foreach(LifeAlert la in list.Cells)
		{
			if(!la.Selected)
				selected = false;
		}
		GO_Selection.SetActive(selected);
	}

	/// <summary>
	/// Flips one cell's selection, then rebuilds the select-all marker from every cell.
	/// </summary>
	public void SelectCell(int index)
	{
		bool selected = true;
		if(list.Cells.Count > index)
		{
			bool state = !list.Cells[index].Selected;
			list.Cells[index].Select(state);
			foreach(LifeAlert la in list.Cells)
			{
				if(!la.Selected)
					selected = false;
			}
		}
		GO_Selection.SetActive(selected);
	}

	public void SelectAll()
	{
		// The marker's current visibility sets the direction: shown means deselect all, hidden
		// means select all.
		bool state = !GO_Selection.activeInHierarchy;
		foreach(LifeAlert la in list.Cells)
		{
			la.Select(state);
		}
		GO_Selection.SetActive(state);
	}

	public void AcceptAll()
	{
		// loop and build the dictionaries into code.
		// create a temp list and store them in there.
		bool hasCells = false;
		List<string> lives = new List<string>();
		Dictionary<string, List<string>> requests = new Dictionary<string, List<string>>();
		// This is the same reference as list.Cells, so sorting also reorders the displayed cells,
		// newest first.
		List<LifeAlert> laTempCells = list.Cells;
		laTempCells.Sort(SortByDate);
		List<LifeAlert> cellsToScrap = new List<LifeAlert>();
		foreach(LifeAlert la in laTempCells)
		{
			if(la.Selected)
			{
				hasCells = true;
				// create a list and store them.
				switch (la.Data.type) {
				case LifeCommState.Requested:
					// Requests that share a requestID are grouped into one entry; only the first
					// cell of each group goes to cellsToScrap.
					if(requests.ContainsKey(la.Data.requestID))
					{
						requests[la.Data.requestID].Add(la.Data.userFacebookID);
					}
					else
					{
						List<string> userIDs = new List<string>();
						userIDs.Add(la.Data.userFacebookID);
						requests.Add(la.Data.requestID,userIDs);
						cellsToScrap.Add(la);
					}
					break;
				case LifeCommState.Sent:
					// Takes gifts only up to the free room, e.g. max 5 with 3 lives accepts at
					// most 2; further selected gifts stay out of cellsToScrap.
					if(lives.Count < GameManifest.Instance.GeneralData.maxLives - LivesManager.Instance.Lives) {
						lives.Add(la.Data.requestID);
						cellsToScrap.Add(la);
					}
					break;
				}
			}
			// Every cell, selected or not, is set to loading.
			la.Loading(true);
		}

		// If nothing was accepted, the popup closes without posting.
		if ( requests.Count == 0 && lives.Count == 0 ) {
			PopupManager.Instance.Pop();
			return;
		}

		LivesManager.Instance.StoredLives = lives.Count;
		LivesManager.Instance.ProcessedLives = cellsToScrap;
		NetworkComm.Instance.PostMulti("multi",lives,requests);
		ETCManager.Instance.ShowLoader(true);
		if(hasCells)
			BlockInput(true);
	}
	#region Block Input
	public void BlockInput(bool block)
	{
		blocker.SetActive(block);
	}
	#endregion

	private int SortByDate(LifeAlert x, LifeAlert y)
	{
		// Sorts by date, newest first; DateTime.Parse throws on an unparsable sentDate.
		DateTime c1 = DateTime.Parse(x.Data.sentDate);
		DateTime c2 = DateTime.Parse(y.Data.sentDate);
		if ( c1 > c2 ) 
			return -1;
		else if ( c1 < c2 )
			return 1;
		else
			return 0;
	}
}
