/*
 * Keeps a stack of popup content objects, each shown in turn inside one shared Popup_Main frame
 * that is created and hidden when the singleton wakes. Push loads a prefab named after the
 * PopupLayout value, falling back to a template prefab, then hides the current top and asks the
 * frame to show the new one. Pop dismisses and destroys the top, then either re-shows the popup
 * beneath it or hides the frame and fade panel. After each show, a short coroutine holds IsBlocked
 * true for 0.2 seconds. The static events fire after each recorded push and after each removal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupManager : MonoBehaviour
{
	private PopupLayout currentType;
	private Popup_Main genericPopup;
	/// <summary>
	/// The top popup is the last element; popups below it stay alive but inactive until Pop shows
	/// them again.
	/// </summary>
	private List<FFPopup> stack;
	private bool isVisible;
	private bool isBlocked;
	private static PopupManager instance = null;
	
	private PopupManager()
	{
	}
	
	#region events
	public static event System.Action popupPushedEvent;
	public static event System.Action popupDismissedEvent;
	#endregion
	
	#region accessors
	public List<FFPopup> Stack { get { return stack; } }
	public PopupLayout CurrentType { get { return currentType; } }
	public bool IsVisible { get { return isVisible; } }
	public bool IsBlocked { get { return isBlocked; } }
	#endregion
	
	#region public-functions
	public static PopupManager Instance
	{
		get
		{
			// AddComponent runs Awake at once, which sets instance and calls MyAwake, so stack and
			// genericPopup exist before the getter returns.
			if(instance == null)
			{
				GameObject go = new GameObject("PopupManager");
				instance = go.AddComponent<PopupManager>();
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Returns null when the stack is empty.
	/// </summary>
	public FFPopup GetCurrentPopup()
	{
		FFPopup curPopup = null;
		if(stack.Count > 0)
		{
			curPopup = stack[stack.Count-1];
		}
		return curPopup;
	}
	
	/// <summary>
	/// Returns the popup just under the top, or null when fewer than two are stacked.
	/// </summary>
	public FFPopup GetPreviousPopup()
	{
		FFPopup curPopup = null;
		if(stack.Count > 1)
		{
			curPopup = stack[stack.Count-2];
		}
		return curPopup;
	}
	#endregion
	
	/// <summary>
	/// hook function for Awake()
	/// </summary>
	private void MyAwake()
	{
		// Push and Pop use stack and genericPopup without null checks, so both must be set here
		// first.
		stack = new List<FFPopup>();
		
		// create the singleton popup
		GameObject popup = PrefabFactory.Instantiate(Resources.Load("UI/Popup_Main") as GameObject);
		// The frame is hidden straight away; the first Push turns it back on.
		genericPopup = popup.GetComponent<Popup_Main>();
		genericPopup.Dismiss();
	}
	
	/// <summary>
	/// instantiates and loads a popup into the framework and returns the popup for further customisation
	/// </summary>
	/// <param name="type">
	/// A <see cref="PopupLayout"/>
	/// </param>
	/// <returns>
	/// A <see cref="GameObject"/>
	/// </returns>
	public GameObject Push(PopupLayout type)
	{
		if(stack.Count > 0)
		{
			// Pushing the type already on top returns the existing object, with no new load, event
			// or block. The same type can still be stacked twice if another type lies between.
			if(stack[stack.Count-1].type == type)
			{
				return stack[stack.Count-1].gameObject;
			}
			else
			{
				// The old top is only deactivated, so Pop can show it again later.
				stack[stack.Count-1].gameObject.SetActive(false);
			}
		}
		
		// load it
		GameObject popup = LoadPopupFromEnum(type);
		if(genericPopup.Show(popup, type))
		{
			Main.Instance.SetFadePanel(true, Main.FadeHeight.Low);
			StartCoroutine(HoldBlock());
			
			// The popup is recorded, and the event raised, only when the frame accepts it.
			stack.Add(popup.GetComponent<FFPopup>());
			
			currentType = type;
			isVisible = true;
			
			if(popupPushedEvent != null) { popupPushedEvent(); }
			
			
		}
		
		// Template text is applied after Show has copied the content's title, so any title set
		// here replaces that one on screen.
		CheckTemplateContent(popup, type);
		
		return popup;
	}
	
	/// <summary>
	/// Pops all items in the stack
	/// </summary>
	public void PopAll()
	{
		// Each Pop re-shows the next popup down before it is removed in turn, and each removal
		// raises popupDismissedEvent once.
		while(stack.Count > 0)
		{
			Pop(); 
		}
		stack.Clear();
	}
	
	/// <summary>
	/// Overrides the title of the popup and forces a refresh
	/// </summary>
	/// <param name="title">
	/// A <see cref="System.String"/>
	/// </param>
	public void OverrideTitle(string title)
	{
		// Only the frame label changes; the content's title field is untouched, so a later Show,
		// such as after popping back to this popup, restores contentPopup.title.
		if(genericPopup != null)
		{
			genericPopup.L_Title.text = title;
		}
	}
	
	/// <summary>
	/// Overrides the visibility of the dismiss button and forces a refresh
	/// </summary>
	/// <param name="state">
	/// A <see cref="System.Boolean"/>
	/// </param>
	public void OverrideDismiss(bool state)
	{
		if(genericPopup != null)
		{
			genericPopup.GO_Dismiss.SetActive(state);
		}
	}
	
	/// <summary>
	/// destroys the top popup in the stack and dismisses the popup
	/// </summary>
	public void Pop()
	{
		// On an empty stack nothing is removed, but the else branch below still hides the frame
		// and clears the fade panel.
		if(stack.Count > 0)
		{
			// Dismiss runs before Destroy so the content can react while it still exists.
			stack[stack.Count-1].Dismiss();
			Destroy(stack[stack.Count-1].gameObject);
			stack.RemoveAt(stack.Count-1);
			
			if(popupDismissedEvent != null) { popupDismissedEvent(); }
		}
		
		if(stack.Count > 0)
		{
			StartCoroutine(HoldBlock());
			// Show re-runs the new top's Initialise and layout and activates it again.
			genericPopup.Show(stack[stack.Count-1].gameObject, stack[stack.Count-1].type);
			currentType = stack[stack.Count-1].type;
		}
		else
		{
			isVisible = false;
			currentType = PopupLayout.None;
			Main.Instance.SetFadePanel(false, Main.FadeHeight.Low);
			genericPopup.Dismiss();
		}
	}
	
	/// <summary>
	/// Loads the popup.
	/// </summary>
	/// <returns>
	/// A <see cref="GameObject"/>
	/// </returns>
	private GameObject LoadPopupFromEnum(PopupLayout type)
	{
		GameObject popup = null;
		// The prefab path is built from the enum name, so PopupLayout.Popup_NoFriends loads
		// "UI/Popups/Popup_NoFriends"; when there is no such prefab, the generic template is used
		// instead.
		Object resource = Resources.Load("UI/Popups/"+type.ToString());
		if(resource != null)
		{
			popup = PrefabFactory.Instantiate(resource as GameObject);
		}
		else
		{
			popup = PrefabFactory.Instantiate(Resources.Load("UI/Popups/Popup_Template") as GameObject);
		}
		
		// Popups are parented under the manager's object, and their names get the current stack
		// depth, so with two popups already stacked the new one ends in "_stackID_2".
		popup.transform.parent = this.transform;
		popup.name += "_stackID_" + stack.Count;
		
		return popup;
	}
	
	private void CheckTemplateContent(GameObject go, PopupLayout type)
	{
		// Only content carrying a Popup_Template gets text here; other popups are left as loaded.
		Popup_Template t = go.GetComponent<Popup_Template>();
		
		if(t != null)
		{
			switch(type)
			{
				case PopupLayout.Popup_PurchaseSuccessful:
					t.Setup("Successful Purchase", "Great! Now get out there and enjoy the game!", "OK", FishType.HappyFish, 18);
					break;
				case PopupLayout.Popup_PurchaseFailed:
					t.Setup("Unsuccessful Purchase", "There was a problem with the purchase. Please try again later.", "OK", FishType.SadFish, 18);
					break;
				case PopupLayout.Popup_FacebookLogin:
					t.Setup("Login Successful", "Good job logging in, be sure to tell your friends and compete!", "OK", FishType.HappyFish, 18);
					break;
				case PopupLayout.Popup_FacebookLoginFailed:
					t.Setup("Login Failed", "Unable to login. Please try again.", "OK", FishType.SadFish, 16);
					break;
				case PopupLayout.Popup_FacebookPostSuccessful:
					t.Setup("Facebook Post", "Successfully posted to Facebook!", "OK", FishType.HappyFish, 18);
					break;
				case PopupLayout.Popup_FacebookPostFailed:
					t.Setup("Facebook Post", "Failed to post to Facebook. Please try again later.", "OK", FishType.SadFish, 18);
					break;
				case PopupLayout.Popup_FacebookLikeSuccess:
					t.Setup("Success", "Thanks for liking us on Facebook. Keep an eye on your timeline for exclusive in-game offers and deals!", "OK", FishType.HappyFish, 18);
					break;
				case PopupLayout.Popup_PostRequestSuccess:
					t.Setup("Request Successful", "Successfully sent a request!" , "OK", FishType.HappyFish, 18);
					break;
				case PopupLayout.Popup_PostRequestFailed:
					t.Setup("Request Failed", "Failed to send a request. Please try again later.", "OK", FishType.SadFish, 18);
					break;
				case PopupLayout.Popup_PostLifeSuccess:
					t.Setup("Send Successful", "Successfully sent a life!" , "OK", FishType.HappyFish, 18);
					break;
				case PopupLayout.Popup_PostLifeFailed:
					t.Setup("Sending Failed", "Failed to send a life. Please try again later.", "OK", FishType.SadFish, 18);
					break;
				case PopupLayout.Popup_ProductsFailed:
					t.Setup("No Response", "Failed to receive a response for Product Data. Please try again later.", "OK", FishType.SadFish, 18);
					break;
				case PopupLayout.Popup_NoFriends:
					t.Setup("Nobody To Ask", "Add some friends so you can get some lives from them!" , "OK", FishType.SadFish, 18);
				break;
				case PopupLayout.Popup_PurchasesUnsupported:
					t.Setup("Purchases Unsupported", "Cannot make purchases from this device!" , "OK", FishType.SadFish, 18);
				break;
				case PopupLayout.Popup_NoConnection:
					t.Setup("Connection Required", "Check your internet connection and try again.", "OK", FishType.SadFish, 18);
				break;
				default:
					// For a template type with no text of its own, the frame title shows the enum
					// name itself.
					OverrideTitle(type.ToString());
					break;
			}
		}
	}
	
	/// <summary>
	/// Each call runs on its own, so with shows at 0 s and 0.15 s the flag clears at 0.2 s, when
	/// the first coroutine ends.
	/// </summary>
	IEnumerator HoldBlock()
	{
		isBlocked = true;
		yield return new WaitForSeconds(0.2f);
		isBlocked = false;
	}
	
	#region monobehaviour
	private void Awake()
	{
		// A second manager destroys its whole game object, so one instance survives across scene
		// loads.
		if(instance != null && instance != this) 
		{
			Destroy(this.gameObject);
			return;
		}
		else if(instance == null)
		{
			instance = this.GetComponent<PopupManager>();
		}
		DontDestroyOnLoad(this);
		
		MyAwake();
	}
	#endregion
}
