/*
 * Fills one leaderboard row, either from a UserEntry or, for the pinned current-player row, from a
 * bare rank and score. It chooses medal sprites for ranks 1 to 3, highlights the signed-in user's
 * own row, and starts a coroutine to load the avatar from a photo URL. Every sprite and the rank
 * cap are read from BoardManager.instance, so a board manager must exist before either method
 * runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class BoardItem : MonoBehaviour {
	public Image bg;

	public Image avatarImage;

	public Text nameText;

	public Text scoreText;

	public Image rankBg;

	public Text rankText;

	public string photoUrl;

	public void Setup(UserEntry entry, string boardID, bool isMax) {
		this.nameText.text = entry.name;
		// An entry with no score for this board shows 0 instead of failing.
		if (entry.scores != null && entry.scores.ContainsKey(boardID)) {
			this.scoreText.text = LocalizationManager.instance.GetLocalizedValue("SCORE_X").Replace("{0}", entry.scores[boardID].ToString());
		} else {
			this.scoreText.text = LocalizationManager.instance.GetLocalizedValue("SCORE_X").Replace("{0}", "0");
		}
		this.rankText.text = string.Empty;
		// When isMax is set, ranks 1 to 3 get a medal and no number; the Total board uses the
		// total medals and every other board uses the song medals. Either branch indexes
		// entry.ranks by boardID, so that key must be present.
		if (isMax) {
			switch (entry.ranks[boardID]) {
			case 1L:
				this.rankBg.sprite = (boardID != "Total") ? BoardManager.instance.song_rank1 : BoardManager.instance.total_rank1;
				break;
			case 2L:
				this.rankBg.sprite = (boardID != "Total") ? BoardManager.instance.song_rank2 : BoardManager.instance.total_rank2;
				break;
			case 3L:
				this.rankBg.sprite = (boardID != "Total") ? BoardManager.instance.song_rank3 : BoardManager.instance.total_rank3;
				break;
			default:
				this.rankBg.sprite = BoardManager.instance.rankBgDefault;
				this.rankText.text = entry.ranks[boardID].ToString();
				break;
			}
		} else {
			this.rankBg.sprite = BoardManager.instance.rankBgDefault;
			this.rankText.text = entry.ranks[boardID].ToString();
		}
		if (entry.photoUrl != null) {
			base.StartCoroutine(this.UpdateProfilePhoto(entry.photoUrl));
		} else {
			this.avatarImage.sprite = BoardManager.instance.avatarDefault;
		}
		if (CoreUser.instance.user != null && entry.auId == CoreUser.instance.user.auId) {
			this.bg.sprite = BoardManager.instance.bgMe;
			this.nameText.color = Color.white;
			this.scoreText.color = Color.white;
		} else {
			this.bg.sprite = BoardManager.instance.bgDefault;
			// Other players' names take the rank text's color, and their score uses the same color
			// at 70% alpha.
			this.nameText.color = this.rankText.color;
			Color color = this.rankText.color;
			color.a = 0.7f;
			this.scoreText.color = color;
		}
	}

	/// <summary>
	/// The pinned "me" row shows "--" when there is no positive score, else "999+" (or "20+") when
	/// the rank equals the load cap.
	/// </summary>
	public void SetupMe(long rank, int score, string url) {
		this.scoreText.text = LocalizationManager.instance.GetLocalizedValue("SCORE_X").Replace("{0}", (score <= 0) ? "--" : score.ToString());
		// A score of zero or less hides the rank as well as the score.
		this.rankText.text = ((score <= 0) ? "--" : rank.ToString());
		if (score > 0 && rank == BoardManager.maximumRankLoaded) {
			this.rankText.text = BoardManager.maximumRankLoaded.ToString() + "+";
		}
		// The coroutine is started only while the object is active, because Unity cannot start a
		// coroutine on an inactive GameObject; otherwise the default avatar is shown.
		if (url != null && base.gameObject.activeSelf) {
			base.StartCoroutine(this.UpdateProfilePhoto(url));
		} else {
			this.avatarImage.sprite = BoardManager.instance.avatarDefault;
		}
	}
}
