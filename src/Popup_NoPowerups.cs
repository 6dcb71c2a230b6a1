/*
 * Popup saying there are no boosts; it only sets centred layout, size and title.
 */
using UnityEngine;

public class Popup_NoPowerups : FFPopup
{

	public override void Initialise ()
	{
		title = "No Boosts";
		size = 42;
		showDismiss = true;
		anchor = Anchor.Center;
	}
}
