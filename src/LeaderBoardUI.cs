/*
 * Shows the signed-in user's photo and total rank and opens the leaderboard popup. OnEnable
 * refreshes both from CoreUser each time the panel shows, and FriendLoadedTrigger is called again
 * once friends are loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class LeaderBoardUI : MonoBehaviour {
    public static LeaderBoardUI instance;
    public Image profileImage;
    public Text profileText;

    private void Awake() {
        instance = this;
    }

    // Runs each time the profile is shown, so a sign-in made while it was hidden shows too.
    void OnEnable() {
        if (CoreUser.instance.user != null) {
            SetProfilePhoto(CoreUser.instance.user.photoUrl);

            if (CoreUser.instance.loadedFriend) {
                FriendLoadedTrigger();
            }
        }
    }

    public void FacebookLogin_Click() {
        SoundManager.instance.PlayGameButton();
        CoreUser.instance.FacebookLogin();
    }

    public void SetProfilePhoto(string url) {
        if (profileImage != null) {
            // A null url only activates the image with its current sprite; any other url is
            // downloaded.
            if (url == null) {
                profileImage.transform.gameObject.SetActive(true);
            } else {
                StartCoroutine(UpdateProfilePhoto(url));
            }
        }
    }

    public void FriendLoadedTrigger() {
        profileText.text = CoreUser.instance.user.GetMyRank("Total").ToString();
    }

    IEnumerator UpdateProfilePhoto(string url) {
        using (WWW www = new WWW(url)) {
            yield return www;
            if (www.error == null) {
                // The sprite is made only on success and takes the 50 by 50 pixel area at the
                // texture's lower-left, pivoted at its center.
                this.profileImage.sprite = Sprite.Create(www.texture, new Rect(0, 0, 50, 50), new Vector2(0.5f, 0.5f), 100);
                this.profileImage.transform.gameObject.SetActive(true);
            }
        }
    }

    public void ShowBoard(string boardID, int yourScore) {
        // No leaderboard popup opens while a BoardManager exists.
        if (BoardManager.instance == null) {
            GameObject pop = Util.ShowPopUp("LeaderBoard");

            pop.GetComponent<BoardManager>().SetupBoard(boardID, yourScore);
        }
    }
}
