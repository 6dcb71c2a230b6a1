using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A friend as sent by the game server; identity fields are fixed, the rest is filled in later by
/// UserManager and the leaderboard.
/// </summary>
public class UserData
{
    public readonly string ID;
    public readonly string name;
    public readonly string email;
    public readonly string dateAdded;
    public readonly bool hasPlayed;

    /// <summary>
    /// Throws if any of userID, name, email, added or played is absent from the reply.
    /// </summary>
    public UserData(Dictionary<string, object> dict)
    {
        this.ID = System.Convert.ToString(dict["userID"]);
        this.name = System.Convert.ToString(dict["name"]);
        this.email = System.Convert.ToString(dict["email"]);
        this.dateAdded = System.Convert.ToString(dict["added"]);
        this.hasPlayed = System.Convert.ToBoolean(dict["played"]);
    }

    public Texture2D picture { get; set; }
    /// <summary>Can this user send a life to the logged in user</summary>
    public bool canRequest { get; set; }
    /// <summary>The score the user has achieved in the week leaderboard. Only received when the getusers command is called</summary>
    public int score { get; set; }
    /// <summary>The leaderboard position for above score. Only received when the getusers command is called.</summary>
    public int position { get; set; }
}
