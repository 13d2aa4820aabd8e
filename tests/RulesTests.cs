using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: CSV and localization, song types and unlocks, achievements, downloads.</summary>
public class RulesTests
{
    [Fact]
    public void CsvGridKeepsQuotedFieldsAndOneSpareColumnAndRow()
    {
        string[,] grid = CSVReader.SplitCsvGrid("Key,English\nA,\"x, \"\"y\"\"\"\n\nB,z", true);
        Assert.Equal(2, grid.GetUpperBound(0));
        Assert.Equal(3, grid.GetUpperBound(1));
        Assert.Equal("x, \"y\"", grid[1, 1]);
        Assert.Equal("z", grid[1, 2]);
        Assert.Equal(3, CSVReader.SplitCsvGrid("a\n\nb", false).GetUpperBound(1));
        Assert.Equal(2, CSVReader.SplitCsvGrid("a\n\nb", true).GetUpperBound(1));
    }

    [Fact]
    public void LocalizationFallsBackToEnglishAndThenToTheKey()
    {
        new Game().Start();
        LocalizationManager.instance.GetDictionary("Key,English,Vietnamese\nHELLO,Hello\\nthere,Xin chào", "French");
        Assert.Equal("Hello\nthere", LocalizationManager.instance.GetLocalizedValue("HELLO"));
        Assert.Equal("DAILY QUEST", LocalizationManager.instance.GetLocalizedValue("DAILY_QUEST"));
        Assert.Equal(new List<string> { "Key", "English", "Vietnamese" }, LocalizationManager.instance.supportedList);
    }

    [Fact]
    public void SongUnlocksAreSavedUnderThePathAndSpendTheirPrice()
    {
        var game = new Game(new Dictionary<string, string> { ["Diamonds"] = "300", ["CurrentSong"] = "gone.mp3" }).Start();
        Assert.Equal("song1.mp3", CoreData.instance.GetCurrentSong().path);
        Assert.Equal(SONGTYPE.VIDEO, CoreData.GetSongType("song4.mp3", "VIDEO"));
        CoreData.instance.SetOpenSong("song4.mp3", -1);
        CoreData.instance.SetOpenSong("song3.mp3", 100, true);
        Assert.Equal(SONGTYPE.OPEN, CoreData.GetSongType("song4.mp3", "VIDEO"));
        Assert.Equal(200, game.IntPref("Diamonds"));
        Assert.Equal(4, AchievementObj.GetByType(AchievementType.UNLOCK_SONG_5).current);
    }

    [Fact]
    public void AchievementProgressIsWorkedOutAgainAtStart()
    {
        var game = new Game(new Dictionary<string, string> { ["retry"] = "30", ["achie_REVIVE_20"] = "3" }).Start();
        var retry = AchievementObj.GetByType(AchievementType.RETRY_50);
        Assert.Equal(AchievementStatus.LOCK, retry.status);
        Assert.Equal(30, retry.current);
        Assert.Equal(AchievementStatus.RECEIVED, AchievementObj.GetByType(AchievementType.REVIVE_20).status);
        var challenge = AchievementObj.GetByType(AchievementType.UNLOCK_SONG_10);
        Assert.True(challenge.isNewChallenge());
        Assert.False(AchievementObj.GetByType(AchievementType.UNLOCK_SONG_5).isNewChallenge());
    }

    [Fact]
    public void ASongNeedsDataUntilBothFilesOfTheListsVersionAreThere()
    {
        var game = new Game().Start();
        var data = RemoteFilesData.instance;
        Assert.True(data.IsNewData("song2.mp3"));
        Assert.Equal(FILE_DATA_STATUS.DOWNLOADING, data.currentFileStatus);
        Directory.CreateDirectory(Path.Combine(game.Data, "songs"));
        File.WriteAllText(RemoteFilesData.LocalPath("song2.mp3"), "");
        Assert.True(data.IsNewData("song2.mp3"));
        File.WriteAllText(RemoteFilesData.LocalPath("song2.bin"), "1.0");
        Assert.True(data.IsNewData("song2.mp3"));
        Assert.Equal(FILE_DATA_STATUS.NEED_UPDATE, data.currentFileStatus);
        PlayerPrefs.SetInt("versionsong2.mp3", 1);
        Assert.False(data.IsNewData("song2.mp3"));
        Assert.Equal(FILE_DATA_STATUS.READY, data.currentFileStatus);
    }
}
