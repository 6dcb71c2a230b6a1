/*
 * Fills the power-up unlock popup for an index: 1 bomb, 2 barrier, 3 freeze, any other value beam.
 * It sets the picture texture, the burst material and its spin, and both label texts.
 */
using UnityEngine;

public class UnlockedPopupScript : MonoBehaviour {
	
	public GameObject picture;
	public GameObject burst;
	public Material[] bursts;
	
	public TextMesh unlockText;
	public TextMesh unlockTextShadow;
	
	public void Go(int thisOne)
	{
		string _whichImage = "power_beam";
		switch(thisOne)
		{
		case 1:
			_whichImage = "power_bomb";
			break;
		case 2:
			_whichImage = "power_barrier";
			break;
		case 3:
			_whichImage = "power_freeze";
			break;
		}
		picture.GetComponent<MaterialTexture>().ApplyMaterialChanges(_whichImage);
		// Indexes bursts directly, so thisOne must be a valid index even when it falls through to
		// the beam default.
		burst.renderer.material = bursts[thisOne];
		burst.animation.Play("AnimationRotateBurst");
		
		unlockText.text = ((thisOne == 1) ? "Bomb" : (thisOne == 2) ? "Barrier" : (thisOne == 3) ? "Freeze" : "Beam") + " Power Up!";
		unlockTextShadow.text = ((thisOne == 1) ? "Bomb" : (thisOne == 2) ? "Barrier" : (thisOne == 3) ? "Freeze" : "Beam") + " Power Up!";
	}
}
