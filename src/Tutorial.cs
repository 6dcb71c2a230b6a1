/*
 * Base for tutorial overlays: Awake picks three board bubbles as the spotlight and computes a
 * focus point that subclasses place their speech elements at. When the game bottom sits below the
 * fade panel, Awake also raises the play area and those bubbles, and Dismiss lowers them again
 * before destroying the overlay. Subclasses that override Awake call base.Awake first, so lifted
 * and targetFocus are ready before they use them.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tutorial : MonoBehaviour {

	public GameObject fadePanel;
	
	protected Vector3 targetFocus;
	protected bool lifted;
	private List<Transform> focusBubbles;
	
	public List<Transform> FocusBubbles
	{
		get { return focusBubbles; }
	}
	
	protected virtual void Awake()
	{
		focusBubbles = new List<Transform>();
		focusBubbles.Add(BubbleManager.Instance.GetBubble(4, 10).transform);
		focusBubbles.Add(BubbleManager.Instance.GetBubble(3, 11).transform);
		focusBubbles.Add(BubbleManager.Instance.GetBubble(4, 11).transform);

		// x is the midpoint of bubbles 1 and 2: with x values 2 and 4 it is 4 - (4 - 2) / 2 = 3. z
		// is bubble 2's z minus 2.5, taken before the lift below, so it never includes the 22
		// added there.
		targetFocus = new Vector3
		(
			focusBubbles[2].transform.position.x - (focusBubbles[2].transform.position.x - focusBubbles[1].transform.position.x) / 2,
			10,
			focusBubbles[2].transform.position.z - 2.5f
		);
		
		if(Main.Instance.MT_GameBottom.transform.position.y < fadePanel.transform.position.y)
		{
			lifted = true;
			Main.Instance.ActiveBubble.transform.position += Vector3.up * 20.0f;
			Main.Instance.PrimedBubble.transform.position += Vector3.up * 20.0f;
			Main.Instance.NextBubble.transform.position += Vector3.up * 20.0f;
			Main.Instance.MT_GameBottom.transform.position += Vector3.up * 20.0f;
			Main.Instance.MT_FrameRight.transform.position += Vector3.up * 20.0f;
			Main.Instance.MT_FrameLeft.transform.position += Vector3.up * 20.0f;
			
			foreach(Transform trans in focusBubbles)
				trans.position += Vector3.up * 22.0f;
		}
	}
	
	/// <summary>
	/// Offsets must match those added in Awake, and are taken off only if Awake added them.
	/// </summary>
	public virtual void Dismiss()
	{
		if(lifted)
		{
			Main.Instance.ActiveBubble.transform.position -= Vector3.up * 20.0f;
			Main.Instance.PrimedBubble.transform.position -= Vector3.up * 20.0f;
			Main.Instance.NextBubble.transform.position -= Vector3.up * 20.0f;
			Main.Instance.MT_GameBottom.transform.position -= Vector3.up * 20.0f;
			Main.Instance.MT_FrameRight.transform.position -= Vector3.up * 20.0f;
			Main.Instance.MT_FrameLeft.transform.position -= Vector3.up * 20.0f;
			
			foreach(Transform trans in focusBubbles)
				trans.position -= Vector3.up * 22.0f;
		}
		
		// Runs whether or not a lift happened.
		Destroy(gameObject);
	}
}
