/*
 * Offer to unlock a locked boost. OnEnable loads the data for PurchasingType, shows the wrapped
 * description, unlock price and unlock level on every matching label, and uses the locked panel
 * art.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_PowerupUnlock : FFPopup
{
	public MaterialTexture MT_Main;
	public List<TextMesh> LST_Levels;
	public List<TextMesh> LST_Cost;
	public TextMesh L_Body;

	private PowerupData data;
	
	public override void Initialise ()
	{
		// Relies on data loaded in OnEnable for the same type.
		title = data.name;
		size = 50;
		anchor = Anchor.Center;
		showDismiss = true;
	}
	
	// detect when it's enabled.
	public void OnEnable()
	{
		data = GameManifest.Instance.GetPowerupData(PowerupManager.Instance.PurchasingType);
		L_Body.text = Helper.BreakForTextMesh(data.buyDescription,22);
		foreach(TextMesh tm in LST_Cost)
		{
			// N0 groups digits, e.g. 1500 shows as 1,500 under an English culture.
			tm.text = data.unlockCoins.ToString("N0");
		}
		foreach(TextMesh tm in LST_Levels)
		{
			tm.text = data.unlockLevel.ToString("N0");
		}
		switch(PowerupManager.Instance.PurchasingType)
		{
		case PowerupType.Bomb:
			MT_Main.ApplyMaterialChanges("panel_bomb_locked");
			break;
		case PowerupType.Freeze:
			MT_Main.ApplyMaterialChanges("panel_freeze_locked");

			break;
		case PowerupType.Rainbow:
			MT_Main.ApplyMaterialChanges("panel_rainbow_locked");
			break;
		case PowerupType.Shield:
			MT_Main.ApplyMaterialChanges("panel_shield_locked");
			break;
		}
	}
}
