/*
 * Forwards a tap to Main's button handler only while the tab is dropped.
 */
using UnityEngine;

public class MenuHeaderAdButtonScript : MonoBehaviour {
	
	public GameObject tab;
	
	void Tapped() {
		if (tab.GetComponent<MenuHeaderTabScript>().GetDropped()) {
			Main.Instance.DoButton(name);
		}
	}
}
