/*
 * Keeps a stack of full screens, topmost current, plus one shared instance of each sub-screen
 * built when the singleton wakes. Push loads a screen onto the top, dismisses the one below
 * without destroying it and brings the new one in, now or after 0.3 seconds; Pop dismisses and
 * destroys the top and may bring back the one beneath. Each push and pop blocks input, which a
 * finished bring-in releases.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ScreenManager : MonoBehaviour
{
	private ScreenManager() {}
	private static ScreenManager instance = null;
	
	[HideInInspector]
	public Dictionary<SubScreen, GameObject> DictOfSubScreens;
	private List<FFScreen> stack;
	
	public List<FFScreen> Stack { get { return stack; } }
	
	public FFScreen GetCurrentScreen()
	{
		FFScreen aScreen = null;
		
		if (stack.Count > 0)
			aScreen = stack[stack.Count - 1];
		
		return aScreen;
	}
	
	private void MyAwake()
	{
		stack = new List<FFScreen>();
		DictOfSubScreens = new Dictionary<SubScreen, GameObject>();
		
		foreach (SubScreen aSubScreen in System.Enum.GetValues(typeof(SubScreen)))
		{
			// Every SubScreen value needs a prefab of the same name here; each starts inactive.
			GameObject aObject = PrefabFactory.Instantiate(Resources.Load("UI/Screens/Sub Screens/" + aSubScreen.ToString()) as GameObject);
			aObject.transform.parent = transform;
			aObject.SetActive(false);
			
			DictOfSubScreens.Add(aSubScreen, aObject);
			
			if (aSubScreen == SubScreen.SubScreen_GameTop)
			{
				Main.Instance.GameHeaderHeight = aObject.GetComponent<Size>().GetSize.y;
			}
		}
	}
	
	public void Push(ScreenType type, bool instant = false, List<SubScreen> subScreenToAdd = null)
	{
		Main.BlockInput = true;
		
		GameObject screenObject = PrefabFactory.Instantiate(Resources.Load("UI/Screens/" + type.ToString()) as GameObject);
		FFScreen screenScript = screenObject.GetComponent<FFScreen>();
		
		// allow child thingamies
		if (screenScript == null)
			screenScript = screenObject.GetComponentInChildren<FFScreen>();
		
		screenObject.transform.parent = transform;
		screenObject.transform.position = new Vector3(screenObject.transform.position.x, screenObject.transform.position.y, Main.Instance.camera.transform.position.z);
		
		// Added before the lower screen is dismissed, so that dismissal sees this screen as
		// current and leaves sub-screens both share in place.
		stack.Add(screenScript);
		
		// Add the passed subscreens
		if(subScreenToAdd != null)
		{
			foreach(SubScreen extraSubScreen in subScreenToAdd)
			{
				// Extra sub-screens join this instance's list, so they are shown whenever it is
				// brought in.
				screenScript.subScreens.Add(extraSubScreen);
			}
		}
		
		if (stack.Count > 1)
		{
			// well we've got something to dismiss
			stack[stack.Count - 2].Dismiss(instant, false);
		}
		
		if (instant)
		{
			// easy
			PushNow(true);
		}
		else
		{
			// Non-instant pushes start the dismissal first and bring the new screen in 0.3 seconds
			// later.
			StartCoroutine(WaitToPush());
		}
	}
	
	public void PopAll()
	{
		while (stack.Count > 0)
		{
			// pop without bringing in the previous screen
			Pop(true, false);
		}
		
		// Need to clean out all the stacks, input blocking is handled by "Pop"
		stack.Clear();
		
		// slap home screen on
		Push(ScreenType.Screen_MainMenu, true);
	}
	
	public void Pop(bool instant, bool bringInPrevious = true)
	{
		if(stack.Count == 0)
			return;
		
		// block input
		Main.BlockInput = true;
		
		// Taken off the stack before Dismiss, so the dismissal treats the screen beneath as
		// current.
		FFScreen screenScript = stack[stack.Count - 1];
		
		// remove
		stack.Remove(screenScript);
		
		// dismiss
		screenScript.Dismiss(instant, true);
		
		// The screen beneath was deactivated after its earlier dismissal, so it is reactivated
		// before its bring-in coroutine starts.
		if (bringInPrevious && stack.Count > 0)
		{
			// well we've got something to bring in
			stack[stack.Count - 1].gameObject.SetActive(true);
			
			stack[stack.Count - 1].BringIn(instant);
		}
	}
	
	private IEnumerator WaitToPush()
	{
		yield return new WaitForSeconds(0.3f);
		
		PushNow(false);
	}
	
	private void PushNow(bool instant)
	{
		stack[stack.Count - 1].BringIn(instant);
	}


	public static ScreenManager Instance
	{
		get
		{
			// Created on demand; AddComponent runs Awake, which builds the stack and sub-screens.
			if (instance == null)
			{
				GameObject gObject = new GameObject("ScreenManager");
				instance = gObject.AddComponent<ScreenManager>();
			}
			return instance;
		}
	}
	
	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		
		if (instance == null)
		{
			instance = GetComponent<ScreenManager>();
			
		}
		
		DontDestroyOnLoad(this);
		
		MyAwake();
	}
}
