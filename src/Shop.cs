/*
 * Shop pop-up that lays out purchase packages, starts purchases and applies their results. Start
 * records the instance, stacks packages 2 to 5 under the optional package 0, and writes fixed
 * price and title labels on them. PurchasePackage reads the diamond count from the package's text
 * into the static amount. It then completes the purchase at once for admins or hands it to
 * InAppPurchaser. CompletedPurchase grants no-ads for package 1 or adds amount as diamonds.
 * Because isNeedMore and amount are static, they outlive a single shop instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Shop : PopupUI
{

    public static Shop instance;
    public Text title;

    private string[] originalPrice;

    /// <summary>
    /// Static so the static CompletedPurchase can see the flag set by SetNeedMore.
    /// </summary>
    public static bool isNeedMore = false;
    
    /// <summary>
    /// Diamonds for the pending package, stored where the static CompletedPurchase, which takes
    /// only an id, can read them.
    /// </summary>
    public static int amount = 0;

    private void Start()
    {
        instance = this;
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.SHOP);
        UpdatePosition();
        AnalyticHelper.IAP_Impression();
        originalPrice = new string[5];
        // Only packages 2 to 5 get labels here; packages 0 and 1 keep their prefab text.
        for (int i = 2; i <= 5; i++)
        {
            if(i == 2)
            {
                transform.Find("Window/Package" + i + "/Btn").GetChild(0).GetComponent<Text>().text = "6元";
                transform.Find("Window/Package" + i + "/Title").GetComponent<Text>().text = "小礼包";
            }
            if(i == 3)
            {
                transform.Find("Window/Package" + i + "/Btn").GetChild(0).GetComponent<Text>().text = "12元";
                transform.Find("Window/Package" + i + "/Title").GetComponent<Text>().text = "中礼包";
            }
            if(i == 4)
            {
                transform.Find("Window/Package" + i + "/Btn").GetChild(0).GetComponent<Text>().text = "18元";
                transform.Find("Window/Package" + i + "/Title").GetComponent<Text>().text = "大礼包";
            }
            if(i == 5)
            {

                transform.Find("Window/Package" + i + "/Btn").GetChild(0).GetComponent<Text>().text = "30元";
                transform.Find("Window/Package" + i + "/Title").GetComponent<Text>().text = "超大礼包";
            }
        }
    }

    private void UpdatePosition()
    {
        GameObject package0 = transform.Find("Window/Package0").gameObject;
        GameObject package1 = transform.Find("Window/Package1").gameObject;
        GameObject package2 = transform.Find("Window/Package2").gameObject;
        GameObject package3 = transform.Find("Window/Package3").gameObject;
        GameObject package4 = transform.Find("Window/Package4").gameObject;
        GameObject package5 = transform.Find("Window/Package5").gameObject;
        // Packages stack downward from package 0's y, one itemHeight apart. With
        // VideoDiamondAtHome_Enable on, package 0 is hidden and package 2 takes its slot.
        // Otherwise package 2 sits one row lower, e.g. with package 0 at 300 and itemHeight 100,
        // packages 2 to 5 land at 200, 100, 0 and -100.
        float y = package0.transform.localPosition.y;
        if (RemoteCfg.GetBool(RemoteCfg.Key.VideoDiamondAtHome_Enable))
        {
            package0.SetActive(false);
        }
        else
        {
            y -= SongList.itemHeight;
        }
        // Package 1 is hidden in every case, so no row is reserved for it.
        package1.SetActive(false);
        package2.transform.localPosition = Vector3.up * y;
        y -= SongList.itemHeight;
        package3.transform.localPosition = Vector3.up * y;
        y -= SongList.itemHeight;
        package4.transform.localPosition = Vector3.up * y;
        y -= SongList.itemHeight;
        package5.transform.localPosition = Vector3.up * y;
    }

    public void SetNeedMore(int needMore)
    {
        // Puts the shortfall in place of the {0} placeholder in the localized text, e.g. 25.
        title.text = LocalizationManager.instance.GetLocalizedValue("NEED_MORE_DIAMONDS").Replace("{0}", "" + needMore);
        isNeedMore = true;
    }

    public bool IsNeedMore() 
    {
        return isNeedMore;
    }   

    public void PurchasePackage(int id)
    {
        // Package 1 grants no diamonds, so amount keeps its previous value. For other packages a
        // label like "+500" is parsed after the plus sign is stripped; int.Parse throws on any
        // other format.
        if (id != 1)
        {
            amount = int.Parse(instance.transform.Find("Window/Package" + id + "/Text").GetComponent<Text>().text.Replace("+", string.Empty));
        }
        SoundManager.instance.PlayGameButton();
        // Admins skip the store and are credited immediately.
        if (Configuration.isAdmin())
        {
            Shop.CompletedPurchase(id);
        }
        else
        {
            InAppPurchaser.instance.BuyProduct(id);
        }

        // Reports the price on the package's button label, which Start fills.
        string price = transform.Find("Window/Package" + id + "/Btn").GetChild(0).GetComponent<Text>().text;
        AnalyticHelper.IAP_Click(InAppPurchaser.instance.GetProductID(id), price, originalPrice[id - 1]);
    }

    public static void CompletedPurchase(int id)
    {
        if(isNeedMore)
        {
            AnalyticHelper.NeedMore("popup_shop_purchase");

        }
        if (id == 1)
        {
            Configuration.instance.AddNoAds();
            // instance can be null when no shop has started; the layout refresh is then skipped.
            if (instance != null)
            {
                instance.UpdatePosition();
            }
        }
        else
        {
            // Uses the static amount left by the most recent PurchasePackage call.
            TopBar.instance.UpdateDiamond(amount, Income_Type.IAP);
        }
        Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("PURCHASE_SUCCESS"));
    }

    public void Close()
    {
        base.Close();
        // Also tells an open continue screen to stop waiting for payment.
        if (UIController.ui != null && UIController.ui.continueui.gameObject.activeSelf)
        {
            UIController.ui.continueui.GetComponent<ContinueUI>().EndWaitPay();
        }
    }
}
