// Stand-in for the Facebook Unity SDK (not its code): a plain sign-in service. Who signs in is
// chosen by the host or a test (SignInAs); dialogs answer with the results the game parses, and
// every call is recorded. The graph.facebook.com requests the game makes itself go through WWW to
// the local server stand-in.
using System.Collections.Generic;
using MiniJSON;

public delegate void FacebookDelegate(FBResult result);
public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);

namespace Facebook
{
	public enum HttpMethod { GET }
}

public class FBResult
{
	public FBResult(string text)
	{
		Text = text;
	}

	public string Text { get; private set; }
}

public static class FB
{
	static string chosenUser;
	static string chosenToken;
	static string grantedScope = string.Empty;
	static int nextRequestId = 1;

	/// <summary>Friends the player picks in a request dialog opened without recipients.</summary>
	public static List<string> dialogFriends = new List<string>();
	/// <summary>Every call made, e.g. "Login email", "Feed link", "AppRequest message".</summary>
	public static readonly List<string> calls = new List<string>();

	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get; private set; }
	public static string AccessToken { get; private set; }
	public static string UserId { get; private set; }

	/// <summary>Chooses the account that a later Login signs in; null makes Login fail.</summary>
	public static void SignInAs(string userId, string accessToken)
	{
		chosenUser = userId;
		chosenToken = accessToken;
	}

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		calls.Add("Init");
		StandInRunner.Later(() => { IsInitialized = true; onInitComplete(); });
	}

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		calls.Add("Login " + scope);
		StandInRunner.Later(() =>
		{
			Dictionary<string, object> answer = new Dictionary<string, object>();
			if (IsInitialized && !string.IsNullOrEmpty(chosenUser))
			{
				IsLoggedIn = true;
				UserId = chosenUser;
				AccessToken = chosenToken;
				grantedScope = scope ?? string.Empty;
				answer.Add("is_logged_in", true);
				answer.Add("user_id", UserId);
				answer.Add("access_token", AccessToken);
			}
			else
			{
				answer.Add("is_logged_in", false);
				answer.Add("error", "Login cancelled by the player");
			}
			if (callback != null) { callback(new FBResult(Json.Serialize(answer))); }
		});
	}

	public static void Logout()
	{
		calls.Add("Logout");
		IsLoggedIn = false;
		UserId = null;
		AccessToken = null;
	}

	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		calls.Add("API " + method + " " + query);
		string text;
		if (!IsLoggedIn)
		{
			text = "{\"error\":{\"message\":\"An active access token must be used\"}}";
		}
		else if (query.EndsWith("/permissions"))
		{
			List<object> data = new List<object>();
			foreach (string permission in grantedScope.Split(','))
			{
				Dictionary<string, object> entry = new Dictionary<string, object>();
				entry.Add("permission", permission.Trim());
				entry.Add("status", "granted");
				data.Add(entry);
			}
			Dictionary<string, object> answer = new Dictionary<string, object>();
			answer.Add("data", data);
			text = Json.Serialize(answer);
		}
		else
		{
			text = "{\"error\":{\"message\":\"Unsupported request: " + query + "\"}}";
		}
		Answer(callback, text);
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
	{
		calls.Add("Feed " + link + " " + linkCaption + " " + linkDescription);
		string text = IsLoggedIn ? "{\"id\":\"" + UserId + "_" + (nextRequestId++) + "\"}" : "{\"error\":\"not logged in\"}";
		Answer(callback, text);
	}

	/// <summary>The dialog's or request's answer arrives on a later frame.</summary>
	static void Answer(FacebookDelegate callback, string text)
	{
		if (callback != null) { StandInRunner.Later(() => callback(new FBResult(text))); }
	}

	/// <summary>A request dialog: answers {"request": id, "to": [...]} with the given recipients,
	/// or with dialogFriends when none were given; "cancelled" when nobody is chosen.</summary>
	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		calls.Add("AppRequest " + message);
		List<object> recipients = new List<object>(to ?? dialogFriends.ToArray());
		string text;
		if (!IsLoggedIn)
		{
			text = "{\"error\":\"not logged in\"}";
		}
		else if (recipients.Count == 0)
		{
			text = "{\"cancelled\":true}";
		}
		else
		{
			Dictionary<string, object> answer = new Dictionary<string, object>();
			answer.Add("request", (nextRequestId++).ToString());
			answer.Add("to", recipients);
			text = Json.Serialize(answer);
		}
		Answer(callback, text);
	}
}
