/*
 * First step: places its speech at the focus point, fades in and then bounces. On Dismiss it
 * bounces out, logs a named SDK event, restores the board and moves to Tutorial_A_2.
 */
using UnityEngine;
using System.Collections;

public class Tutorial_A_1 : Tutorial {

	public Transform speechTrans;
	public Animation fadeAnim;
	public Animation bounceAnim;

	protected override void Awake()
	{
		base.Awake();
		
		speechTrans.localPosition = targetFocus;
		
		fadePanel.animation.Play();
		StartCoroutine(FadeCR());
	}
	
	public override void Dismiss()
	{
		StartCoroutine(DismissCR());
	}
	
	private IEnumerator FadeCR()
	{
		fadeAnim.Play();
		
		Helper.ResetAnim(bounceAnim);
		
		yield return new WaitForSeconds(fadeAnim.clip.length);
		
		bounceAnim.Play();
	}

	private IEnumerator DismissCR()
	{
		Helper.ReverseAnim(bounceAnim, string.Empty);
		
		SwrveComponent.Instance.SDK.NamedEvent("tutorial.group3ok", null);

		yield return new WaitForSeconds(bounceAnim.clip.length);
		
		// Unity defers Destroy to the end of the frame, so the state switch below still runs.
		base.Dismiss();
		
		Main.Instance.SwitchState(AppState.Tutorial_A_2, true);
	}
}
