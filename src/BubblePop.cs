/*
 * Shows a pop effect with a score at a position. Go places the sprite and the text, then a
 * coroutine steps through the named textures every 0.03 seconds and hides the sprite. The score
 * stays visible for 0.5 seconds more, and the object can then destroy itself.
 */
using UnityEngine;
using System.Collections;

public class BubblePop : MonoBehaviour {
	
	private MaterialTexture matTex;
	
	public string[] popAssetNames;
	
	public GameObject scoreText;
	
	void Awake () {
		matTex = GetComponent<MaterialTexture>();
		renderer.enabled = false;
	}
	
	public void Go(string score, Vector3 pos, bool anim, bool destroy) {
		transform.position = pos;
		scoreText.transform.position = pos;
		scoreText.GetComponent<TextMesh>().text = score;
		StartCoroutine(Animate(anim, destroy));
	}
	
	IEnumerator Animate(bool anim, bool destroy) {
		renderer.enabled = true;
		scoreText.renderer.enabled = true;
		// With a truncated FPS of 0, the sprite is hidden instead of animated, but the timing is
		// unchanged: five names still take 0.15 seconds before the 0.5-second wait.
		if ((int)Main.Instance.GetFPS() == 0) anim = false;
		scoreText.animation.Play("ScoreAnim");
		
		int i = 0;
		while (i < popAssetNames.Length){
			if (anim) {
				matTex.ApplyMaterialChanges(popAssetNames[i]);
			} else {
				renderer.enabled = false;
			}
			yield return new WaitForSeconds(0.03f);
			i++;
		}
		renderer.enabled = false;
		yield return new WaitForSeconds(0.5f);
		scoreText.renderer.enabled = false;
		
		if (destroy) {
			Destroy(gameObject);
		}
	}
}
