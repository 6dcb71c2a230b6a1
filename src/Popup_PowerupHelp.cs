/*
 * Help popup explaining one boost. SetType swaps the title, example art, icon and two text lines,
 * moves the arrow under that boost's director and restarts its animation.
 */
using UnityEngine;

public class Popup_PowerupHelp : FFPopup
{
	public MaterialTexture MT_background;
	public MaterialTexture MT_powerup;
	public TextMesh L_Text1;
	public TextMesh L_Text2;
	
	public GameObject GO_Arrow;
	public GameObject GO_ArrowDirector_Beam;
	public GameObject GO_ArrowDirector_Bomb;
	public GameObject GO_ArrowDirector_Freeze;
	public GameObject GO_ArrowDirector_Barrier;

	public override void Initialise ()
	{
		size = 55;
		showDismiss = true;
		anchor = Anchor.Center;
		title = "Boost Bubbles";
	}

	/// <summary>
	/// Types not listed, such as Rainbow, keep the default title and content.
	/// </summary>
	public void SetType(PowerupType type)
	{
		switch(type)
		{
		case PowerupType.Bomb:
			PopupManager.Instance.OverrideTitle("Bomb Boost");
			MT_background.ApplyMaterialChanges("power_example_bomb");
			MT_powerup.ApplyMaterialChanges("powerup_bomb");
			L_Text1.text = "Bomb boost destroys";
			L_Text2.text = "a cluster of bubbles";

			// Reparenting first lets PlayAnimation's zeroed local position and rotation place the
			// arrow exactly on this director.
			GO_Arrow.transform.parent = GO_ArrowDirector_Bomb.transform;
			PlayAnimation();  
			break;
		case PowerupType.Freeze:
			PopupManager.Instance.OverrideTitle("Freeze Boost");
			MT_background.ApplyMaterialChanges("power_example_freeze");
			MT_powerup.ApplyMaterialChanges("powerup_freeze");
			L_Text1.text = "Freeze boost freezes";
			L_Text2.text = "the bubble drop time";
			GO_Arrow.transform.parent = GO_ArrowDirector_Freeze.transform;
			PlayAnimation();  
			break;
		case PowerupType.Shield:
			PopupManager.Instance.OverrideTitle("Barrier Boost");
			MT_background.ApplyMaterialChanges("power_example_shield");
			MT_powerup.ApplyMaterialChanges("powerup_shield");
			L_Text1.text = "Barrier boost allows";
			L_Text2.text = "you a second chance";
			GO_Arrow.transform.parent = GO_ArrowDirector_Barrier.transform;
			PlayAnimation();   
			break;
		}
	}

	/// <summary>
	/// Zeroing the local transform after reparenting snaps the arrow onto its new parent instead of
	/// keeping its old world offset.
	/// </summary>
	private void PlayAnimation()
	{
		GO_Arrow.animation.Play();
		GO_Arrow.transform.localPosition = Vector3.zero;
		GO_Arrow.transform.localRotation = Quaternion.identity;
	}
}
