/*
 * Shows the coin count on the TextMesh and rewrites it only when the count changes; counts of one
 * million or more show a capped string.
 */
using UnityEngine;

public class BricksScript : MonoBehaviour {
	
	/// <summary>
	/// Starting at -1 makes the first Update write the text, unless Coins is itself -1.
	/// </summary>
	private int target = -1;
	
	void Update () {
		if (target != CurrencyManager.Instance.Coins) {
			target = CurrencyManager.Instance.Coins;
			if (CurrencyManager.Instance.Coins < 1000000) {
				GetComponent<TextMesh>().text = Main.Instance.FormatNumber(CurrencyManager.Instance.Coins);
			} else {
				GetComponent<TextMesh>().text = "999,999+";
			}
		}
	}
}
