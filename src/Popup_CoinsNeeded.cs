/*
 * Popup telling the player how many more coins an action needs, with the text wrapped at 20
 * characters.
 */
using UnityEngine;

public class Popup_CoinsNeeded : FFPopup
{
	public TextMesh L_Text;

	public override void Initialise ()
	{
		size = 30;
		showDismiss = true;
		anchor = Anchor.Center;
		title = "Need Goldfish";
	}

	public void Setup(int coinsMissing)
	{
		L_Text.text = Helper.BreakForTextMesh(string.Format(Copy.Text("You need {0} more coins to do this."),coinsMissing.ToString()),20);
	}

}
