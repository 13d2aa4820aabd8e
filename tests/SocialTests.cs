/*
 * Checks achievements, share rewards, Facebook sign-in and the leaderboards by seeding prefs, an
 * optional facebook.json user and clicks, then reading prefs, CoreData, CoreUser, BoardManager and
 * the displayed hierarchy. WithFacebook writes the user and an avatar file into the Backend folder
 * before Start. The Rows extension turns the achievement container into its visible
 * AchievementItem rows, which the tests search by type to click Claim. The leaderboard tests parse
 * the text returned by the "show" command, comparing string positions to check row order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Achievements, sharing, Facebook sign-in and leaderboards.</summary>
public class SocialTests
{
    /// <summary>
    /// The signed-in user, whose friends p1 and p3 are the other entries ranked around the player.
    /// The picture placeholder is replaced by WithFacebook.
    /// </summary>
    const string Me = "{\"id\":\"u9\",\"name\":\"Me\",\"picture\":\"file:///me.png\",\"friends\":[{\"id\":\"p1\"},{\"id\":\"p3\"}]}";

    /// <summary>
    /// Writes a small avatar file and points the user's picture at its absolute file URI. The
    /// sign-in can then load a sprite named after that file without any network access.
    /// </summary>
    static Game WithFacebook(Dictionary<string, string> prefs = null, string user = Me)
    {
        var game = new Game(prefs);
        File.WriteAllText(Path.Combine(game.Backend, "me.png"), "png");
        File.WriteAllText(Path.Combine(game.Backend, "facebook.json"),
            user.Replace("file:///me.png", new Uri(Path.Combine(game.Backend, "me.png")).AbsoluteUri));
        return game.Start();
    }

    [Fact]
    public void AchievementRowsAreSortedAndAClaimPaysOnce()
    {
        // A seeded retry count of 50 makes exactly one achievement claimable, so the home badge
        // reads 1.
        var game = new Game(new Dictionary<string, string> { ["retry"] = "50" }).Start();
        Assert.Equal("1", Game.Text("Home/Bottom/Badge/Text"));
        game.Do("click Home ShowAchievement\nwait 1");
        var list = CoreData.instance.achievementList;
        Assert.Equal(24, list.Count);
        // Zip pairs each row with the next one, so this checks the list never decreases in status
        // across all 24 entries.
        Assert.True(list.Zip(list.Skip(1), (a, b) => a.status <= b.status).All(x => x));
        var row = Achievements.instance.container.GetComponentsInRows().First(r => r.obj.type == AchievementType.RETRY_50);
        Assert.True(row.claimBtn.activeSelf);
        // The first claim pays 10 and stores RECEIVED. The second claim must pay nothing, and with
        // nothing left to claim the badge hides.
        game.Click(row.gameObject, "Claim");
        Assert.Equal(10, game.IntPref("Diamonds"));
        Assert.Equal((int)AchievementStatus.RECEIVED, game.IntPref("achie_RETRY_50"));
        game.Click(row.gameObject, "Claim");
        Assert.Equal(10, game.IntPref("Diamonds"));
        Assert.False(Game.Active("Home/Bottom/Badge"));
    }

    [Fact]
    public void ANewlyUnlockedAchievementOpensItsPopUp()
    {
        var game = new Game().Start();
        // One held-touch game earns three stars, which unlocks STARS_1 and raises its popup on the
        // game-over canvas. Claiming it pays 10.
        game.Do("click Home Play\nwait 2\ntouch 1 1\nwait 8");
        Assert.Equal("Get 3 stars in a song", Game.Text("UICanvas/AchievementPopUp(Clone)/Window/Name"));
        game.Do("click UICanvas/AchievementPopUp(Clone) Claim");
        Assert.Equal((int)AchievementStatus.RECEIVED, game.IntPref("achie_STARS_1"));
        Assert.Equal(10, game.IntPref("Diamonds"));
    }

    [Fact]
    public void ANewChallengeShowsAsSuchAndOpensTheChallenge()
    {
        var game = new Game().Start();
        game.Do("click Home ShowAchievement\nwait 1");
        // A locked challenge row is labelled as new, and Claim opens the challenge description
        // instead of paying.
        var row = Achievements.instance.container.GetComponentsInRows().First(r => r.obj.type == AchievementType.UNLOCK_SONG_10);
        Assert.Equal("New challenge", row.subText.text);
        game.Click(row.gameObject, "Claim");
        game.Do("wait 1");
        Assert.Equal("Unlock 10 songs to open the new challenge", Game.Text("Challenge(Clone)/Window/Desc"));
    }

    [Fact]
    public void SharingPaysOnceADay()
    {
        var game = new Game().Start();
        game.Do("click Home ShowAchievement\nwait 1");
        var rows = Achievements.instance.container.GetComponentsInRows();
        // The share row starts with its status icon showing that the reward is available.
        var facebook = rows.First(r => r.obj.type == AchievementType.FB_SHARE);
        Assert.True(facebook.statusIcon.gameObject.activeSelf);
        // The Facebook share pays 20 immediately and starts a daily countdown. The text reads 24 :
        // 00 : 00 or a second or two less, depending on timing, and a repeat claim pays nothing.
        game.Click(facebook.gameObject, "Claim");
        Assert.Contains("facebook: share http://play.google.com/store/apps/details?id=", game.Output);
        Assert.Equal(20, game.IntPref("Diamonds"));
        game.Do("wait 1");
        Assert.Matches("^(24 : 00 : 00|23 : 59 : 5[89])$", facebook.subText.text);
        game.Click(facebook.gameObject, "Claim");
        Assert.Equal(20, game.IntPref("Diamonds"));

        var twitter = rows.First(r => r.obj.type == AchievementType.TWITTER_SHARE);
        // The Twitter share only opens a URL. Its 20 are paid on the next pause and resume, that
        // is, on returning to the game, and a second return pays nothing more.
        game.Click(twitter.gameObject, "Claim");
        Assert.Contains("OpenURL: https://twitter.com/intent/tweet?url=", game.Output);
        Assert.Equal(20, game.IntPref("Diamonds"));
        game.Do("pause\nresume\nwait 1");
        Assert.Equal(40, game.IntPref("Diamonds"));
        game.Do("pause\nresume");
        Assert.Equal(40, game.IntPref("Diamonds"));
    }

    [Fact]
    public void WithoutAFacebookUserTheLoginIsCancelled()
    {
        // With no facebook.json written, the login is cancelled, no user is set and no sign-in
        // bonus is stored.
        var game = new Game().Start();
        game.Do("click Home/SongList/ScrollView/Viewport/Content/Menu/TopBar/Profile FacebookLogin_Click");
        Assert.Contains("Facebook login cancelled", game.Output);
        Assert.Null(CoreUser.instance.user);
        Assert.Equal(0, game.IntPref("bonus_fb_login"));
    }

    [Fact]
    public void TheFirstSignInFromTheAchievementsPaysAndRanksTheUserAmongFriends()
    {
        // Seeded bests of 500 on song1 and 10 on song2 place the player second overall and second
        // on song2 among the two friends.
        var game = WithFacebook(new Dictionary<string, string> { ["bestscoresong1.mp3"] = "500", ["bestscoresong2.mp3"] = "10" });
        game.Do("click Home ShowAchievement\nwait 1");
        // Claiming LOGIN_1ST signs in, pays the 20 sign-in bonus once and marks the achievement
        // RECEIVED.
        game.Click(Achievements.instance.container.GetComponentsInRows().First(r => r.obj.type == AchievementType.LOGIN_1ST).gameObject, "Claim");
        game.Do("wait 1\nclick Home ShowHome_Click\nwait 1");
        Assert.Equal("u9", CoreUser.instance.user.auId);
        Assert.Equal(1, game.IntPref("bonus_fb_login"));
        Assert.Equal((int)AchievementStatus.RECEIVED, game.IntPref("achie_LOGIN_1ST"));
        Assert.Equal(20, game.IntPref("Diamonds"));
        Assert.True(CoreUser.instance.loadedFriend);
        // The null-conditional chain turns a missing image or sprite into "missing", so the
        // assertion fails with a readable value instead of an exception.
        Assert.Equal("me.png", Game.Find<UnityEngine.UI.Image>("Home/SongList/ScrollView/Viewport/Content/Menu/TopBar/Profile/Avatar")?.sprite?.name ?? "missing");
        Assert.Equal("2", Game.Text("Home/SongList/ScrollView/Viewport/Content/Menu/TopBar/Profile/Rank"));
        Assert.Equal("2", Game.Row("song2.mp3").transform.Find("Rank/Text").GetComponent<UnityEngine.UI.Text>().text);
        var friends = CoreUser.instance.GetFriendList("song2");
        // The song2 friend list is ordered by rank, with the player (u9) second between p1 and p3
        // at ranks 1, 2 and 3.
        Assert.Equal(new[] { "p1", "u9", "p3" }, friends.Select(f => f.auId));
        Assert.Equal(new long[] { 1, 2, 3 }, friends.Select(f => f.ranks["song2"]));
    }

    [Fact]
    public void SignedOutTheBoardShowsTheTopWithMedals()
    {
        var game = new Game().Start();
        game.Do("click Home ShowLeaderBoard\nwait 1");
        Assert.Equal("Leaderboard", Game.Text("LeaderBoard(Clone)/Title"));
        // Signed out, only the top 20 global ranks are loaded and a Facebook login button is
        // offered.
        Assert.Equal(20, BoardManager.maximumRankLoaded);
        Assert.True(Game.Active("LeaderBoard(Clone)/FacebookLogin"));
        string shown = game.Do("show LeaderBoard(Clone)/ScrollView");
        Assert.Contains("\"Lan\"", shown);
        // The first three ranks show medal images (total_rank1 to total_rank3) and rank 4 shows
        // its number as text.
        Assert.Contains("[total_rank1]", shown);
        Assert.Contains("[total_rank3]", shown);
        Assert.Contains("Rank \"4\"", shown);
        Assert.True(shown.IndexOf("\"Lan\"") < shown.IndexOf("\"Tom\""));
    }

    [Fact]
    public void SignedInTheBoardsShowFriendsAndTheRowsAroundThePlayer()
    {
        var game = WithFacebook(new Dictionary<string, string> { ["bestscoresong1.mp3"] = "450", ["song8.mp3"] = "OPEN" });
        game.Do("click Home/SongList/ScrollView/Viewport/Content/Menu/TopBar/Profile\nwait 1");
        game.Do("click Home ShowLeaderBoard\nwait 1");
        string friends = game.Do("show LeaderBoard(Clone)/ScrollView");
        // Signed in, ranks up to 999 are loaded and the friends board highlights the player's own
        // row with bg_me.
        Assert.Equal(999, BoardManager.maximumRankLoaded);
        Assert.Contains("[bg_me]", friends);
        Assert.True(friends.IndexOf("\"Lan\"") < friends.IndexOf("\"Me\"") && friends.IndexOf("\"Me\"") < friends.IndexOf("\"Anna\""));
        game.Do("click LeaderBoard(Clone) ShowGlobalBoard\nwait 1");
        string global = game.Do("show LeaderBoard(Clone)/ScrollView");
        // The index of each name is taken in the expected order. If that list is already sorted,
        // the names appear in that order on the global board.
        var order = new[] { "Lan", "Minh", "Me", "Anna", "Tom" }.Select(name => global.IndexOf("\"" + name + "\"")).ToList();
        Assert.Equal(order.OrderBy(i => i), order);
        // The text between bg_me and the next Item(Clone) is the player's own row, which must hold
        // the 450 score and the rank-3 medal.
        string me = global.Split("[bg_me]")[1].Split("Item(Clone)")[0];
        Assert.Contains("\"Score: 450\"", me);
        Assert.Contains("[total_rank3]", me);
        // The player's row is already in the list, so the separate Me strip stays hidden.
        Assert.False(Game.Active("LeaderBoard(Clone)/Me"));
        // The total board does not set istop1. Opening song1's own board, where the player leads,
        // sets it to 1.
        Assert.Equal(0, game.IntPref("istop1"));
        game.Do("click LeaderBoard(Clone) Close\nwait 1");
        game.Click(Game.Row("song1.mp3"), "ShowBoard");
        game.Do("wait 1\nclick LeaderBoard(Clone) ShowGlobalBoard\nwait 1");
        Assert.Equal(1, game.IntPref("istop1"));
        // The global tab asked for before the friends have loaded; then a board that had no rows.
        game.Do("click LeaderBoard(Clone) Close\nwait 1\nclick Home ShowLeaderBoard\nframes 1\nclick LeaderBoard(Clone) ShowGlobalBoard\nwait 1");
        game.Do("click LeaderBoard(Clone) ShowFriendsBoard\nclick LeaderBoard(Clone) ShowGlobalBoard\nwait 1");
        Assert.Contains("\"Tom\"", game.Do("show LeaderBoard(Clone)/ScrollView"));
        game.Do("click LeaderBoard(Clone) Close\nwait 1");
        game.Click(Game.Row("song8.mp3"), "ShowBoard");
        game.Do("wait 1\nclick LeaderBoard(Clone) ShowGlobalBoard\nwait 1");
        // song8's board starts with no rows. After a score is written under it, switching tabs
        // reloads it and the new row appears.
        FirebaseSDK.instance.db.Child("LeaderBoards/song8/p2").SetValueAsync(5);
        game.Do("click LeaderBoard(Clone) ShowFriendsBoard\nclick LeaderBoard(Clone) ShowGlobalBoard\nwait 1");
        Assert.Contains("\"Minh\"", game.Do("show LeaderBoard(Clone)/ScrollView"));
    }

    [Fact]
    public void ANewBestReachesTheBoardAndBeingFirstUnlocksTheHighestScore()
    {
        // With 1000 seeded on song1 and song2 as the current song, the player's total after one
        // round is 1012. That leaves 12 from the round on song2.
        var game = WithFacebook(new Dictionary<string, string> { ["bestscoresong1.mp3"] = "1000", ["CurrentSong"] = "song2.mp3" });
        game.Do("click Home/SongList/ScrollView/Viewport/Content/Menu/TopBar/Profile\nwait 1");
        game.Do("click Home Play\nwait 2\ntouch 1 1\nwait 8\nrelease\nclick UICanvas/GameOver Home_Click\nwait 2");
        game.Do("click Home ShowLeaderBoard\nwait 1\nclick LeaderBoard(Clone) ShowGlobalBoard\nwait 1");
        Assert.Contains("\"Score: 1012\"", game.Do("show LeaderBoard(Clone)/ScrollView").Split("[bg_me]")[1]);
        // Being first sets istop1 and unlocks the HIGHEST_SCORE achievement.
        Assert.Equal(1, game.IntPref("istop1"));
        Assert.Equal(AchievementStatus.UNLOCK, AchievementObj.GetByType(AchievementType.HIGHEST_SCORE).status);
    }
}

static class Rows
{
    /// <summary>
    /// Returns the container's children in order, skipping any without an AchievementItem and any
    /// inactive ones, so hidden rows are never clicked.
    /// </summary>
    public static List<AchievementItem> GetComponentsInRows(this RectTransform content) =>
        Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponent<AchievementItem>())
            .Where(r => r != null && r.gameObject.activeSelf).ToList();
}
