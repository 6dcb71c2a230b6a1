using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base screen that animates itself, its sub-animations and its shared sub-screens in and out.
/// </summary>
public abstract class FFScreen : MonoBehaviour
{
	public List<SubScreen> subScreens;				// List of all screens to add to this screen
	public List<Animation> subAnimations;			// List of animations to play on this screens subanimations
	
	public void BringIn(bool instant)
	{
		StartCoroutine(Play(true, instant, false));
		BringInStarted();
	}
	
	public void Dismiss(bool instant, bool destroy)
	{
		// Coroutines cannot start on an inactive object, so an inactive screen skips the animation
		// but still reports DismissStarted.
		if (gameObject.activeInHierarchy)
			StartCoroutine(Play(false, instant, destroy));
		
		DismissStarted();
	}
	
	private IEnumerator Play(bool bringIn, bool instant, bool destroy)
	{
		float waitTime = 0.0f;
		
		// The screen on top of the stack when this runs; on dismiss after Pop, this is the screen
		// beneath.
		FFScreen screen = null;
		if (ScreenManager.Instance.Stack.Count > 0)
			screen = ScreenManager.Instance.GetCurrentScreen();
		
			
		foreach (SubScreen ss in System.Enum.GetValues(typeof(SubScreen)))
		{
			if (subScreens.Contains(ss))
			{
				// if we're dismissing and the current screen has this subscreen, do NOT place this sub screen
				if (!bringIn && screen != null && screen.subScreens.Contains(ss))
				{
					Debug.Log("break break break");
					// Only this sub-screen is skipped; those later in enum order are still placed.
					continue;
				}
				
				GameObject subScreen = ScreenManager.Instance.DictOfSubScreens[ss];
				
				subScreen.transform.localPosition = new Vector3(0, subScreen.transform.localPosition.y, 0);
				
				bool instantSS = instant;
				
				// A sub-screen that is already showing is not animated in again.
				if (bringIn && subScreen.activeInHierarchy)
					instantSS = true;
				
				subScreen.SetActive(true);
				
				// If no clip name matches, it stays empty; FinishAnim then uses the default clip, and
				// a change that is not instant plays and waits for nothing.
				string clipName = string.Empty;
				
				foreach (AnimationState state in subScreen.animation)
				{
					// && binds tighter than ||, so the active check applies only to the dismiss
					// branch.
					if (bringIn && state.name.Contains("BringIn") || !bringIn && state.name.Contains("Dismiss") && subScreen.activeInHierarchy)
					{
						clipName = state.name;
					}
				}
				
				if(instantSS)
				{
					// This is "instant," we just
					// sample the animation (at the end if "BringIn,"
					// at the beginning if "Dismiss")
					FinishAnim(subScreen.animation, clipName);
				}
				else if (clipName != string.Empty)
				{
					subScreen.animation.Play(clipName);
					
					// if we have the longest animation period available, we wait for it to finish
					if(waitTime < subScreen.animation.GetClip(clipName).length)
						waitTime = subScreen.animation.GetClip(clipName).length;
					
				}
			}
		}
		
		if (animation != null)
		{
			string clipName = string.Empty;
			
			foreach (AnimationState state in animation)
			{
				if (bringIn && state.name.Contains("BringIn") || !bringIn && state.name.Contains("Dismiss"))
				{
					clipName = state.name;
				}
			}
			
			if(instant)
			{
				// This is "instant," we just
				// sample the animation (at the end if "BringIn,"
				// at the beginning if "Dismiss")
				FinishAnim(animation, clipName);
				
				foreach(Animation anim in subAnimations)
				{
					FinishAnim(anim, clipName);
				}
			}
			else
			{
				// we sync up the sub-animations with the main animation
				foreach(Animation anim in subAnimations)
				{
					anim.Play(clipName);
					
					// The wait uses each default clip's length, not the length of the clip played.
					if(waitTime < anim.clip.length)
						waitTime = anim.clip.length;
				}
				
				animation.Play(clipName);
				
				if(waitTime < animation.clip.length)
					waitTime = animation.clip.length;
			}
		}
		
		// Wait-time from all clips decides when the sub-screens are switched and the finish
		// callbacks run.
		if(waitTime != 0.0f)
		{
			yield return new WaitForSeconds(waitTime);
		}
		
		// need to run through after running
		foreach (SubScreen ss in System.Enum.GetValues(typeof(SubScreen)))
		{
			// activate or deactivate subscreens (if necessary)
			if (subScreens.Contains(ss))
			{
				// if we're dismissing while another screen is current, leave this sub screen as it is
				if (!bringIn && screen != null)
				{
					// sure
				}
				else
				{
					GameObject subScreen = ScreenManager.Instance.DictOfSubScreens[ss];
					subScreen.SetActive(true);
				}
			}
			else	// this subscreen isn't ours, deactivate it unless the current screen uses it
			{
				if (screen != null && screen.subScreens.Contains(ss))
				{
					// sure
				}
				else
				{
					GameObject subScreen = ScreenManager.Instance.DictOfSubScreens[ss];
					subScreen.SetActive(false);
				}
			}
		}
		
		if (bringIn)
		{
			// unblock input
			Main.BlockInput = false;
			
			// trigger finish
			BringInFinished(); 
			
			// play out animation for everything
			foreach (SubScreen ss in System.Enum.GetValues(typeof(SubScreen)))
			{
				// only run through subscreens....
				if (subScreens.Contains(ss))
				{
					FinishAnim(ScreenManager.Instance.DictOfSubScreens[ss].animation);
				}
				else
				{
					ResetAnim(ScreenManager.Instance.DictOfSubScreens[ss].animation);
				}
			}
		}
		else
		{
			// trigger finish
			DismissFinished(); 
			
			// Popped screens are destroyed; screens covered by a push are only deactivated so they
			// can return.
			if (destroy)
			{
				// destroy
				Destroy(gameObject);
			}
			else
			{
				// sleep
				gameObject.SetActive(false);
			}
			
		}
	}
	
	#region Virtual methods
	
	protected abstract void BringInFinished();
	protected abstract void DismissFinished();
	protected abstract void BringInStarted();
	protected abstract void DismissStarted();
	
	#endregion
	
	#region Useful functions
	
	// Resets an animation
	protected void ResetAnim(Animation anim)
	{
		// Shows the first frame of the default clip.
		anim.gameObject.SampleAnimation(anim.clip, 0.0f);
	}
	
	// Completes an animation (animates to final animation state)
	protected void FinishAnim(Animation anim, string opt_clipName = "")
	{
		// Stopped first so the sampled final pose is not overridden by the playing clip.
		anim.Stop();
		
		string targetClip = opt_clipName;
		
		if(string.IsNullOrEmpty(targetClip))
			targetClip = anim.clip.name;
		
		anim.gameObject.SampleAnimation(anim.GetClip(targetClip), anim.GetClip(targetClip).length);
	}
	
	// Reverses an animation, playing from end to start (completion)
	protected float ReverseAnim(Animation anim, string opt_clipName = "")
	{
		string targetClip = opt_clipName;
		
		if(string.IsNullOrEmpty(targetClip))
			targetClip = anim.clip.name;
		
		float time = anim[targetClip].length;
		
		// Negative speed from the end plays the clip backwards; returns its length in seconds.
		anim[targetClip].speed = -1;
		anim[targetClip].time = time;
		
		anim.Play(targetClip);
		
		return time;
	}
	
	#endregion
}
