/*
 * Keeps one message popup: a later copy destroys itself. Set fills in the text, shows the popup
 * and stores an action, and Close runs that action before hiding.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessagePopup : PopupUI {
    public Text message;
    private int func;
    public static MessagePopup instance;

	// Use this for initialization
	private void Awake () {
        if (instance == null) {
            instance = this;
        } else if (instance != null) {
            Destroy(gameObject);
        }
	}
	
	public void Set(string msg, int setFunc = (int)FUNC_MESSAGE.NONE) {
        message.text = msg;
        gameObject.SetActive(true);
        func = setFunc;
    }

    public void Close() {
        SoundManager.instance.PlayGameButton();
        
        // GO_HOME reuses the home screen if it exists and loads it otherwise; GO_GAMEOVER shows
        // the game-over panel.
        if (func == (int)FUNC_MESSAGE.GO_HOME) {
            if (HomeManager.instance == null) {
                Util.GoToHome();
            } else {
                HomeManager.instance.ShowHome();
            }
        } else if (func == (int)FUNC_MESSAGE.GO_GAMEOVER) {
            UIController.ui.gameover.SetActive(true);
        }

        // A visible continue panel is cancelled, unless a shop is open.
        if (UIController.ui != null && UIController.ui.continueui.activeSelf && Shop.instance == null) {
            UIController.ui.continueui.GetComponent<ContinueUI>().Cancel();
        }

        StartCoroutine(HidePopup());

        // With the content tool and no songs loaded, closing also starts loading songs.
        if (Configuration.instance.isContentTool && RemoteFilesData.instance.songList.Count == 0) {
            RemoteFilesData.instance.LoadSongWithContentTool();
        }
    }
}
