/*
 * Shows a diamond gift that steps through a seven-entry table, one claim per calendar day.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The daily gift: one gift a day, the next of the seven days each time.</summary>
public class DailyGift : PopupUI {
    public int[] gifts = { 10, 20, 30, 40, 50, 60, 100 };
    public Text dayText;
    public Text diamondText;
    public GameObject claimButton;

    private int day;

    private void Start() {
        // The day is read once at Start. A value of -1 means today's gift is taken, which hides
        // the claim button.
        day = GetActiveDay();
        claimButton.SetActive(day >= 0);
        if (day >= 0) {
            dayText.text = LocalizationManager.instance.GetLocalizedValue("DAY") + " " + (day + 1);
            diamondText.text = "+" + gifts[day];
        } else {
            dayText.text = LocalizationManager.instance.GetLocalizedValue("GIFT_TAKEN");
            diamondText.text = string.Empty;
        }
    }

    static string Today() {
        return DateTime.Now.ToString("yyyy-MM-dd");
    }

    /// <summary>Today's gift (0 to 6), or -1 once it is taken.</summary>
    public static int GetActiveDay() {
        // Dates are compared as local yyyy-MM-dd strings, so a new gift opens at local midnight
        // rather than 24 hours after the last claim.
        if (PlayerPrefs.GetString("DailyGiftDate", string.Empty) == Today()) {
            return -1;
        }
        // The saved day keeps counting up and wraps here, so after seven claims 7 % 7 gives the
        // first gift again.
        return PlayerPrefs.GetInt("DailyGiftDay", 0) % 7;
    }

    public void Claim() {
        if (day >= 0) {
            // The date and next day are saved before paying, and day becomes -1, so pressing again
            // only closes.
            PlayerPrefs.SetString("DailyGiftDate", Today());
            PlayerPrefs.SetInt("DailyGiftDay", day + 1);
            TopBar.instance.UpdateDiamond(gifts[day], Income_Type.DAILY_GIFT);
            day = -1;
        }
        Close();
    }
}
