/*
 * Last step: Dismiss logs a named SDK event and reverses the bounce, then the fade, each after the
 * previous clip ends. It then restores the board and launches the game.
 */
using UnityEngine;
using System.Collections;

public class Tutorial_A_4 : Tutorial {
	
	public Animation bounceAnim;
	public Animation fadeAnim;

	public override void Dismiss()
	{
		StartCoroutine(BounceOutCR());
	}
	
	private IEnumerator BounceOutCR()
	{
		SwrveComponent.Instance.SDK.NamedEvent("tutorial.letsPlay", null);

		Helper.ReverseAnim(bounceAnim, string.Empty);
		
		yield return new WaitForSeconds(bounceAnim.clip.length);
		
		Helper.ReverseAnim(fadeAnim, string.Empty);
		
		yield return new WaitForSeconds(fadeAnim.clip.length);
		
		base.Dismiss();
		
		Main.Instance.LaunchGame(true);
	}
}
