using UnityEngine;

/// <summary>
/// Popup for the ad-removal purchase; the button here only plays the click sound.
/// </summary>
public class AdsPurchase : PopupUI {
	private void Awake() {
		AdsPurchase.instance = this;
		AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.ADS_PURCHASE, true);
	}

	public void PurchaseButton() {
		SoundManager.instance.PlayGameButton();
	}

	public static AdsPurchase instance;
}
