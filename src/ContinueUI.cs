using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offered after a fall: continue by video or for price diamonds; short of diamonds, the shop
/// opens and the payment waits for it to close. Cancel ends the run at the result screen.
/// </summary>
public class ContinueUI : MonoBehaviour {
    public int price = 50;
    public Text priceText;

    private bool waitPay;

    private void OnEnable() {
        priceText.text = price.ToString();
    }

    public void Video_Click() {
        SoundManager.instance.PlayGameButton();
        AdsManager.instance.ShowRewardAds(VIDEOREWARD.CONTINUE);
    }

    public void Diamond_Click() {
        SoundManager.instance.PlayGameButton();
        if (CoreData.instance.GetDiamonds() >= price) {
            Pay();
        } else {
            waitPay = true;
            Util.ShowPopUp("Shop").GetComponent<Shop>().SetNeedMore(price - CoreData.instance.GetDiamonds());
        }
    }

    void Pay() {
        TopBar.instance.UpdateDiamond(-price);
        gameObject.SetActive(false);
        GameController.controller.GameContinue(SONG_PLAY_COST.Diamond);
    }

    /// <summary>The shop has closed: pay now if it brought enough diamonds.</summary>
    public void EndWaitPay() {
        if (waitPay) {
            waitPay = false;
            if (CoreData.instance.GetDiamonds() >= price) {
                Pay();
            }
        }
    }

    public void Cancel() {
        waitPay = false;
        gameObject.SetActive(false);
        GameController.controller.Completed();
    }
}
