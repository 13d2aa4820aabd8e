using System;
using System.Collections.Generic;
using Firebase.Database;

/// <summary>A player on a leaderboard: scores and ranks by board id.</summary>
public class UserEntry {
    public string auId;
    public string name;
    public string photoUrl;
    public Dictionary<string, int> scores = new Dictionary<string, int>();
    public Dictionary<string, long> ranks = new Dictionary<string, long>();

    public UserEntry() {
    }

    /// <summary>From a LeaderBoards/board child: the key is the player, the value the score.</summary>
    public UserEntry(DataSnapshot child, string boardID, long rank) {
        auId = child.Key;
        scores[boardID] = Convert.ToInt32(child.Value);
        ranks[boardID] = rank;
    }

    /// <summary>Takes the profile of Users/auId: name, photoUrl and the scores of every board.</summary>
    public void Bind(DataSnapshot user) {
        name = user.Child("name").Value as string;
        photoUrl = user.Child("photoUrl").Value as string;
        scores = new Dictionary<string, int>();
        foreach (DataSnapshot score in user.Child("scores").Children) {
            scores[score.Key] = Convert.ToInt32(score.Value);
        }
    }

    public long GetMyRank(string boardID) {
        return ranks.ContainsKey(boardID) ? ranks[boardID] : 0;
    }
}
