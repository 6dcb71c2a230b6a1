using UnityEngine;

/// <summary>
/// Overlay_ Powerup screen overlay. There are popups, so this canvas is always on way in the background
/// </summary>
public class Overlay_Powerups : MonoBehaviour
{
	public MaterialTexture MT_Powerup1;
	public MaterialTexture MT_Powerup2;
	public GameObject GO_Powerup1;
	public GameObject GO_Powerup2;
	void OnEnable(){
		// Turns the fade panel on each time this overlay is shown.
		Main.Instance.SetFadePanel(true, Main.FadeHeight.Low);			//so it always fades out when starting a game
	}
}
