/*
 * When shown, reads which powerup the game-over screen reports as unlocked and looks up its data
 * to fill the name texts.
 */
using UnityEngine;
using System.Collections.Generic;
public class Overlay_PowerupUnlocked : MonoBehaviour
{
	public List<TextMesh> LST_PowerupName;
	public List<TextMesh> LST_PowerupDescription;
	public MaterialTexture MT_PowerupIcon;
	
	void OnEnable()
	{
		PowerupType powerUnlocked = ScreenManager.Instance.GetCurrentScreen().GetComponent<Screen_GameOver>().PowerUnlocked;
		PowerupData powerupData = GameManifest.Instance.GetPowerupData(powerUnlocked);
		Helper.SetTextMeshList(ref LST_PowerupName, powerupData.name);
		// The icon material key is "powerup_" followed by the enum name of the powerup type.
		MT_PowerupIcon.ApplyMaterialChanges("powerup_"+powerUnlocked);
		Helper.SetTextMeshList(ref LST_PowerupDescription, Helper.BreakForTextMesh("Congratulations! You have unlocked a new Booster!", 17));
	}
}
