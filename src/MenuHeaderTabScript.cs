/*
 * Opens and closes the menu header's news panel on tap, but only after the sibling
 * MenuHeaderAdScript has unlocked the banner.
 */
using UnityEngine;
using System.Collections;

public class MenuHeaderTabScript : MonoBehaviour {

	public GameObject tabLabel;
	public GameObject groupParent;
	private bool isDropped;

	void Tapped() {
		if (!groupParent.GetComponent<MenuHeaderAdScript>().lockBanner) SetDropped(!isDropped);
	}


	public bool GetDropped () {
		return false;
		
	}

	/// <summary>
	/// A request for the current state returns at once, so the sound and animation play only on a
	/// real change.
	/// </summary>
	public void SetDropped (bool drop) {
		if (isDropped == drop) return;
		
		isDropped = drop;
		
		Main.Instance.PlaySound(Main.Instance.newlineNoise, 0.6f);	
		

		
		if (isDropped) {
			groupParent.animation.Play("SlideTabDown");
			tabLabel.GetComponent<TextMesh>().text = "CLOSE";
			Main.Instance.SetFadePanel(true, Main.FadeHeight.Low);
			
			GameObject.Find("MenuHeaderGroup").transform.position = new Vector3(0,0,17.66234f);
			
		} else {		
			groupParent.animation.Play("SlideTabUp");
		
			tabLabel.GetComponent<TextMesh>().text = "NEWS";
			Main.Instance.SetFadePanel(false, Main.FadeHeight.Low);
			
			// The header group is lowered only after a 0.4 second wait, while opening raises it
			// immediately.
			StartCoroutine( DelayThing() );
		}
	}
	
	IEnumerator DelayThing() {
		
		yield return new WaitForSeconds(0.4f);
		GameObject.Find("MenuHeaderGroup").transform.position = new Vector3(0,-1.5f,17.66234f);
		
	}

}
