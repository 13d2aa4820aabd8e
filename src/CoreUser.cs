/*
 * Signs the player in with Facebook, builds the user from a Graph API call, and writes the user's
 * best scores to the Firebase database. After sign-in, the code saves the scores, raises onLogged
 * and reloads the friends. Friend ids come from Facebook, then each friend's Users entry is read.
 * When every lookup has answered, FriendsLoaded stores the friends, ranks them with the user on
 * the Total board and each song's board, and raises onFriendLoaded. GetFriendList reads user, so
 * it expects a signed-in user.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Firebase.Extensions;
using UnityEngine;

/// <summary>
/// Persistent: the Facebook sign-in, the signed-in user and the friends' profiles and scores from
/// the database, ranked with the user on each board.
/// </summary>
public class CoreUser : MonoBehaviour {
    public delegate void FriendLoadedHandler();
    public delegate void LoggedHandler();

    public event FriendLoadedHandler onFriendLoaded;
    public event LoggedHandler onLogged;

    public static CoreUser instance;

    public UserEntry user;
    public bool loadedFriend;

    private List<string> friendIds = new List<string>();
    private List<UserEntry> friends = new List<UserEntry>();

    private void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }
    }

    public void FacebookLogin() {
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, OnLogin);
    }

    void OnLogin(ILoginResult result) {
        if (!string.IsNullOrEmpty(result.Error) || result.Cancelled) {
            Debug.Log("Facebook login cancelled");
            return;
        }
        // The id comes from the login's access token. The name and picture come from this Graph
        // call, and photoUrl stays null when there is no picture.
        FB.API("me?fields=id,name,picture", HttpMethod.GET, me => {
            user = new UserEntry {
                auId = result.AccessToken.UserId,
                name = me.ResultDictionary["name"] as string,
                photoUrl = me.ResultDictionary.ContainsKey("picture") ? me.ResultDictionary["picture"] as string : null
            };
            // The first sign-in pays its achievement, which then counts as received.
            if (PlayerPrefs.GetInt("bonus_fb_login", 0) == 0) {
                // The flag is saved before paying, so later sign-ins skip this block.
                PlayerPrefs.SetInt("bonus_fb_login", 1);
                AchievementObj login = AchievementObj.GetByType(AchievementType.LOGIN_1ST);
                login.UpdateDiamondFromRemote();
                TopBar.instance.UpdateDiamond(login.diamond, Income_Type.ACHIEVEMENT);
                AchievementObj.CheckTypes(new AchievementType[] { AchievementType.LOGIN_1ST });
            }
            SaveScores();
            if (onLogged != null) {
                onLogged();
            }
            // An inactive profile takes the photo when it is shown again.
            if (LeaderBoardUI.instance != null && LeaderBoardUI.instance.gameObject.activeInHierarchy) {
                LeaderBoardUI.instance.SetProfilePhoto(user.photoUrl);
            }
            ReloadFriends(true);
        });
    }

    /// <summary>
    /// Writes the signed-in user's entry as the boards read it: Users/auId (name, photoUrl, scores)
    /// and LeaderBoards/board/auId for each best score above 0, Total among them.
    /// </summary>
    public void SaveScores() {
        if (user == null) {
            return;
        }
        // The boards are Total plus one board per remote song, each mapped back to a song id to
        // read the local best. Boards whose best is 0 are dropped; with two songs whose bests are
        // 120 and 0, the second song's board is left out.
        Dictionary<string, int> scores = new[] { "Total" }.Concat(RemoteFilesData.instance.songList.Keys.Select(Util.SongToBoardId))
            .Select(board => new KeyValuePair<string, int>(board, CoreData.GetBestScore(Util.BoardToSongId(board))))
            .Where(score => score.Value > 0).ToDictionary(score => score.Key, score => score.Value);
        // SetValueAsync replaces the whole Users/auId node, and neither this write nor the board
        // writes below are awaited.
        FirebaseSDK.instance.db.Child("Users").Child(user.auId).SetValueAsync(new Dictionary<string, object> {
            { "name", user.name }, { "photoUrl", user.photoUrl }, { "scores", scores }
        });
        foreach (KeyValuePair<string, int> score in scores) {
            FirebaseSDK.instance.db.Child("LeaderBoards").Child(score.Key).Child(user.auId).SetValueAsync(score.Value);
        }
    }

    /// <summary>Reloads the friends' profiles; askFacebook first asks Facebook who they are.</summary>
    public void ReloadFriends(bool askFacebook) {
        if (user == null) {
            return;
        }
        if (askFacebook) {
            FB.API("me/friends", HttpMethod.GET, result => {
                // The new friend ids replace the old list. Each item in the response's data array
                // is read as a dictionary holding an id.
                friendIds = ((IEnumerable<object>)result.ResultDictionary["data"])
                    .Select(f => (string)((IDictionary<string, object>)f)["id"]).ToList();
                LoadProfiles();
            });
        } else {
            LoadProfiles();
        }
    }

    void LoadProfiles() {
        loadedFriend = false;
        // Each entry starts with only its id, so a friend whose lookup fails or finds nothing
        // stays in the list without profile data.
        List<UserEntry> entries = friendIds.Select(id => new UserEntry { auId = id }).ToList();
        int done = 0;
        // With no friends, no callback would arrive, so the finish is called here and the loop
        // below does nothing.
        if (entries.Count == 0) {
            FriendsLoaded(entries);
        }
        foreach (UserEntry entry in entries) {
            FirebaseSDK.instance.db.Child("Users").Child(entry.auId).GetValueAsync().ContinueWithOnMainThread(task => {
                if (!task.IsFaulted && !task.IsCanceled && task.Result.Exists) {
                    entry.Bind(task.Result);
                }
                // The callbacks run on the main thread, so this shared counter counts each answer,
                // faulted or not, and the last answer triggers FriendsLoaded once.
                done++;
                if (done == entries.Count) {
                    FriendsLoaded(entries);
                }
            });
        }
    }

    void FriendsLoaded(List<UserEntry> entries) {
        friends = entries;
        loadedFriend = true;
        GetFriendList("Total");
        foreach (string song in RemoteFilesData.instance.songList.Keys) {
            GetFriendList(Util.SongToBoardId(song));
        }
        if (onFriendLoaded != null) {
            onFriendLoaded();
        }
        if (LeaderBoardUI.instance != null) {
            LeaderBoardUI.instance.FriendLoadedTrigger();
        }
    }

    /// <summary>The user, with the local best score, and the friends, ranked on the board.</summary>
    public List<UserEntry> GetFriendList(string boardID) {
        // The user's score on this board is taken from the local best, overwriting any earlier
        // value.
        user.scores[boardID] = CoreData.GetBestScore(Util.BoardToSongId(boardID));
        // The user is appended last and OrderByDescending is stable, so on a tie friends rank
        // above the user, and a missing board counts as 0. For example, friends at 300 and 200 and
        // the user at 200 give the user rank 3.
        List<UserEntry> list = friends.Concat(new UserEntry[] { user })
            .OrderByDescending(e => e.scores.ContainsKey(boardID) ? e.scores[boardID] : 0).ToList();
        for (int i = 0; i < list.Count; i++) {
            list[i].ranks[boardID] = i + 1;
        }
        return list;
    }
}
