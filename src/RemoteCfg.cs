/*
 * Fetches Remote Config once at start with no cache age and activates what arrives. It marks
 * itself loaded whether the fetch succeeds or fails, and EndLoad lets callers stop waiting early.
 * Every typed getter goes through Get, which takes a value only when its source is the remote one
 * and otherwise uses the string from the defaults table. That string is then parsed: numbers with
 * the invariant culture, and booleans as "true" or "1" in any case. The getters are static and
 * read Firebase directly, so a fetched value counts only once it has been activated.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Firebase.Extensions;
using Firebase.RemoteConfig;
using UnityEngine;

/// <summary>
/// Persistent access to Remote Config: each key answers the fetched value, or its default below
/// when the fetch brought none.
/// </summary>
public class RemoteCfg : MonoBehaviour {
    /// <summary>
    /// Each member's name, through ToString in Get, is the Remote Config key that is looked up, so
    /// renaming a member changes which remote value it reads.
    /// </summary>
    public enum Key {
        Ad_DelayBeforeFirstFS, Ad_DelayBetweenFS, Ad_DelayBetweenRVAndFS, Ad_MaxGamesBetweenFS,
        Enable_NoelEvent, Enable_SongInfo, IronSourceSegment, LuckySpin_DecreaseProbability,
        LuckySpin_MaxSpin, Price_Upload_Song, PushNewSongDate, RateAtPlayCount,
        RateAtScore, Reborn_UIStyle, Unlock_NewChallenge, VideoDiamondAtHome_Enable,
        Video_LocalSong, LuckySpin_Item1, LuckySpin_Item2, LuckySpin_Item3,
        LuckySpin_Item4, LuckySpin_Item5, LuckySpin_Item6, Diamond_LOGIN_1ST,
        Diamond_FB_SHARE, Diamond_TWITTER_SHARE, Diamond_SCORE_100, Diamond_SCORE_250,
        Diamond_SCORE_500, Diamond_SCORE_1000, Diamond_STARS_1, Diamond_STARS_10,
        Diamond_STARS_ALL, Diamond_UNLOCK_SONG_5, Diamond_UNLOCK_SONG_10, Diamond_UNLOCK_SONG_ALL,
        Diamond_UNLOCK_BALL_5, Diamond_UNLOCK_BALL_10, Diamond_UNLOCK_BALL_ALL, Diamond_UNLOCK_THEME_2,
        Diamond_UNLOCK_THEME_ALL, Diamond_RETRY_50, Diamond_RETRY_100, Diamond_REVIVE_20,
        Diamond_REVIVE_50, Diamond_HIGHEST_SCORE, Diamond_PERFECT_10
    }

    /// <summary>
    /// Each Key needs an entry here: Get indexes this table directly, so a missing entry throws
    /// KeyNotFoundException whenever no remote value exists for that key.
    /// </summary>
    static readonly Dictionary<Key, string> defaults = new Dictionary<Key, string> {
        { Key.Ad_DelayBeforeFirstFS, "60" },
        { Key.Ad_DelayBetweenFS, "60" },
        { Key.Ad_DelayBetweenRVAndFS, "30" },
        { Key.Ad_MaxGamesBetweenFS, "3" },
        { Key.Enable_NoelEvent, "false" },
        { Key.Enable_SongInfo, "true" },
        { Key.IronSourceSegment, "" },
        { Key.LuckySpin_DecreaseProbability, "true" },
        { Key.LuckySpin_MaxSpin, "3" },
        { Key.Price_Upload_Song, "50" },
        { Key.PushNewSongDate, "1" },
        { Key.RateAtPlayCount, "5" },
        { Key.RateAtScore, "50" },
        { Key.Reborn_UIStyle, "0" },
        { Key.Unlock_NewChallenge, "10" },
        { Key.VideoDiamondAtHome_Enable, "true" },
        { Key.Video_LocalSong, "2" },
        { Key.LuckySpin_Item1, "5" },
        { Key.LuckySpin_Item2, "10" },
        { Key.LuckySpin_Item3, "20" },
        { Key.LuckySpin_Item4, "0" },
        { Key.LuckySpin_Item5, "30" },
        { Key.LuckySpin_Item6, "50" },
        { Key.Diamond_LOGIN_1ST, "20" },
        { Key.Diamond_FB_SHARE, "20" },
        { Key.Diamond_TWITTER_SHARE, "20" },
        { Key.Diamond_SCORE_100, "10" },
        { Key.Diamond_SCORE_250, "10" },
        { Key.Diamond_SCORE_500, "10" },
        { Key.Diamond_SCORE_1000, "10" },
        { Key.Diamond_STARS_1, "10" },
        { Key.Diamond_STARS_10, "10" },
        { Key.Diamond_STARS_ALL, "10" },
        { Key.Diamond_UNLOCK_SONG_5, "10" },
        { Key.Diamond_UNLOCK_SONG_10, "10" },
        { Key.Diamond_UNLOCK_SONG_ALL, "10" },
        { Key.Diamond_UNLOCK_BALL_5, "10" },
        { Key.Diamond_UNLOCK_BALL_10, "10" },
        { Key.Diamond_UNLOCK_BALL_ALL, "10" },
        { Key.Diamond_UNLOCK_THEME_2, "10" },
        { Key.Diamond_UNLOCK_THEME_ALL, "10" },
        { Key.Diamond_RETRY_50, "10" },
        { Key.Diamond_RETRY_100, "10" },
        { Key.Diamond_REVIVE_20, "10" },
        { Key.Diamond_REVIVE_50, "10" },
        { Key.Diamond_HIGHEST_SCORE, "10" },
        { Key.Diamond_PERFECT_10, "10" },
    };

    public static RemoteCfg instance;

    private bool loaded;

    private void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }
    }

    private void Start() {
        // TimeSpan.Zero asks for fresh values rather than cached ones. ContinueWithOnMainThread
        // runs the callback on Unity's main thread, so loaded is set there.
        FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero).ContinueWithOnMainThread(task => {
            if (task.IsFaulted || task.IsCanceled) {
                Debug.Log("Remote config not fetched, defaults apply");
            } else {
                // Fetched values take effect only after activation; until then GetValue answers
                // with what was active before.
                FirebaseRemoteConfig.ActivateFetched();
            }
            // This is set on failure too, so IsLoaded turns true either way and callers go on with
            // the defaults.
            loaded = true;
        });
    }

    public bool IsLoaded() {
        return loaded;
    }

    /// <summary>Stops waiting for the fetch; the defaults apply to what it has not brought.</summary>
    public void EndLoad() {
        loaded = true;
    }

    static string Get(Key key) {
        ConfigValue value = FirebaseRemoteConfig.GetValue(key.ToString());
        // Any source other than RemoteValue falls back to this table.
        return value.Source == ValueSource.RemoteValue ? value.StringValue : defaults[key];
    }

    public static int GetInt(Key key) {
        // Truncates toward zero: "2.9" gives 2 and "-1.5" gives -1; text that does not parse gives
        // 0.
        return (int)GetFloat(key);
    }

    public static float GetFloat(Key key) {
        float value;
        // The invariant culture keeps "2.5" readable on devices whose culture uses a decimal
        // comma. Any value that does not parse, including the empty IronSourceSegment default,
        // gives 0.
        return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
    }

    public static bool GetBool(Key key) {
        string value = Get(key).ToLower();
        // Case is ignored: "TRUE" and "1" give true, while "yes" or "0" give false.
        return value == "true" || value == "1";
    }

    public static string GetString(Key key) {
        return Get(key);
    }
}
