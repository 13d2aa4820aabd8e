/*
 * In-game overlay that subscribes to GameController events and switches between the pre-game title
 * and the score display. Awake instantiates the continue UI as a child. Start registers the
 * subscriber, raises the song name 12 units on screens with a height-to-width ratio of at most 1.6
 * (for example 1280 by 800), and shows the details button only when remote config enables it and
 * the song has a YouTube link or info text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour, GameSubscriber
{
    public static UIController ui;
    public GameObject gameui, gameover;
    [HideInInspector]
    public GameObject continueui;
    public PauseUI pauseui;
    public Text songName;
    public GameObject songDetailButton;
    void Awake()
    {
        ui = this;
        continueui = Instantiate(Util.GetContinueUI(), transform);
    }
    void Start()
    {
        GameController.controller.addSubcriber(this);
        if ((float)Screen.height / Screen.width <= 1.6f)
            songName.transform.localPosition = Util.SetPositionY(songName.transform.localPosition, songName.transform.localPosition.y + 12.0f);
        if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_SongInfo))
        {
            if (!string.IsNullOrEmpty(Spawner.s.song.linkYoutube) || !string.IsNullOrEmpty(Spawner.s.song.info))
            {
                songDetailButton.SetActive(true);
            }
            else songDetailButton.SetActive(false);
        }
        else songDetailButton.SetActive(false);
    }

    public void gamePrepare()
    {
        // A score above zero means play is resuming, so the score is shown instead of the song
        // title.
        if (GameController.controller.score > 0)
        {
            songName.gameObject.SetActive(false);
            TopBar.instance.ToggleScore(true);
        }
        else
        {
            songName.text = Spawner.s.song.name;
            songName.gameObject.SetActive(true);
            TopBar.instance.ToggleScore(false);
        }

    }
    public void gameOver()
    {
        
    }
    public void gameStart()
    {
        // Hides the pre-game UI once play starts; gameContinue shows it again.
        gameui.SetActive(false);
        songName.gameObject.SetActive(false);
        TopBar.instance.ToggleScore(true);
    }

    public void gameContinue()
    {
        gameui.SetActive(true);
    }

    public void offGame()
    {

    }
    public void onGame()
    {
    }

    public void ShowSongDetails()
    {
        SoundManager.instance.PlayGameButton();
        // Opens the details popup for the song currently loaded in the spawner.
        Util.ShowPopUp("SongDetails").GetComponent<SongDetails>().SetSong(Spawner.s.song);
    }
}
