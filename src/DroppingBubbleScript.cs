/*
 * Shows a bubble at a given spot with a named material, pushes it along negative z for 1.5
 * seconds, then hides it, parks it at (500,500,500) and zeroes its velocity for reuse.
 */
using UnityEngine;
using System.Collections;

public class DroppingBubbleScript : MonoBehaviour {

	public bool dropping;
	
	public void Go(Vector3 pos, string assetName)
	{
		dropping = true;
		transform.position = pos;
		
		MaterialTexture matTxt = GetComponent<MaterialTexture>();
        matTxt.ApplyMaterialChanges(assetName);
        // set material and location based on falling position
        renderer.enabled = true;
		StartCoroutine(Reset());
	}
	
	IEnumerator Reset()
	{
		yield return new WaitForSeconds(1.5f);
		transform.position = new Vector3(500,500,500);
		rigidbody.velocity = Vector3.zero;
		dropping = false;
		renderer.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
	
		if (dropping) {
			// A fresh random force from 200 to 300 is drawn each frame.
			transform.rigidbody.AddForce(Vector3.forward * -Random.Range(200f,300f));
		}
	}
}
