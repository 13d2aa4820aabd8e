using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The ball tab: child i of ballContainer is ball i. An open ball is chosen; a video ball is opened
/// by a rewarded video, any other for price diamonds.
/// </summary>
public class BallList : MonoBehaviour {
    public static BallList instance;

    public static List<int> videoItems = new List<int> { 3, 6 };

    public GameObject ballContainer;
    public int price = 100;

    private int chosen;

    private void Awake() {
        instance = this;
    }

    private void OnEnable() {
        UpdateBalls();
    }

    void UpdateBalls() {
        for (int i = 0; i < ballContainer.transform.childCount; i++) {
            Transform ball = ballContainer.transform.GetChild(i);
            ball.Find("Lock").gameObject.SetActive(!CoreData.IsOpenBall(i));
            ball.Find("Lock/Text").GetComponent<Text>().text = videoItems.Contains(i) ? LocalizationManager.instance.GetLocalizedValue("VIDEO") : price.ToString();
            ball.Find("Selected").gameObject.SetActive(i == CoreData.GetSelectedBall());
        }
    }

    public void Ball_Click(int id) {
        SoundManager.instance.PlayGameButton();
        chosen = id;
        if (CoreData.IsOpenBall(id)) {
            CoreData.SetSelectedBall(id);
            UpdateBalls();
        } else if (videoItems.Contains(id)) {
            AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKBALL);
        } else if (CoreData.instance.GetDiamonds() >= price) {
            UnlockBall(price);
        } else {
            Util.ShowNeedMore(price, VIDEOREWARD.UNLOCKBALL);
        }
    }

    /// <summary>Opens and chooses the ball clicked last, for price diamonds.</summary>
    public void UnlockBall(int price) {
        CoreData.SetOpenBall(chosen, price);
        UpdateBalls();
    }
}
