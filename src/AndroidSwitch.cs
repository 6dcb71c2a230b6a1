/*
 * Every 0.1 seconds, sets this object's renderer and collider to the opposite of hideAndroid, so
 * with the default true the object stays invisible and cannot be hit.
 */
using UnityEngine;
using System.Collections;

public class AndroidSwitch : MonoBehaviour {
	
	public bool hideAndroid = true;
	
	private Renderer cachedRenderer;
	private Collider cachedCollider;
	
	void Awake() {
		if(renderer != null) cachedRenderer = renderer;
		if(collider != null) cachedCollider = collider;
		StartCoroutine(Loop(0.0f));
	}
	
	IEnumerator Loop(float waitTime){
		yield return new WaitForSeconds(waitTime);
		// The loop needs both components; if either was missing at Awake, it ends after one pass
		// and is not restarted.
		if(cachedRenderer != null && cachedCollider != null){
			// Hide Android
			if(cachedRenderer != null && cachedRenderer.enabled == hideAndroid) cachedRenderer.enabled = !hideAndroid;
			if(cachedCollider != null && cachedCollider.enabled == hideAndroid) cachedCollider.enabled = !hideAndroid;
			
			StartCoroutine(Loop(0.1f));
		}
	}
}
