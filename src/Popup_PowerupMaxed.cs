/*
 * Popup shown when a boost is at its use limit. Setup fills the title and body from remote tooltip
 * values, inserting the boost's maxUses into the body, and picks the panel art by type.
 */
using UnityEngine;

public
class Popup_PowerupMaxed : FFPopup {
	public MaterialTexture MT_Main;
	public TextMesh TM_Body;

	private PowerupData data;
	
	public override void Initialise ()
	{
		size = 50;
		anchor = Anchor.Center;
		showDismiss = false;
	}
	
	public void Setup (PowerupType type) {
		Debug.Log("SETTING UP MAX: " + type.ToString());
		Debug.Log("Purchasing Type: " + type.ToString());
		data = GameManifest.Instance.GetPowerupData(type);
		PopupManager.Instance.OverrideTitle(GameManifest.Instance.GetSwrveValue<string>("tooltips","max_powerups_title"));
		// maxUses fills {0} in the body template, e.g. 3 gives "…3…", and the result is wrapped at
		// 22 characters.
		TM_Body.text = Helper.BreakForTextMesh(string.Format(GameManifest.Instance.GetSwrveValue<string>("tooltips","max_powerups_body"),data.maxUses),22);
		switch(type)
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
