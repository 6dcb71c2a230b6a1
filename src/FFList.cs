/*
 * Shared base for the scrolling lists. SetCamera fits the list's own camera between the GO_Top and
 * GO_Bottom markers. Update turns vertical drags that start on a collider in layerName into a
 * velocity that moves cellParent. Subclasses place their cells under cellParent and set
 * maxItemPos, which bounds the scroll together with zero. ResetScroll returns to the top,
 * DestroyCells removes the children, and locked stops all input and motion.
 */
using UnityEngine;
using System;

/// <summary>
/// The base class that is used for all lists in the application. Manages touch scrolling and list raycasting.
/// </summary>
public class FFList : MonoBehaviour
{
	/// <summary>
	/// Direction of the latest drag movement; it starts as None and Update never sets it back to
	/// None.
	/// </summary>
	private enum Direction
	{
		None,
		Down,
		Up
	}
	
	//swipe
	#region Swipe variables
	private Direction direction = Direction.None;
	/// <summary>
	/// Seconds since the current drag began; the hold-still check only runs once this passes 0.05.
	/// </summary>
	private float timeInSwipe = 0;
	private float lastTouchPoint=0;
	/// <summary>
	/// Scroll speed in local units per frame; a positive value lowers cellParent's local y.
	/// </summary>
	private float scrollVelocity = 0;
	private bool startedInScroll = false;
	#endregion
	
	//scrollng vars
	protected float maxItemPos = 0;
	
	//persistent properties
	public GameObject cellParent;
	public GameObject GO_Top;
	public GameObject GO_Bottom;
  public string layerName;
	/// <summary>
	/// When true, Update returns at once, so there is no touch handling and no momentum.
	/// </summary>
	protected bool locked = false;
	
	#region Camera magic
	
	/// <summary>
	/// This method ensures that the camera can be in any position or size and it will still crop the GUI correctly.
	/// </summary>
	public void SetCamera(float mainSize){
		GameObject top=GO_Top;
		GameObject bottom=GO_Bottom;
		// Lower edge of the top marker and upper edge of the bottom marker along Z.
		float objTopZ = top.transform.position.z-top.transform.localScale.z/2;
		float objBottomZ = bottom.transform.position.z+bottom.transform.localScale.z/2;
			
		// Example: edges at z 8 and -2 give size 10, centre 3 and orthographic size 5.
		float objectSizeZ = objTopZ - objBottomZ;
		float objectHeightZ = objBottomZ + objectSizeZ * 0.5f;
		camera.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y, objectHeightZ);

        camera.orthographicSize = objectSizeZ / 2;
		// The viewport rect is measured through the scene's main camera.
		Camera targetCam=GameObject.Find("Main Camera").camera;
		float btm_point=0, up_point=0, width=0, height=0;
		//Convert points to screen cords relative the bottom camera
		Vector3 bottom_left_pos= bottom.transform.position;
		bottom_left_pos.x= -bottom.transform.localScale.x/2;
		bottom_left_pos.z+= bottom.transform.localScale.z/2;
		Vector3 bottom_left_point = targetCam.WorldToScreenPoint(bottom_left_pos);
		// Scaling by 100/Screen.width and then dividing by 100 reduces to x/Screen.width, a 0-1
		// fraction; y 250 on a 1000-pixel-high screen gives 0.25.
		btm_point = (100.0f/Screen.width*bottom_left_point.x)/100;
		up_point = (100.0f/Screen.height*bottom_left_point.y)/100;
	
		Vector3 bottom_right_pos= bottom.transform.position;
		bottom_right_pos.x= bottom.transform.localScale.x/2;
		bottom_right_pos.z+= bottom.transform.localScale.z/2;
	
		Vector3 bottom_right_point = targetCam.WorldToScreenPoint(bottom_right_pos);
		float bottom_right_x_point = bottom_right_point.x - bottom_left_point.x;
		width = (100.0f/Screen.width*bottom_right_x_point)/100;

		Vector3 top_left_pos= top.transform.position;
		top_left_pos.x=-top.transform.localScale.x/2;
		top_left_pos.z-= top.transform.localScale.z/2;
		Vector3 top_left_point  = targetCam.WorldToScreenPoint(top_left_pos);
		float top_left_y_point = top_left_point.y - bottom_left_point.y;
		height = (100.0f/Screen.height*top_left_y_point)/100;
			
		// Only the vertical start and the height come from the projection; the rect always spans
		// the full screen width.
		camera.rect = new Rect(0,up_point, 1, height);
	}
    #endregion
	
	/// <summary>
	/// Local y zero is the lower scroll bound, so this shows the start of the list and drops any
	/// momentum.
	/// </summary>
	public void ResetScroll(){
		cellParent.transform.localPosition = Vector3.zero;
		scrollVelocity = 0;
	}
	
    void Update()
    {
        if (locked)
        {
            return;
        }
        
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            Ray ray = Main.Instance.camera.ScreenPointToRay(Input.mousePosition);
            // The ray keeps its origin under the pointer but is cast straight down along world Y.
            ray.direction = Vector3.down;
            startedInScroll = false;
            // A press that hits nothing, or hits another layer, leaves startedInScroll false, so
            // the drag that follows is ignored.
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.gameObject.layer == LayerMask.NameToLayer(layerName))
                {
                    startedInScroll = true;
                    if (Main.Instance.state == AppState.MainMenu)
                    {
                        ScreenManager.Instance.GetCurrentScreen().GetComponent<Screen_MainMenu>().ToggleOptions(true);
                    }
                    timeInSwipe = 0;
                    // Seeds the previous pointer position so the first drag frame measures from
                    // the press point.
                    lastTouchPoint = Input.mousePosition.y;
                }
                else
                {
                    startedInScroll = false;
                }
            }
        }
        if (startedInScroll)
        {
            if (Input.GetMouseButton(0))
            {
                Direction lastDir = direction;
                bool stopMomentum = false;
                // After 0.05 s, a frame in which the pointer moved less than 4 pixels zeroes the
                // speed, so holding still cancels a fling.
                if (timeInSwipe > 0.05f)
                {
                    if (Mathf.Abs(lastTouchPoint - Input.mousePosition.y) < 4)
                    {
                        stopMomentum = true;

                    }
                }

                if (lastTouchPoint < Input.mousePosition.y)
                {
                    direction = Direction.Down;
                }
                else if (lastTouchPoint > Input.mousePosition.y)
                {
                    direction = Direction.Up;
                }

                // Negates the stored speed when the movement reverses; this happens before the
                // frame's delta is added.
                if (direction != lastDir)
                {
                    scrollVelocity = -scrollVelocity;
                }
                if (stopMomentum)
                {
                    scrollVelocity = 0;
                }


                timeInSwipe += Time.deltaTime;

                // Example: a pointer that moves up 22 pixels adds -0.2, so the next step raises
                // cellParent's y by 0.2.
                scrollVelocity += (lastTouchPoint - Input.mousePosition.y) / 110f;
                lastTouchPoint = Input.mousePosition.y;

            }

        }

        // Runs whether or not the button is held, so the list keeps moving after release.
        if (scrollVelocity != 0)
        {
            if (scrollVelocity > 350)
            {
                scrollVelocity = 350;
            }
            else if (scrollVelocity < -350)
            {
                scrollVelocity = -350;
            }

            // Removes 2% of the speed each frame, e.g. 10 becomes 9.8; the Lerp below adds a small
            // decay scaled by deltaTime.
            scrollVelocity += -scrollVelocity / 50;

            cellParent.transform.localPosition = new Vector3(cellParent.transform.localPosition.x, cellParent.transform.localPosition.y - scrollVelocity, cellParent.transform.localPosition.z);
            scrollVelocity = Mathf.Lerp(scrollVelocity, 0, Time.deltaTime / 300);

            // Clamping to either bound also zeroes the speed, so the list stops dead at each end.
            if (cellParent.transform.localPosition.y > maxItemPos)
            {
                cellParent.transform.localPosition = new Vector3(cellParent.transform.localPosition.x, maxItemPos, cellParent.transform.localPosition.z);
                scrollVelocity = 0;
            }

            if (cellParent.transform.localPosition.y < 0)
            {
                cellParent.transform.localPosition = new Vector3(cellParent.transform.localPosition.x, 0, cellParent.transform.localPosition.z);
                scrollVelocity = 0;
            }
        }
    }
	
	
	/// <summary>
	/// Unity's Destroy is deferred, so the children stay under cellParent until the end of the
	/// frame.
	/// </summary>
	protected void DestroyCells()
	{
		foreach (Transform cell in cellParent.transform)
		{
			Destroy(cell.gameObject);
		}
	}
}
