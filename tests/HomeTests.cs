/*
 * Checks the Home scene: the daily gift, the song list and how each row type (OPEN, LOCK, VIDEO,
 * PAY, PUSH) unlocks with diamonds, a video or the store, the preview disk and leaderboard,
 * importing local songs and the ball list. Each test builds a Game from seeded preferences and
 * starts it. It then acts through Do command scripts or Click on a row found with Game.Row. Checks
 * run against scene objects, saved preferences and the Output log. Restart runs the game again
 * over the same saved state, which is how imported songs are shown to persist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Home, the song list and its rows, importing songs and the ball list.</summary>
public class HomeTests
{
    [Fact]
    public void HomeShowsTheSongTabsBadgeAndTheDailyGift()
    {
        // An empty DailyGiftDate makes Day 1 show at start-up.
        var game = new Game(new Dictionary<string, string> { ["DailyGiftDate"] = "", ["bestscoresong1.mp3"] = "100" }).Start();
        Assert.Equal("Tutorial Beat", Game.Text("Home/SongName"));
        Assert.Equal("1", Game.Text("Home/Bottom/Badge/Text"));
        Assert.Equal("Day 1", Game.Text("DailyGift(Clone)/Window/Day"));
        // Claiming Day 1 gives 10 diamonds, shown in the top bar.
        game.Do("click DailyGift(Clone) Claim\nwait 2");
        Assert.Equal(10, game.IntPref("Diamonds"));
        Assert.Equal("10", Game.Text("Home/TopBar/Diamonds/Text"));
        // After today's claim there is no active day (-1), and reopening the gift says to come
        // back tomorrow.
        Assert.Equal(-1, DailyGift.GetActiveDay());
        game.Do("click Home ShowDailyGift\nwait 1");
        Assert.Equal("Come back tomorrow!", Game.Text("DailyGift(Clone)/Window/Day"));
        game.Do("click DailyGift(Clone) Close\nwait 1");
        // Moving the saved date back a day makes Day 2 claimable for +20, so the total becomes 10
        // + 20 = 30.
        PlayerPrefs.SetString("DailyGiftDate", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
        game.Do("click Home ShowDailyGift\nwait 1");
        Assert.Equal("Day 2", Game.Text("DailyGift(Clone)/Window/Day"));
        Assert.Equal("+20", Game.Text("DailyGift(Clone)/Window/Diamonds"));
        game.Do("click DailyGift(Clone) Claim\nwait 2");
        Assert.Equal(30, game.IntPref("Diamonds"));
        // The ball list replaces the song list and switches the second background to bg1.
        game.Do("click Home ShowBallList");
        Assert.True(Game.Active("Home/BallList"));
        Assert.False(Game.Active("Home/SongList"));
        Assert.Equal("bg1", Game.Find<UnityEngine.UI.Image>("Home/Bg2").sprite.name);
        game.Do("click Home ShowTips 1\nwait 1");
        Assert.True(Game.Active("Tips(Clone)/Window/Title1"));
        game.Do("click Home Play\nwait 2");
        Assert.Contains("scene: Theme0", game.Output);
    }

    [Fact]
    public void SongListBuildsRowsByTypeAndRevealsAHiddenSongInTime()
    {
        // A first open time two days back reveals song6 as a PUSH row and saves it as PUSH; the
        // first open time is then saved again within the last hour.
        var game = new Game(new Dictionary<string, string> { ["first_open_time"] = DateTime.Now.AddDays(-2).ToString() }).Start();
        var items = SongList.instance.items;
        Assert.Equal(SONGTYPE.OPEN, items["song2.mp3"].GetComponent<SongItem>().type);
        Assert.Equal(SONGTYPE.LOCK, items["song3.mp3"].GetComponent<SongItem>().type);
        Assert.Equal(SONGTYPE.VIDEO, items["song4.mp3"].GetComponent<SongItem>().type);
        Assert.Equal(SONGTYPE.PAY, items["song7.mp3"].GetComponent<SongItem>().type);
        Assert.Equal(SONGTYPE.PUSH, items["song6.mp3"].GetComponent<SongItem>().type);
        Assert.Equal("PUSH", game.Pref("song6.mp3"));
        Assert.True(DateTime.Parse(game.Pref("first_open_time")) > DateTime.Now.AddHours(-1));
        // The album price carries a line break before the currency.
        Assert.Equal("99000\n VND", Game.Text("Home/SongList/ScrollView/Viewport/Content/Album/Price"));
        Assert.True(Game.Active("Home/SongList/ScrollView/Viewport/Content/Button1"));
        // song2's row sits below song1's, since a lower local y is further down.
        Assert.True(items["song2.mp3"].transform.localPosition.y < items["song1.mp3"].transform.localPosition.y);
        // After scrolling the content to y = 400, ScrollChange shows the Up button.
        SongList.instance.container.anchoredPosition = new Vector2(0, 400);
        SongList.instance.ScrollChange();
        Assert.True(Game.Active("Home/SongList/Up"));
    }

    [Fact]
    public void AHiddenSongStaysHiddenBeforeItsTime()
    {
        // With a fresh first open time, song6 gets no row and no saved type.
        var game = new Game().Start();
        Assert.False(SongList.instance.items.ContainsKey("song6.mp3"));
        Assert.Equal("", game.Pref("song6.mp3") ?? "");
    }

    [Fact]
    public void ALockedSongIsBoughtWithDiamondsAndPlays()
    {
        // With 150 diamonds, song3 is bought at once: 100 are spent, leaving 50, and the row turns
        // OPEN and starts playing.
        var game = new Game(new Dictionary<string, string> { ["Diamonds"] = "150" }).Start();
        game.Click(Game.Row("song3.mp3"), "ItemClick");
        Assert.Equal("OPEN", game.Pref("song3.mp3"));
        Assert.Equal(50, game.IntPref("Diamonds"));
        Assert.Equal(SONGTYPE.OPEN, Game.Row("song3.mp3").GetComponent<SongItem>().type);
        game.Do("wait 2");
        Assert.Contains("scene: Theme0", game.Output);
        Assert.Equal("song3.mp3", game.Pref("CurrentSong"));
    }

    [Fact]
    public void ShortOfDiamondsTheNeedMoreOrTheShopOpens()
    {
        // With 150 diamonds, song9's need of 50 more puts its price at 200.
        var game = new Game(new Dictionary<string, string> { ["Diamonds"] = "150" }).Start();
        game.Click(Game.Row("song9.mp3"), "ItemClick");
        Assert.True(Game.Active("NeedDiamonds(Clone)"));
        Assert.Equal("You need 50 more diamonds", Game.Text("NeedDiamonds(Clone)/Window/Title"));
        // With 20 diamonds the shortfall is 180, and this time the Shop opens with that title.
        PlayerPrefs.SetInt("Diamonds", 20);
        game.Do("click NeedDiamonds(Clone) Close\nwait 1");
        game.Click(Game.Row("song9.mp3"), "ItemClick");
        Assert.Equal("You need 180 more diamonds", Game.Text("Shop(Clone)/Window/Title"));
    }

    [Fact]
    public void VideoAndTriedPushRowsUnlockThroughTheVideo()
    {
        var game = new Game().Start();
        // A VIDEO row unlocks after the stage_home rewarded video and then plays.
        game.Click(Game.Row("song4.mp3"), "ItemClick");
        Assert.Contains("rewarded video stage_home", game.Output.Replace("ironsource: ", ""));
        Assert.Equal("OPEN", game.Pref("song4.mp3"));
        game.Do("wait 2");
        Assert.Equal("song4.mp3", game.Pref("CurrentSong"));

        game = new Game().Start();
        // A PUSH row that has not been tried plays at once and is remembered in
        // UnlockPushSong.songid.
        game.Click(Game.Row("song5.mp3"), "ItemClick");
        Assert.Equal("song5.mp3", UnlockPushSong.songid);
        // Back Home after that round, a pop-up named after the song offers the unlock, and the row
        // shows a video button.
        game.Do("wait 2\ntouch 1 1\nwait 8\nclick UICanvas/GameOver Home_Click\nwait 2");
        Assert.True(Game.Active("UnlockPushSong(Clone)"));
        Assert.Contains("Starlight", Game.Text("UnlockPushSong(Clone)/Window/Title"));
        Assert.True(Game.Active("Home/SongList/ScrollView/Viewport/Content/Push(Clone)/VideoButton"));
        game.Do("click UnlockPushSong(Clone) Unlock_Click");
        Assert.Equal("OPEN", game.Pref("song5.mp3"));
    }

    [Fact]
    public void PayRowsAreBoughtThroughTheStore()
    {
        var game = new Game().Start();
        // Before PayForTest the store purchase fails: a message shows and the song stays unsaved.
        game.Click(Game.Row("song7.mp3"), "ShopPaySingle");
        game.Do("wait 1");
        Assert.Equal("The purchase was not completed", Game.Text("MessagePopup(Clone)/Window/Message"));
        Assert.Null(game.Pref("song7.mp3"));
        // From here store purchases succeed, so the second purchase saves the row as OPEN.
        Stores.AppStore.PayForTest(true);
        game.Do("click MessagePopup(Clone) Close\nwait 1");
        game.Click(Game.Row("song7.mp3"), "ShopPaySingle");
        Assert.Equal("OPEN", game.Pref("song7.mp3"));
        Assert.Equal(SONGTYPE.OPEN, Game.Row("song7.mp3").GetComponent<SongItem>().type);
    }

    [Fact]
    public void TheDiskPreviewsTheSongAndTheBoardShowsIt()
    {
        var game = new Game().Start();
        var row = Game.Row("song2.mp3");
        // Clicking the disk stops the home music, plays the song's preview and shows Pause; a
        // second click stops it and shows Play.
        string played = game.Click(row, "ItemPlaySong") + game.Do("wait 1");
        Assert.Contains("audio: stop home", played);
        Assert.Contains("audio: play song2.mp3", played);
        Assert.True(row.transform.Find("Disk/Pause").gameObject.activeSelf);
        Assert.Contains("audio: stop song2.mp3", game.Click(row, "ItemPlaySong"));
        Assert.True(row.transform.Find("Disk/Play").gameObject.activeSelf);
        // The board is titled with the song's name and logs a rank view for song2.
        game.Click(row, "ShowBoard");
        game.Do("wait 1");
        Assert.Equal("Summer Night", Game.Text("LeaderBoard(Clone)/Title"));
        Assert.Contains("Global_Rank_View board=song2", game.Output);
    }

    [Fact]
    public void AnImportedSongBecomesARowThatStaysAndCanBeRemoved()
    {
        var game = new Game().Start();
        // The first click on the entry changes the listing to one whose entry reads My Song, and
        // the second click imports that file.
        game.Do("click Home/SongList UploadButton_Click 1\nwait 1");
        Assert.True(Game.Active("FileSelector(Clone)"));
        game.Do("click FileSelector(Clone)/Window/ScrollView/Viewport/Content/Entry(Clone)");
        Assert.Equal("My Song", Game.Text("FileSelector(Clone)/Window/ScrollView/Viewport/Content/Entry(Clone)/Text"));
        game.Do("click FileSelector(Clone)/Window/ScrollView/Viewport/Content/Entry(Clone)\nwait 1");
        // The imported file lives under the backend's storage/Music folder.
        string song = Path.Combine(game.Backend, "storage", "Music", "My Song.mp3");
        Assert.True(RemoteFilesData.instance.IsLocalSong(song));
        Assert.Equal("My Song", Game.Text("Home/SongList/ScrollView/Viewport/Content/Local(Clone)/Name"));
        // An imported row has no rank, and Button2 is shown once a song has been imported.
        Assert.False(Game.Active("Home/SongList/ScrollView/Viewport/Content/Local(Clone)/Rank"));
        Assert.True(Game.Active("Home/SongList/ScrollView/Viewport/Content/Button2"));

        // The Local row survives a restart and plays from the imported path.
        game.Restart();
        Assert.True(Game.Active("Home/SongList/ScrollView/Viewport/Content/Local(Clone)"));
        game.Do("click Home/SongList/ScrollView/Viewport/Content/Local(Clone) ItemClick\nwait 2");
        Assert.Contains("superpowered: load " + song, game.Output);
        Assert.Contains("scene: Theme0", game.Output);

        game.Restart();
        // With the file gone after a restart, Play reports it can't load the song and the row
        // reports the file missing.
        File.Delete(song);
        game.Do("click Home Play\nwait 6");
        Assert.StartsWith("Can't load the song:", Game.Text("UICanvas/MessagePopup(Clone)/Window/Message"));
        game.Do("click UICanvas/MessagePopup(Clone) Close\nwait 2");
        game.Do("click Home/SongList/ScrollView/Viewport/Content/Local(Clone) ItemClick\nwait 1");
        Assert.StartsWith("The song file is missing:", Game.Text("MessagePopup(Clone)/Window/Message"));
        game.Do("click MessagePopup(Clone) Close\nclick Home/SongList/ScrollView/Viewport/Content/Local(Clone) ShowDetails_Click\nwait 1");
        // Remove from the details drops the song from the local list and its row, and remote songs
        // still play.
        game.Do("click SongDetails(Clone) Remove\nwait 1");
        Assert.False(RemoteFilesData.instance.IsLocalSong(song));
        Assert.False(Game.Active("Home/SongList/ScrollView/Viewport/Content/Local(Clone)"));
        game.Click(Game.Row("song1.mp3"), "ItemClick");
        Assert.Contains("scene: Theme0", game.Do("wait 2"));
    }

    [Fact]
    public void OnAndroidThePermissionIsAskedBeforeImporting()
    {
        // Started with --android, the import asks for permission first, and the file selector
        // opens only after Confirm logs a grant.
        var game = new Game().Start("--android");
        game.Do("click Home/SongList UploadButton_Click 1\nwait 1");
        Assert.True(Game.Active("PermissionNeeded(Clone)"));
        Assert.False(Game.Active("FileSelector(Clone)"));
        game.Do("click PermissionNeeded(Clone) Confirm\nwait 1");
        Assert.Contains("permission: request android.permission.READ_EXTERNAL_STORAGE granted", game.Output);
        Assert.True(Game.Active("FileSelector(Clone)"));
    }

    [Fact]
    public void ImportsAfterTheFreeOnePayByVideoOrDiamonds()
    {
        // Three songs are already imported, so Button3 shows the 50-diamond import price.
        var game = new Game(new Dictionary<string, string> { ["Diamonds"] = "180", ["LocalSongs"] = "/a.mp3|/b.mp3|/c.mp3" }).Start();
        Assert.True(Game.Active("Home/SongList/ScrollView/Viewport/Content/Button3"));
        Assert.Equal("50", Game.Text("Home/SongList/ScrollView/Viewport/Content/Button3/Icon/Text"));
        const string entry = "click FileSelector(Clone)/Window/ScrollView/Viewport/Content/Entry(Clone)\n";
        // One import from 180 diamonds leaves 130, so it costs 50.
        game.Do("click Home/SongList UploadButton_Click 3\nwait 1\n" + entry + entry + "wait 1");
        Assert.Equal(130, game.IntPref("Diamonds"));
        // Short of the price after a ball, the need-more video pays for the next import.
        game.Do("click Home ShowBallList\nclick Home/BallList Ball_Click 1\nclick Home ShowHome_Click\nclick Home/SongList UploadButton_Click 3\nwait 1");
        game.Do("click NeedDiamonds(Clone) Video_Click\nwait 1\n" + entry + entry + "wait 1");
        Assert.Equal(0, game.IntPref("Diamonds"));
        Assert.False(Game.Active("FileSelector(Clone)"));
        // Button 2 opens the file selector after a rewarded video.
        game.Do("click Home/SongList UploadButton_Click 2\nwait 1");
        Assert.Contains("rewarded video", game.Output);
        Assert.True(Game.Active("FileSelector(Clone)"));
    }

    [Fact]
    public void BallsAreChosenBoughtOrUnlockedByVideo()
    {
        // Ball 0 starts selected, and ball 1 is locked at 100.
        var game = new Game(new Dictionary<string, string> { ["Diamonds"] = "150" }).Start();
        game.Do("click Home ShowBallList");
        Assert.True(Game.Active("Home/BallList/Balls/Ball0/Selected"));
        Assert.Equal("100", Game.Text("Home/BallList/Balls/Ball1/Lock/Text"));
        // Buying ball 1 spends 100 of the 150 and selects it.
        game.Do("click Home/BallList Ball_Click 1");
        Assert.True(CoreData.IsOpenBall(1));
        Assert.Equal(1, CoreData.GetSelectedBall());
        Assert.Equal(50, game.IntPref("Diamonds"));
        Assert.False(Game.Active("Home/BallList/Balls/Ball1/Lock"));
        // Ball 3 unlocks through the character_collection rewarded video.
        game.Do("click Home/BallList Ball_Click 3");
        Assert.Contains("rewarded video character_collection", game.Output.Replace("ironsource: ", ""));
        Assert.True(CoreData.IsOpenBall(3));
        game.Do("click Home/BallList Ball_Click 0");
        Assert.Equal(0, CoreData.GetSelectedBall());
        // Ball 2 opens NeedDiamonds with 50 diamonds left; balls 0, 1 and 3 are open, so
        // UNLOCK_BALL_5 is at 3 and still locked.
        game.Do("click Home/BallList Ball_Click 2\nwait 1");
        Assert.True(Game.Active("NeedDiamonds(Clone)"));
        Assert.Equal(AchievementStatus.LOCK, AchievementObj.GetByType(AchievementType.UNLOCK_BALL_5).status);
        Assert.Equal(3, AchievementObj.GetByType(AchievementType.UNLOCK_BALL_5).current);
    }
}
