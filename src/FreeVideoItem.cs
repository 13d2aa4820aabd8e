/*
 * One row of the free-gift popup: either an hourly diamond gift with a live countdown, or a
 * video-locked ball, theme or song. FreeVideo calls SetValues once after cloning to set the kind,
 * ids and index. Button_Click then either starts a reward video or, once the row is unlocked,
 * plays with the item, and Completed unlocks it after the video. Whether a row is unlocked is read
 * from its Play child being active, which Completed switches on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class FreeVideoItem : MonoBehaviour {
    public Text title, text;
    public Image bg, ballPreview;
    public FREEVIDEO_TYPE type = FREEVIDEO_TYPE.HOURLY;

    string idString;
    int idInt, index;

    string freeText = string.Empty, TIMEFORMAT = "{0:00} : {1:00}";
    public Color giftColorInactive;
    Color giftColor;
    Image giftImg;

    void Awake() {
        // Only the hourly row shows a diamond amount; the localized text is rewritten from 10 to 5
        // to match the 5 diamonds granted in Button_Click.
        if (type == FREEVIDEO_TYPE.HOURLY) {
            title.text = LocalizationManager.instance.GetLocalizedValue("X_DIAMONDS").Replace("10", "5");
            giftImg = transform.Find("Image").GetComponent<Image>();
            giftColor = giftImg.color;
        }
        freeText = LocalizationManager.instance.GetLocalizedValue("FREE");
    }

    void Update() {
        if (type == FREEVIDEO_TYPE.HOURLY) {
            // The stored claim time is re-parsed every frame, and the gift becomes free again 1800
            // seconds after it; for example 75 seconds after a claim, time is 1725 and the text
            // reads 28 : 45 with the icon in the inactive color.
            DateTime lastTime = DateTime.Parse(Configuration.GetGiftTime("hourlygift_time"));
            double timePassed = DateTime.Now.Subtract(lastTime).TotalSeconds;
            double time = 1800 - timePassed;
            if (time > 0) {
                text.text = string.Format(TIMEFORMAT, (int)(time / 60), (int)(time % 60));
                giftImg.color = giftColorInactive;
            }
            else {
                text.text = freeText;
                giftImg.color = giftColor;
            }
        }
    }

    public void SetValues(FREEVIDEO_TYPE type, Sprite bg, string idString, int idInt, int index) {
        this.type = type;
        this.bg.sprite = bg;
        this.idString = idString;
        this.idInt = idInt;
        this.index = index;
        text.text = LocalizationManager.instance.GetLocalizedValue("WATCH_A_VIDEO");
        if (this.type == FREEVIDEO_TYPE.BALL) {
            // Ball rows borrow their preview sprite from the home ball list, taking the first
            // child of the container child at position idInt.
            title.text = "Ball " + idInt;
            ballPreview.gameObject.SetActive(true);
            GameObject ball = HomeManager.instance.ballList.ballContainer.transform.GetChild(idInt).transform.GetChild(0).gameObject;
            ballPreview.sprite = ball.GetComponent<Image>().sprite;
        }
        else if (this.type == FREEVIDEO_TYPE.THEME) {
            title.text = LocalizationManager.instance.GetLocalizedValue("THEME2_NAME") + " " + LocalizationManager.instance.GetLocalizedValue("THEME");
        }
        else {
            // Any other type is treated as a song and looked up by its path in the remote song
            // list.
            title.text = RemoteFilesData.instance.songList[idString].name;
        }
    }

    public void Button_Click() {
        // Stores this row's index so FreeVideo.CompletedVideoAds can route the finished video back
        // to it.
        if (FreeVideo.instance != null)
            FreeVideo.instance.currentIndex = index;
        SoundManager.instance.PlayGameButton();

        bool isUnlocked = transform.Find("Play").gameObject.activeSelf;

        Dictionary<string, object> properties;
        // The analytics event names where the gifts were opened: the home event while the state is
        // SHOW, the game-over event otherwise.
        if (Configuration.instance.showFreeGifts == Configuration.FreeGifts.SHOW) {
            properties = new Dictionary<string, object>();
            properties.Add("Type", type.ToString());
            AnalyticHelper.FireEvent(FIRE_EVENT.Free_Gift_Home, properties);
        }
        else {
            properties = new Dictionary<string, object>();
            properties.Add("Type", type.ToString());
            AnalyticHelper.FireEvent(FIRE_EVENT.Free_Gift_Gameover, properties);
        }

        switch (type) {
            case FREEVIDEO_TYPE.BALL:
            if (!isUnlocked) {
                AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKBALL);
            }
            else {
                CoreData.SetSelectedBall(idInt);
                Util.GoToGamePlay();
            }
            break;
            case FREEVIDEO_TYPE.THEME:
            if (!isUnlocked) {
                AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKTHEME);
            }
            else {
                CoreData.instance.SetSelectedTheme(idInt);
                Util.GoToGamePlay();
            }
            break;
            case FREEVIDEO_TYPE.SONG:
            if (!isUnlocked) {
                AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKSONG, RemoteFilesData.instance.songList[idString].name);
            }
            else {
                Util.GoToGamePlay(idString);
                if (HomeManager.instance != null) {
                    HomeManager.instance.groundMusic.StopMusic();
                }
            }
            break;
            case FREEVIDEO_TYPE.HOURLY:
            // The hourly gift is granted only when isShake returns true; claiming resets the
            // stored time, which restarts the 30-minute countdown in Update.
            if (ItweenShakeEffect.isShake()) {
                Configuration.SetGiftTime("hourlygift_time", DateTime.Now.ToString());
                TopBar.instance.UpdateDiamond(5, Income_Type.HOURLY_GIFT);
            }
            break;
        }
    }

    public void Completed() {
        switch (type) {
            case FREEVIDEO_TYPE.BALL:
            // Turning on Play marks the row unlocked, so the next click plays instead of asking
            // for another video.
            transform.Find("Play").gameObject.SetActive(true);
            CoreData.SetOpenBall(idInt, 0);
            Util.GoToGamePlay();
            break;
            case FREEVIDEO_TYPE.THEME:
            transform.Find("Play").gameObject.SetActive(true);
            CoreData.SetOpenTheme(idInt);
            break;
            case FREEVIDEO_TYPE.SONG:
            transform.Find("Play").gameObject.SetActive(true);
            // The song unlock goes through SongList when it exists, otherwise straight to
            // CoreData; either way gameplay then starts with that song.
            if (SongList.instance != null) {
                SongList.instance.OpenSongByID(idString);
            }
            else {
                CoreData.instance.SetOpenSong(idString, 0);
            }
            Util.GoToGamePlay(idString);
            break;
        }
    }
}
