/*
 * Popup telling the player how many diamonds they lack and offering a reward video for them.
 * SetNeedMore stores the reward type and extra transform that Video_Click later passes to the ad
 * request, and CompleteReward clears the diamond balance and closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class NeedDiamonds : PopupUI {
    public static NeedDiamonds instance;
    public Text title;
    VIDEOREWARD rewardType;
    Transform extra;

    int needMore;

    void Awake() {
        instance = this;
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.NEED_DIAMONDS);
    }

    /// <summary>
    /// needMore is the shortfall shown in the title through the {0} placeholder.
    /// </summary>
    public void SetNeedMore(int needMore, VIDEOREWARD rewardType, Transform extra) {
        this.needMore = needMore;
        title.text = LocalizationManager.instance.GetLocalizedValue("NEED_MORE_DIAMONDS").Replace("{0}", needMore.ToString());
        this.rewardType = rewardType;
        this.extra = extra;
    }

    public void Video_Click() {
        SoundManager.instance.PlayGameButton();
        AnalyticHelper.NeedMore("popup_video_watch");
        AdsManager.instance.ShowRewardAds(rewardType, null, extra);
    }

    public void CompleteReward() {
        if (TopBar.instance != null) {
            // Subtracting the whole current balance leaves zero while letting TopBar update its
            // display; without TopBar the balance is set to zero directly.
            TopBar.instance.UpdateDiamond(-CoreData.instance.GetDiamonds(), Income_Type.NONE);
        }
        else {
            CoreData.instance.SetDiamonds(0);
        }
        Close();
    }

    public new void Close() {
        base.Close();
        // If the continue screen is still showing when this popup closes, it is cancelled too.
        if (UIController.ui != null && UIController.ui.continueui.gameObject.activeSelf) {
            UIController.ui.continueui.GetComponent<ContinueUI>().Cancel();
        }
    }
}
