/*
 * Wraps an HTTP call in an object that callers poll. Each Network constructor goes through Go,
 * which clears the result fields and starts the DoWWW coroutine on the NetworkComm singleton. The
 * caller then waits for isDone and reads text and error. A request whose verb is exactly "post"
 * goes through Unity's WWW with a form body and a header table; any other verb goes through
 * HTTP.Request with headers only. HTTPParam is the name/value pair used for both form fields and
 * headers, and API holds server paths plus the user's details, which Init restores from
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


	
public class Network {
	/// <summary>
	/// Response body, which stays empty until a request finishes and is cleared again when the wait
	/// times out.
	/// </summary>
	public string text; 
	public bool isDone;
	/// <summary>
	/// An empty string means no failure; both polling loops stop as soon as this becomes non-empty,
	/// which is how a timeout ends the wait.
	/// </summary>
	public string error = string.Empty;
			
	/// <summary>
	/// Time.time when DoWWW started, the base for both timeout checks.
	/// </summary>
	public float timeStart;
	public string networkUrl;
	List<string[]> post;
	
	/// <summary>
	/// The request starts inside the constructor, so the caller can begin polling isDone right
	/// after construction.
	/// </summary>
	public Network(string url) {
		Go(url, "get", null, null);
	}
	
	public Network(string url, List<HTTPParam> headers) {
		Go(url, "get", null, headers);
	}
	
	public Network(string url, string request, List<HTTPParam> headers) {
		Go(url, request, null, headers);
	}
	
	/// <summary>
	/// The form-encoded body is only sent on the "post" path; other verbs drop it.
	/// </summary>
	public Network(string url, string request, List<HTTPParam> postdata, List<HTTPParam> headers) {
		Go(url, request, ConvertHTTPToByteArray(postdata), headers);
	}
	
	/// <summary>
	/// Sends the whole json string as the value of one form field named by field, so field "data"
	/// gives a body of the form data=&lt;url-encoded json&gt;.
	/// </summary>
	public Network(string url, string request, string json, List<HTTPParam> headers, string field) {
		
		List<HTTPParam> postData = new List<HTTPParam>();
		postData.Add(new HTTPParam(field, json));
		Go(url, request, ConvertHTTPToByteArray(postData), headers);
		
	}
	
	/// <summary>
	/// This class is not a MonoBehaviour, so the coroutine must be hosted by NetworkComm.Instance.
	/// </summary>
	void Go(string url, string request, byte[] postData, List<HTTPParam> headers) {
		isDone = false;
		text = string.Empty;
		error = string.Empty;
		
		NetworkComm.Instance.StartCoroutine(DoWWW( url, request, postData, headers ));
	}
	
	/// <summary>
	/// A null list still returns the data of an empty WWWForm rather than null.
	/// </summary>
	byte[] ConvertHTTPToByteArray(List<HTTPParam> postData) {
		WWWForm wwwf = new WWWForm();
		
		if (postData != null) {
			foreach (HTTPParam hp in postData) {
				wwwf.AddField(hp.header, hp.value);
			}
		}
		
		return wwwf.data;
	}
	
	IEnumerator DoWWW(string url, string request, byte[] postdata, List<HTTPParam> headers) {
		
		
		timeStart = Time.time;

		
		// The match is case-sensitive, so "POST" or "Post" goes to the HTTP.Request branch.
		if (request.Equals("post")) {
			
			
			Hashtable headerTable = new Hashtable();
			if (headers != null) {
				foreach (HTTPParam h in headers) {
					// Hashtable.Add throws on a repeated key, so each header name may appear only
					// once.
					headerTable.Add(h.header, h.value);
					
				}
			}
			
			WWW w = new WWW(url, postdata, headerTable);
		
			
				
			// Checks once per frame until the download finishes or error is set.
			while (!w.isDone && error == string.Empty)  {
			
				yield return 0;
				
				// POST waits 60 seconds: a request started at Time.time 5 sets "timeout" on the
				// first frame after 65.
				if (Time.time > ( timeStart + 60 ))  {
					error = "timeout";
				}
			}
			
			if (w.isDone) {
				text = w.text;
				// When WWW reports no error, error keeps its current value, which is empty or
				// "timeout".
				error = w.error ?? error;
			} else {
				text = string.Empty;
			}
			
			isDone = true;
			
			
			
		} else {
		
			// The verb string is passed through unchanged, so any verb other than "post" is sent
			// as given.
			HTTP.Request r = new HTTP.Request(request, url);
			
			if (headers != null) {
				foreach (HTTPParam header in headers) {
					r.AddHeader(header.header, header.value);	
				}
			}
	
			
			r.Send();
			
			while (!r.isDone && error == string.Empty ) {
				yield return 0;
				// Requests on this path give up after 20 seconds instead of 60.
				if (Time.time > (timeStart + 20)) {
					error = "timeout";
				}
			}
			
			// Only the response text is copied here; error changes only if the timeout set it.
			if (r.isDone) {
				text = r.response.Text;
			} else {
				text = string.Empty;
			}
			
			isDone = true;
		}
			
			
		}
	
	
	
	// callback functions for android
	
	static AndroidJavaClass ajc;
	
	/// <summary>
	/// Stores an incoming message as the response and marks the request complete without touching
	/// error.
	/// </summary>
	void AndroidNetworkCallback(string message) {
		text = message;
		isDone = true;
	}

	/* END Android */
	
	

	

}

/// <summary>
/// The header field is used as a form field name when building a body and as a header name when
/// sending headers.
/// </summary>
public class HTTPParam {
	
	
	public string header;
	public string value;
	
	public HTTPParam(string h, string v) {
		header = h;
		value = v;
	}


}


/// <summary>
/// Holds base server addresses, relative endpoint paths and the cached identity of the current
/// user.
/// </summary>
public class API {
	
	
	public bool useLiveServer;
	public string USER_TOKEN = string.Empty;
	public Material THUMBNAIL_ME;
	public bool showAlerts;
	
	//ACCOUNTS
	public string LIVE_FENREVIA = "https://amazon.fenrevia.com";
	public string STAGE_FENREVIA = "https://staging.fenrevia.com";
	public string LIVE_ACCTS = "https://accounts.fenrevia.com";
	public string STAGE_ACCTS = "https://accounts.fenrevia.com";
	/* HTTP POST requests for user registration */
	public string URL_ACCTS_USERS = "/api/users/";
	
	/* HTTP POST requests for user login */
	public string URL_ACCTS_LOGIN = "/api/users/login/";
	
	/* HTTP GET requests for friends list */
	public string URL_ACCTS_FRIENDS = "/api/users/current/friends/";
	public string URL_ACCTS_INVITEFRIENDS = "/api/users/current/friends/facebook";
	
	// HTTP POST requests for password reset
	public string URL_ACCTS_PASSWD = "/api/users/password_recover/";
	
	// HTTP GET requests for current user
	public string URL_ACCTS_USERCURRENT = "/api/users/current/";
	
	// HTTP POST request to register push tokens
	public string URL_ACCTS_PUSH = "/api/users/current/push_tokens/";
	
	// HTTP POST request to link Fenrevia to facebook
	public string URL_ACCTS_FACEBOOKLINK = "/api/users/current/facebook_link/";
	
	// HTTP POST request to submit a wall post
	public string URL_ACCTS_WALLPOST = "/api/users/current/wall_post/";
	
	// HTTP POST request for playing games for tournaments
	public string URL_ACCTS_TOURNAMENT = "/api/tournament/";
	
	//GEN8
	public string URL_GAMES_RESIGN = "/galvalor_games/api/games/resign/";
	public string URL_GAMES_NUDGE = "/galvalor_games/api/games/nudge/";
	public string URL_GAMES_DELETE = "/galvalor_games/api/games/hide/";
	public string URL_GAMES_SUMMARY = "/galvalor_games/api/games/summary/";
	
	/* HTTP GET request for all games */
	public string URL_GAMES = "/galvalor_games/api/games/";
	
	/* HTTP GET request for a single game */
	public string URL_GAMESTATE = "/galvalor_games/api/games/state/";
	
	//UUID
	public string GENERIC_GAME_UUID = "YOUR_GENERIC_GAME_UUID";
	public string SWAPS_UUID = "YOUR_SWAPS_GAME_UUID";
	
	//INVITE
	public string URL_INVITE = "/galvalor_games/api/games/invite/";
	
	//CHAT
	public string URL_CHAT = "/galvalor_chat/api/";
	public string URL_CHATLASTID = "/galvalor_chat/api/last_id/";
	public string URL_CHATLASTREAD = "/galvalor_chat/api/last_message_read/";
	
	
	//Store
	public string URL_PRODUCTS = "/galvalor_iap/api-1.7/products/";
	public string URL_POWERUPPURCHASE = "/galvalor_iap/api-1.7/powerups/";
	public string URL_POWERUPCURRENT = "/galvalor_iap/api-1.7/powerups/current/";
	public string URL_PURCHASES = "/galvalor_iap/api-1.7/purchases/";
	
	//Stats
	public string URL_STATS = "/galvalor_games/api/stats/";
	public string URL_LASTPLAYED = "/galvalor_games/api/stats/last_played/";
	
	// USER C ACH
	public string URL_USERACHIEVEMENTS = "/galvalor_games/api/achievements/user/";
	
	
	double timeout = 60;
	
	string pushtoken;
	
	public bool isGettingGames;
	
	public string UUID_ME = string.Empty;

	public string USERNAME_ME = string.Empty;
	public string EMAIL_USERNAME_ME = string.Empty, EMAIL_ME = string.Empty;
	public string THUMBNAIL_URL_ME = string.Empty;
	public string FACEBOOK_NAME_ME = string.Empty;
	
	public bool hasLinkedFacebook = false;
	public bool isFacebookUser = false;
	
	public Hashtable gameMessages;
	
	/// <summary>
	/// Forces the live server and reloads the saved session; a missing key reads as an empty
	/// string, so on a fresh install every identity field is empty.
	/// </summary>
	public void Init() {
		
		useLiveServer = true;
		
		USER_TOKEN = PlayerPrefs.GetString("QB_UT", string.Empty);
		UUID_ME = PlayerPrefs.GetString("QB_UID", string.Empty);
		USERNAME_ME = PlayerPrefs.GetString("QB_ME", string.Empty);
		EMAIL_ME = PlayerPrefs.GetString("QB_EMAIL", string.Empty);
		EMAIL_USERNAME_ME = PlayerPrefs.GetString("QB_EMAIL_ME", string.Empty);
		FACEBOOK_NAME_ME = PlayerPrefs.GetString("QB_FACEBOOK_NAME_ME", string.Empty);
		THUMBNAIL_URL_ME =  PlayerPrefs.GetString("QB_THUMB_URL", string.Empty);
		
		// Stored as a string, so any value containing "true" counts as linked, and a missing key
		// gives false.
		hasLinkedFacebook = PlayerPrefs.GetString("QB_FACEBOOK", "false").Contains("true");
		
	
		try {
			
		} catch (System.SystemException) {
			THUMBNAIL_ME = null;
		}
			
		
		if (USER_TOKEN.Length == 0 || UUID_ME.Length == 0) {
			return;
		}
		
	}
	
	
}
