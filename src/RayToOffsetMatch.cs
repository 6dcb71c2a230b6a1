using UnityEngine;

/// <summary>
/// Scrolls a material's texture to match where a downward ray hits a collider along z.
/// </summary>
public class RayToOffsetMatch : MonoBehaviour
{
	public LayerMask maskToRay;
	public Material materialToMatch;
	private Transform cachedTrans;
	
	private float offsetAmount;
	
	void Awake()
	{
		// We cache the transform since we'll be calling it a few times
		cachedTrans = transform;
	}
	
	void FixedUpdate()
	{
		// This "if" statement allows us to still use an inspector and attach things as we desire
		// This hopefully isn't the most efficient OR cleanest way,
		// but at the moment I can't think of a better way
		if(offsetAmount == 0.0f)
		{
			Do();
		}
	}
	
	public void Do()
	{
		// Just sanity check that we have our cached transform
		if(cachedTrans == null) cachedTrans = transform;
		
		// Make a new ray
		Ray newRay = new Ray(cachedTrans.position, Vector3.down);
		RaycastHit hit;
		
		// Ray collides with our maskToRay
		// If we encounter something that's not our maskToRay,
		// this won't collide, naturally, that's what the mask is about
		if(Physics.Raycast(newRay, out hit, float.PositiveInfinity, maskToRay.value))
		{
			// Get object position
			float objectStart = hit.collider.bounds.center.z - (hit.collider.bounds.size.z / 2);
			float objectWholeSize = hit.collider.bounds.size.z;
			
			float distance = hit.point.z - objectStart;
			
			// Offset is the hit distance relative to the whole size of the object
			offsetAmount = 100f / objectWholeSize * distance / 100f;
			
			// We set different values on the material for different things....
			// This could be cached possibly? I don't think materials swap themselves out very often...
			materialToMatch.mainTextureOffset = new Vector2(0, offsetAmount);
			materialToMatch.mainTextureScale = new Vector2(1.0f, 1.0f);
		}
	}
}
