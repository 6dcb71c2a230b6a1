/*
 * Base component for popup content; Popup_Main sets type, calls Initialise, then reads title,
 * showDismiss, anchor and size.
 */
using UnityEngine;

public abstract class FFPopup : MonoBehaviour
{
	[HideInInspector] public float size;
	[HideInInspector] public string title;
	[HideInInspector] public bool showDismiss = true;
	[HideInInspector] public Anchor anchor;
	[HideInInspector] public PopupLayout type;
	
	public abstract void Initialise();
	
	public virtual void Dismiss()
	{
		
	}
}
