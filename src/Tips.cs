/*
 * Tips pop-up with two styles chosen by SetStyle. Style 1 shows the first title and a close button
 * and records the TIPS location. Any other value shows the second title with no close button.
 */
using UnityEngine;

public class Tips : PopupUI
{
    public GameObject title1;
    public GameObject title2;
    public GameObject closeBtn;

    public static Tips instance;

    private void Awake()
    {
        instance = this;
    }

    public void SetStyle(int style)
    {
        if (style == 1)
        {
            title1.SetActive(true);
            title2.SetActive(false);
            closeBtn.SetActive(true);
            AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.TIPS);
        }
        else
        {
            title1.SetActive(false);
            title2.SetActive(true);
            closeBtn.SetActive(false);
        }
    }
}
