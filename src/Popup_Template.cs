/*
 * General message popup: Initialise sizes it by layout type and shifts the fish figure for some
 * types, and Setup sets the title, the wrapped body and the fish type.
 */
using UnityEngine;

/// <summary>
/// Popup_ template.
/// </summary>
public class Popup_Template : FFPopup {
	public TextMesh L_Body;
	public FishTypeSwitch fishSwitch;
	public override void Initialise ()
	{
		// Like-success and login-failed layouts get size 46 with the fish moved 3 units along
		// negative z; the maxed layout gets 50 and 5 units; all others get 40.
		if(type == PopupLayout.Popup_FacebookLikeSuccess ||type == PopupLayout.Popup_FacebookLoginFailed) {
			size = 46;
			fishSwitch.transform.position+=Vector3.back*3;
		}
		else if(type == PopupLayout.Popup_PowerupMaxed)
		{
			size = 50;
			fishSwitch.transform.position+=Vector3.back*5;
		}
		else {
			size = 40;
		}
		anchor = Anchor.Center;
		showDismiss = true;
	}

	public void Setup(string title, string body, string button, FishType type, int wrapCharCount = 18)
	{
		PopupManager.Instance.OverrideTitle(title);
		// Wraps at 18 characters per line unless the caller passes another count.
		L_Body.text = Helper.BreakForTextMesh(body,wrapCharCount);
		fishSwitch.Switch(type);
	}
}
