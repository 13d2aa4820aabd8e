/*
 * Top bar for the diamond balance, score, and the leaderboard, shop and free-video buttons.
 * UpdateDiamond writes each change to CoreData at once, while the displayed number counts toward
 * it over several frames. Update consumes updateAmount in steps of updateAmountFrame, with
 * updateSign giving the direction; PlayTextEffect briefly flashes the signed change first when the
 * bar is active.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TopBar : MonoBehaviour
{
    public Text diamiondText;
    public GameObject diamondContainer;
    public Text scoreTextWhite, scoreTextBlack;
    public static TopBar instance;
    /// <summary>
    /// Diamonds still to be added to or removed from the displayed count, with updateAmountFrame as
    /// the per-frame step.
    /// </summary>
    int updateAmount = 0;
    int updateAmountFrame = 0;
    public Text diamondPlusText;
    public Animation diamondPlusAnim;
    public Animation scorePlusAnim;
    public Animation highScoreAnim;
    private int updateSign = 1;
    private void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    void Start()
    {
        diamiondText.text = CoreData.instance.GetDiamonds().ToString();
    }

    // Update is called once per frame
    void Update()
    {
        if (updateAmount > 0)
        {
            // Each frame takes one step; the last step uses the remainder. An amount of 10 with a
            // step of 4 shows +4, +4, then +2.
            if (updateAmount - updateAmountFrame > 0)
            {
                updateAmount -= updateAmountFrame;
            }
            else
            {
                updateAmountFrame = updateAmount;
                updateAmount = 0;
            }
            // The displayed text is parsed and adjusted, so it must hold a plain integer.
            diamiondText.text = (int.Parse(diamiondText.text) + updateSign * updateAmountFrame).ToString();
        }
    }
    public void UpdateDiamond(int change, Income_Type type = Income_Type.NONE)
    {
        if (type != Income_Type.NONE)
        {
            AnalyticHelper.Currency_Income(type, change);
        }
        // The coin sound plays only for gains of 5 or more; any loss plays the buy sound.
        if(change > 0)
        {
            if (change >= 5)
            {
                SoundManager.instance.PlayCoins();
                
            }
        }
        else
        if(change < 0)
        {
            SoundManager.instance.PlayBuy();
        }
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(PlayTextEffect(change));
        }
        else
        {
            // The change is netted with what is still pending: the sum gives the direction
            // (updateSign) and the magnitude.
            int pending = updateSign * updateAmount + change;
            updateSign = pending < 0 ? -1 : 1;
            updateAmount = Mathf.Abs(pending);
            // The step scales with the amount: with deltaTime 0.016 and 500 pending, (int)8 times
            // 4 gives 32. With 50 pending it is (int)0.8, which is 0, so it is raised to 1.
            updateAmountFrame = (int)(Time.deltaTime * updateAmount) * 4;
            if (updateAmountFrame == 0)
            {
                updateAmountFrame = 1;
            }
        }
        CoreData.instance.IncreaseDiamonds(change);
    }
    IEnumerator PlayTextEffect(int amount)
    {
        string strAmount;
        if (amount > 0)
        {
            strAmount = "+" + amount;
        }
        else
        {
            strAmount = "-" + Mathf.Abs(amount);
        }
        // Shows the signed change for 0.4 s, then queues it for counting with the same netting and
        // step rule used when the bar is inactive.
        diamondPlusText.text = strAmount;
        if (diamondPlusText.transform.gameObject.activeSelf)
        {
            diamondPlusAnim.Play();
        }
        else
        {
            diamondPlusAnim.Play();
            diamondPlusText.transform.gameObject.SetActive(true);
        }
        yield return new WaitForSeconds(0.4f);
        diamondPlusText.transform.gameObject.SetActive(false);
        int pending = updateSign * updateAmount + amount;
        updateSign = pending < 0 ? -1 : 1;
        updateAmount = Mathf.Abs(pending);
        updateAmountFrame = (int)(Time.deltaTime * updateAmount) * 4;
        if (updateAmountFrame == 0)
        {
            updateAmountFrame = 1;
        }
    }

    public void UpdateScore(int score)
    {
        scoreTextWhite.text = score.ToString();
        scoreTextBlack.text = scoreTextWhite.text;
        scorePlusAnim.Play();
    }
    public void ToggleDiamond(bool enable)
    {
        diamondContainer.SetActive(enable);
    }

    public void ShowLeaderBoard()
    {
        SoundManager.instance.PlayGameButton();
        int totalScore = 0;
        if (totalScore == 0)
        {
            // Sums the best score of every remote song and saves it under the key Total.
            foreach (string key in RemoteFilesData.instance.songList.Keys)
            {
                totalScore += CoreData.GetBestScore(key);
            }
            CoreData.SetBestScore(totalScore, "Total");
        }

        // Opens the leaderboard only if none is open, passing the computed total.
        if (BoardManager.instance == null)
        {
            GameObject popup = Util.ShowPopUp("LeaderBoard");
            popup.GetComponent<BoardManager>().SetupBoard("Total", totalScore);

        }
    }

    public void ToggleScore(bool enable)
    {
        if (scoreTextBlack != null)
        {
            scoreTextBlack.transform.parent.gameObject.SetActive(enable);
            // Diamonds are hidden here whatever enable is.
            diamondContainer.SetActive(false);
        }
    }

    public void GamePrepare()
    {
        scoreTextWhite.text = GameController.controller.score.ToString();
        scoreTextBlack.text = scoreTextWhite.text;
    }
    public void ShowShop()
    {
        if (Shop.instance == null)
        {
            SoundManager.instance.PlayGameButton();
            Util.ShowPopUp("Shop");
            AnalyticHelper.ButtonClick(FIRE_EVENT.Button_Shop);
        }
    }

    public void ShowFreeVideo()
    {
        SoundManager.instance.PlayGameButton();
        AnalyticHelper.ButtonClick(FIRE_EVENT.Button_FreeVideo);
        // Free gifts are flagged to show only when the home screen exists.
        if (HomeManager.instance != null) Configuration.instance.showFreeGifts = Configuration.FreeGifts.SHOW;
        FreeVideo.ShowPopUp();
    }
}
