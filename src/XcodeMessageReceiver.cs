/*
 * Keeps a single instance alive across scenes. That instance passes each URL message string to
 * urlMessageReceivedEvent listeners and keeps the latest one for LaunchURLMessage.
 */
using UnityEngine;

public class XcodeMessageReceiver : MonoBehaviour
{
    void Awake()
    {
        // A second copy destroys its whole GameObject, so only the first instance survives.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
		else if (instance == null)
		{
			instance = this.GetComponent<XcodeMessageReceiver>();
		}

		DontDestroyOnLoad(this);
    }
     
    /// <summary>
    /// Empty until the first message arrives.
    /// </summary>
    string launchURLMessage = string.Empty;
    #region Private Methods
    private XcodeMessageReceiver()
    {

    }

	private static XcodeMessageReceiver instance = null;
	
    private void URLMessage(string msg)
    {
        // Listeners run before the message is stored. A listener that reads LaunchURLMessage
        // during the event still sees the previous message.
        if (urlMessageReceivedEvent != null)
            urlMessageReceivedEvent(msg);

        launchURLMessage = msg;
    }

    public string LaunchURLMessage
    {
        get { return launchURLMessage; }
    }
    #endregion

	#region Public Callback Handlers
	public static event System.Action<string> urlMessageReceivedEvent;
	#endregion

	#region Properties
	/// <summary>
	/// Created on demand on a new GameObject. AddComponent runs Awake, which registers that
	/// component.
	/// </summary>
	public static XcodeMessageReceiver Instance
    {
        get 
		{
			if (instance == null)
			{
				GameObject gameObj = new GameObject("XcodeMessageReceiver");
				instance = gameObj.AddComponent<XcodeMessageReceiver>();
			}

			return instance;
        }
    }
    #endregion
}
