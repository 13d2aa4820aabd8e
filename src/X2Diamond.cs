/*
 * Pop-up offering to double the diamonds earned in a round through a reward video. Start hides the
 * unlock ball on the game-over screen. Update counts the label up toward GameController's diamond
 * total. Close shows the ball again shortly before the close animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class X2Diamond : PopupUI
{
    public static X2Diamond instance;

    private GameObject ball;

    public Text diamondText;

    float diamondUpdate;

    // Use this for initialization
    void Start()
    {
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.X2Diamond);
        instance = this;
        ball = UIController.ui.gameover.GetComponent<GameCompletedUI>().unlockBall.transform.Find("Container/Ball").gameObject;
        diamondText.text = "+" + GameController.controller.diamond;
        ball.SetActive(false);
    }

    void Update()
    {
        if (diamondUpdate < GameController.controller.diamond)
        {
            // Steps by the full total per second, so the count-up takes about one second; e.g. 50
            // diamonds at 60 fps add about 0.83 per frame.
            diamondUpdate = diamondUpdate + Time.deltaTime * GameController.controller.diamond;
            diamondText.text = "+" + Mathf.Round(diamondUpdate);
        }
        else
        {
            // Once the total is reached, shows the exact value instead of the rounded running one.
            diamondText.text = "+" + GameController.controller.diamond;
        }
    }

    public void X2Diamond_Click()
    {
        SoundManager.instance.PlayGameButton();

        AdsManager.instance.ShowRewardAds(VIDEOREWARD.X2DIAMOND);
    }

    public void X2DiamondFinish()
    {
        // The result screen adds the current amount once more as a video reward and shows the
        // doubled total, e.g. 30 adds 30 and shows 60.
        UIController.ui.gameover.GetComponent<GameCompletedUI>().X2DiamondFinish();
        Close();
    }

    public void Close()
    {
        StartCoroutine(ShowBall());
        base.Close();
    }

    private IEnumerator ShowBall()
    {
        // Fires 0.1 s before HidePopup finishes, e.g. after 0.2 s with the default 0.3. Starting
        // it before base.Close lets it run alongside the hide.
        yield return new WaitForSeconds(animateTime - 0.1f);
        ball.SetActive(true);
    }
}
