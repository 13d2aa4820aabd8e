/*
 * Credits popup that shows the app version. A click above the bottom 5% of the screen closes it,
 * while clicks within that strip count toward opening the DevInfo popup, which happens at once for
 * admins.
 */
using UnityEngine;
using UnityEngine.UI;

public class Credit : PopupUI {
	public Text versionText;

	public static Credit instance;

	/// <summary>
	/// The count is static, so it carries across openings of the popup during a session.
	/// </summary>
	private static int versionClick;

	private void Start() {
		Credit.instance = this;
		this.versionText.text = "V" + Application.version;
		AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.CREDIT, true);
	}

	private void Update() {
		if (Input.GetMouseButtonDown(0)) {
			if (Input.mousePosition.y > Screen.height * 0.05f) {
				this.Close();
			} else {
				this.VersionClick();
			}
		}
	}

	public void VersionClick() {
		// The counter reaches 21 after 21 clicks, so the 22nd click opens DevInfo, stores the
		// IsAdmin flag, and closes the credits; nothing happens if DevInfo is already open.
		if (Credit.versionClick > 20 || Configuration.isAdmin()) {
			if (DevInfo.instance == null) {
				AnalyticHelper.FireString("IsAdmin");
				PlayerPrefs.SetInt("IsAdmin", 1);
				this.Close();
				DevInfo.instance = Util.ShowPopUp("DevInfo").GetComponent<DevInfo>();
			}
		} else {
			Credit.versionClick++;
		}
	}
}
