/*
 * Runs the home screen: it switches among content tabs with a crossfade between two background
 * images, keeps the achievement badge, the admin button and the video-or-shop button in step with
 * configuration, and opens popups such as tips and the daily gift. Start calls ShowHome before the
 * music, the daily gift and rate checks, so tab 0 is shown first. Each tab method plays the button
 * sound, sets analytics and hands a fixed index to ChangeContentTo, so bgs and contentTabs need an
 * entry for every index used.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

public class HomeManager : MonoBehaviour {

    public static HomeManager instance;

    public GameObject homeContainer;

    public GameObject adminButton;
    public GameObject videoDiamondButton;

    public BallList ballList;

    public Image bg1;
    public Image bg2;

    public Text songName;
    public GroundMusic groundMusic;
    public GameObject[] bottomButtons;

    public Sprite[] bgs;
    public GameObject[] contentTabs;

    /// <summary>
    /// Index of the visible tab. It starts at 0, so the first ChangeContentTo(0) only activates tab
    /// 0, with no crossfade.
    /// </summary>
    private int activeId;
    /// <summary>
    /// Tab actions return early while this is set. ChangeContentTo sets it and clears it again
    /// before returning.
    /// </summary>
    private bool onTransition;

    public Image disk;
    public Image diskMain;

    public Sprite[] listDisks;

    public static bool isShowEster = false;

    // for badge
    public GameObject achievementBadge;
    public Text achievementBadgeText;

    private void Awake() {
        instance = this;

        // Runs in Awake so the video and shop children match the no-ads setting before Start and
        // ShowHome read them.
        UpdateUINoAds();
    }

    public void UpdateUINoAds() {
        if (Configuration.instance.isNoAds) {
            videoDiamondButton.transform.Find("BtnVideo").gameObject.SetActive(false);
            videoDiamondButton.transform.Find("BtnShop").gameObject.SetActive(true);
        } else {
            videoDiamondButton.transform.Find("BtnVideo").gameObject.SetActive(true);
            videoDiamondButton.transform.Find("BtnShop").gameObject.SetActive(false);
        }
    }

    public void BtnDiamondShop_Click() {
        Debug.Log("HomeManager===================BtnDiamondShop_Click");
        // The static shop fields are set before the purchase request for product 2 starts.
        Shop.isNeedMore = false;
        Shop.amount = 120;
        InAppPurchaser.instance.BuyProduct(2);
    }
    
    private void Start() {
        ShowHome();
        groundMusic.PlayMusic();

        // The daily gift opens by itself only when the intro is off and DailyGift reports an
        // active day of 0 or more.
        if (!Configuration.IntroIsOn() && DailyGift.GetActiveDay() >= 0) {
            Util.ShowPopUp("DailyGift");
        }

        RateUs.CheckAndOpenRate();

        if (RemoteCfg.GetBool(RemoteCfg.Key.VideoDiamondAtHome_Enable)) {
            videoDiamondButton.SetActive(true);
        } else {
            videoDiamondButton.SetActive(false);
            // The profile button is found by its full scene path, so the path must match the
            // hierarchy.
            GameObject.Find("Home/SongList/ScrollView/Viewport/Content/Menu/TopBar/Profile").GetComponent<Button>().interactable = false;
        }
    }

    // Button Bottom

    public void ShowHome_Click() {
        if (onTransition) {
            return;
        }

        SoundManager.instance.PlayGameButton();
        ShowHome();
    }

    public void UpdateBadgeCount() {
        int count = 0;
        
        // Counts unlocked achievements that are not new challenges. With three unlocked, one of
        // them a new challenge, the badge shows 2; with none, the badge is hidden.
        for (int i = 0; i < CoreData.instance.achievementList.Count; i++) {
            if (CoreData.instance.achievementList[i].status == AchievementStatus.UNLOCK
            && !CoreData.instance.achievementList[i].isNewChallenge()) {
                count++;
            }

        }

        if (count > 0) {
            achievementBadge.SetActive(true);
            achievementBadgeText.text = count.ToString();
        } else {
            achievementBadge.SetActive(false);
        }
    }

    public void ShowHome() {
        // If no-ads is on but the video button still shows, Util.GoToHome is called, and the
        // method then carries on.
        if (Configuration.instance.isNoAds && videoDiamondButton.transform.Find("BtnVideo").gameObject.activeSelf) {
            Util.GoToHome();
        }
        
        // The admin button is set before the onTransition check, so it follows
        // Configuration.isAdmin even when the rest returns early.
        if (Configuration.isAdmin()) {
            adminButton.SetActive(true);
        } else {
            adminButton.SetActive(false);
        }

        if (onTransition) {
            return;
        }

        UpdateBadgeCount();

        TopBar.instance.ToggleDiamond(true);

        Item currentItem = CoreData.instance.GetCurrentSong();
        songName.text = currentItem.name;

        // The disk sprite changes only when the song's theme index is inside listDisks; otherwise
        // the previous sprite stays.
        if (listDisks.Length > CoreData.GetSelectedTheme(currentItem.path)) {
            diskMain.sprite = listDisks[CoreData.GetSelectedTheme(currentItem.path)];
        }

        if (Tips.instance != null) {
            GameObject.Destroy(Tips.instance.gameObject);
        }

        ChangeContentTo(0);

        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.HOME);
    }

    public void AdminButton_click() {
        if (DevInfo.instance == null) {
            // Storing the popup in DevInfo.instance keeps later clicks from opening another one.
            DevInfo.instance = Util.ShowPopUp("DevInfo").GetComponent<DevInfo>();
        }
    }

    public void ShowBallList() {
        if (onTransition) {
            return;
        }

        SoundManager.instance.PlayGameButton();

        TopBar.instance.ToggleDiamond(true);
        ChangeContentTo(1);

        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.BALL_LIST);
    }

    public void ShowAchievement() {
        if (onTransition) {
            return;
        }

        SoundManager.instance.PlayGameButton();

        TopBar.instance.ToggleDiamond(true);
        ChangeContentTo(2);

        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.ACHIEVEMENT);
    }

    public void ShowSettings() {
        if (onTransition) {
            return;
        }

        SoundManager.instance.PlayGameButton();

        AnalyticHelper.ButtonClick(FIRE_EVENT.Button_Settings);

        ChangeContentTo(3);

        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.SETTINGS);
    }

    public void ShowTips(int style) {
        SoundManager.instance.PlayGameButton();

        // Tips open only when none exists, and style 1 also logs the button. The location is set
        // in every case, including the style 2 call from SceneFader during a download.
        if (Tips.instance == null) {
            GameObject tips = Util.ShowPopUp("Tips");
            tips.GetComponent<Tips>().SetStyle(style);
            if (style == 1) {
                AnalyticHelper.ButtonClick(FIRE_EVENT.Button_Tips);
            }
        }

        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.TIPS);
    }

    public void ShowDailyGift() {
        SoundManager.instance.PlayGameButton();

        Util.ShowPopUp("DailyGift");

        AnalyticHelper.ButtonClick(FIRE_EVENT.Button_DailyReward);
    }

    public void ShowLeaderBoard() {
        TopBar.instance.ShowLeaderBoard();
    }

    public void Play() {
        Util.GoToGamePlay();
        groundMusic.StopMusic();
    }

    private void ChangeContentTo(int index) {
        if (index != activeId) {
            onTransition = true;

            Image from, to;

            // bg1 and bg2 take turns. The active one is faded and hidden, while the other takes
            // the new background and fades from alpha 0 to 1 over 0.3 seconds.
            if (bg1.transform.gameObject.activeSelf) {
                to = bg2;
                from = bg1;
            } else {
                to = bg1;
                from = bg2;
            }

            to.transform.gameObject.SetActive(true);
            to.sprite = bgs[index];
            to.canvasRenderer.SetAlpha(0.0f);
            to.CrossFadeAlpha(1f, 0.3f, false);

            from.CrossFadeAlpha(0, 0.3f, false);
            // The old tab is hidden before activeId changes, because after the assignment activeId
            // points at the new tab.
            contentTabs[activeId].SetActive(false);

            from.transform.gameObject.SetActive(false);

            activeId = index;
            onTransition = false;
            contentTabs[activeId].SetActive(true);
        } else {
            // For the same index, the tab is only re-activated and the background stays.
            contentTabs[activeId].SetActive(true);
        }
    }
}
