/*
 * Fades between scenes and loads the chosen song first. One copy persists across scenes. FadeTo
 * starts FadeOut, which may download the song with a progress bar, loads its music and note data,
 * then lets the scene activate; OnSceneLoaded then fades in unless the fade was switched off once.
 * isAnimated blocks a second FadeTo until a load, failure or abort clears it, and SetError keeps a
 * message for FadeIn to show.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System;

public class SceneFader : MonoBehaviour {

    public static SceneFader instance;

    public Image img;
    public Text text;
    public AnimationCurve curve;
    public GameObject canvas;

    private AsyncOperation async;

    [HideInInspector]
    public bool isAnimated;
    float tSpeed;
    Color tColor = new Color(0, 0, 0, 0);
    /// <summary>
    /// Seconds allowed for the song to be ready, and again for the audio SDK to load it.
    /// </summary>
    float loadSongTime = 5f;

    // Download Progress
    public GameObject loadingBar;
    public GameObject overlay;
    public Image loadingProgress;
    public Text percent;

    public bool allowFadeIn = true;
    private string messageError;

    private float startLoadTime;

    #region Lifecircle
    private void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else if (instance != null) {
            Destroy(gameObject);
        }
    }

    void Start() {
        SceneManager.sceneLoaded += OnSceneLoaded;
        // The step is fixed once from the frame delta time, so fades count frames: at 1/60 the
        // step is 0.05 and a fade takes 20 frames.
        tSpeed = Time.deltaTime * 3;
    }
    #endregion Lifecircle

    #region Overlay 
    public void ShowOverlay() {
        canvas.SetActive(true);
        overlay.SetActive(true);
    }

    public void HideOverlay() {
        canvas.SetActive(false);
        overlay.SetActive(false);
    }
    #endregion Overlay

    public void SetError(string error) {
        messageError = error;
    }
    
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
        isAnimated = false;

        if (allowFadeIn) {
            StartCoroutine(FadeIn());
        } else {
            // The skip is one-shot: the flag is set back so the next load fades in.
            allowFadeIn = true;
        }
    }
    
    public void FadeTo(string scene, string song = null) {
        AdsManager.instance.HideBanner();

        if (!isAnimated) {
            isAnimated = true;
            StartCoroutine(FadeOut(scene, song));
        }
    }

    IEnumerator FadeIn() {
        img.canvasRenderer.SetAlpha(1.0f);
        text.transform.gameObject.SetActive(false);
        loadingBar.SetActive(false);

        float t = 1;
        while (t > 0) {
            t -= tSpeed;
            tColor.a = curve.Evaluate(t);
            img.color = tColor;

            // This is required to say to Unity3D this is a coroutine
            yield return null;
        }

        canvas.SetActive(false);


        // A message stored by DownloadFailed shows once the new scene has faded in.
        if (messageError != null) {
            Util.ShowMessage(messageError, (int)FUNC_MESSAGE.GO_HOME);
            messageError = null;
        }

        AdsManager.instance.ShowBanner();
    }

    IEnumerator FadeOut(string scene, string song = null) {
        if (song != null) CoreData.SetCurrentSong(song);

        canvas.SetActive(true);

        loadingBar.SetActive(false);

        float t = 0f;
        bool needDownload = false;

        // Only remote songs are checked: a song missing from the remote list fails at once, and
        // needDownload is set when IsNewData reports new data.
        if (song != null && !RemoteFilesData.instance.IsLocalSong(song)) {
            // Check song is existed in Remote or not?
            if (!RemoteFilesData.instance.songList.ContainsKey(song)) {
                DownloadFailed(scene);
                yield break;
            } else {
                needDownload = RemoteFilesData.instance.IsNewData(song);
            }
        }

        if (!needDownload) {
            // Without a download only the renderer alpha is set; with one, the color alpha follows
            // the curve up to 1.
            img.canvasRenderer.SetAlpha(1.0f);
        } else {
            while (t < 1) {
                t += tSpeed;
                tColor.a = curve.Evaluate(t);
                img.color = tColor;
                yield return null;
            }
        }

        if (needDownload) {
            AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.DOWNLOAD_SONG);

            if (HomeManager.instance != null) {
                HomeManager.instance.ShowTips(2);
            } else if (UIController.ui != null) {
                UIController.ui.gameover.SetActive(false);

                tColor.a = 1;
                img.color = tColor;

                img.canvasRenderer.SetAlpha(0.7f);
            }
        } else {
            // Without a download the scene starts loading now, held back until the music is ready.
            async = SceneManager.LoadSceneAsync(scene);
            async.allowSceneActivation = false;

            text.transform.gameObject.SetActive(true);
        }

        if (song != null) {
            if (needDownload) {
                RemoteFilesData.instance.PrepareRemoteData(song);

                percent.text = String.Empty;
                loadingProgress.fillAmount = 0;
                loadingBar.SetActive(true);

                while (RemoteFilesData.instance.currentFileStatus != FILE_DATA_STATUS.READY) {
                    if (RemoteFilesData.instance.GetError() != null) {
                        // An error while in NEED_UPDATE status counts as ready, so the stored data
                        // is used; any other error fails.
                        if (RemoteFilesData.instance.currentFileStatus != FILE_DATA_STATUS.NEED_UPDATE) {
                            DownloadFailed(scene);
                            yield break;
                        } else {
                            RemoteFilesData.instance.currentFileStatus = FILE_DATA_STATUS.READY;
                            break;
                        }
                    }

                    UpdateProgress();

                    yield return null;
                }
            } else {
                startLoadTime = Time.time;
            }

            while (RemoteFilesData.instance.currentFileStatus != FILE_DATA_STATUS.READY 
                    && !RemoteFilesData.instance.IsLocalSong(song)) {
                if ((Time.time - startLoadTime) > loadSongTime) {
                    DownloadFailed(scene);
                    yield break;
                }
                yield return null;
            }

            // Wait For Using with Content tool
            if (Configuration.instance.isContentTool) {
                yield return new WaitForSeconds(3f);
            }

            // Remote songs load from their local path, local songs by name.
            if (!RemoteFilesData.instance.IsLocalSong(song)) {
                SuperpoweredSDK.instance.LoadMusic(RemoteFilesData.LocalPath(song));
            } else {
                SuperpoweredSDK.instance.LoadMusic(song);
            }

            startLoadTime = Time.time;
            
            while (!SuperpoweredSDK.instance.IsReady()) {
                if ((Time.time - startLoadTime) > loadSongTime) {
                    DownloadFailed(scene);
                    yield break;
                }
                yield return null;
            }
            
            SuperpoweredSDK.instance.UpdateMusicLength();
            RemoteFilesData.instance.LoadCurrentNoteData();

            if (needDownload) {
                async = SceneManager.LoadSceneAsync(scene);
            }
        }

        // async is set on every path that reaches here, by the early load or by the one after a
        // download.
        async.allowSceneActivation = true;
    }

    public void AbortDownload() {
        StopAllCoroutines();
        // The song's download stops too: nothing of it is saved.
        RemoteFilesData.instance.StopAllCoroutines();

        canvas.SetActive(false);
        isAnimated = false;

        if (HomeManager.instance == null) {
            Util.GoToHome();
        } else {
            HomeManager.instance.ShowHome();
        }
    }

    private void DownloadFailed(string scene) {
        canvas.SetActive(false);
        
        string message;
        if (!RemoteFilesData.instance.IsLocalSong(CoreData.instance.GetCurrentSong().path)) {
            message = LocalizationManager.instance.GetLocalizedValue("DOWNLOAD_FAILED");
        } else {
            message = LocalizationManager.instance.GetLocalizedValue("CANT_LOAD_SONG") + ": " + CoreData.instance.GetCurrentSong().path;
        }

        // A scene load held back for the music can't be called off, and later loads would wait
        // behind it: it is let through, and the message shows there once it has faded in.
        if (async != null && !async.isDone) {
            SetError(message);
            async.allowSceneActivation = true;
        } else {
            Util.ShowMessage(message, (int)FUNC_MESSAGE.GO_HOME);
        }

        // Clearing isAnimated lets the next FadeTo start.
        isAnimated = false;
    }

    private void UpdateProgress() {
        float progress = RemoteFilesData.instance.GetProgress();

        // Make sure percentage doesn't decrease
        if (progress > loadingProgress.fillAmount) {
            loadingProgress.fillAmount = RemoteFilesData.instance.GetProgress();
            percent.text = Math.Round((100 * loadingProgress.fillAmount)) + "%";
        }
    }
}
