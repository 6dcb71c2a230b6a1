/*
 * Sends the game's HTTP requests to one backend host and reports each result through two static
 * events keyed by a caller-chosen id. Each public Get or Post method builds a URL with MakeUrl,
 * sometimes serialising a parameter dictionary to JSON, then hands it to GET or POST. Those run a
 * blocking connectivity check, attach timestamped hash auth headers and start the DoRequest
 * coroutine. DoRequest waits for the Network object to finish and routes the outcome into
 * RequestSuccessful or RequestFailed, which raise the matching event. Callers reach the class
 * through the Instance singleton, which persists across scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using MiniJSON;
using System.Net;
using System.Text;

public class NetworkComm : MonoBehaviour
{
    private NetworkComm() {}
    private static NetworkComm instance = null;

    /// <summary>
    /// Raised with the caller's id and the raw response JSON once RequestSuccessful accepts a
    /// reply; subscribers match replies to requests by that id.
    /// </summary>
    public static event Action<string, string> requestSuccessful;
    /// <summary>
    /// Raised with the caller's id and a message: the transport error, a fixed connection or
    /// timeout text, or "Unknown error" for a rejected body.
    /// </summary>
    public static event Action<string, string> requestFailed;

    /// <summary>
    /// Accepts a reply only when id is non-empty and the body parses as a list, a bool, or an
    /// object with neither an "error" nor a "user_error" key. Anything else falls through to
    /// requestFailed with "Unknown error": unparseable text, a number or string body, or an empty
    /// id. On this path even an empty id is raised, unlike in RequestFailed.
    /// </summary>
    private void RequestSuccessful(string id, string json)
    {
        if(!System.String.IsNullOrEmpty(id))
        {
            var result = Json.Deserialize(json);
            if (result is IDictionary)
            {
                // MiniJSON returns Dictionary<string, object> for JSON objects, so this cast
                // matches the IDictionary check above.
                var jsonDict = (Dictionary<string, object>)Json.Deserialize(json);
                if(!jsonDict.ContainsKey("error") && !jsonDict.ContainsKey("user_error"))
                {
                    if (requestSuccessful != null) { requestSuccessful(id, json); }
                    return;
                }
            }
            else if (result is IList)
            {
                if (requestSuccessful != null) { requestSuccessful(id, json); }
                return;
            }
            else if(result is bool)
            {
                Debug.Log("NC - Request success for id: " + id +" with json: " + json);
                if (requestSuccessful != null) { requestSuccessful(id, json); }
                return;
            }
        }
        if (requestFailed != null) { requestFailed(id, "Unknown error"); }
    }

    /// <summary>
    /// Logs every failure but raises requestFailed only for a non-empty id, so subscribers never
    /// hear about failures that carry no id.
    /// </summary>
    private void RequestFailed(string id, string error)
    {
        Debug.Log("NC - Request failed: " + id + " with error: " + error);
        if (requestFailed != null && !System.String.IsNullOrEmpty(id)) { requestFailed(id, error); }
    }

    /// <summary>
    /// Opens a fixed external web address synchronously, so the calling frame waits until it
    /// answers or fails. Any exception yields false, not only network errors. GET and POST call
    /// this before every request.
    /// </summary>
    public static bool CheckForInternetConnection()
    {
        try
        {
            using (var client = new WebClient())
            {
                using (var stream = client.OpenRead("http://www.google.com"))
                {
                    return true;
                }
            }
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Creates a GameObject carrying this component on first access; AddComponent runs Awake, which
    /// also records the instance.
    /// </summary>
    public static NetworkComm Instance
    {
        get 
        {
            if (instance == null)
            {
                GameObject go = new GameObject("NetworkComm");
                instance = go.AddComponent<NetworkComm>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Keeps a single instance: a second copy placed in a scene destroys its own GameObject, and
    /// the survivor is kept across scene loads.
    /// </summary>
    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else if(instance == null)
        {
            instance = GetComponent<NetworkComm>();
        }
        DontDestroyOnLoad(this);
    }

    public void GetGameManifest(string id)
    {
        // With no token but the appendix flag set, the URL ends in "?", so the query text appended
        // next becomes its first parameter.
        string url = MakeUrl(@"/fat_fish_bubble_shot/api/config/manifest/", false, false, true);
        url += "platform=android";
        GET(id, url);
    }

    public void GetConfig(string id)
    {
        string url = MakeUrl(@"/fat_fish_bubble_shot/api/config/level/", false, false, false);
        GET(id, url);
    }

    public void GetUsers(string id)
    {
        string url = MakeUrl(@"/fat_fish_bubble_shot/api/user/friends/?limit=1000", false, true, true);
        // Logs only the part of the URL before the token parameter.
        Debug.Log("NC USERS - URL: " + url.Split(new[] { "facebookToken=" }, StringSplitOptions.None)[0]);
        GET(id, url);
    }

    public void GetScores(string id)
    {
        string url = MakeUrl(@"/fat_fish_bubble_shot/api/score/?friends", false, true, true);
        GET(id, url);
    }

    public void GetTournamentDataFromID(string id, string tourneyID)
    {
        // The existing "?" makes MakeUrl join with "&", giving
        // ...?tournament=ID&limit=3&friends&facebookToken=TOKEN&.
        string url = MakeUrl(@"/fat_fish_bubble_shot/api/score/?tournament=" + tourneyID + "&limit=3&friends", false, true, true);
        GET(id, url);
    }

    public void GetRequests(string id)
    {
        string url = MakeUrl(@"/fat_fish_bubble_shot/api/request/", false, true, true);
        GET(id, url);
    }

    public void GetLives(string id)
    {
        GET(id, MakeUrl(@"/fat_fish_bubble_shot/api/life/", false, true, true));
    }

    public void GetCurrentTournament(string id)
    {
        GET(id, MakeUrl(@"/fat_fish_bubble_shot/api/tournament?current=1", false, false, false));
    }

    public void GetLifeAvailability(string id)
    {
        GET(id, MakeUrl(@"/fat_fish_bubble_shot/api/life/available", false, true, true));
    }

    public void GetRequestAvailability(string id)
    {
        GET(id, MakeUrl(@"/fat_fish_bubble_shot/api/request/available", false, true, true));
    }

    public void GetLifeRequestUsers(string id)
    {
        // Calls ClearList(true) on UserManager before the request is sent; GetLifeSendUsers does
        // the same with false.
        UserManager.Instance.ClearList(true);
        GET(id, MakeUrl(@"/fat_fish_bubble_shot/api/user/recommended?filter=request", false, true, true));
    }

    public void GetLifeSendUsers(string id)
    {
        UserManager.Instance.ClearList(false);
        string url = MakeUrl(@"/fat_fish_bubble_shot/api/user/recommended?filter=life", false, true, true);
        Debug.Log("URL - GET SEND USER: " + url.Split(new[] { "facebookToken=" }, StringSplitOptions.None)[0]);
        GET(id, url);
    }

    public void GetUser(string id, string facebookID)
    {
        string url = MakeUrl(@"/fat_fish_bubble_shot/api/user/?id=" + facebookID, false, false, true);
        GET(id, url);
    }

    public void PostRegisterUser(string id)
    {
        var param = new Dictionary<string, object>();
        param.Add("facebookID", SocialNetworkingManager.Instance.UserID);
        param.Add("facebookToken", SocialNetworkingManager.Instance.GetAccessToken());
        // Sends the user id and access token in the JSON body, and the token again as a query
        // parameter through MakeUrl.
        POST(id, MakeUrl(@"/fat_fish_bubble_shot/api/user/", false, true, true), Json.Serialize(param));
    }

    public void PostScore(string id, int score)
    {
        var param = new Dictionary<string, object>();
        param.Add("score", score);
        POST(id, MakeUrl(@"/fat_fish_bubble_shot/api/score/", false, true, true), Json.Serialize(param));
    }

    public void PostBragGameOver(string id, string scoreID)
    {
        var param = new Dictionary<string, object>();
        param.Add("score", scoreID);
        string url = MakeUrl(@"/fat_fish_bubble_shot/api/score/brag/", false, true, true);
        POST(id, url, Json.Serialize(param));
    }

    public void PostRequest(string id, string requestID, List<string> recipientIDs)
    {
        var param = new Dictionary<string, object>();
        param.Add("facebookRequestID", requestID);
        param.Add("receivingUsers", recipientIDs);
        string url = MakeUrl(@"/fat_fish_bubble_shot/api/request/", false, true, true);
        POST(id, url, Json.Serialize(param));
    }

    public void PostIAPVerification(string id, string json)
    {
        string url = MakeUrl(@"/fat_fish_bubble_shot/api/purchase/", false, false, false);
        POST(id, url, json);
    }

    public void PostPushToken(string id, string token)
    {
        string url = MakeUrl(@"/fat_fish_bubble_shot/api/user/token/", false, true, true);
        var param = new Dictionary<string, object>();
        param.Add("token", token);
        POST(id, url, Json.Serialize(param));
    }

    /// <summary>
    /// Builds a "send" array with one object per requestDict entry, pairing the key as requestID
    /// with its whole recipient list, plus a "receive" array from receiviedList. Each array is
    /// added only when non-empty. So {"r1": ["u1","u2"]} with an empty receiviedList serialises to
    /// {"send":[{"requestID":"r1","receivingUser":["u1","u2"]}]}, and two empty inputs give {}.
    /// </summary>
    public void PostMulti(string id, List<string> receiviedList, Dictionary<string, List<string>> requestDict)
    {
        var requestList = new List<object>();
        foreach(var key in requestDict)
        {
            var dict = new Dictionary<string, object>();
            dict.Add("requestID", key.Key);
            dict.Add("receivingUser", key.Value);
            requestList.Add(dict);
        }

        var dictSend = new Dictionary<string, object>();
        if(requestList.Count > 0) { dictSend.Add("send", requestList); }
        if(receiviedList.Count > 0) { dictSend.Add("receive", receiviedList); }
        string url = MakeUrl(@"/fat_fish_bubble_shot/api/life/multi/", false, true, true);
        var json = Json.Serialize(dictSend);
        Debug.Log("MULTI - JSON: " + json);
        POST(id, url, json);
    }

    public void PostLife(string id, string recipientID, string requestID, bool overrideLimit)
    {
        var param = new Dictionary<string, object>();
        param.Add("receivingUser", recipientID);
        param.Add("requestID", requestID);
        param.Add("overrideLimit", overrideLimit);
        string url = MakeUrl(@"/fat_fish_bubble_shot/api/life/", false, true, true);
        POST(id, url, Json.Serialize(param));
    }

    /// <summary>
    /// Posts the ids as a bare JSON array under the field "feedback" rather than the default
    /// "json". If serialisation returns an empty string, nothing is sent and no event is raised.
    /// </summary>
    public void PostLifesReceived(string id, List<string> lifeRequestIDs)
    {
        var param = Json.Serialize(lifeRequestIDs);
        if (!System.String.IsNullOrEmpty(param))
        {
            string url = MakeUrl(@"/fat_fish_bubble_shot/api/life/", false, true, true);
            POST(id, url, param, "feedback");
        }
    }

    /// <summary>
    /// field names the request field that carries the JSON body. With no connection the failure is
    /// reported synchronously, before this method returns.
    /// </summary>
    private void POST(string id, string url, string json, string field = "json")
    {
        if (CheckForInternetConnection())
        {
            var headers = new List<HTTPParam>();
            GetAuthHeaders(ref headers, true);
            var w = new Network(url, "post", json, headers, field);
            StartCoroutine(DoRequest(id, w));
        }
        else
        {
            RequestFailed(id, "No Internet Connection");
        }
    }

    /// <summary>
    /// Passing includeHeaders as false builds a Network from the URL alone, with no auth headers.
    /// </summary>
    private void GET(string id, string url, bool includeHeaders = true)
    {
        if (CheckForInternetConnection())
        {
            if (includeHeaders)
            {
                var headers = new List<HTTPParam>();
                GetAuthHeaders(ref headers, true);
                var w = new Network(url, "get", headers);
                StartCoroutine(DoRequest(id, w));
            }
            else
            {
                var w = new Network(url);
                StartCoroutine(DoRequest(id, w));

            }
        }
        else
        {
            RequestFailed(id, "No Internet Connection");
        }
    }

    /// <summary>
    /// Polls once per frame until the Network finishes. The timeout test runs before the general
    /// error check, so a timeout gets its own message. Any other non-empty error is passed through,
    /// and only an error-free reply reaches RequestSuccessful for body inspection.
    /// </summary>
    private IEnumerator DoRequest(string id, Network w)
    {
        while(!w.isDone)
        {
            yield return null;
        }
        if (!HasNetworkTimedOut(ref w))
        {
            if (!string.IsNullOrEmpty(w.error))
            {
                RequestFailed(id, w.error);
                yield break;
            }
            RequestSuccessful(id, w.text);
        }
        else
        {
            RequestFailed(id, "Request timed out...");
        }
    }

    /// <summary>
    /// Follows the same flow as DoRequest using Unity's WWW directly, with no headers and no
    /// separate timeout message.
    /// </summary>
    IEnumerator WWWRequest(string id, string url)
    {
        WWW www = new WWW(url);
        while(!www.isDone)
        {
            yield return 0;
        }

        if (string.IsNullOrEmpty(www.error))
        {
            RequestSuccessful(id, www.text);
        }
        else
        {
            RequestFailed(id, www.error);
        }
    }

    /// <summary>
    /// Returns the SHA-256 of the UTF-8 bytes as lowercase hex, two characters per byte, so always
    /// 64 characters.
    /// </summary>
    static string getHashSha256(string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        SHA256Managed sha256 = new SHA256Managed();
        byte[] hash = sha256.ComputeHash(bytes);
        string hashString = string.Empty;
        foreach (byte x in hash)
        {
            hashString += String.Format("{0:x2}", x);
        }
        return hashString;
    }

    /// <summary>
    /// Joins host, path, a separator and the token parameter. When useAppendix is set, the
    /// separator is "&amp;" if the path already holds "?" and "?" otherwise. The token parameter
    /// always ends in "&amp;". Example: path "/p/" with both flags true gives
    /// host/p/?facebookToken=TOKEN&amp;, and with both false gives host/p/.
    /// </summary>
    private string MakeUrl(string url, bool acct = false, bool useAccessToken = true, bool useAppendix = true)
    {
        string hostName = acct ? "https://bubble.gamestudio.example" : "https://bubble.gamestudio.example";
        string final = hostName + url + (useAppendix ? (url.Contains("?") ? "&" : "?") : string.Empty) + (useAccessToken ? "facebookToken=" + SocialNetworkingManager.Instance.GetAccessToken() + "&" : string.Empty);
        return final;
    }

    /// <summary>
    /// Appends two headers to the given list: Request_Time with the current Unix time in whole
    /// seconds, and Authorization with the hash of that same timestamp string. Both must come from
    /// the one timestamp value computed here.
    /// </summary>
    private void GetAuthHeaders(ref List<HTTPParam> headers, bool withUser)
    {
        DateTime epochStart = new System.DateTime(1970, 01, 01, 0, 0, 0, System.DateTimeKind.Utc);
        int ts = (int)((System.DateTime.UtcNow - epochStart).TotalSeconds);
        string timestamp = ts.ToString();
        headers.Add(new HTTPParam("Request_Time", timestamp));
        headers.Add(new HTTPParam("Authorization", "api_key=\"" + GetAPIKey(timestamp) + "\""));
    }

    private string GetAPIKey(string request)
    {
        // Prefixes the timestamp text with a fixed secret string before hashing.
        return getHashSha256("API_SECRET_PLACEHOLDER" + request).ToLower();
    }

    /// <summary>
    /// Treats the request as timed out only when its error text contains "timeout".
    /// </summary>
    private bool HasNetworkTimedOut(ref Network n)
    {
        return n.error.Contains("timeout");
    }
}
