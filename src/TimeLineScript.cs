/*
 * Every frame, stretches the bar to the camera's visible width and then shows one of two states.
 * During a freeze it uses the freeze material and blinks as the freeze nears its end. Otherwise it
 * uses the pink material and slides the bar left in proportion to the drop time.
 */
using UnityEngine;

public class TimeLineScript : MonoBehaviour {

private Renderer cachedRenderer;
	private Transform cachedTrans;
	public Material pinkMat;
	public Material freezeMat;
	public bool frozen_enabled;
	public int flash;
	// Use this for initialization
	void Awake ()
	{
		cachedTrans = transform;
		cachedRenderer = renderer;
	}
	
	// Update is called once per frame
	void Update () {
		// scales to match the screen size
		float frustumHeight = Main.Instance.camera.orthographicSize * 2.0f;
		// An orthographic size is half the view height, so a size of 5 on a 1920x1080 screen gives
		// a height of 10 and a width of about 17.78.
		float frustumWidth = frustumHeight * ((float)Screen.width / Screen.height);
		cachedTrans.localScale = new Vector3(frustumWidth, cachedTrans.localScale.y, cachedTrans.localScale.z);

        #region drop time update 
        // this allows for variable drop times
        if (Main.Instance.freeze)
        {
            // Below 3.5 s the renderer toggles whenever the frame counter divides by
            // (int)freezeTime + 2. That is every 5 frames at 3.2 s and every 2 frames under 1 s,
            // so the blinking speeds up toward the end.
            if (Main.Instance.freezeTime < 3.5f)
            {
                flash += 1;
                if (flash % ((int)Main.Instance.freezeTime + 2) == 0) 
                {
                    cachedRenderer.enabled = !cachedRenderer.enabled;
                }
            }
            else
            {
                cachedRenderer.enabled = true;
            }
            // The material swap and counter reset happen only on the first frame of each freeze.
            if (frozen_enabled == false)
            {
                frozen_enabled = true;
                flash = 0;
                cachedRenderer.material = freezeMat; 
            }          
        }
        else
        {   
            frozen_enabled = false;           
            cachedRenderer.enabled = true;
			cachedRenderer.material = pinkMat;
            if (Main.Instance.dropTime < GameManifest.Instance.GeneralData.initialDropTime && Main.Instance.dropTime > 0)
            {
                // x is -(w - w / dropDelay * dropTime), so a width of 10, a dropDelay of 2 and a
                // dropTime of 1 give -5, which shifts half the bar out of view.
                cachedTrans.localPosition = new Vector3(-(cachedTrans.localScale.x - (cachedTrans.localScale.x / Main.Instance.dropDelay * Main.Instance.dropTime)), cachedTrans.localPosition.y, cachedTrans.localPosition.z);
            }
            else
            {
                cachedTrans.localPosition = new Vector3(0, cachedTrans.localPosition.y, cachedTrans.localPosition.z);
            }
        }
        #endregion
	}
}
