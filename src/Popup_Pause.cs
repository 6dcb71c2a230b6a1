/*
 * Pause popup with no dismiss button; before the tutorial is complete it hides Exit and moves
 * Resume to the centre, keeping its depth.
 */
using UnityEngine;

public class Popup_Pause : FFPopup
{
	public GameObject GO_Resume;
	public GameObject GO_Exit;
	public override void Initialise ()
	{
		anchor = Anchor.Center;
		size = 35;
		title = Copy.Text("Paused");
		showDismiss = false;
		// check for tutorial state.
		if ( !Main.Instance.TutorialCompleted ) {
			GO_Exit.SetActive(false);
			GO_Resume.transform.localPosition = new Vector3(0,0,GO_Resume.transform.localPosition.z);
			
		}
	}
}
