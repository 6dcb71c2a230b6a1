using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;

/// <summary>
/// Single in-game dialog that is either a wrapped text message or one of the prefabs in popups,
/// moved on and off screen by position rather than by activation.
/// </summary>
public class PopupScript : MonoBehaviour {
	
	//popup reference properties
	public GameObject popupTitle;
	public GameObject popupBackground;
	public GameObject popupButtons;
	public GameObject textPrefab;
	public GameObject measureText;
	
	public PopupButtonScript LeftButton;
	public PopupButtonScript RightButton;
	public PopupButtonScript MiddleButton;
	public GameObject CloseButton;
	
	//popup setup properties.
	public bool usePredefinedPopup;
	public GameObject predefinedPopup;
	private int defaultSize = 20;
	private int maxSize = 60;
	private float boxSize;//sets Z axis size.
	private float ratio = 0.475f;
	private float lineGap = 3;
	
	//the popup text
	private List<string> PopupContents;
	
	private char[] linebreaks = new char[]{' ',',','.','|'};
	
	//fish properties.
	public GameObject fish;
	public GameObject fishEyes;

	//popups
	public GameObject[] popups;
	private int advancedPopupIndex = 0;
	
	//popup booleans
	private PopupType popupType = PopupType.None;
	
	//util variables
	public bool blockTap = false;
	
	void Awake()
	{
		SetVisible(false);
	}//end of awake

	public PopupType GetPopupType()
	{
		return popupType;
	}//end of type
	
	public bool isPopupVisible()
	{
		// Visibility is read from position: SetVisible(true) puts x at 0 and SetVisible(false)
		// moves it to 250, so any other x counts as hidden.
		return this.transform.position.x == 0;
	}//end of public bool
	
	public void ShowPopup(string title, string message)
	{
		ShowPopup(title, message, string.Empty, string.Empty);
	}//end of public void
	
	public void ShowPopup(string title, string message, string button)
	{
		ShowPopup(title, message, button, string.Empty);
	}//end of public void
	
	public void ShowPopup(string title, string message, string button1, string button2)
	{
		ShowPopup(title, message, button1, button2, FishType.NormalFish);
	}
	
	public void ShowPopup(string title, string message, string button1, string button2, FishType ft)
	{
		ShowPopup(title, message, button1, button2, ft, false);
	}

	public void ShowPopup(string title, string message, string button1, string button2, FishType ft, bool isArrowButton)
	{
		if(isPopupVisible())
		{
			// Hiding first parks the previous advanced prefab and clears old PopupText lines.
			SetVisible(false);
		}//end of if
		// The type is set before SetVisible so that SetVisible skips the PopupAdditional work for
		// text-only popups.
		SetPopupType(PopupType.TextOnly, isArrowButton);
		SetTitle(title);
		SetButtons(button1, button2);
		// SetMessage must run before SetVisible(true), since it sets boxSize and the height that
		// the shown box uses.
		SetMessage(message);
		SetVisible(true);
		SetFish(ft);
	}//end of public void
	
	public void ShowPopup(string title, PopupType advancedPopupType)
	{
		ShowPopup(title, advancedPopupType, string.Empty, string.Empty);
	}//end of public void
	
	public void ShowPopup(string title, PopupType advancedPopupType, string button)
	{
		ShowPopup(title, advancedPopupType, button, string.Empty);
	}//end of public void
	
	public void ShowPopup(string title, PopupType advancedPopupType, string button1, string button2)
	{
		ShowPopup(title, advancedPopupType, button1, button2, FishType.NormalFish);
	}
	
	public void ShowPopup(string title, PopupType advancedPopupType, string button1, string button2, FishType fish)
	{
		ShowPopup(title, advancedPopupType, button1, button2, fish, false);	
	}
	
	public void ShowPopup(string title, PopupType advancedPopupType, string button1, string button2, FishType fish, bool isArrowButton)
	{
		if(isPopupVisible())
		{
			// Hiding first parks the previous advanced prefab and clears old PopupText lines
			// before the new prefab is attached.
			SetVisible(false);
		}//end of if
		
		SetTitle(title);
		SetPopupType(advancedPopupType, isArrowButton);
		SetButtons(button1, button2);
		
		// The enum value is used as an index into popups, so the array order must match PopupType.
		advancedPopupIndex = (int)advancedPopupType;
		popups[advancedPopupIndex].transform.parent = this.gameObject.transform;
		popups[advancedPopupIndex].transform.localPosition = new Vector3(0,0,0);
		// Integer division: 20 / 4 * 3 is 15, so a prefab with z scale 10 gives a boxSize of 25.
		boxSize = defaultSize / 4 * 3+ popups[advancedPopupIndex].transform.localScale.z;
		
		// Each help popup bounces its own arrow, found by name; if that object is missing, Find
		// returns null and this line throws.
		if(advancedPopupType == PopupType.ExtendHelpPopup) //if this is an extended popup, need to make it bounce.
		{
			GameObject.Find("Beam_Arrow").animation.Play("BeamArrowBounce");
		}
		else if(advancedPopupType == PopupType.FreezeHelpPopup) //if this is an extended popup, need to make it bounce.
		{
			GameObject.Find("Freeze_Arrow").animation.Play("FreezeArrowBounce");
		}
		else if(advancedPopupType == PopupType.BombHelpPopup) //if this is an extended popup, need to make it bounce.
		{
			GameObject.Find("Bomb_Arrow").animation.Play("BombArrowBounce");
		}
		else if(advancedPopupType == PopupType.BarrierHelpPopup) //if this is an extended popup, need to make it bounce.
		{
			GameObject.Find("Barrier_Arrow").animation.Play("BarrierArrowBounce");
		}
		
		SetHeight();
		SetVisible(true);
		SetFish(fish);
		
	}//end of public ShowPopup.
	
	public void SetFish(FishType fi)
	{

		switch (fi)
		{
		case FishType.NoFish:
			Main.Instance.SetActive(fish, false);
			break;
		case FishType.HappyFish:
		case FishType.NormalFish:
			Main.Instance.SetActive(fish, true);
			fish.animation.Play("FishBob");
			break;
		case FishType.SadFish:
			Main.Instance.SetActive(fish, true);
			fish.animation.Play("FishBob");
			break;
		}

		// The eyes are reset on every call: the sad eyes show only for SadFish, and the happy
		// overlay only for HappyFish.
		GameObject FishSad = GameObject.Find ("FishSadEyes");
		GameObject FishHappy = GameObject.Find ("FishHappy");
		if (FishSad != null && FishHappy != null)
		{
			FishSad.renderer.enabled = false;
			FishHappy.renderer.enabled = false;
		}
		if(FishSad != null && fi == FishType.SadFish)
		{
			FishSad.renderer.enabled = true;
		}
		if(FishHappy != null && fi == FishType.HappyFish)
		{
			FishHappy.renderer.enabled = true;
		}

	}//end of set fish.
	
	/// <summary>
	/// Sets blockTap for 1.05 seconds after each show, so taps during the bounce animation can be
	/// ignored by whoever reads it.
	/// </summary>
	IEnumerator BlockTap()
	{
		this.blockTap = true;
		yield return new WaitForSeconds(1.05f);
		
		this.blockTap = false;
	}//end of etnumerator.
			
	IEnumerator HidePopup()
	{
		yield return new WaitForSeconds(0.1f);
	}//end of ehm.
	
	public void SetPopupType(PopupType t, bool isArrowButton)
	{
		this.popupType = t;
		
		if(isArrowButton)
		{
			CloseButton.renderer.material = Main.Instance.GameItemAtlasMaterial;			
			CloseButton.GetComponent<MeshFilter>().mesh = Main.Instance.GameItemMeshArray[43];//mesh for the back button.
		}
		else
		{
			CloseButton.renderer.material = Main.Instance.PopupAtlasMaterial;
			CloseButton.GetComponent<MeshFilter>().mesh = Main.Instance.PopupMeshes[10];//mesh for the close button.
		}
	}//end of void
	
	public void SetVisible(bool vi)
	{
		//show it.
		if(vi)
		{
			//center it.
			this.transform.position = new Vector3(0f,2f,-6.25f);
			this.animation.Play("PopupBounce");
			StartCoroutine(BlockTap());
			
			// The index check guards a PopupType value that has no prefab slot.
			if(popupType != PopupType.TextOnly && advancedPopupIndex < popups.Length) //if it's not textonly, require re-init.
			{
				PopupAdditional additional = popups[advancedPopupIndex].GetComponent<PopupAdditional>();
				if(additional != null)
				{
					additional.StartAll();
				}//end of if.
			}//end of if

			Main.Instance.HideLoader();
			
		}//end of vi
		else //hide
		{
			
			if(popupType != PopupType.TextOnly) //if it's not textonly, require re-init.
			{
				PopupAdditional additional = popups[advancedPopupIndex].GetComponent<PopupAdditional>();
				if(additional != null)
				{
					additional.StopAll();
				}//end of if.
			}//end of if
			
			// The type is reset only after StopAll, because the check above needs the old type.
			popupType = PopupType.None;
			this.transform.position = new Vector3(250f,2f,0);
			fish.animation.Stop();
			
			// This removes every object tagged PopupText in the scene, not only the lines of this
			// popup.
			GameObject[] times = GameObject.FindGameObjectsWithTag("PopupText");
			foreach(GameObject time in times)
			{
				GameObject.Destroy(time);
			}//end of each time.
			
			if(advancedPopupIndex < popups.Length && popups[advancedPopupIndex] != null)
			{
				popups[advancedPopupIndex].transform.localPosition = new Vector3(500f,0,-2.25f);
				// Parks the prefab far off-screen under PopupAdvancedGroup so it is not moved
				// along with this popup.
				popups[advancedPopupIndex].transform.parent = GameObject.Find ("PopupAdvancedGroup").transform;
			}//end of if
		}//end of else
		
		Main.Instance.SetFadePanel(vi, Main.FadeHeight.Low);
	}//end of public void

	public void SetButtons(string button1, string button2)
	{
		
		// Both strings must be non-null here, or Equals throws before the null check below is
		// reached.
		if(button1.Equals(string.Empty) && button2.Equals(string.Empty))
		{
			LeftButton.ShowButton(false);
			RightButton.ShowButton(false);
			MiddleButton.ShowButton(false);
		}
		else if( button2 == null || button2.Equals(string.Empty))
		{
			LeftButton.ShowButton(false);
			RightButton.ShowButton(false);
			MiddleButton.ShowButton(true);
			MiddleButton.SetButton(button1);
		}
		else
		{
			LeftButton.ShowButton(true);
			LeftButton.SetButton(button1);
			RightButton.ShowButton(true);
			RightButton.SetButton(button2);
			MiddleButton.ShowButton(false);
		}//end of else
		
		
		
		
	}//end of public void

	public void SetTitle(string title)
	{
		this.popupTitle.GetComponent<TextMesh>().text = title;
	}//end of public void

	public void SetMessage(string message)
	{
		// Splits the message into lines: a break happens at a space, comma, full stop or '|' once
		// the measured width passes 25, and '|' always forces a break.
		char[] chars = message.ToCharArray();
		
		PopupContents = new List<string>();
		
		foreach(char ch in chars)
		{
			// The '|' is drawn as a space so the forced break leaves no visible mark.
			measureText.GetComponent<TextMesh>().text += "" + (ch.Equals('|') ? ' ' : ch);
			
			if(isLineBreak(ch))
			{
				if(measureText.renderer.bounds.size.x > 25) //if 25 is reachedl, then break it making the new line empty
				{
					PopupContents.Add(measureText.GetComponent<TextMesh>().text);
					measureText.GetComponent<TextMesh>().text = string.Empty;
				}//end of if
				else if(ch.Equals('|')) //check if it the | was reached, if it is, then break.
				{
					PopupContents.Add(measureText.GetComponent<TextMesh>().text);
					measureText.GetComponent<TextMesh>().text = string.Empty;
				}//end of elesif
			}//end of if
		}//end of foreach
		
		//add the remaining text
		PopupContents.Add(measureText.GetComponent<TextMesh>().text);
		measureText.GetComponent<TextMesh>().text = string.Empty;
		
		// Up to four lines fit the default height of 20; from five lines on, each line adds 3, so
		// 6 lines give 38, capped at 60.
		if(PopupContents.Count < 5)
		{
			boxSize = defaultSize;
		}//end of if
		else
		{
			boxSize = defaultSize + ( PopupContents.Count * lineGap );
		}//end of els
		
		if(boxSize > maxSize)
		{
			boxSize = maxSize;
		}//end of ifffffff
		
		SetHeight();
		
		float z = 4.4f;
		foreach(string text in PopupContents)
		{
			// Each line keeps the prefab's x and y and goes 3 lower in z than the one before,
			// from 4.4.
			GameObject gTemp = (GameObject)Object.Instantiate(textPrefab);
			gTemp.transform.parent = this.gameObject.transform;
			gTemp.transform.localPosition = new Vector3(textPrefab.transform.localPosition.x, textPrefab.transform.localPosition.y, z);
			gTemp.GetComponent<TextMesh>().text = text;
			z -= lineGap;
		}//end of foreach text

		
	}//end of public setMessage
	
	public void SetHeight()
	{
		if(!usePredefinedPopup)
		{
			// Title and buttons move apart by ratio times the growth: a boxSize of 40 shifts each
			// by 0.475 × 20 = 9.5.
			popupButtons.transform.position = new Vector3(popupTitle.transform.position.x, popupTitle.transform.position.y, -(ratio * (boxSize - defaultSize)));
			popupTitle.transform.position = new Vector3(popupTitle.transform.position.x, popupTitle.transform.position.y, ratio * (boxSize - defaultSize));
			popupBackground.transform.localScale = new Vector3(popupBackground.transform.localScale.x, popupBackground.transform.localScale.y, boxSize);
		}
		else
		{
			// Predefined popups skip the layout and only report the maximum size.
			boxSize = maxSize;
		}//end of if
	}//end of public void.
		
	private bool isLineBreak(char ch)
	{
		foreach(char spChar in linebreaks)
		{
			if(ch.Equals(spChar))
			{
				return true;
			}//end of if
		}//end of foreach
		return false;
	}//end of private bool.
	
}//end of popup script class.
