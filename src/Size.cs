/*
 * Sums the local X and Z scales of the listed objects once in Awake; later scale changes do not
 * update GetSize.
 */
using UnityEngine;
using System.Collections.Generic;

public class Size : MonoBehaviour

{
	public List<GameObject> LST_GameObject;
	
	public Vector2 GetSize
	{
		get;
		private set;
	}
	
	void Awake()
	{
		float accumulatedX = 0;
		float accumulatedZ = 0;
		foreach(GameObject go in LST_GameObject)
		{
			accumulatedX += go.transform.localScale.x;
			accumulatedZ += go.transform.localScale.z;
		}
		
		GetSize = new Vector2(accumulatedX, accumulatedZ);
	}
}
