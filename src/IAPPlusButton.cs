/*
 * Hides this object's renderer and disables its collider on every frame.
 */
using UnityEngine;

public class IAPPlusButton : MonoBehaviour
{
	void Update()
	{
		renderer.enabled = false;
		collider.enabled = false;
	}
}
