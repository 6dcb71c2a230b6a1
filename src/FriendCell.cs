using UnityEngine;

/// <summary>
/// An object in the friend picker that sets up and displays a user, and tracks whether it is selected
/// </summary>
public class FriendCell : MonoBehaviour
{
	public MaterialTexture MT_Selected;
	public GameObject GO_Background;
	public GameObject GO_Button;
	public TextMesh L_Name;
	
	
	/// <summary>
	/// Cells start out selected, so a cell that is never tapped is included in GetSelectedCellIDs.
	/// </summary>
	private bool selected = true;
	public bool IsSelected
	{
		get
		{
			return selected;
		}
	}
	
	public void Setup(UserData data)
	{
		L_Name.text = Helper.BreakAndTruncateName(data.name, 10, 10);
		// The ID is appended on every Setup call, so setting up the same cell twice lengthens the
		// name.
		GO_Button.name += ("_" + data.ID);
	}
	
	public void Select()
	{
		selected = !selected;
		if(selected)
		{
			MT_Selected.ApplyMaterialChanges("facebook_invite_tick");
		}
		else
		{
			MT_Selected.ApplyMaterialChanges("facebook_invite_empty");
		}
	}
}
