/*
 * Drives the game through a scripted harness to check the playing scene: downloading and loading a
 * song, the timed round and its scoring, a continue after a lifted finger, pause with its
 * countdown, and the result screen's replay, next song, next ball, x2 diamond and lucky spin
 * pop-ups. Most tests start from Playing, which seeds CurrentSong before start-up. They then feed
 * newline-separated commands (click, wait, touch, release, pause, frames) to Do. Checks run
 * against scene objects, saved preferences and the harness's Output log. Some tests edit files
 * under game.Backend before the step that reads them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Scene changes and song download, the round, pause, continue, the result screen and its pop-ups.</summary>
public class GameTests
{
    /// <summary>
    /// Builds a game whose preferences hold CurrentSong = song and returns it already started, so
    /// Home's Play button targets that song.
    /// </summary>
    static Game Playing(string song = "song2.mp3", Dictionary<string, string> prefs = null)
    {
        // With no dictionary given an empty one is made; a dictionary passed in is written to, so
        // the caller's own entries such as Diamonds survive next to CurrentSong.
        prefs ??= new Dictionary<string, string>();
        prefs["CurrentSong"] = song;
        return new Game(prefs).Start();
    }

    [Fact]
    public void ASongIsDownloadedThenItsNotesAndMusicLoad()
    {
        var game = Playing();
        // The two seconds after Play give the download and the scene change time to finish before
        // anything is checked.
        game.Do("click Home Play\nwait 2");
        Assert.Contains("location name=DOWNLOAD_SONG", game.Output);
        Assert.Contains("location name=TIPS", game.Output);
        Assert.True(File.Exists(Path.Combine(game.Data, "songs", "song2.mp3")));
        Assert.True(File.Exists(Path.Combine(game.Data, "songs", "song2.bin")));
        // The saved version of 1 is what AnOlderCopyPlaysWhenItsUpdateFails later makes stale by
        // raising the list's version to 2.
        Assert.Equal(1, game.IntPref("versionsong2.mp3"));
        Assert.Contains("superpowered: load " + Path.Combine(game.Data, "songs", "song2.mp3"), game.Output);
        Assert.Contains("scene: Theme0", game.Output);
        // Twelve notes are loaded, the same 12 that an unbroken round scores in
        // TheRoundScoresEachNoteHeldAndCompletesTheSong.
        Assert.Equal(12, RemoteFilesData.instance.noteData.Count);
        Assert.Equal("Summer Night", Game.Text("UICanvas/SongName"));
        // The touch starts the round, eight seconds outlast the song so GameOver is up, and
        // Home_Click goes back to Home.
        Assert.Contains("scene: Home", game.Do("touch 1 1\nwait 8\nclick UICanvas/GameOver Home_Click\nwait 2"));
    }

    [Fact]
    public void ASongMissingFromTheServerFailsAndGoesHome()
    {
        var game = Playing();
        // Removing the mp3 from the backend after start-up makes the download fail only once Play
        // is clicked.
        File.Delete(Path.Combine(game.Backend, "songs", "song2.mp3"));
        game.Do("click Home Play\nwait 2");
        Assert.Equal("Download failed. Please check your connection.", Game.Text("MessagePopup(Clone)/Window/Message"));
        Assert.DoesNotContain("scene: Theme0", game.Output);
        // Closing the failure pop-up leaves Home with its song list, and no game scene is loaded.
        game.Do("click MessagePopup(Clone) Close\nwait 1");
        Assert.True(Game.Active("Home/SongList"));
        Assert.False(Game.Active("MessagePopup(Clone)"));
    }

    [Fact]
    public void AnOlderCopyPlaysWhenItsUpdateFails()
    {
        var game = Playing();
        // A first full run downloads version 1, plays it to the result screen and returns Home,
        // leaving a local copy.
        game.Do("click Home Play\nwait 2\nclick UICanvas/GameOver Home_Click\nwait 2");
        string list = Path.Combine(game.Backend, "songs", "songlist.json");
        // Raising the version to 2 makes the local copy stale, and deleting song2.bin on the
        // backend makes the update fail; the asserts below expect the old copy to play with its 12
        // notes and no error pop-up.
        File.WriteAllText(list, File.ReadAllText(list).Replace("\"version\": 1", "\"version\": 2"));
        File.Delete(Path.Combine(game.Backend, "songs", "song2.bin"));
        string run = game.Restart().Do("click Home Play\nwait 2");
        Assert.Null(GameObject.Find("MessagePopup(Clone)"));
        Assert.Contains("scene: Theme0", run);
        Assert.Equal(12, RemoteFilesData.instance.noteData.Count);
    }

    [Fact]
    public void AnAbortedDownloadSavesNothingAndTheNextSongPlays()
    {
        var game = new Game(new Dictionary<string, string> { ["CurrentSong"] = "song2.mp3" });
        // The song server is slowed, with a number given per song, and passed through --songs so
        // song2's download is still running when the abort is clicked 15 frames after Play.
        game.Start("--songs", game.SlowSongServer(new Dictionary<string, int> { ["song2.mp3"] = 300, ["song1.mp3"] = 900 }));
        // Play is only clicked once the list holds song1's row, because the test clicks that row
        // after the abort.
        game.Until(() => SongList.instance?.items.ContainsKey("song1.mp3") == true);
        game.Do("click Home Play\nframes 15\nclick SceneFader AbortDownload\nwait 1");
        Assert.True(Game.Active("Home/SongList"));
        Assert.False(SceneFader.instance.canvas.activeSelf);
        // After the abort, Home and its list stay usable and another row starts a normal download.
        game.Click(Game.Row("song1.mp3"), "ItemClick");
        game.Until(() => game.Output.Contains("superpowered: load"));
        game.Do("wait 1");
        // The trailing newline pins the load line to song1.mp3 exactly; stripping \r lets the
        // check hold with Windows line endings.
        Assert.Contains("superpowered: load " + Path.Combine(game.Data, "songs", "song1.mp3") + "\n", game.Output.Replace("\r", ""));
        Assert.Contains("scene: Theme0", game.Output);
        // The aborted song2 download leaves no file behind in the data folder.
        Assert.False(File.Exists(Path.Combine(game.Data, "songs", "song2.mp3")));
    }

    [Fact]
    public void TheRoundScoresEachNoteHeldAndCompletesTheSong()
    {
        var game = new Game(new Dictionary<string, string> { ["CurrentSong"] = "song2.mp3" });
        // The remote config is written before Start, and the interstitial asserted at the end is
        // shown after this single game.
        File.WriteAllText(Path.Combine(game.Backend, "remoteconfig.json"), "{\"Ad_MaxGamesBetweenFS\": 1}");
        game.Start().Do("click Home Play\nwait 2");
        Assert.True(Game.Active("UICanvas/TapToPlay"));
        Assert.True(Game.Active("UICanvas/SongName"));
        // The first touch hides TapToPlay and starts the music from 0 ms.
        game.Do("touch 1 1\nwait 0.5");
        Assert.False(Game.Active("UICanvas/TapToPlay"));
        Assert.Contains("superpowered: play song2.mp3 at 0 ms", game.Output);
        // About 2.7 seconds in, the score reads 4.
        game.Do("wait 2.2");
        Assert.Equal("4", Game.Text("UICanvas/TopBar/Score/White"));
        game.Do("wait 6");
        Assert.True(Game.Active("UICanvas/GameOver"));
        // All 12 notes held gives 12 points, which the asserts pair with 3 stars, one play, one
        // diamond and PERFECT_10 progress of 1.
        Assert.Equal("12", Game.Text("UICanvas/GameOver/Score"));
        Assert.Equal(12, CoreData.GetBestScore("song2.mp3"));
        Assert.Equal(3, CoreData.GetBestStars("song2.mp3"));
        Assert.Equal(1, game.IntPref("PlayCount"));
        Assert.Equal(1, game.IntPref("Diamonds"));
        Assert.Equal(1, AchievementObj.GetByType(AchievementType.PERFECT_10).current);
        Assert.Contains("ironsource: interstitial", game.Output);
    }

    [Fact]
    public void LiftingTheFingerAtANoteEndsTheRunAndOffersAContinue()
    {
        var game = Playing();
        // Releasing 1.6 seconds into the round ends the run with a score of 2, pauses the music
        // and brings up ContinueUI.
        game.Do("click Home Play\nwait 2\ntouch 1 1\nwait 1.6\nrelease\nwait 1");
        Assert.True(Game.Active("UICanvas/ContinueUI(Clone)"));
        Assert.Equal("2", Game.Text("UICanvas/TopBar/Score/White"));
        Assert.Contains("superpowered: pause at", game.Output);
        // The video continue logs the reborn rewarded video, raises the revive counter to 1 and
        // returns to TapToPlay.
        game.Do("click UICanvas/ContinueUI(Clone) Video_Click");
        Assert.Contains("ironsource: rewarded video reborn", game.Output);
        Assert.Equal(1, game.IntPref("revive"));
        Assert.False(Game.Active("UICanvas/ContinueUI(Clone)"));
        Assert.True(Game.Active("UICanvas/TapToPlay"));
        // The next touch resumes the music at 2000 ms, and the run ends on 11, one fewer than the
        // 12 of an unbroken round.
        game.Do("touch 1 1\nwait 6");
        Assert.Contains("superpowered: play song2.mp3 at 2000 ms", game.Output);
        Assert.True(Game.Active("UICanvas/GameOver"));
        Assert.Equal("11", Game.Text("UICanvas/GameOver/Score"));
        Assert.Equal(0, game.IntPref("perfect_count"));
    }

    [Fact]
    public void AContinueIsPaidWithDiamondsOrAfterTheShop()
    {
        // Starting with 10 diamonds, the shop's need of 40 more means the diamond continue costs
        // 50.
        var game = Playing("song2.mp3", new Dictionary<string, string> { ["Diamonds"] = "10" });
        game.Do("click Home Play\nwait 2\ntouch 1 1\nwait 1.6\nrelease\nwait 1");
        game.Do("click UICanvas/ContinueUI(Clone) Diamond_Click\nwait 1");
        Assert.Equal("You need 40 more diamonds", Game.Text("UICanvas/Shop(Clone)/Window/Title"));
        // From here store purchases succeed.
        Stores.AppStore.PayForTest(true);
        // After the purchase message is closed, ContinueUI is still waiting under the open shop.
        game.Do("click UICanvas/Shop(Clone) PurchasePackage 2\nwait 1\nclick UICanvas/MessagePopup(Clone) Close");
        Assert.True(Game.Active("UICanvas/ContinueUI(Clone)"));
        // Closing the shop takes the continue: 80 diamonds are left, so package 2 added 120 if the
        // continue took the 50 (10 + 120 - 50 = 80).
        game.Do("click UICanvas/Shop(Clone) Close\nwait 1");
        Assert.Equal(80, game.IntPref("Diamonds"));
        Assert.False(Game.Active("UICanvas/ContinueUI(Clone)"));
        Assert.Equal(1, game.IntPref("revive"));
        // A second release brings ContinueUI back, and Cancel ends the round on the result screen
        // with a best of 3 and one play counted.
        game.Do("touch 1 1\nwait 1\nrelease\nwait 1\nclick UICanvas/ContinueUI(Clone) Cancel");
        Assert.True(Game.Active("UICanvas/GameOver"));
        Assert.Equal("3", Game.Text("UICanvas/GameOver/Best"));
        Assert.Equal(3, CoreData.GetBestScore("song2.mp3"));
        Assert.Equal(1, game.IntPref("PlayCount"));
    }

    [Fact]
    public void PauseStopsTimeAndTheCountDownResumesTheMusic()
    {
        var game = Playing();
        // Pausing one second into the round stops time with Time.timeScale at 0.
        game.Do("click Home Play\nwait 2\ntouch 1 1\nwait 1\npause");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Game.Active("UICanvas/Pause/PauseText"));
        // The stored pause time sits near 1000 ms.
        int at = (int)GameController.controller.pauseTime;
        Assert.InRange(at, 900, 1100);
        // Moving the player to 0 proves that the resumed play below starts from the stored pause
        // time, not from the player's position.
        SuperpoweredSDK.instance.SetPosition(0);
        // The countdown shows 2, then 1, then closes the pause screen, restores timeScale to 1 and
        // plays from the stored time.
        game.Do("click UICanvas/Pause CountDown");
        Assert.Equal("2", Game.Text("UICanvas/Pause/CountDown"));
        game.Do("wait 1.1");
        Assert.Equal("1", Game.Text("UICanvas/Pause/CountDown"));
        game.Do("wait 1.1");
        Assert.False(Game.Active("UICanvas/Pause"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("superpowered: play song2.mp3 at " + at + " ms", game.Output);
    }

    [Fact]
    public void TheResultScreenReplaysAndOffersTheNextSongAndBall()
    {
        var game = Playing();
        // The round is played to its end; the next song offered is one of five titles.
        game.Do("click Home Play\nwait 2\ntouch 1 1\nwait 7\nrelease");
        Assert.Contains(Game.Text("UICanvas/GameOver/NextSong/Text"), new[] { "City Lights", "Ocean Drive", "Starlight", "Free Spirit", "Night Run" });
        // The result screen offers the ball2 material as the next ball.
        Assert.Equal("ball2", Game.Find<MeshRenderer>("UICanvas/GameOver/UnlockBall/Container/Ball").sharedMaterial.name);
        // NextBall_Click runs a rewarded video, opens ball 1, puts its material on the playing
        // ball and hides the offer.
        game.Do("click UICanvas/GameOver NextBall_Click");
        Assert.Contains("rewarded video character_result", game.Output);
        Assert.True(CoreData.IsOpenBall(1));
        Assert.Equal("ball2", Ball.b.mr.sharedMaterial.name);
        Assert.False(Game.Active("UICanvas/GameOver/UnlockBall"));
        string next = Game.Text("UICanvas/GameOver/NextSong/Text");
        // NextSong_Click runs a rewarded video, opens the offered song and loads it as the current
        // song.
        game.Do("click UICanvas/GameOver NextSong_Click\nwait 2");
        Assert.Contains("rewarded video stage_result", game.Output);
        Assert.Equal(SONGTYPE.OPEN, CoreData.GetSongType(CoreData.instance.GetCurrentSong().path, "LOCK"));
        Assert.Equal(next, Spawner.s.song.name);
        // Replay raises the retry counter, keeps the same song and hides the result screen.
        game.Do("touch 1 1\nwait 7\nrelease\nclick UICanvas/GameOver Replay\nwait 2");
        Assert.Equal(1, game.IntPref("retry"));
        Assert.Equal(next, Spawner.s.song.name);
        Assert.False(Game.Active("UICanvas/GameOver"));
    }

    [Fact]
    public void X2DiamondCountsUpAndItsVideoDoublesTheRound()
    {
        var game = Playing();
        // The pop-up counts the round's single diamond up to +1 and hides the ball offer while it
        // is open.
        game.Do("click Home Play\nwait 2\ntouch 1 1\nwait 7\nrelease\nclick UICanvas/GameOver ShowX2Diamond\nwait 2");
        Assert.Equal("+1", Game.Text("UICanvas/X2Diamond(Clone)/Window/Diamonds"));
        Assert.False(Game.Active("UICanvas/GameOver/UnlockBall/Container/Ball"));
        // Its video doubles the round to 2 diamonds, saved and held by GameController, then closes
        // and restores the ball offer.
        game.Do("click UICanvas/X2Diamond(Clone) X2Diamond_Click\nwait 1");
        Assert.Contains("rewarded video double", game.Output);
        Assert.Equal(2, game.IntPref("Diamonds"));
        Assert.Equal(2, GameController.controller.diamond);
        Assert.False(Game.Active("UICanvas/X2Diamond(Clone)"));
        Assert.True(Game.Active("UICanvas/GameOver/UnlockBall/Container/Ball"));
        Assert.Equal("+2", Game.Text("UICanvas/GameOver/Diamonds"));
        Assert.False(Game.Active("UICanvas/GameOver/X2Diamond"));
    }

    [Fact]
    public void TheLuckySpinPaysEachSlotItLandsOnUntilTheLastSpin()
    {
        var game = Playing();
        // The first slot shows +5, and the result screen's own spin button is hidden once the
        // wheel is open.
        game.Do("click Home Play\nwait 2\ntouch 1 1\nwait 7\nrelease\nclick UICanvas/GameOver ShowLuckySpin\nwait 1");
        Assert.Equal("+5", Game.Text("UICanvas/LuckySpin(Clone)/Window/Wheel/1/Text"));
        Assert.False(Game.Active("UICanvas/GameOver/LuckySpin"));
        // This copy tracks the wheel: each slot the draw lands on is removed from it, so the next
        // prediction is made over the slots still on the wheel.
        var wheel = new List<GameObject>(LuckySpin.instance.items);
        for (int spin = 1; spin <= 3; spin++)
        {
            // The draw the wheel makes: a slot named n weighs (5 - n) * 10.
            Random.InitState(spin);
            // For slots named 1, 2 and 3 the weights are 40, 30 and 20; a draw of 50 is past slot
            // 1 (50 - 40 = 10) and lands on slot 2 because 10 < 30.
            int value = Random.Range(0, wheel.Sum(Weight)), at = 0;
            while (value >= Weight(wheel[at])) value -= Weight(wheel[at++]);
            var slot = wheel[at];
            wheel.Remove(slot);
            int diamonds = game.IntPref("Diamonds");
            Random.InitState(spin);
            game.Do("click UICanvas/LuckySpin(Clone) Spin_Click\nwait 15");
            // The prize is checked by slot kind: a slot with a Text child pays its number in
            // diamonds, one with an active Ball opens the private activeBall, and any other opens
            // the private activeSong.
            if (slot.transform.Find("Text") != null)
                Assert.Equal(diamonds + int.Parse(slot.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text), game.IntPref("Diamonds"));
            else if (slot.transform.Find("Ball").gameObject.activeSelf) Assert.True(CoreData.IsOpenBall(Prize<int>("activeBall")));
            else Assert.Equal(SONGTYPE.OPEN, CoreData.GetSongType(Prize<Item>("activeSong").path, "LOCK"));
            // Close appears only after the third spin.
            Assert.Equal(spin == 3, Game.Active("UICanvas/LuckySpin(Clone)/Window/Close"));
        }
        // Three spins leave four items, and the Output log records a count of 3.
        Assert.Equal(4, LuckySpin.instance.items.Count);
        Assert.Contains("Lucky_Spin count=3", game.Output);
    }

    /// <summary>
    /// A slot named 1 weighs 40 and one named 4 weighs 10; a name that is not an integer throws
    /// FormatException.
    /// </summary>
    static int Weight(GameObject slot) => (5 - int.Parse(slot.name)) * 10;
    /// <summary>
    /// Reads a private instance field of the open LuckySpin by reflection; a missing field name or
    /// a wrong T throws.
    /// </summary>
    static T Prize<T>(string field) => (T)typeof(LuckySpin).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(LuckySpin.instance);

    [Fact]
    public void SongDetailsShowInTheGameAndAMessageCanLeadToTheResult()
    {
        var game = new Game(new Dictionary<string, string> { ["CurrentSong"] = "song1.mp3" });
        string list = Path.Combine(game.Backend, "songs", "songlist.json");
        // Setting song1's info in the backend list before Start makes its details show that text
        // and no YouTube button.
        File.WriteAllText(list, File.ReadAllText(list).Replace("\"info\": \"\"", "\"info\": \"Only the beat.\""));
        game.Start().Do("click Home Play\nwait 2\nclick UICanvas ShowSongDetails\nwait 1");
        Assert.Equal("Only the beat.", Game.Text("UICanvas/SongDetails(Clone)/Window/Remote/Info"));
        Assert.False(Game.Active("UICanvas/SongDetails(Clone)/Window/Remote/YouTube"));

        game = Playing();
        game.Do("click Home Play\nwait 2\nclick UICanvas ShowSongDetails\nwait 1");
        // song2's details show its info and YouTube link, and SongName is hidden while the details
        // are open.
        Assert.Equal("A warm night by the sea.\nPiano and strings.", Game.Text("UICanvas/SongDetails(Clone)/Window/Remote/Info"));
        Assert.False(Game.Active("UICanvas/SongName"));
        Assert.Contains("OpenURL: https://www.youtube.com/watch?v=summer-night", game.Do("click UICanvas/SongDetails(Clone) ShowYouTube"));
        game.Do("click UICanvas/SongDetails(Clone) Close\nwait 1");
        // Closing the details brings SongName back.
        Assert.True(Game.Active("UICanvas/SongName"));
        // A message raised with GO_GAMEOVER opens the result screen when it is closed.
        Util.ShowMessage("Over", (int)FUNC_MESSAGE.GO_GAMEOVER);
        game.Do("click UICanvas/MessagePopup(Clone) Close");
        Assert.True(Game.Active("UICanvas/GameOver"));
    }
}
