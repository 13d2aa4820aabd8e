/*
 * Fills the result screen each time it is enabled, from GameController's round state and
 * CoreData's saved progress, and picks what to offer: the lowest-numbered closed ball and a random
 * song that is not yet open. The click handlers play the button sound and ask AdsManager for a
 * reward video. The matching _VideoCompleted methods then open the picked ball or song, so they
 * rely on nextBall and nextSong as the last OnEnable left them. Replay and Home leave the screen
 * through Util.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The result screen: score, best, stars and diamonds of the round; replay, home, the next ball and
/// next song by video, and the x2 diamonds and lucky spin pop-ups.
/// </summary>
public class GameCompletedUI : MonoBehaviour {
    public Text scoreText, bestText, diamondText, nextSongText;
    public GameObject[] stars;
    public GameObject unlockBall, nextSongButton, x2Button, luckySpinButton;

    private int nextBall = -1;
    private Item nextSong;

    private void OnEnable() {
        GameController game = GameController.controller;
        scoreText.text = game.score.ToString();
        bestText.text = CoreData.GetBestScore(Spawner.s.song.path).ToString();
        diamondText.text = "+" + game.diamond;
        for (int i = 0; i < stars.Length; i++) {
            // Star i shows when i is below the round's star count: with 2 stars, stars[0] and
            // stars[1] show and stars[2] is hidden.
            stars[i].SetActive(i < game.stars);
        }
        nextBall = -1;
        // Walks down from the last ball to index 1 and keeps the last closed one it finds, so the
        // lowest closed index wins: with balls 2 and 4 closed, nextBall becomes 4 and then 2. Ball
        // 0 is never offered, and -1 means all are open.
        for (int i = CoreData.instance.ballGradient.Length - 1; i > 0; i--) {
            if (!CoreData.IsOpenBall(i)) {
                nextBall = i;
            }
        }
        unlockBall.SetActive(nextBall > 0);
        if (nextBall > 0) {
            unlockBall.transform.Find("Container/Ball").GetComponent<MeshRenderer>().sharedMaterial = Util.GetBallMaterial(nextBall);
        }
        nextSong = CoreData.instance.GetRandomSong();
        // A null song, or one that is already open, hides the button.
        bool offerSong = nextSong != null && CoreData.GetSongType(nextSong.path, nextSong.type) != SONGTYPE.OPEN;
        nextSongButton.SetActive(offerSong);
        if (offerSong) {
            nextSongText.text = nextSong.name;
        }
    }

    public void NextBall_Click() {
        SoundManager.instance.PlayGameButton();
        AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKBALL);
    }

    public void NextBall_VideoCompleted() {
        CoreData.SetOpenBall(nextBall, 0);
        Ball.b.mr.sharedMaterial = Util.GetBallMaterial(nextBall);
        unlockBall.SetActive(false);
    }

    public void NextSong_Click() {
        SoundManager.instance.PlayGameButton();
        AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKSONG, nextSong.name);
    }

    public void NextSong_VideoCompleted() {
        CoreData.instance.SetOpenSong(nextSong.path, 0);
        Util.GoToGamePlay(nextSong.path);
    }

    /// <summary>The round's diamonds are paid once more and shown doubled; x2 is offered once a round.</summary>
    public void X2DiamondFinish() {
        TopBar.instance.UpdateDiamond(GameController.controller.diamond, Income_Type.VIDEO_X2);
        // Order matters: paying after doubling would pay twice the round's amount instead of once
        // more.
        GameController.controller.diamond *= 2;
        diamondText.text = "+" + GameController.controller.diamond;
        x2Button.SetActive(false);
    }

    public void ShowX2Diamond() {
        SoundManager.instance.PlayGameButton();
        Util.ShowPopUp("X2Diamond");
    }

    /// <summary>The wheel is offered once a round.</summary>
    public void ShowLuckySpin() {
        SoundManager.instance.PlayGameButton();
        luckySpinButton.SetActive(false);
        Util.ShowPopUp("LuckySpin");
    }

    public void Replay() {
        // Counts replays in PlayerPrefs under "retry", starting from 0 when the key is unset.
        PlayerPrefs.SetInt("retry", PlayerPrefs.GetInt("retry", 0) + 1);
        AchievementObj.CheckTypes(new AchievementType[] { AchievementType.RETRY_50, AchievementType.RETRY_100 });
        Util.GoToGamePlay();
    }

    public void Home_Click() {
        SoundManager.instance.PlayGameButton();
        Util.GoToHome();
    }
}
