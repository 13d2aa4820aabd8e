/*
 * Covers the start path from loading to Home or the first-run tutorial, plus persistence across
 * Restart of remote config, language, rate-us and admin prefs. Each test seeds prefs or a remote
 * config file, starts the Game, drives it with Do and reads prefs, displayed text and the output
 * log. Restart checks that a value written in one run shapes the next start.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Start-up, languages, settings, credit and rate-us.</summary>
public class StartupTests
{
    [Fact]
    public void LoadingReachesHomeWithTheSongList()
    {
        // The seeded balance of 7 must reach the top bar, and the song list shows both opened and
        // locked rows.
        var game = new Game(new Dictionary<string, string> { ["Diamonds"] = "7" }).Start();
        string shown = game.Do("wait 3\nshow");
        Assert.Contains("scene: Home", game.Output);
        Assert.Contains("Opened(Clone)", shown);
        Assert.Contains("\"Summer Night\"", shown);
        Assert.Contains("Locked(Clone)", shown);
        Assert.Equal("7", Game.Text("Home/TopBar/Diamonds/Text"));
    }

    [Fact]
    public void FirstRunPlaysTheTutorialThenTheIntroIsOver()
    {
        // home: false starts a first run, which enters Theme0 in tutorial mode rather than Home.
        var game = new Game(home: false).Start();
        game.Do("wait 2");
        Assert.Contains("scene: Theme0", game.Output);
        Assert.True(Configuration.instance.isTutorial);
        Assert.Equal("Tutorial Beat", Game.Text("UICanvas/SongName"));
        // Three seconds into a held touch a touch tip shows while the game continues. Four seconds
        // later the game is over and Intro is stored as 0.
        game.Do("touch 1 1\nwait 3");
        Assert.True(Game.Active("UICanvas/TouchTip"));
        Assert.False(Game.Active("UICanvas/GameOver"));
        game.Do("wait 4");
        Assert.True(Game.Active("UICanvas/GameOver"));
        Assert.Equal(0, game.IntPref("Intro"));
        // After Intro is cleared, a restart goes straight to Home.
        game.Restart().Do("wait 2");
        Assert.Contains("scene: Home", game.Output);
    }

    [Fact]
    public void RemoteConfigValuesAreKeptForTheNextStart()
    {
        var game = new Game();
        File.WriteAllText(Path.Combine(game.Backend, "remoteconfig.json"), "{\"Enable_NoelEvent\": true, \"Price_Upload_Song\": 75}");
        game.Start().Do("wait 2");
        // Carriage returns are removed so the trailing newline only matches a plain "scene: Home"
        // line and not Home2.
        Assert.Contains("scene: Home\n", game.Output.Replace("\r", ""));
        Assert.Equal(75, RemoteCfg.GetInt(RemoteCfg.Key.Price_Upload_Song));
        // The event flag from the first run's remote config is kept, so the second start opens
        // Home2.
        game.Restart().Do("wait 2");
        Assert.Contains("scene: Home2", game.Output);
    }

    [Fact]
    public void LanguageSelectionRelabelsAtOnceAndIsKept()
    {
        var game = new Game().Start();
        game.Do("wait 1\nclick Home ShowSettings\nclick Home/Settings ShowLanguageSelection\nwait 1");
        Assert.Equal("Sound", Game.Text("Home/Settings/ScrollView/Viewport/Content/Sound/Text"));
        // Picking Vietnamese relabels the open settings at once and stores the choice, which still
        // applies after Restart.
        game.Do("click LanguageSelection(Clone)/Window/Languages/Vietnamese");
        Assert.Equal("Âm thanh", Game.Text("Home/Settings/ScrollView/Viewport/Content/Sound/Text"));
        Assert.Equal("Tiếng Việt", Game.Text("Home/Settings/ScrollView/Viewport/Content/Language/Value"));
        Assert.Equal("Vietnamese", game.Pref("Language"));
        game.Restart().Do("wait 1\nclick Home ShowSettings\nwait 1");
        Assert.Equal("Âm thanh", Game.Text("Home/Settings/ScrollView/Viewport/Content/Sound/Text"));
    }

    [Fact]
    public void SettingsToggleSoundAndMusic()
    {
        var game = new Game().Start();
        game.Do("wait 1\nclick Home ShowSettings");
        // The music toggle stops and restarts the home track and shows OFF between the two clicks.
        string music = game.Do("click Home/Settings MusicToggle");
        Assert.Contains("audio: stop home", music);
        Assert.Equal("OFF", Game.Text("Home/Settings/ScrollView/Viewport/Content/Music/Toggle/Text"));
        Assert.Contains("audio: play home", game.Do("click Home/Settings MusicToggle"));
        // Sound off stores 0, and later button clicks log no button sound.
        game.Do("click Home/Settings SoundToggle");
        Assert.Equal(0, game.IntPref("Sound"));
        Assert.DoesNotContain("audio: button", game.Do("click Home ShowBallList"));
    }

    [Fact]
    public void CreditTapsOpenTheDeveloperPanelAndMakeAnAdmin()
    {
        var game = new Game().Start();
        game.Do("wait 1\nclick Home ShowSettings\nclick Home/Settings ShowCredit\nwait 1");
        Assert.Equal("V1.0.0", Game.Text("Credit(Clone)/Window/Version"));
        // 21 taps on the bottom strip of the credit screen are not enough. The 22nd opens the
        // developer panel, stores IsAdmin as 1, closes the credit and shows the Admin button on
        // Home.
        for (int i = 0; i < 21; i++) game.Do("touch 500 20\nframes 1\nrelease");
        Assert.False(Game.Active("DevInfo(Clone)"));
        game.Do("touch 500 20\nframes 1\nrelease\nwait 1");
        Assert.True(Game.Active("DevInfo(Clone)"));
        Assert.Equal(1, game.IntPref("IsAdmin"));
        Assert.False(Game.Active("Credit(Clone)"));
        game.Do("click Home/Settings Close");
        Assert.True(Game.Active("Home/Admin"));
    }

    [Fact]
    public void CreditClosesOnATapAboveTheBottomStrip()
    {
        var game = new Game().Start();
        // A touch at height 50, inside the bottom strip, leaves the credit open. After a release,
        // a touch at 900 closes it.
        game.Do("click Home ShowSettings\nclick Home/Settings ShowCredit\nwait 1\ntouch 500 50\nwait 1");
        Assert.True(Game.Active("Credit(Clone)"));
        game.Do("release\ntouch 500 900\nwait 1");
        Assert.False(Game.Active("Credit(Clone)"));
    }

    [Fact]
    public void RateUsOpensOncePlayCountAndBestScorePassTheThresholds()
    {
        // A play count of 5 and a best of 51 meet the rate-us conditions, so the popup opens at
        // start.
        var game = new Game(new Dictionary<string, string> { ["PlayCount"] = "5", ["bestscoresong1.mp3"] = "51" }).Start();
        game.Do("wait 1");
        Assert.True(Game.Active("RateUs(Clone)"));
        // Rate later stores 1, which stops the popup at the next start. Rating from settings opens
        // the store page and stores 99.
        game.Do("click RateUs(Clone) RateLater\nwait 1");
        Assert.Equal(1, game.IntPref("RateLater"));
        game.Restart().Do("wait 1");
        Assert.False(Game.Active("RateUs(Clone)"));
        Assert.Contains("OpenURL: http://play.google.com/store/apps/details?id=", game.Do("click Home ShowSettings\nclick Home/Settings RateUs"));
        Assert.Equal(99, game.IntPref("RateLater"));
    }
}
