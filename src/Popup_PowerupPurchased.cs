/*
 * Confirmation after buying a boost: OnEnable loads the data for PurchasingType, shows the number
 * of uses bought and picks the panel art.
 */
using UnityEngine;

public class Popup_PowerupPurchased : FFPopup
{
	public MaterialTexture MT_Main;
	public TextMesh L_Amount;
	private PowerupData data;
	
	public override void Initialise ()
	{
		// Depends on OnEnable having loaded data for the same PurchasingType.
		title = data.name;
		size = 50;
		anchor = Anchor.Center;
		showDismiss = true;
	}

	// detect when it's enabled.
	public void OnEnable()
	{
		data = GameManifest.Instance.GetPowerupData(PowerupManager.Instance.PurchasingType);
		L_Amount.text = data.buyUses.ToString();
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
}
