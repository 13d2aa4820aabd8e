using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The round: the song's notes pass with the music; each note passed with a finger down scores, a
/// note with no finger down ends the run (a continue is offered) and the last note completes the
/// song. Subscribers are told of each step.
/// </summary>
public class GameController : MonoBehaviour {
    public static GameController controller;

    public int score;
    public int diamond;
    public int stars;
    public float pauseTime;
    public TouchTip touchTip;

    private List<GameSubscriber> subscribers = new List<GameSubscriber>();
    private List<float> notes;
    private int nextNote;
    private bool prepared, started, over;

    private void Awake() {
        controller = this;
    }

    public void addSubcriber(GameSubscriber subscriber) {
        subscribers.Add(subscriber);
    }

    private void Update() {
        if (!prepared) {
            // Every subscriber has started by the first frame.
            prepared = true;
            notes = RemoteFilesData.instance.noteData;
            Prepare();
            return;
        }
        if (over || Time.timeScale == 0) {
            return;
        }
        if (!started) {
            if (Input.GetMouseButtonDown(0)) {
                GameStart();
            }
            return;
        }
        float time = (float)(SuperpoweredSDK.instance.GetPosition() / 1000.0);
        while (nextNote < notes.Count && notes[nextNote] <= time) {
            if (!Input.GetMouseButton(0)) {
                GameOver();
                return;
            }
            nextNote++;
            score++;
            if (score % 10 == 0) {
                diamond++;
            }
            TopBar.instance.UpdateScore(score);
        }
        if (nextNote >= notes.Count) {
            Completed();
        }
    }

    void Prepare() {
        TopBar.instance.GamePrepare();
        foreach (GameSubscriber subscriber in subscribers) {
            subscriber.gamePrepare();
        }
    }

    void GameStart() {
        started = true;
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.GAMEPLAY);
        SuperpoweredSDK.instance.SetVolume(1f);
        SuperpoweredSDK.instance.SmoothPlay(0.5f);
        foreach (GameSubscriber subscriber in subscribers) {
            subscriber.gameStart();
        }
    }

    void GameOver() {
        over = true;
        SuperpoweredSDK.instance.Pause();
        foreach (GameSubscriber subscriber in subscribers) {
            subscriber.gameOver();
        }
        UIController.ui.continueui.SetActive(true);
    }

    /// <summary>The run goes on from the missed note, which is skipped; "revive" is counted.</summary>
    public void GameContinue(SONG_PLAY_COST cost) {
        SuperpoweredSDK.instance.SetPosition(notes[nextNote] * 1000.0);
        nextNote++;
        over = false;
        started = false;
        PlayerPrefs.SetInt("revive", PlayerPrefs.GetInt("revive", 0) + 1);
        AchievementObj.CheckTypes(new AchievementType[] { AchievementType.REVIVE_20, AchievementType.REVIVE_50 });
        foreach (GameSubscriber subscriber in subscribers) {
            subscriber.gameContinue();
        }
        Prepare();
    }

    /// <summary>Ends the run, at the last note or at the result screen after a fall: its stars from the notes passed.</summary>
    public void Completed() {
        over = true;
        string song = Spawner.s.song.path;
        stars = notes.Count == 0 ? 3 : Mathf.Clamp(Mathf.FloorToInt(3f * score / notes.Count), 1, 3);
        if (score > CoreData.GetBestScore(song)) {
            CoreData.SetBestScore(score, song);
            CoreUser.instance.SaveScores();
        }
        if (stars > CoreData.GetBestStars(song)) {
            CoreData.SetBestStars(stars, song);
        }
        PlayerPrefs.SetInt("PlayCount", PlayerPrefs.GetInt("PlayCount", 0) + 1);
        // Every note scored: a continue skips the missed note, so a run with one never counts.
        if (score == notes.Count) {
            PlayerPrefs.SetInt("perfect_count", PlayerPrefs.GetInt("perfect_count", 0) + 1);
        }
        if (diamond > 0) {
            TopBar.instance.UpdateDiamond(diamond, Income_Type.GAMEPLAY);
        }
        AdsManager.instance.RequestInterstitialVideo();
        AchievementObj.CheckTypes(new AchievementType[] {
            AchievementType.SCORE_100, AchievementType.SCORE_250, AchievementType.SCORE_500, AchievementType.SCORE_1000,
            AchievementType.STARS_1, AchievementType.STARS_10, AchievementType.STARS_ALL, AchievementType.PERFECT_10
        });
        if (Configuration.instance.isTutorial) {
            Configuration.instance.isTutorial = false;
            touchTip.gameObject.SetActive(true);
        } else {
            UIController.ui.gameover.SetActive(true);
        }
    }

    /// <summary>Leaving the app during a run pauses it at the music's position.</summary>
    private void OnApplicationPause(bool pause) {
        if (pause && started && !over && Time.timeScale > 0) {
            pauseTime = (float)SuperpoweredSDK.instance.GetPosition();
            SuperpoweredSDK.instance.Pause();
            Time.timeScale = 0;
            UIController.ui.pauseui.gameObject.SetActive(true);
        }
    }
}
