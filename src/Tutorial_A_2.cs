/*
 * Second step: blocks shooting through isReadyGo, raises the dot reflection along with the board,
 * and brings in the speech and hand bounces 0.2 s apart. DismissAnims logs the tap event, reverses
 * both animations, re-enables shooting at once and switches to Tutorial_A_3 after 0.8 s.
 */
using UnityEngine;
using System.Collections;

public class Tutorial_A_2 : Tutorial {
	
	public Transform mainTrans;
	public Animation speechBounce;
	public Animation handBounce;

	protected override void Awake()
	{
		base.Awake();
		
		Main.Instance.isReadyGo = false;
		
		// Lifted with the play area when Awake raised it; Dismiss lowers it by the same 20.
		if(lifted)
			Main.Instance.dotReflection.transform.localPosition += Vector3.up * 20.0f;
		
		mainTrans.localPosition = targetFocus;
		
		StartCoroutine(BringInAnimsCR());
	}
	
	public override void Dismiss()
	{
		if(lifted)
			Main.Instance.dotReflection.transform.localPosition -= Vector3.up * 20.0f;
		
		base.Dismiss();
	}
	
	private IEnumerator BringInAnimsCR()
	{
		speechBounce.Play();
		
		yield return new WaitForSeconds(0.2f);
		
		handBounce.Play();
	}
	
	private IEnumerator DismissCR()
	{
		// Both flags go true before the wait, not after it.
		Main.Instance.isReadyGo = true;
		Main.Instance.ballReady = true;
		
		yield return new WaitForSeconds(0.8f);
		
		Main.Instance.SwitchState(AppState.Tutorial_A_3, true);
	}
	
	public void DismissAnims()
	{
		SwrveComponent.Instance.SDK.NamedEvent("tutorial.tapToShoot", null);
		
		Main.Instance.dotReflection.ResetAlpha();
		
		Helper.ReverseAnim(speechBounce, string.Empty);
		Helper.ReverseAnim(handBounce, string.Empty);
		
		StartCoroutine(DismissCR());
	}
}
