using System;

/// <summary>
/// Which remote notification kinds the push service may show.
/// </summary>
public enum NotificationMask {
	None,
	All
}

/// <summary>
/// Wraps the native side of the phone: the loading spinner, web pages, the mail and SMS composers,
/// local reminder notifications and the push registration whose token goes to the game server.
/// </summary>
public class ETCManager {
	public static readonly ETCManager Instance = new ETCManager();

	public void ShowLoader(bool show) {
		NativeDevice.ShowLoader(show);
	}
	
	/// <summary>
	/// Sends the device's push token to the game server once the push service has given one.
	/// </summary>
	public void PostPush() {
		if (!string.IsNullOrEmpty(NativeDevice.pushToken)) {
			NetworkComm.Instance.PostPushToken("pushtoken", NativeDevice.pushToken);
		}
	}
	
	public void ShowWebPage(string url) {
		NativeDevice.OpenWebPage(url);
	}
	
	public bool IsEmailAvailable() {
		return NativeDevice.canSendMail;
	}
	
	public bool IsSMSAvailable() {
		return NativeDevice.canSendSms;
	}
	
	public void ShowEmailComposer(string to, string subject, string body, bool isHTML) {
		NativeDevice.ComposeMail(to, subject, body, isHTML);
	}
	
	public void ShowSMSComposer(string body) {
		NativeDevice.ComposeSms(body);
	}
	
	public void SetLocalNotification(string text, string sound, DateTime fireTime) {
		NativeDevice.ScheduleNotification(text, sound, fireTime);
	}
	
	public void CancelAllLocalNotifications() {
		NativeDevice.CancelNotifications();
	}
	
	public void SetUrbanAirshipNotificationTypes(NotificationMask mask) {
		NativeDevice.RegisterForPush(mask != NotificationMask.None);
	}
}
