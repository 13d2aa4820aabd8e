using UnityEngine;
using UnityEngine.UI;

/// <summary>A "watch a video for diamonds" button (home, free gifts, shop); the one whose video is shown is instance.</summary>
public class VideoDiamondBtn : MonoBehaviour {
    public static VideoDiamondBtn instance;

    public Text bonusText;

    private void OnEnable() {
        ShowBonus();
    }

    public void Video_Click() {
        instance = this;
        SoundManager.instance.PlayGameButton();
        AdsManager.instance.ShowRewardAds(VIDEOREWARD.GETDIAMOND);
    }

    public void IncreaseDiamondsVideoBonus() {
        Configuration.instance.diamondsVideoBonus += 5;
        ShowBonus();
    }

    void ShowBonus() {
        if (bonusText != null) {
            bonusText.text = "+" + Configuration.instance.diamondsVideoBonus;
        }
    }
}
