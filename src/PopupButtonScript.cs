/*
 * Shows or hides a popup button, its collider and its label together, and sets the label's
 * TextMesh text.
 */
using UnityEngine;

public class PopupButtonScript : MonoBehaviour {
	public GameObject button;
	public GameObject text;

	public void ShowButton(bool show){
		button.renderer.enabled = show;
        button.collider.enabled = show;
		text.renderer.enabled = show;
	}
	
	public void SetButton(string t){
		text.GetComponent<TextMesh>().text = t;
	}
}
