using UnityEngine;

public class Popup_Rate : FFPopup
{

	public override void Initialise ()
	{
		title = "Having Fun?";
		showDismiss = true;
		anchor = Anchor.Center;
		size = 48;
	}

	public void Rate()
	{
		string link = string.Empty;
		#if UNITY_IOS
		link = "";
		#elif UNITY_ANDROID
		link = "https://play.google.com/store/apps/details?id=com.galvalor.bubblefree";
		#endif
		if ( string.IsNullOrEmpty(link) == false )
			ETCManager.Instance.ShowWebPage(link);
		PopupManager.Instance.Pop();
	}

}
