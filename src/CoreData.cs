using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Persistent player data kept in PlayerPrefs: diamonds, the current song, song, ball and theme
/// unlocks, best scores and stars, and the achievement list set in the scene.
/// </summary>
public class CoreData : MonoBehaviour {
    public static CoreData instance;

    public List<AchievementObj> achievementList;

    public Gradient[] ballGradient;

    private void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }
    }

    /// <summary>Once the song list is there, each achievement's status and progress are worked out again.</summary>
    IEnumerator Start() {
        while (!RemoteFilesData.instance.IsReady()) {
            yield return null;
        }
        foreach (AchievementObj obj in achievementList) {
            obj.UpdateStatus(true);
        }
    }

    public int GetDiamonds() {
        return PlayerPrefs.GetInt("Diamonds", 0);
    }

    public void SetDiamonds(int diamonds) {
        PlayerPrefs.SetInt("Diamonds", diamonds);
    }

    public void IncreaseDiamonds(int change) {
        SetDiamonds(GetDiamonds() + change);
    }

    /// <summary>The saved song while it still exists, else the first open song, else the first song.</summary>
    public Item GetCurrentSong() {
        string path = PlayerPrefs.GetString("CurrentSong", string.Empty);
        RemoteFilesData data = RemoteFilesData.instance;
        if (data.songList.ContainsKey(path)) {
            return data.songList[path];
        }
        if (data.localSongList.ContainsKey(path)) {
            return data.localSongList[path];
        }
        Item open = data.songList.Values.FirstOrDefault(song => GetSongType(song.path, song.type) == SONGTYPE.OPEN);
        return open ?? data.songList.Values.Concat(data.localSongList.Values).FirstOrDefault();
    }

    public static void SetCurrentSong(string path) {
        PlayerPrefs.SetString("CurrentSong", path);
    }

    /// <summary>The status saved under the song's path, else the type the song list gives.</summary>
    public static SONGTYPE GetSongType(string path, string type) {
        string saved = PlayerPrefs.GetString(path, string.Empty);
        return (SONGTYPE)Enum.Parse(typeof(SONGTYPE), saved != string.Empty ? saved : type);
    }

    /// <summary>Opens a song; a price above 0 is spent, through the top bar when showChange.</summary>
    public void SetOpenSong(string id, int price = 0, bool showChange = false) {
        PlayerPrefs.SetString(id, SONGTYPE.OPEN.ToString());
        Spend(price, showChange);
        AchievementObj.CheckTypes(new AchievementType[] {
            AchievementType.UNLOCK_SONG_5, AchievementType.UNLOCK_SONG_10, AchievementType.UNLOCK_SONG_ALL
        });
    }

    static void Spend(int price, bool showChange) {
        if (price <= 0) {
            return;
        }
        if (showChange && TopBar.instance != null) {
            TopBar.instance.UpdateDiamond(-price);
        } else {
            instance.IncreaseDiamonds(-price);
        }
    }

    /// <summary>A song not open yet (hidden and paid ones aside), for a prize; any song when none is left.</summary>
    public Item GetRandomSong() {
        SONGTYPE[] prizes = { SONGTYPE.LOCK, SONGTYPE.VIDEO, SONGTYPE.PUSH, SONGTYPE.NORMAL };
        List<Item> songs = RemoteFilesData.instance.songList.Values.ToList();
        List<Item> locked = songs.Where(song => prizes.Contains(GetSongType(song.path, song.type))).ToList();
        if (locked.Count > 0) {
            songs = locked;
        }
        return songs.Count == 0 ? null : songs[UnityEngine.Random.Range(0, songs.Count)];
    }

    /// <summary>The Total board's score is the sum of the song bests, as TopBar sums it.</summary>
    public static int GetBestScore(string id) {
        if (id == "Total") {
            return RemoteFilesData.instance.songList.Keys.Sum(song => GetBestScore(song));
        }
        return PlayerPrefs.GetInt("bestscore" + id, 0);
    }

    public static void SetBestScore(int score, string id) {
        PlayerPrefs.SetInt("bestscore" + id, score);
    }

    public static int GetBestStars(string id) {
        return PlayerPrefs.GetInt("beststars" + id, 0);
    }

    public static void SetBestStars(int stars, string id) {
        PlayerPrefs.SetInt("beststars" + id, stars);
    }

    public static int GetSelectedTheme(string song) {
        return PlayerPrefs.GetInt("SelectedTheme", 0);
    }

    public void SetSelectedTheme(int id) {
        PlayerPrefs.SetInt("SelectedTheme", id);
    }

    public static bool IsOpenTheme(int id) {
        return id == 0 || PlayerPrefs.GetInt("theme" + id, 0) == 1;
    }

    public static void SetOpenTheme(int id) {
        PlayerPrefs.SetInt("theme" + id, 1);
        AchievementObj.CheckTypes(new AchievementType[] { AchievementType.UNLOCK_THEME_2, AchievementType.UNLOCK_THEME_ALL });
    }

    public static bool IsOpenBall(int id) {
        return id == 0 || PlayerPrefs.GetInt("ball" + id, 0) == 1;
    }

    /// <summary>Opens and selects a ball; a price above 0 is spent.</summary>
    public static void SetOpenBall(int id, int price) {
        PlayerPrefs.SetInt("ball" + id, 1);
        SetSelectedBall(id);
        Spend(price, true);
        AchievementObj.CheckTypes(new AchievementType[] {
            AchievementType.UNLOCK_BALL_5, AchievementType.UNLOCK_BALL_10, AchievementType.UNLOCK_BALL_ALL
        });
    }

    public static int GetSelectedBall() {
        return PlayerPrefs.GetInt("SelectedBall", 0);
    }

    public static void SetSelectedBall(int id) {
        PlayerPrefs.SetInt("SelectedBall", id);
    }
}
