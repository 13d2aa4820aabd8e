using UnityEngine;

/// <summary>
/// Popup for the ad-removal purchase: the button buys product 1, as the shop does.
/// </summary>
public class AdsPurchase : PopupUI {
	private void Awake() {
		AdsPurchase.instance = this;
		AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.ADS_PURCHASE, true);
	}

	public void PurchaseButton() {
		SoundManager.instance.PlayGameButton();
		InAppPurchaser.instance.BuyProduct(1);
	}

	public static AdsPurchase instance;
}
