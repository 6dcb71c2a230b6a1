using UnityEngine;



/// <summary>
/// Life feed overlay, shown when there are no messages or the user is not logged in.
/// </summary>
public class Overlay_LifeFeed : MonoBehaviour
{
	public MaterialTexture MT_Main;
	public TextMesh TM_Body;
	public GameObject BTN_Login;
	public GameObject BTN_RequestLives;
	
	
	
	/// <summary>
	/// Each type hides the other type's button and never turns its own back on, so one instance
	/// should be set up once.
	/// </summary>
	public void Setup(LifeFeedType type)
	{
		switch(type)
		{
			case LifeFeedType.Login:
				BTN_RequestLives.SetActive(false);
				MT_Main.ApplyMaterialChanges("banner_facebook_share");
				TM_Body.text = Helper.BreakForTextMesh("You must login to share lives with your friends", 18);
				break;
			case LifeFeedType.NoMessages:
				BTN_Login.SetActive(false);
				MT_Main.ApplyMaterialChanges("banner_no_messages");
				TM_Body.text = Helper.BreakForTextMesh("Ask your friends for more lives", 18);
				break;
		}
	}

}
