/*
 * Places the firework at a random x and z within 25 of zero at y -190, picks a random colour
 * material and emits.
 */
using UnityEngine;

public class FireworkScript : MonoBehaviour {
	
	public Material[] colours;
	
	public void Go()
	{
		transform.position = new Vector3(
			Random.Range(-25f, 25f), 
			-190f, 
			Random.Range(-25f, 25f)
		);
		
		particleEmitter.renderer.material = colours[Random.Range(0, colours.Length)];
		particleEmitter.Emit();
	}
}
