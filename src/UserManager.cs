/*
 * Keeps one persistent cache of friends' UserData keyed by ID, plus the lists of users to request
 * lives from and to send lives to, and fills them from NetworkComm replies identified by request
 * id. Login runs as a chain: a register reply records the player and asks for getusers. The
 * getusers reply fills the cache and asks for getscores, and it also fetches the request and send
 * lists and the tournament. The getscores reply writes scores and ranks and reports a successful
 * login to Main, while a failed getusers or getscores reports failure.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class UserManager : MonoBehaviour
{
    /// <summary>
    /// All known users by ID; register and getusers replies replace entries with fresh records that
    /// carry over picture, score and position, while getscores and requestavailable change entries
    /// in place.
    /// </summary>
    private Dictionary<string, UserData> dictOfUserData;
    /// <summary>
    /// Send-list users by ID; FBLeaderboardScript uses membership here to choose the send-life
    /// button state.
    /// </summary>
    private Dictionary<string, UserData> sendUsers;
    private List<UserData> requestUsers;
    private UserData player;
    private static UserManager instance = null;
    /// <summary>
    /// Flag set through OverwritePS and cleared as soon as Populate reads it, letting the player's
    /// listed score be raised to ScoreManager's tournament score.
    /// </summary>
    private bool overwritePS = false;

    /// <summary>
    /// Raised after each getsendusers reply has been added to SendUsers, even when the list was
    /// empty.
    /// </summary>
    public static event System.Action retrievedEligibleSendUsers;

    #region Properties
    public Dictionary<string, UserData> DictionaryOfUserData
    {
        get { return dictOfUserData; }
    }

    public Dictionary<string, UserData> SendUsers
    {
        get { return sendUsers; }
        set { sendUsers = value; }
    }

    public List<UserData> RequestUsers
    {
        get { return requestUsers; }
    }

    public bool GettingRequesters
    {
        get { return gettingRequesters; }
    }

    public bool GettingSenders
    {
        get { return gettingSenders; }
    }

    public bool OverwritePS
    {
        set { overwritePS = value; }
    }
    #endregion

    private UserManager() { }

    /// <summary>
    /// Creates the collections and subscribes to NetworkComm; Awake calls it only for the instance
    /// that survives.
    /// </summary>
    private void MyAwake()
    {
        dictOfUserData = new Dictionary<string, UserData>();
        requestUsers = new List<UserData>();
        sendUsers = new Dictionary<string, UserData>();

        Attach();
    }

    /// <summary>
    /// A destroyed duplicate also unsubscribes here; removing handlers that were never added does
    /// nothing.
    /// </summary>
    private void OnDestroy()
    {
        Detach();
    }

    private void Attach()
    {
        NetworkComm.requestSuccessful += networkRequestSuccessful;
        NetworkComm.requestFailed += networkRequestFailed;
    }

    private void Detach()
    {
        NetworkComm.requestSuccessful -= networkRequestSuccessful;
        NetworkComm.requestFailed -= networkRequestFailed;
    }

    private void networkRequestSuccessful(string id, string json)
    {
        // The reply is either one JSON boolean, applied to every cached user, or a list of user
        // IDs that cannot be requested from; IDs not in the cache are skipped.
        if (id == "requestavailable") {
            Debug.Log("REQUEST - AVAILABLE JSON: " + json);
            if (Json.Deserialize(json) is bool) {
                bool canRequest = System.Convert.ToBoolean(json);
                foreach (KeyValuePair<string, UserData> data in dictOfUserData) { data.Value.canRequest = canRequest; }
            } else {
                List<object> mainList = Json.Deserialize(json) as List<object>;
                foreach (object obj in mainList) {
                    string userID = System.Convert.ToString(obj);
                    if (dictOfUserData.ContainsKey(userID)) {
                        Debug.Log("CANNOT REQUEST FROM: " + userID);
                        dictOfUserData[userID].canRequest = false;
                    }
                }
            }
            Debug.Log("REQUEST - DONE");
        }

        if (id == "register") {
            Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
            UserData newData = new UserData(dict);
            // Keeps the cached picture, score and position, because a UserData built from a reply
            // does not set them.
            if (dictOfUserData.ContainsKey(newData.ID)) {
                newData.picture = dictOfUserData[newData.ID].picture;
                newData.score = dictOfUserData[newData.ID].score;
                newData.position = dictOfUserData[newData.ID].position;
                Debug.Log("LEADERBOARD - REGISTERING POSITION AS: " + newData.position);
                dictOfUserData[newData.ID] = newData;
            } else {
                dictOfUserData.Add(newData.ID, newData);
            }
            player = newData;
            // Next step of the login chain.
            NetworkComm.Instance.GetUsers("getusers");
        }

        // Adds users not yet cached, then pushes their names into the open life feed and into
        // received and requested lives whose sender ID matches.
        if (id == "unknown") {
            Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
            List<object> listOfUsers = dict["users"] as List<object>;
            Dictionary<string, string> newUnknowns = new Dictionary<string, string>();

            foreach (object obj in listOfUsers) {
                Dictionary<string, object> user = obj as Dictionary<string, object>;
                string usrID = System.Convert.ToString(user["userID"]);

                if (!dictOfUserData.ContainsKey(usrID)) {
                    UserData data = new UserData(user);
                    dictOfUserData.Add(usrID, new UserData(user));

                    if (!newUnknowns.ContainsKey(usrID)) { newUnknowns.Add(usrID, data.name); }
                }
            }

            // Only a current popup that has a Popup_LifeFeed is refreshed.
            FFPopup popup = PopupManager.Instance.GetCurrentPopup();
            if (popup != null) {
                Popup_LifeFeed lifeFeed = popup.GetComponent<Popup_LifeFeed>();
                if (lifeFeed != null) {
                    foreach (LifeAlert alert in lifeFeed.list.Cells) { alert.RefreshName(); }
                }
            }
            foreach (LifeData data in LivesManager.Instance.LivesReceived)
            {
                if (newUnknowns.ContainsKey(data.userFacebookID)) { data.UserName = newUnknowns[data.userFacebookID]; }
            }
            foreach (LifeData data in LivesManager.Instance.LivesRequested)
            {
                if (newUnknowns.ContainsKey(data.userFacebookID)) { data.UserName = newUnknowns[data.userFacebookID]; }
            }
        }

        if (id == "getusers") {
            Debug.Log("GOT USERS: " + json);
            Dictionary<string, object> peoples = Json.Deserialize(json) as Dictionary<string, object>;
            // Populate goes on to request getscores, whose reply completes the login.
            Populate(peoples);
            NetworkComm.Instance.GetLifeRequestUsers("getrequestusers");    // Get users who can request. Will need to add scores.
            GetSendUsers();
            ScoreManager.Instance.RequestTournament();
        }

        // Replies only append to requestUsers and sendUsers; ClearList is what empties a list
        // before a fresh fetch.
        if (id == "getrequestusers" || id == "getsendusers") {
            Dictionary<string, object> mainDict = Json.Deserialize(json) as Dictionary<string, object>;
            List<object> listOfUsers = mainDict["friends"] as List<object>;
            if (id == "getsendusers") { Debug.Log("USER - FOUND SEND: " + listOfUsers.Count); }
            // The getting flag is cleared by any list, an empty one too, so GetSendUsers may ask again.
            if (id == "getrequestusers") { gettingRequesters = false; } else { gettingSenders = false; }
            foreach (object obj in listOfUsers)
            {
                Dictionary<string, object> user = obj as Dictionary<string, object>;
                if (id == "getrequestusers") {
                    gettingRequesters = false;
                    requestUsers.Add(new UserData(user));
                } else {
                    gettingSenders = false;
                    UserData data = new UserData(user);
                    sendUsers.Add(data.ID, data);
                }
            }
            if (id == "getsendusers" && retrievedEligibleSendUsers != null) { retrievedEligibleSendUsers(); }
        }

        if (id == "getscores") {
            Debug.Log("************* GOT SCORES ***********");
            Debug.Log("GOT SCORES: " + json);
            Dictionary<string, object> mainDict = Json.Deserialize(json) as Dictionary<string, object>;
            PopulateScores(mainDict);
        }
    }

    private void networkRequestFailed(string id, string error)
    {
        // Failing to load friends or scores ends the login as failed; the eligibility lists are
        // retried instead with no limit while online.
        if (id == "getusers" || id == "getscores") {
                Main.Instance.PostFBLogin(false);
        } else if (id == "getrequestusers") { 
            // Can't find anyone, reload (not offline, where the reload fails at once and calls this again)
            if (error != "No Internet Connection") { NetworkComm.Instance.GetLifeRequestUsers("getrequestusers"); }
        } else if (id == "getsendusers") {
            // Can't find anyone, reload
            Debug.Log("USER - GETTING AGAIN: " + error);
            GetSendUsers();
        } else if (id == "unknown") {
            Debug.Log("UNKNOWN - FAILED JSON: " + error);
        }
    }

    /// <summary>
    /// Sorts a copy of all cached users and keeps the first amount: with 10 users and amount 3,
    /// RemoveRange(3, 7) leaves 3, while a negative amount removes every entry.
    /// </summary>
    public List<UserData> GetSortedListOfUsers(int amount)
    {
        List<UserData> originalList = new List<UserData>(dictOfUserData.Values);
        originalList.Sort(SortUsers);

        if (originalList.Count > amount)
            originalList.RemoveRange(amount < 0 ? 0 : amount, originalList.Count - (amount < 0 ? 0 : amount));

        return originalList;
    }

    /// <summary>
    /// Orders by score descending, then users who have played before those who have not: scores 500
    /// and 300 put 500 first, and two zero scores put the one who has played first. A return of 0
    /// leaves the order to List.Sort, which is not stable.
    /// </summary>
    private int SortUsers(UserData x, UserData y)
    {
        if (x.score < y.score) return 1;
        if (y.score < x.score) return -1;
        if (x.hasPlayed && !y.hasPlayed) return -1;
        if (!x.hasPlayed && y.hasPlayed) return 1;

        return 0;
    }

    /// <summary>
    /// Set by ClearList and cleared when the matching list reply arrives; gettingSenders also keeps
    /// GetSendUsers from asking again meanwhile.
    /// </summary>
    private bool gettingRequesters = false;
    private bool gettingSenders = false;

    /// <summary>
    /// Empties one list and marks it as being fetched: true selects the request list, false the
    /// send list.
    /// </summary>
    public void ClearList(bool requests)
    {
        if (requests) {
            gettingRequesters = true;
            this.requestUsers.Clear();
        } else {
            gettingSenders = true;
            this.sendUsers.Clear();
        }
    }

    /// <summary>
    /// Reads the friends array from a getusers reply, merges it into the cache, then asks for
    /// scores.
    /// </summary>
    private void Populate(Dictionary <string, object> mainDict)
    {
        // Get list of users
        List<object> listOfUsers = mainDict["friends"] as List<object>;
        List<UserData> arrayOfUsers = new List<UserData>();

        Debug.Log("FRIEND COUNT: " + listOfUsers.Count);
        foreach (object obj in listOfUsers)
        {
            Dictionary<string, object> user = obj as Dictionary<string, object>;
            
            UserData newData = new UserData(user);

            if (this.overwritePS) {
                this.overwritePS = false;

                if (newData.ID == SocialNetworkingManager.Instance.UserID && newData.score < ScoreManager.Instance.TournamentScore) {
                    newData.score = ScoreManager.Instance.TournamentScore;
                }
            }
            arrayOfUsers.Add(newData);
        }

        foreach (UserData data in arrayOfUsers)
        {
            if (!dictOfUserData.ContainsKey(data.ID)) {
                dictOfUserData.Add(data.ID, data);
            } else {
                // keep the picture
                data.picture = dictOfUserData[data.ID].picture;
                // Score and position are carried over as well; the getscores reply requested below
                // refreshes them.
                data.score = dictOfUserData[data.ID].score;
                data.position = dictOfUserData[data.ID].position;
                dictOfUserData[data.ID] = data;
            }
        }

        NetworkComm.Instance.GetScores("getscores");
    }

    /// <summary>
    /// Writes score and rank from a getscores reply onto cached users and ignores entries for
    /// unknown IDs. It then sets the tournament score and tells Main the login succeeded.
    /// </summary>
    private void PopulateScores(Dictionary <string, object> mainDict)
    {
        List<object> listOfScores = mainDict["scores"] as List<object>;

        foreach (object obj in listOfScores)
        {
            Dictionary<string, object> score = obj as Dictionary<string, object>;
            string usrId = System.Convert.ToString(score["user"]);

            Debug.Log("Checking user dict with key: " + usrId + " with count: " + dictOfUserData.Count);  

            if (dictOfUserData.ContainsKey(usrId)) {            
                Debug.Log("Found user...awarding score: " + System.Convert.ToInt32(score["score"]));

                dictOfUserData[usrId].score = System.Convert.ToInt32(score["score"]);
                dictOfUserData[usrId].position = System.Convert.ToInt32(score["rank"]);
            }
        }

        ScoreManager.Instance.SetTournamentScore();
        Main.Instance.PostFBLogin(true);
    }

    /// <summary>
    /// Sends a request only while no send-list fetch started by ClearList is pending; the
    /// getsendusers failure handler retries through here.
    /// </summary>
    public void GetSendUsers()
    {
        if (!gettingSenders) {
            Debug.Log("USER - GETTING SEND USERS");
            NetworkComm.Instance.GetLifeSendUsers("getsendusers");
        }
    }

    /// <summary>
    /// A second UserManager destroys its own GameObject; the survivor becomes the instance,
    /// persists across scene loads and initialises once.
    /// </summary>
    void Awake()
    {
        if (instance != null && instance != this) {
            Destroy(this.gameObject);
            return;
        }

        if (instance == null)
            instance = this.GetComponent<UserManager>();

        DontDestroyOnLoad(this);
        MyAwake();
    }

    /// <summary>
    /// Created on first use when none exists: AddComponent runs Awake, which sets instance and
    /// initialises the collections before this returns.
    /// </summary>
    public static UserManager Instance
    {
        get
        {
            if (instance == null) {
                GameObject go = new GameObject("UserManager");
                instance = go.AddComponent<UserManager>();
            }
            return instance;
        }
    }
}
