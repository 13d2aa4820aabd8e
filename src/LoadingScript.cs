/*
 * Runs the loading screen. Once loadingTime has passed and remote files are ready, it either
 * starts gameplay with the current song when the intro is on, or activates the home scene that
 * Start preloaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScript : MonoBehaviour {
    bool moved = false;
    public float loadingTime = 0.5f;
    float startWaitTime;

    private AsyncOperation async;

    #region Lifecircle
    void Start() {
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.LOADING_GAME);

        startWaitTime = Time.time;

        if (!Configuration.IntroIsOn()) {
            // The scene is "Home" or "Home2" by the remote flag, held back until ShowHome. async
            // is set only here, and ShowHome is reached only when the intro is off.
            async = SceneManager.LoadSceneAsync("Home" + (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NoelEvent) ? "2" : ""));
            async.allowSceneActivation = false;
        } else {
            Configuration.instance.showFacebookLogin = false;
            Configuration.instance.isTutorial = true;
        }
    }

    private void Update() {
        if (!Configuration.instance.gameloaded) {
            if ((Time.time - startWaitTime) > loadingTime && RemoteFilesData.instance.IsReady() && !moved) {
                if (Configuration.IntroIsOn()) {
                    Configuration.instance.GameLoaded(true);
                    // moved stops the gameplay jump from repeating on later frames.
                    moved = true;

                    string song = CoreData.instance.GetCurrentSong().path;
                    
                    Debug.Log("StartTheme_" + CoreData.GetSelectedTheme(song).ToString());
                    AnalyticHelper.FireString("StartTheme_" + CoreData.GetSelectedTheme(song).ToString());

                    Util.GoToGamePlay(song);
                } else {
                    Configuration.instance.GameLoaded(false);

                    ShowHome();
                }
            } else if ((Time.time - startWaitTime) > 7) {
                RemoteCfg.instance.EndLoad();
            }
        }
    }
    #endregion Lifecircle

    void ShowHome() {
        // Skips the fade-in for this one scene load; SceneFader turns it back on afterwards.
        SceneFader.instance.allowFadeIn = false;
        async.allowSceneActivation = true;
    }
}
