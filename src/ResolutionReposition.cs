using UnityEngine;

/// <summary>
/// Places the object at a percentage of the screen, given in targetScreenPosition.
/// </summary>
public class ResolutionReposition : MonoBehaviour
{
	public Vector2 targetScreenPosition;
	
	void Awake()
	{
		// If we're in a 4:3 device our 16:9 assumptions are thrown off considerably
		// Therefore at instantiation we automatically rearrange
		
		Vector3 newPos = Main.Instance.camera.ScreenToWorldPoint(
			new Vector3(
				Main.Instance.camera.pixelWidth/100 * targetScreenPosition.x,
				Main.Instance.camera.pixelHeight/100 * targetScreenPosition.y,
				Main.Instance.camera.nearClipPlane
			)
		);
		
		// In our X and Z we readjust, in Y we don't, since there's a fixed size within those...
		transform.localPosition = new Vector3(newPos.x, transform.localPosition.y, newPos.z);
	}
}
