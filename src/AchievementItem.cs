/*
 * Drives one row of the achievement list. SetValues fills the title, reward, progress bar and
 * claim button from an AchievementObj, and Claim acts on a tap. Share and first-login rows are
 * handled separately: Update runs a 24-hour cooldown from a stored gift time and toggles the
 * status icon, and that icon's active state then gates Claim. A Facebook share pays out in the SDK
 * callback, while a Twitter share opens a web intent and pays out in OnApplicationPause once the
 * app resumes. Both payouts go through CompletedShare, which credits diamonds and stores the new
 * gift time.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Facebook.Unity;
using Firebase.RemoteConfig;

public class AchievementItem : MonoBehaviour
{
    public Text titleText;

    public Text diamondText;

    public Text diamondClaimText;

    public Text subText;

    public Image icon;

    public Image statusIcon;

    public Image progressIcon;

    public Text progressText;

    public AchievementObj obj;

    /// <summary>
    /// Set by TwitterShare and cleared in OnApplicationPause, so only the first resume after
    /// opening the intent pays out.
    /// </summary>
    bool waitReturn;

    public GameObject claimBtn;

    /// <summary>
    /// Hours, minutes and seconds, each padded to two digits.
    /// </summary>
    string TIMEFORMAT = "{0:00} : {1:00} : {2:00}";

    // Use this for initialization
    void Awake()
    {
        // Reads whatever obj holds when the component wakes, before any SetValues call;
        // UNLOCK_SONG_5 rows leave the claim label untouched here.
        if (obj.type != AchievementType.UNLOCK_SONG_5)
        {
            obj.UpdateDiamondFromRemote();
            diamondClaimText.text = obj.diamond.ToString();
        }
    }

    public void SetValues(AchievementObj obj)
    {
        // Refreshes the reward before any label is written, so the row shows the current remote
        // amount.
        obj.UpdateDiamondFromRemote();
        this.obj = obj;
        titleText.text = LocalizationManager.instance.GetLocalizedValue(obj.type.ToString());

        // New-challenge rows hide the diamond reward and show the NEW_CHALLENGE text instead.
        if (obj.isNewChallenge())
        {
            subText.text = LocalizationManager.instance.GetLocalizedValue("NEW_CHALLENGE");
            subText.gameObject.SetActive(true);
            diamondText.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            diamondText.text = obj.diamond.ToString();
            diamondClaimText.text = "+" + diamondText.text;
            subText.gameObject.SetActive(false);
            diamondText.transform.parent.gameObject.SetActive(true);
        }
        icon.sprite = obj.icon;
        claimBtn.SetActive(false);
        // Progress is drawn only for LOCK or UNLOCK with a positive target. For example, current 3
        // and value 10 give "3/10" and a fill of 0.3. RECEIVED rows and a value of 0 hide the
        // status icon.
        if ((obj.status == AchievementStatus.LOCK || obj.status == AchievementStatus.UNLOCK)
            && obj.value > 0)
        {
            progressText.text = obj.current + "/" + obj.value;
            progressIcon.fillAmount = ((float)obj.current) / obj.value;
            statusIcon.gameObject.SetActive(true);
            // At full progress the claim button replaces the status icon, except on new
            // challenges. The progress icon is switched on only while progress is incomplete.
            if (obj.current == obj.value)
            {
                if (!obj.isNewChallenge())
                {
                    claimBtn.SetActive(true);
                    statusIcon.gameObject.SetActive(false);
                }
            }
            else
            {
                progressIcon.gameObject.SetActive(true);
            }
        }
        else
        {
            statusIcon.gameObject.SetActive(false);
        }
    }

    public void Claim()
    {
        SoundManager.instance.PlayGameButton();
        // For share and login rows, the status icon's active state, kept up by Update, decides
        // whether a tap does anything.
        switch (obj.type)
        {
            case AchievementType.FB_SHARE:
                if (statusIcon.gameObject.activeSelf)
                    FacebookShare();
                break;

            case AchievementType.TWITTER_SHARE:
                if (statusIcon.gameObject.activeSelf)
                    TwitterShare();
                break;

            case AchievementType.LOGIN_1ST:
                // Login is offered only while no user is signed in.
                if (statusIcon.gameObject.activeSelf && CoreUser.instance.user == null)
                    CoreUser.instance.FacebookLogin();
                break;

            default:
                // A new challenge opens the Challenge popup and, if already UNLOCK, is only marked
                // RECEIVED without paying diamonds.
                if (obj.isNewChallenge())
                    Util.ShowPopUp("Challenge");
                if (obj.status == AchievementStatus.UNLOCK)
                {
                    if (!obj.isNewChallenge())
                    {
                        SoundManager.instance.PlayCoins();
                        TopBar.instance.UpdateDiamond(obj.diamond, Income_Type.ACHIEVEMENT);
                    }

                    // SetStatus persists the status, so the row does not offer the claim again
                    // after a reload.
                    obj.SetStatus(AchievementStatus.RECEIVED);
                    statusIcon.gameObject.SetActive(false);
                    claimBtn.gameObject.SetActive(false);
                }
                break;
        }
    }


    void Update()
    {
        // Runs every frame, so the countdown text and the icon follow the clock.
        if (obj.type == AchievementType.TWITTER_SHARE || obj.type == AchievementType.FB_SHARE)
        {
            // The gift time is the string written by CompletedShare with DateTime.Now.ToString().
            DateTime lastGotten = DateTime.Parse(Configuration.GetGiftTime(obj.type.ToString()));

            int timeCount = (int)(DateTime.Now - lastGotten).TotalSeconds;

            // The cooldown is 86400 seconds, counted from the last gift time.
            int nextTime = 24 * 3600 - timeCount;

            if (nextTime > 0)
            {
                int hour = nextTime / 3600;
                int min = (nextTime - hour * 3600) / 60;
                // Example: 23 h 59 m 30 s elapsed gives timeCount 86370 and nextTime 30, so the
                // text shows "00 : 00 : 30".
                int sec = nextTime % 60;
                subText.text = String.Format(TIMEFORMAT, hour, min, sec);
                statusIcon.gameObject.SetActive(false);
                return;
            }
            else
            {
                statusIcon.gameObject.SetActive(true);
                subText.text = LocalizationManager.instance.GetLocalizedValue("DAILY_QUEST");
            }
        }
        else if (obj.type == AchievementType.LOGIN_1ST)
        {
            if (CoreUser.instance.user != null)
            {
                statusIcon.gameObject.SetActive(false);
            }
            else
            {
                statusIcon.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// True once 24 hours have passed since the stored Facebook share gift time, using the same
    /// arithmetic as Update.
    /// </summary>
    public static bool IsFacebookShareAvailable()
    {
        DateTime lastGotten = DateTime.Parse(Configuration.GetGiftTime(AchievementType.FB_SHARE.ToString()));

        int timeCount = (int)(DateTime.Now - lastGotten).TotalSeconds;

        int nextTime = 24 * 3600 - timeCount;

        if (nextTime > 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Same 24-hour check as IsFacebookShareAvailable, against the Twitter share gift time.
    /// </summary>
    public static bool IsTwitterAvailable()
    {
        DateTime lastGotten = DateTime.Parse(
            Configuration.GetGiftTime(AchievementType.TWITTER_SHARE.ToString())
            );

        int timeCount = (int)(DateTime.Now - lastGotten).TotalSeconds;
        int nextTime = 24 * 3600 - timeCount;

        if (nextTime > 0)
        {
            return false;
        }
        return true;
    }

    /*
     * Detail:
     * https://developer.twitter.com/en/docs/twitter-for-websites/tweet-button/overview
     */ 
    public void TwitterShare()
    {
        AnalyticHelper.FireEvent(FIRE_EVENT.Twitter_Share);

        // Spaces are removed so the product name forms a single hashtag.
        string productName = Application.productName.Replace(" ", string.Empty);

        string msg = "What an awesome trending music game! \nVery funny, exicting, and challenge!\nCheck it Out! 👉" + Application.productName + "👈 \n" +
            "#" + productName + " " +
            "#Playing #Free #Music #Game #Awesome #Fun #Trending #Trend #Evvezo";

        string url = "https://share.example/app";
        // Only the message text is URL-escaped before it is appended to the intent.
        string tweetURL = "https://twitter.com/intent/tweet?url=" + url + "&text=" + WWW.EscapeURL(msg);
        Application.OpenURL(tweetURL);
        // Arms OnApplicationPause to pay out on the next resume.
        waitReturn = true;
    }

    public void FacebookShare()
    {
        AnalyticHelper.FireEvent(FIRE_EVENT.Facebook_Share);
        // FacebookShareBonus receives the result and decides whether a reward is due.
        FB.ShareLink(new Uri(Util.GetAppUrl()), callback: FacebookShareBonus);
    }

    protected void FacebookShareBonus(IShareResult result)
    {
        // Pays only when the result has no error and was not cancelled.
        if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
        {
            CompletedShare();
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // A false pauseStatus means the app is resuming.
        if (!pauseStatus && waitReturn)
        {
            if (statusIcon.gameObject.activeSelf)
            {
                // Only the Twitter share is rewarded here; the Facebook share pays through its
                // callback.
                switch(obj.type)
                {
                    case AchievementType.TWITTER_SHARE:
                        waitReturn = false;
                        CompletedShare();
                        break;
                }
            }
        }
    }
    private void CompletedShare()
    {
        // Called without an income type here, unlike the Claim path.
        TopBar.instance.UpdateDiamond(obj.diamond);
        statusIcon.gameObject.SetActive(false);
        // Restarts the 24-hour cooldown from now.
        Configuration.SetGiftTime(obj.type.ToString(), DateTime.Now.ToString());
    }
}
