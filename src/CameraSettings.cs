/*
 * Sizes this orthographic camera, and an object named BackgroundCam, from the screen height, then
 * stores the world-space corners of the view; Do runs from Awake and GetCamSize repeats its size
 * formula without applying it.
 */
using UnityEngine;

public class CameraSettings : MonoBehaviour
{
	private Vector4 cameraDimensions;
	private Camera cachedCamera;
	
	private float camSize;
	
	private float iOSSize = 35f;
	private float androidSize = 38f;
	private float defaultModifier = 0.034375f;
	
	public Vector4 CameraDimensions { get { return cameraDimensions; } }
	
	void Awake()
	{
		cachedCamera = camera;
		
		Do(true);
	}
	
	public void Do(bool resize)
	{
		if(resize)
		{
			// Heights over 1500 count as 768; e.g. 1200 gives 1200 * 0.034375 = 41.25, while 1080
			// gives 37.125 and is raised to the 38 floor.
			float desiredHeight = Screen.height > 1500 ? 768 : Screen.height;
			float minSize = iOSSize;
			
			minSize = androidSize;
			
			camSize = Mathf.Max(minSize, desiredHeight * defaultModifier);
			
			cachedCamera.orthographicSize = camSize;
			
			GameObject background = GameObject.Find("BackgroundCam");
			if(background != null)
			{
				background.camera.orthographicSize = camSize;
				background.transform.GetChild(0).transform.localPosition = new Vector3(0, -7.6f + (camSize - minSize), 10);
			}
		}
		
		// x, y hold the bottom-left corner and z, w the top-right corner.
		cameraDimensions = new Vector4(
			cachedCamera.ScreenToWorldPoint(Vector3.zero).x,
			cachedCamera.ScreenToWorldPoint(Vector3.zero).y,
			cachedCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, cachedCamera.nearClipPlane)).x,
			cachedCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, cachedCamera.nearClipPlane)).y
		);
	}
	
	public float GetCamSize()
	{
		float desiredHeight = Screen.height > 1500 ? 768 : Screen.height;
		float minSize = iOSSize;
		
		minSize = androidSize;
		
		return Mathf.Max(minSize, desiredHeight * defaultModifier);
	}
}
