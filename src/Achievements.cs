/*
 * Shows the achievement list as rows cloned from a template item, with one clone made in Awake for
 * each entry in CoreData's shared achievement list. Each time the panel is enabled, the list is
 * sorted by status and then type, the clones are filled in that order and stacked downward from
 * the template's start height, and the scroll container is resized to fit them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Achievements : MonoBehaviour {
	public GameObject item;

	public RectTransform container;

	public static Achievements instance;

	private List<GameObject> items = new List<GameObject>();

	private float startY;

	private void Awake() {
		Achievements.instance = this;
		Util.UpdateBannerContent(base.transform);
		for (int i = 0; i < CoreData.instance.achievementList.Count; i++) {
			// Clones start unparented; OnEnable later attaches them beside the template.
			this.items.Add(UnityEngine.Object.Instantiate<GameObject>(this.item));
		}
		GameObject fbLogin = this.item.transform.parent.Find("FBLogin").gameObject;
		GameObject fbShare = this.item.transform.parent.Find("FBShare").gameObject;
		GameObject twitterShare = this.item.transform.parent.Find("TwitterShare").gameObject;
		// The template takes over the FBLogin button's slot, so the first row lands where that
		// button was, and startY records that height.
		this.item.transform.localPosition = fbLogin.transform.localPosition;
		this.startY = this.item.transform.localPosition.y;
		fbLogin.SetActive(false);
		fbShare.SetActive(false);
		twitterShare.SetActive(false);
	}

	private void OnEnable() {
		Configuration.loadAd(0);
		float positionY = 0f;
		// Sorting happens in place on the shared CoreData list, so any other reader of
		// achievementList sees the sorted order too.
		CoreData.instance.achievementList.Sort(delegate(AchievementObj x, AchievementObj y) {
			int order = x.status.CompareTo(y.status);
			if (order == 0) {
				order = x.type.CompareTo(y.type);
			}
			return order;
		});
		for (int i = 0; i < CoreData.instance.achievementList.Count; i++) {
			this.items[i].GetComponent<AchievementItem>().SetValues(CoreData.instance.achievementList[i]);
			this.items[i].SetActive(true);
			this.items[i].transform.SetParent(this.item.transform.parent, false);
			// Row i sits at startY minus i times itemHeight; with an itemHeight of 100, the third
			// row lands at startY - 200.
			this.DelayUpdate(this.items[i], positionY);
			positionY += SongList.itemHeight;
		}
		// The container height is the summed row heights plus 500 units of slack past the last
		// row.
		this.container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, positionY + 500f);
	}

	private void DelayUpdate(GameObject item, float y) {
		if (item != null) {
			RectTransform rect = item.GetComponent<RectTransform>();
			rect.anchoredPosition = Vector2.up * (this.startY - y);
		}
	}

	public void Close() {
		base.gameObject.SetActive(false);
		SoundManager.instance.PlayGameButton();
		HomeManager.instance.ShowHome();
	}
}
