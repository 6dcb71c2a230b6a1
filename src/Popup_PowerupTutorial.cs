/// <summary>
/// Boost tutorial popup with no dismiss button; it only sets layout and title.
/// </summary>
public class Popup_PowerupTutorial : FFPopup
{
	public override void Initialise ()
	{
		title = "Boost Tutorial";
		size = 54;
		showDismiss = false;
		anchor = Anchor.Center;
	}
}
