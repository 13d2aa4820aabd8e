/*
 * Builds a scrolling popup of reward-video offers: one cloned button for each video ball the
 * player has not opened and for each song whose type is NORMAL, stacked one item height apart
 * below the Gift and FreeDiamond rows. Each clone is a FreeVideoItem that receives its position in
 * buttonList as its index. When clicked, the item writes that index into currentIndex, and
 * CompletedVideoAds later uses it to tell the same item its video finished. The static instance
 * lets those items and ShowPopUp reach the open popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FreeVideo : PopupUI {
    public Sprite ballSprite, diamondSprite, musicSprite;
    public GameObject button, buttonVideoDiamond;
    List<GameObject> buttonList;
    public static FreeVideo instance;
    public int currentIndex = -1;
    float positionY;
    public RectTransform container;

    void Awake() {
        instance = this;
        GameObject gift = button.transform.parent.Find("Gift").gameObject;
        GameObject diamond = button.transform.parent.Find("FreeDiamond").gameObject;
        // FreeDiamond and the template button both sit one item height below Gift; clones copy the
        // template's position and are then shifted further down from there.
        diamond.transform.localPosition = gift.transform.localPosition + Vector3.down * SongList.itemHeight;
        button.transform.localPosition = gift.transform.localPosition + Vector3.down * SongList.itemHeight;
    }

    void Start() {
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.FREE_GIFT);
        Util.UpdateBannerContent(this.transform);
        buttonList = new List<GameObject>();
        BuildList();
        // The container height covers every added row plus a fixed 240 margin, so BuildList must
        // run first for positionY to hold the total.
        container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, positionY + 240);
    }

    public void BuildList() {
        positionY = 0;
        // When the video-diamond offer is not enabled at home, it appears here instead and takes
        // the first row, so later rows start one item height lower.
        if (!RemoteCfg.GetBool(RemoteCfg.Key.VideoDiamondAtHome_Enable)) {
            buttonVideoDiamond.SetActive(true);
            positionY += SongList.itemHeight;
        }
        else {
            buttonVideoDiamond.SetActive(false);
        }
        // add ball 
        foreach(int id in BallList.videoItems) {
            if (!CoreData.IsOpenBall(id)) {
                AddButton(FREEVIDEO_TYPE.BALL, ballSprite, null, id);
            }
        }
        foreach(Item song in RemoteFilesData.instance.songList.Values) {
            if (CoreData.GetSongType(song.path, song.type) == SONGTYPE.NORMAL) {
                AddButton(FREEVIDEO_TYPE.SONG, musicSprite, song.path, 0);
            }
        }
    }

    void AddButton(FREEVIDEO_TYPE type, Sprite bg, string idString, int idInt) {
        GameObject item = GameObject.Instantiate(button);
        item.SetActive(true);
        // The index is the count before the Add below, so it equals this item's position in
        // buttonList, which CompletedVideoAds relies on.
        item.GetComponent<FreeVideoItem>().SetValues(type, bg, idString, idInt, buttonList.Count);
        item.transform.SetParent(button.transform.parent, false);
        // Shifts the clone down from the template's position by the running offset; for example
        // with an itemHeight of 100 and the diamond row shown, the first clone moves 100 down and
        // the second 200.
        DelayUpdate(item, positionY);
        buttonList.Add(item);

        // add position
        positionY += SongList.itemHeight;
    }   

    void DelayUpdate(GameObject item, float y) {
        if (item != null) {
            RectTransform rect = item.GetComponent<RectTransform>();
            rect.anchoredPosition += Vector2.down * y;
        }
    }

    public static void ShowPopUp() {
        if (instance == null) {
            SoundManager.instance.PlayGameButton();
            Util.ShowPopUp("FreeVideo");
        }
    }

    public void CompletedVideoAds() {
        if (buttonList.Count > currentIndex && buttonList[currentIndex] != null) {
            buttonList[currentIndex].GetComponent<FreeVideoItem>().Completed();
        }
    }

    public new void Close() {
        // Marks the free-gift state as closed before the base popup close runs.
        Configuration.instance.showFreeGifts = Configuration.FreeGifts.CLOSE;
        base.Close();
    }
}
