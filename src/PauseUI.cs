/*
 * Pause panel: OnEnable fades in the overlay and shows the pause text. A resume click counts down
 * in real seconds, then restores the time scale and restarts audio at the pause time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class PauseUI : MonoBehaviour {
    public Text countDownText;
    public GameObject pauseText;
    public GameObject pauseTitle;
    public Image overlay;

    private void OnEnable() {
        countDownText.gameObject.SetActive(false);
        pauseText.SetActive(true);

        overlay.canvasRenderer.SetAlpha(0.0f);
        overlay.CrossFadeAlpha(1f, 0.5f, true);
    }

    // Resume Click
    public void CountDown() {
        // The pause text is hidden while counting, so more clicks can't start a second countdown.
        if (pauseText.activeSelf) {
            countDownText.gameObject.SetActive(true);
            pauseText.SetActive(false);

            StartCoroutine(CountDown(2f));
        }
    }

    public void Resume() {
        gameObject.SetActive(false);
        Time.timeScale = 1;

        SuperpoweredSDK.instance.SetPosition(GameController.controller.pauseTime);
        SuperpoweredSDK.instance.SetVolume(1f);
        SuperpoweredSDK.instance.SmoothPlay(0.5f);
    }

    IEnumerator CountDown(float time) {
        // Real-time waits run whatever Time.timeScale is. Starting from 2, it shows 2 and then 1
        // for one second each, then 0, and resumes.
        while (!Mathf.Approximately(time, 0)) {
            countDownText.text = time.ToString();
            time--;
            yield return new WaitForSecondsRealtime(1f);
        }

        countDownText.text = "0";

        pauseText.SetActive(true);
        gameObject.SetActive(false);
        Time.timeScale = 1;

        SuperpoweredSDK.instance.SetPosition(GameController.controller.pauseTime);
        SuperpoweredSDK.instance.SetVolume(1f);
        SuperpoweredSDK.instance.SmoothPlay(1f);
        overlay.CrossFadeAlpha(0.0f, 0.5f, true);
    }
}
