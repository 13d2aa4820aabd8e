/*
 * Animates a pop-up in when its object is enabled and out when Close is called, then destroys or
 * deactivates it. OnEnable starts ShowPopup, and in AUTO mode it also starts AutoClose, which
 * calls Close after five seconds. In SCALE and AUTO modes a child named Window slides from moveY
 * down to local y 0 while the background fades in. If there is no such child, the pop-up object
 * itself slides. HidePopup slides it back up. In any other mode the code only toggles Window and
 * fades the background. Subclasses here wrap Close with their own steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupUI : MonoBehaviour
{
    /// <summary>
    /// Local y the window starts from when shown and returns to when hidden; 0 is its resting
    /// position.
    /// </summary>
    private float moveY = 820f;
    public PopUpAnimate animate;
    public Image bg;
    public bool destroyOnClose;
    /// <summary>
    /// Seconds used for each slide and fade, and for the wait before the object is destroyed or
    /// deactivated.
    /// </summary>
    public float animateTime = 0.3f;

    void OnEnable()
    {
        // Runs on every enable, so a pop-up kept with destroyOnClose false replays its entrance
        // each time it is shown again.
        StartCoroutine(ShowPopup());
        if (animate == PopUpAnimate.AUTO)
        {
            StartCoroutine(AutoClose());
        }
    }

    private IEnumerator ShowPopup()
    {
        Transform window = transform.Find("Window");
        if (animate == PopUpAnimate.SCALE || animate == PopUpAnimate.AUTO)
        {
            if (window != null)
            {
                if (bg != null)
                {
                    // Alpha is zeroed first so the fade starts from transparent rather than from
                    // whatever alpha the background had.
                    bg.canvasRenderer.SetAlpha(0f);
                    bg.CrossFadeAlpha(1f, animateTime, false);
                }
                // Jumping to moveY before tweening makes the slide start from the same spot each
                // time, e.g. from 820 down to 0 over 0.3 s with easeOutExpo.
                Vector3 position = window.transform.localPosition;
                position.y = moveY;
                window.transform.localPosition = position;
                iTween.MoveTo(window.gameObject, iTween.Hash("y", 0, "time", animateTime, "delay", 0.0f, "easetype", "easeOutExpo", "islocal", true));
            }
            else
            {
                Vector3 position = gameObject.transform.localPosition;
                position.y = moveY;
                gameObject.transform.localPosition = position;
                iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", animateTime, "delay", 0.0f, "easetype", "easeOutExpo", "islocal", true));
            }
        }
        else
        {
            // HidePopup's fade branch deactivated the window of a pop-up kept for reuse.
            if (window != null)
            {
                window.gameObject.SetActive(true);
            }
            if (bg != null)
            {
                bg.CrossFadeAlpha(1f, animateTime, false);
            }
            yield return new WaitForSeconds(animateTime);
        }
        yield return null;
    }

    public void Close()
    {
        SoundManager.instance.PlayGameButton();
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.POPUP_CLOSE);
        // Close returns at once; the object is removed only after HidePopup has waited
        // animateTime.
        StartCoroutine(HidePopup());
    }

    public IEnumerator AutoClose()
    {
        yield return new WaitForSeconds(5f);
        Close();
    }

    public IEnumerator HidePopup()
    {
        Transform window = transform.Find("Window");
        if (animate == PopUpAnimate.SCALE || animate == PopUpAnimate.AUTO)
        {
            if (window != null)
            {
                if (bg != null)
                {
                    bg.CrossFadeAlpha(0f, animateTime, false);
                }
                iTween.MoveTo(window.gameObject, iTween.Hash("y", moveY, "time", animateTime, "delay", 0.0f, "easetype", "easeInExpo", "islocal", true));
                // Waits the tween length so the object is not disabled or destroyed mid-slide,
                // which would cut the animation off.
                yield return new WaitForSeconds(animateTime);
            }
            else
            {
                iTween.MoveTo(gameObject, iTween.Hash("y", moveY, "time", animateTime, "delay", 0.0f, "easetype", "easeInExpo", "islocal", true));
                yield return new WaitForSeconds(animateTime);
            }
        }
        else
        {
            if (window != null)
            {
                window.gameObject.SetActive(false);
            }
            if (bg != null)
            {
                bg.CrossFadeAlpha(0f, animateTime, false);
            }
            yield return new WaitForSeconds(animateTime);
        }
        // With destroyOnClose false the object stays in the hierarchy, and reactivating it runs
        // OnEnable's entrance again.
        if (destroyOnClose)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
