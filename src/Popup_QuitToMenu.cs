/*
 * Quit confirmation under the "Paused" title with no dismiss button; OnEnable fills three warning
 * lines, each passed through Copy.Text.
 */
using UnityEngine;

public class Popup_QuitToMenu : FFPopup
{
	public TextMesh L_Text1;
	public TextMesh L_Text2;
	public TextMesh L_Text3;

	public override void Initialise ()
	{
		anchor = Anchor.Center;
		size = 46;
		title = Copy.Text("Paused");
		showDismiss = false;
	}

	public void OnEnable()
	{
		L_Text1.text = Copy.Text("Are you sure you want");
		L_Text2.text = Copy.Text("to quit your game?");
		L_Text3.text = Copy.Text("All progress will be lost.");
	}

}
