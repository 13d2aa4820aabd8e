/*
 * When enabled, fades an overlay, title and text in over two seconds. Three seconds after enable
 * it shows the game-over object and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TouchTip : MonoBehaviour
{
    public Image overlay;
    public Text title;
    public Text text;

    void OnEnable()
    {
        // Alpha is zeroed first so each crossfade starts from invisible.
        overlay.canvasRenderer.SetAlpha(0.0f);
        title.canvasRenderer.SetAlpha(0.0f);
        text.canvasRenderer.SetAlpha(0.0f);

        overlay.CrossFadeAlpha(1f, 2.0f, false);
        title.CrossFadeAlpha(1f, 2.0f, false);
        text.CrossFadeAlpha(1f, 2.0f, false);

        StartCoroutine(FadeCompleted());
    }

    IEnumerator FadeCompleted()
    {
        yield return new WaitForSeconds(3f);
        UIController.ui.gameover.SetActive(true);
        Destroy(gameObject);
    }
}
