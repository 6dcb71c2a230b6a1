/*
 * Shared frame that wraps one content popup at a time. Show activates the frame and the content,
 * writes the type into the content and calls its Initialise. It then copies the content's title
 * and dismiss visibility, anchors the frame to the screen and lays out the top, bottom and fill
 * pieces along local z from the content's size and anchor. Finally it places the content against
 * those pieces. Dismiss only deactivates the frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_Main : MonoBehaviour
{
	public GameObject GO_Director;
	public GameObject GO_Top;
	public GameObject GO_Bottom;
	public GameObject GO_Fill;
	public GameObject GO_Dismiss;
	public List<GameObject> topFillObjects;
	public TextMesh L_Title;
	
	private AnchorToScreen screenAnchor;
	
	private FFPopup contentPopup;
	/// <summary>
	/// Sum of the z extents of topFillObjects, used to push top-anchored content below the header
	/// pieces.
	/// </summary>
	private float topHeight;
	
	#region monobehavior
	private void Awake()
	{
		screenAnchor = GetComponent<AnchorToScreen>();
		
		foreach(GameObject go in topFillObjects)
		{
			topHeight += go.renderer.bounds.size.z;
		}
		
	}
	#endregion
	
	/// <summary>
	/// dismisses the popup.
	/// </summary>
	public void Dismiss()
	{
		this.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Show the specified popup and content and type.
	/// </summary>
	/// <param name="content">
	/// A <see cref="GameObject"/>
	/// </param>
	/// <param name="type">
	/// A <see cref="PopupLayout"/>
	/// </param>
	public bool Show(GameObject content, PopupLayout type)
	{
		// Returns false only for null content, in which case nothing is changed.
		bool pass = false;
		if(content != null)
		{
			pass = true;
			transform.position = new Vector3(0, 13, 0);
			gameObject.SetActive(true);
			content.SetActive(true);
			
			// Fetched again here in case Awake has not stored it yet.
			if(screenAnchor == null)
			{
				screenAnchor = GetComponent<AnchorToScreen>();
			}
			
			//type settings
			contentPopup = content.GetComponent<FFPopup>();
			// The type is written onto the content so PopupManager can compare it with the next
			// push.
			contentPopup.type = type;
			
			contentPopup.Initialise();
			
			L_Title.text = contentPopup.title;
			GO_Dismiss.SetActive(contentPopup.showDismiss);
			
			//set anchor and do
			screenAnchor.anchor = contentPopup.anchor;
			screenAnchor.Do();
			
			Camera cam = null;
			if(Main.Instance != null)
			{
				cam = Main.Instance.camera;
			}
			else
			{
				cam = GameObject.Find("Main Camera").camera;
			}
			
			// Twice the world z of the top-centre screen point on the near plane; only the top
			// anchors use it.
			float xLength = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth / 2, cam.pixelHeight, cam.nearClipPlane)).z * 2;
			
			float topInLocalSpace = 0f;
			float topWorldSpace = 0f;
			float bottomWorldSpace = 0f;
			float fillWorldSpace = 0f;
			float prefHeight = contentPopup.size;
			
			switch(contentPopup.anchor)
			{
				case Anchor.Top:
				case Anchor.TopLeft:
				case Anchor.TopRight:
					// With xLength 60 and size 40, top is 24, bottom is -16, fill centre is 4 and
					// the fill height below comes to 24 + 16 - 5.5 = 34.5.
					topInLocalSpace = -(transform.localPosition.z / 100 * 90);
					topWorldSpace = (xLength / 2 / 100 * 80);
					bottomWorldSpace = (topWorldSpace-prefHeight);
					fillWorldSpace = (topWorldSpace+bottomWorldSpace)/2;
					break;
				case Anchor.Bottom:
				case Anchor.BottomLeft:
				case Anchor.BottomRight:
					// Bottom, left and right anchors leave every value at 0, so all pieces sit at
					// 0 and the fill depth becomes -5.5.
					break;
				case Anchor.Left:
				case Anchor.Right:
					break;
				case Anchor.Center:
					// With size 48, top is 24 and bottom is -24, the fill stays centred at 0 and
					// the fill height is 42.5.
					topWorldSpace = (prefHeight / 2);
					bottomWorldSpace = -(prefHeight / 2);
					break;
			}
			
			GO_Director.transform.localPosition = new Vector3(GO_Director.transform.localPosition.x, 0f,topInLocalSpace);
			
			float fillHeight = 0f;
			
			fillHeight = topWorldSpace - bottomWorldSpace - 5.5f;

			GO_Top.transform.localPosition = new Vector3(0,0,topWorldSpace);
			GO_Bottom.transform.localPosition = new Vector3(0,0,bottomWorldSpace);
			GO_Fill.transform.localPosition = new Vector3(0, 0, fillWorldSpace);
			GO_Fill.transform.localScale = new Vector3(GO_Fill.transform.localScale.x, 1f, fillHeight);
			
			AttachContents();
		}
		
		return pass;
	}
	
	private void AttachContents()
	{
		switch(contentPopup.anchor)
		{
			case Anchor.Top:
			case Anchor.TopLeft:
			case Anchor.TopRight:
				contentPopup.transform.position = GO_Top.transform.position;
				
				// topHeight is recomputed if it is still zero when this runs.
				if(topHeight == 0)
				{
					foreach(GameObject go in topFillObjects)
					{
						topHeight += go.renderer.bounds.size.z;
					}
				}
				
				// Content starts at the top piece and moves down along z by the header height.
				contentPopup.transform.position -= (Vector3.forward * topHeight);
				break;
			case Anchor.Bottom:
			case Anchor.BottomLeft:
			case Anchor.BottomRight:
				break;
			case Anchor.Left:
			case Anchor.Right:
				break;
			case Anchor.Center:
				contentPopup.transform.position = GO_Fill.transform.position;
				break;
		}
		
		// Content is raised one unit along world y, then activated again after placement.
		contentPopup.transform.position += Vector3.up;
		contentPopup.gameObject.SetActive(true);
	}
}
