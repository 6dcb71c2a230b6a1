/*
 * Plays a sound, then runs a one-shot explosion at a given point by swapping in each frame's
 * material at 0.02-second steps and finally hiding the renderer.
 */
using UnityEngine;
using System.Collections;

public class BombExplosionScript : MonoBehaviour {
	
	private Renderer cachedRenderer;
	
	public Material[] frames;
	
	void Awake() {
		cachedRenderer = GetComponent<Renderer>();
		cachedRenderer.enabled = true;
	}
	
	public void Go(Vector3 p) {
		Main.Instance.PlaySound(Main.Instance.euphoriaClearNoise, 0.6f);
		transform.position = p;
		StartCoroutine(Explosion());
	}
	
	IEnumerator Explosion() {
		int i = 0;
		while (i < frames.Length) {
			cachedRenderer.material = frames[i];
			yield return new WaitForSeconds(0.02f);
			i++;
		}
		cachedRenderer.enabled = false;
	}
}
