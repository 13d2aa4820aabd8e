/*
 * Checks CSVReader's grid shape and quoting, LocalizationManager's language and key fallbacks, and
 * how achievements are worked out again from saved preferences at start-up.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The rules the game rests on: CSV and localization, achievements.</summary>
public class RulesTests
{
    [Fact]
    public void CsvGridKeepsQuotedFieldsAndOneSpareColumnAndRow()
    {
        // The grid is indexed [column, row]; 2 columns and 3 kept lines give bounds 2 and 3, one
        // spare each; doubled quotes become one, the quoted comma stays, and the blank line is
        // skipped, so "z" is in row 2.
        string[,] grid = CSVReader.SplitCsvGrid("Key,English\nA,\"x, \"\"y\"\"\"\n\nB,z", true);
        Assert.Equal(2, grid.GetUpperBound(0));
        Assert.Equal(3, grid.GetUpperBound(1));
        Assert.Equal("x, \"y\"", grid[1, 1]);
        Assert.Equal("z", grid[1, 2]);
        // Without skipping, "a", "" and "b" are three rows (bound 3); skipping the blank line
        // leaves two (bound 2).
        Assert.Equal(3, CSVReader.SplitCsvGrid("a\n\nb", false).GetUpperBound(1));
        Assert.Equal(2, CSVReader.SplitCsvGrid("a\n\nb", true).GetUpperBound(1));
    }

    [Fact]
    public void LocalizationFallsBackToEnglishAndThenToTheKey()
    {
        new Game().Start();
        // French is not a column, so the English text is used, with its escaped \n turned into a
        // line break.
        LocalizationManager.instance.GetDictionary("Key,English,Vietnamese\nHELLO,Hello\\nthere,Xin chào", "French");
        Assert.Equal("Hello\nthere", LocalizationManager.instance.GetLocalizedValue("HELLO"));
        // A key missing from the table comes back with its underscore replaced by a space.
        Assert.Equal("DAILY QUEST", LocalizationManager.instance.GetLocalizedValue("DAILY_QUEST"));
        // The supported list is the header row, Key included.
        Assert.Equal(new List<string> { "Key", "English", "Vietnamese" }, LocalizationManager.instance.supportedList);
    }

    [Fact]
    public void AchievementProgressIsWorkedOutAgainAtStart()
    {
        // A retry count of 30 leaves RETRY_50 locked at 30, and the saved REVIVE_20 value makes it
        // RECEIVED.
        var game = new Game(new Dictionary<string, string> { ["retry"] = "30", ["achie_REVIVE_20"] = "3" }).Start();
        var retry = AchievementObj.GetByType(AchievementType.RETRY_50);
        Assert.Equal(AchievementStatus.LOCK, retry.status);
        Assert.Equal(30, retry.current);
        Assert.Equal(AchievementStatus.RECEIVED, AchievementObj.GetByType(AchievementType.REVIVE_20).status);
        var challenge = AchievementObj.GetByType(AchievementType.UNLOCK_SONG_10);
        // UNLOCK_SONG_10 counts as a new challenge and UNLOCK_SONG_5 does not.
        Assert.True(challenge.isNewChallenge());
        Assert.False(AchievementObj.GetByType(AchievementType.UNLOCK_SONG_5).isNewChallenge());
    }
}
