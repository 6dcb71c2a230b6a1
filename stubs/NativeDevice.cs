// Stand-in for the phone's native side that ETCManager wraps (not a device plugin's code): the
// loader, web views, mail and SMS composers, local notifications and push registration. It keeps
// what it was asked so that the host or a test can read it.
using System;
using System.Collections.Generic;

public static class NativeDevice
{
	public struct Notification
	{
		public string text;
		public DateTime fireTime;
	}

	public static bool canSendMail = true;
	public static bool canSendSms = true;
	public static readonly List<string> openedPages = new List<string>();
	public static readonly List<string> composed = new List<string>();
	public static readonly List<Notification> scheduled = new List<Notification>();
	/// <summary>The token the push service gives once notifications are allowed; null while not.</summary>
	public static string pushToken;

	/// <summary>The spinner is drawn by the phone; nothing here shows.</summary>
	public static void ShowLoader(bool show) { }

	public static void OpenWebPage(string url) { openedPages.Add(url); }

	public static void ComposeMail(string to, string subject, string body, bool isHtml) { composed.Add("mail " + to + " | " + subject + " | " + body); }

	public static void ComposeSms(string body) { composed.Add("sms " + body); }

	public static void ScheduleNotification(string text, string sound, DateTime fireTime)
	{
		scheduled.Add(new Notification { text = text, fireTime = fireTime });
	}

	public static void CancelNotifications() { scheduled.Clear(); }

	public static void RegisterForPush(bool allowed)
	{
		if (!allowed) { pushToken = null; }
		else if (pushToken == null) { pushToken = Guid.NewGuid().ToString("N"); }
	}
}
