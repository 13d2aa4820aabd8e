/*
 * A popup that announces one newly unlocked achievement and pays its diamond reward when claimed.
 * instance is set on wake so that CheckTypes opens no second copy while it exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementPopUp : PopupUI
{
    public static AchievementPopUp instance;

    public Text diamondText;

    public Text achievementName;

    AchievementObj obj;

    private void Awake()
    {
        instance = this;
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.ACHIEVEMENT_POPUP, true);
    }

    public void SetObj(AchievementObj obj)
    {
        this.obj = obj;
        obj.UpdateDiamondFromRemote();

        this.diamondText.text = "+" + obj.diamond;
        this.achievementName.text = LocalizationManager.instance.GetLocalizedValue(obj.type.ToString());

        Physics.gravity = new Vector3(0, -9.8f, 0);
    }

    public void Claim()
    {
        SoundManager.instance.PlayCoins();
        obj.SetStatus(AchievementStatus.RECEIVED);
        TopBar.instance.UpdateDiamond(obj.diamond, Income_Type.ACHIEVEMENT);
        Close();
    }
}
