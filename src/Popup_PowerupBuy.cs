/*
 * Purchase offer for the boost named by PowerupManager.PurchasingType. OnEnable loads that boost's
 * data into the use count, the wrapped description and every cost label, and picks the panel art
 * by type.
 */
using UnityEngine;
using System.Collections.Generic;
public class Popup_PowerupBuy : FFPopup
{
	public MaterialTexture MT_Main;
	public List<TextMesh> LST_Cost;
	public TextMesh L_Amount;
	public TextMesh L_Body;

	private PowerupData data;
	
	public override void Initialise ()
	{
		// Reads data that OnEnable loads, so OnEnable must run first.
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
		L_Body.text = Helper.BreakForTextMesh(data.buyDescription,22);
		foreach(TextMesh tm in LST_Cost)
		{
			tm.text = data.coins.ToString("N0");
		}
		// Types not listed keep the current panel art.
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
