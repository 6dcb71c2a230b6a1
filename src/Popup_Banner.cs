/*
 * Banner content shown inside the shared popup frame. Set clears every label, turns on either the
 * Facebook or the normal button group, swaps the banner material and fills the text for the chosen
 * BannerType. It then sends the chosen title to the frame at once, since Push has already shown
 * this popup and run Initialise before the caller gets the object back. Initialise copies the
 * stored title into title, so a later re-show keeps it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_Banner : FFPopup
{
	public MaterialTexture MT_Main;
	
	public GameObject GO_Norm;
	public GameObject GO_FB;
	public List<TextMesh> LST_L_Norm;
	public List<TextMesh> LST_L_FB;
	
	public TextMesh L_Main;
	public TextMesh L_Sub;
	public TextMesh L_Coin;
	/// <summary>
	/// Kept between calls, so Initialise on a later Show uses the title from the last Set.
	/// </summary>
	private string overrideTitle;
	
	private BannerType bannerType;
	public BannerType Type { get { return bannerType; } }
	
	/// <summary>
	/// Only Power_Offer reads these: index 0 is the power-up type and index 1 the extra count, so
	/// that type needs a list with at least two items.
	/// </summary>
	private List<object> objects;
	public List<object> Objects { get { return objects; } }
	
	/// <summary>
	/// An empty or null override leaves title unchanged; with size 48 and a Center anchor, the
	/// frame edges sit at +24 and -24.
	/// </summary>
	public override void Initialise ()
	{
		//checking if theres an override title, useful for events where title isnt generic.
		if(!string.IsNullOrEmpty(overrideTitle))
		{
			title = overrideTitle;
		}
		
		showDismiss = true;
		anchor = Anchor.Center;
		size = 48;
	}
	
	public void Set(BannerType bannerType, List<object> objects = null)
	{
		// save parameters
		this.bannerType = bannerType;
		this.objects = objects;
		
		// Every label is cleared first, so switching banner type leaves no text from the previous
		// one.
		L_Main.text = string.Empty;
		L_Sub.text = string.Empty;
		L_Coin.text = string.Empty;
		foreach(TextMesh l in LST_L_Norm)
		{
			l.text = string.Empty;
		}
		foreach(TextMesh l in LST_L_FB)
		{
			l.text = string.Empty;
		}
		
		// find banner type
		switch(bannerType)
		{
		case BannerType.Facebook_Like:
			GO_Norm.SetActive(false);
			GO_FB.SetActive(true);
			overrideTitle = "Like us on Facebook";
			MT_Main.ApplyMaterialChanges("banner_facebook_like");
			L_Main.text = "Receive exclusive offers\nand sales on Lives and\nGoldfish Coins";
			foreach(TextMesh l in LST_L_FB)
			{
				l.text = "Like";
			}
			break;
		case BannerType.Facebook_Login:
			GO_Norm.SetActive(false);
			GO_FB.SetActive(true);
			overrideTitle = "Did You Know?";
			MT_Main.ApplyMaterialChanges("banner_facebook_login");
			L_Main.text = "Log into Facebook to join\nyour friends in weekly\ntournaments, gift lives\nand lots more!";
			foreach(TextMesh l in LST_L_FB)
			{
				l.text = "Login";
			}
			break;
		case BannerType.Facebook_Share:
			GO_Norm.SetActive(false);
			GO_FB.SetActive(true);
			overrideTitle = "Share on Facebook";
			MT_Main.ApplyMaterialChanges("banner_facebook_share");
			L_Main.text = Helper.BreakForTextMesh(Copy.Text("Tell your friends about your new hi-score!"),26);
			foreach(TextMesh l in LST_L_FB)
			{
				l.text = "Share";
			}
			break;
		// coin offer
		case BannerType.Coin_Offer:
			GO_FB.SetActive(false);
			GO_Norm.SetActive(true);
			overrideTitle = "Exclusive Offer";
			MT_Main.ApplyMaterialChanges("banner_coin_offer");
			foreach(TextMesh l in LST_L_Norm)
			{
				l.text = "Get Offer";
			}
			// The amounts are fixed, giving "Buy 1000 Goldfish Coins" and "and get 500 FREE!" on
			// two lines.
			L_Main.text = string.Format("Buy {0} Goldfish Coins\nand get {1} FREE!", 1000, 500);
			L_Sub.text = "This is an offer that may\nnot be offered again";
			break;
		case BannerType.Power_Offer:
			GO_FB.SetActive(false);
			GO_Norm.SetActive(true);
			overrideTitle = "Exclusive Offer";
			MT_Main.ApplyMaterialChanges("banner_power_offer");
			foreach(TextMesh l in LST_L_Norm)
			{
				l.text = "Get Offer";
			}
			// Objects {2, 3} give the PowerupType named by value 2 and "get 3 extra FREE"; the
			// (int) cast needs a boxed int, while Convert.ToInt32 accepts any convertible number.
			L_Main.text = string.Format("Buy the {0} Boost\nand get {1} extra FREE!", (PowerupType)(int)objects[0], System.Convert.ToInt32(objects[1]));
			L_Sub.text = "This is an offer that may\nnot be offered again";
			break;
		// This type sets no main or sub text, so those labels stay empty; a type not matched by
		// any case keeps the previous groups and overrideTitle.
		case BannerType.Power_None:
			GO_FB.SetActive(false);
			GO_Norm.SetActive(true);
			overrideTitle = "No Boosts Selected";
			MT_Main.ApplyMaterialChanges("banner_power_missing");
			foreach(TextMesh l in LST_L_Norm)
			{
				l.text = "Get Boosts";
			}
			break;
		}
		
		PopupManager.Instance.OverrideTitle(overrideTitle);
	}
}
