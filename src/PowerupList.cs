/*
 * Lays out a fixed, inspector-assigned set of powerup buttons down the list each time it is
 * enabled. It locks scrolling before the first game has been played.
 */
using UnityEngine;
using System.Collections.Generic;



public class PowerupList : FFList
{
	
	public List<PowerupButton> cells;				//all powerup buttons
	public float verticalSpacing;

	void OnEnable()
	{
		Populate();
		ResetScroll();
	}
	
	public void Populate()
	{
		if(Main.Instance.totalGamesPlayed==0)
		{
			// Nothing in this method sets locked back to false.
			locked=true;
		}

		SetCamera(Main.Instance.camera.orthographicSize);
		
		float startingPos = verticalSpacing;
		
		foreach(PowerupButton powerup in cells)
		{
			float zValue = camera.orthographicSize-startingPos;
			powerup.transform.localPosition = new Vector3( 0, -1, zValue); 	// Set cells position
			startingPos+= (powerup.GO_Background.transform.localScale.z+verticalSpacing/2);
		}
		
		// Scroll range is the stacked height beyond the camera's view, never below 0.
		float listSize = startingPos - camera.orthographicSize*2;
		maxItemPos = Mathf.Max(0, listSize);
	}
}
