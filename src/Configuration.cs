using System;
using UnityEngine;

/// <summary>
/// Persistent settings: the switches of this run and the choices kept in PlayerPrefs (sound, music,
/// language, no-ads, intro, gift times).
/// </summary>
public class Configuration : MonoBehaviour {
    public enum FreeGifts { SHOW, CLOSE }

    public static Configuration instance;

    public bool isNoAds;
    public bool isTutorial;
    public bool isDebug;
    public bool isContentTool;
    public bool showFacebookLogin = true;
    public bool gameloaded;
    public int diamondsVideoBonus = 10;
    public FreeGifts showFreeGifts = FreeGifts.CLOSE;

    private void Awake() {
        if (instance == null) {
            instance = this;
            isNoAds = PlayerPrefs.GetInt("NoAds", 0) == 1;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }
    }

    public bool SoundIsOn() {
        return PlayerPrefs.GetInt("Sound", 1) == 1;
    }

    public bool MusicIsOn() {
        return PlayerPrefs.GetInt("Music", 1) == 1;
    }

    public void SetSoundOn() {
        PlayerPrefs.SetInt("Sound", 1);
    }

    public void SetSoundOff() {
        PlayerPrefs.SetInt("Sound", 0);
    }

    public void SetMusicOn() {
        PlayerPrefs.SetInt("Music", 1);
    }

    public void SetMusicOff() {
        PlayerPrefs.SetInt("Music", 0);
    }

    public void AddNoAds() {
        // The banner is hidden first: with no-ads the ad manager no longer reaches it.
        AdsManager.instance.HideBanner();
        isNoAds = true;
        PlayerPrefs.SetInt("NoAds", 1);
    }

    /// <summary>Ends the loading screen; the intro is over for later runs, and the ads start.</summary>
    public void GameLoaded(bool intro) {
        gameloaded = true;
        if (intro) {
            PlayerPrefs.SetInt("Intro", 0);
        }
        AdsManager.instance.Init();
    }

    public static bool isAdmin() {
        return PlayerPrefs.GetInt("IsAdmin", 0) == 1;
    }

    /// <summary>A DateTime.Parse-able time; long past when the gift was never taken.</summary>
    public static string GetGiftTime(string key) {
        return PlayerPrefs.GetString(key, new DateTime(2000, 1, 1).ToString());
    }

    public static void SetGiftTime(string key, string time) {
        PlayerPrefs.SetString(key, time);
    }

    public static bool IntroIsOn() {
        return PlayerPrefs.GetInt("Intro", 1) == 1;
    }

    public static string GetLanguageID() {
        return PlayerPrefs.GetString("Language", string.Empty);
    }

    public static void SetLanguageID(string code) {
        PlayerPrefs.SetString("Language", code);
    }

    public static bool FreeAddSongIsOn() {
        return PlayerPrefs.GetInt("FreeAddSong", 1) == 1;
    }

    /// <summary>1 shows the rewarded video for the reward AdsManager holds; 0 asks for an interstitial.</summary>
    public static void loadAd(int type) {
        if (type == 1) {
            AdsManager.instance.adn.showAdVideo(AdsManager.instance.GetPlacement());
        } else {
            AdsManager.instance.RequestInterstitialVideo();
        }
    }
}
