/*
 * Third step: places the speech at the game-top screen's first child, offset back by that screen's
 * height. It then resets the drop timer and activates the next bubble. Update runs the timer down,
 * and once it is waitTime under dropDelay the step bounces out to Tutorial_A_4.
 */
using UnityEngine;
using System.Collections;

public class Tutorial_A_3 : Tutorial {
	
	public Transform speechTrans;
	public Animation bounceAnim;
	
	private bool dismissing;
	private int waitTime = 3;
	
	private void Start()
	{
		speechTrans.position = ScreenManager.Instance.DictOfSubScreens[SubScreen.SubScreen_GameTop].transform.GetChild(0).transform.position + (Vector3.back * ScreenManager.Instance.DictOfSubScreens[SubScreen.SubScreen_GameTop].GetComponent<Size>().GetSize.y);
		
		Main.Instance.dropTime = Main.Instance.dropDelay;

		Main.Instance.NextBubble.GoActive(Main.Instance.NextBubble.GetBubbleType(), true);
	}
	
	public override void Dismiss()
	{
		base.Dismiss();
	}

	private void Update()
	{
		if(dismissing) return;
		
		if(Main.Instance.dropTime < (Main.Instance.dropDelay - waitTime))
			StartCoroutine(BounceOutCR());
		else
			Main.Instance.dropTime -= Time.deltaTime;
	}
	
	private IEnumerator BounceOutCR()
	{
		// Set before the first yield, so Update returns early from the next frame on and this
		// coroutine is started only once.
		dismissing = true;
		
		Helper.ReverseAnim(bounceAnim, string.Empty);
		
		yield return new WaitForSeconds(bounceAnim.clip.length);
		
		Main.Instance.SwitchState(AppState.Tutorial_A_4, true);
	}
}
