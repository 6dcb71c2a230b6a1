/*
 * Emits a one-shot burst from the legacy particle emitter on an assigned object, or clears its
 * particles; StartAll and StopAll just forward to these.
 */
using UnityEngine;

public class PopupAdditional : MonoBehaviour {
	public GameObject popupEmitter;	

	public void StartBurst(){
		
		if(popupEmitter == null)	
			return;
			
		if(popupEmitter.particleEmitter == null)
			return;
			
	    // On Android, spin and random rotation are turned off, and they stay off for later bursts.
	    if(Main.Instance.isAndroid())
		{
			popupEmitter.particleEmitter.angularVelocity = 0;
			popupEmitter.particleEmitter.rndRotation = false;
		}
			
		popupEmitter.particleEmitter.Emit();
		
	}
	
	public void StopBurst(){
		
		if(popupEmitter == null)	
			return;
			
		if(popupEmitter.particleEmitter == null)
			return;
			
		popupEmitter.particleEmitter.ClearParticles();
		
	}
	
	public void StartAll(){
		
		StartBurst();
		
	}
	
	public void StopAll(){
		
		StopBurst();
		
	}
}
