/*
 * Friend picker used either to request lives or to send them. SetUp switches the button labels,
 * title, button name and analytics event by mode, then fills the friend list and refreshes the
 * counter. SetText reads the list's selected cells to show progress.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_FriendPicker : FFPopup {

	public List<TextMesh> LST_Button;
	public GameObject GO_Button;
	public TextMesh TM_Body;
	public FriendList list;

	/// <summary>
	/// Mode set in SetUp; SetText reads it to choose the wording and total.
	/// </summary>
	private bool requesting = false;

	public bool FromLeaderboard
	{
		get
		{
			return fromLeaderboard;
		}
	}
	
	private bool fromLeaderboard = false;
	// Use this for initialization
	public override void Initialise ()
	{
		size = 55;
		anchor = Anchor.Center;
		showDismiss = true;
	}

	public void SetUp(bool requesting, string excludeUserID = "", bool fromLeaderboard = false)
	{
		this.requesting = requesting;
		this.fromLeaderboard = fromLeaderboard;
		if(requesting)
		{
			foreach(TextMesh tm in LST_Button)
			{
				tm.text = "Request";
				tm.characterSize = 0.4f;
			}
			SwrveComponent.Instance.SDK.NamedEvent("social.facebook.requestlives.menu");
			PopupManager.Instance.OverrideTitle("Request Lives");
			GO_Button.name = "BTN_Picker_Request";
		}
		else
		{
			foreach(TextMesh tm in LST_Button)
			{
				tm.text = "Send";
				tm.characterSize = 0.5f;
			}
			SwrveComponent.Instance.SDK.NamedEvent("social.facebook.sendlives.menu");
			PopupManager.Instance.OverrideTitle("Send Lives");
			GO_Button.name = "BTN_Picker_Send";
		}
		list.GO_Top = GameObject.Find("GO_MainTop");
		// The counter is refreshed after Populate so it counts the new cells.
		list.Populate(requesting, excludeUserID);
		// update counter.
		SetText();
	}

	/// <summary>
	/// Request mode divides by Cells.Count and send mode by Cells.Count plus one, e.g. 2 selected
	/// of 5 cells shows "Sent to 2 out of 6 friends".
	/// </summary>
	public void SetText()
	{
		int count = list.GetSelectedCellIDs().Count;
		if(requesting)
		{
			TM_Body.text = string.Format("{0} asked out of {1} friends",count,list.Cells.Count);
		}
		else
		{
			TM_Body.text = string.Format("Sent to {0} out of {1} friends",count,list.Cells.Count+1);
		}
	}
}
