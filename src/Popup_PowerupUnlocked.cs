/*
 * Congratulation popup after unlocking a boost. Unlike the buy and unlock popups, it loads its
 * data in Initialise, and its Dismiss also moves a finished game to the Rackup state.
 */
using UnityEngine;

public class Popup_PowerupUnlocked : FFPopup
{
	public MaterialTexture MT_Main;
	public TextMesh L_Body;
	private PowerupData data;
	
	public override void Initialise ()
	{
		data = GameManifest.Instance.GetPowerupData(PowerupManager.Instance.PurchasingType);
		title = data.name;
		size = 50;
		anchor = Anchor.Center;
		showDismiss = true;
	}

	public void OnEnable()
	{
		// Fixed text; the line breaks are embedded rather than wrapped.
		L_Body.text = "Congratulations!\nYou have unlocked a new\nBooster!";
		switch(PowerupManager.Instance.PurchasingType)
		{
		case PowerupType.Bomb:
			MT_Main.ApplyMaterialChanges("panel_bomb");
			break;
		case PowerupType.Freeze:
			MT_Main.ApplyMaterialChanges("panel_freeze");
			break;
		case PowerupType.Rainbow:
			MT_Main.ApplyMaterialChanges("panel_rainbow");
			break;
		case PowerupType.Shield:
			MT_Main.ApplyMaterialChanges("panel_shield");
			break;
		}
	}

	public override void Dismiss ()
	{
		// Only when a game has both started and ended; otherwise dismissing just closes the popup.
		if ( Main.Instance.gameStarted == true && Main.Instance.gameover == true ) {
			Main.Instance.SwitchState(AppState.Rackup,true);
		}
		base.Dismiss ();
	}
}
