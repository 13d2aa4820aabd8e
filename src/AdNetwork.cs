/*
 * Base class for ad network adapters, with no-op defaults; AdsManager talks to a network only
 * through these members.
 */
using UnityEngine;

public abstract class AdNetwork : MonoBehaviour
{
    public virtual void init()
    {

    }

    /// <summary>
    /// The base class reports an ad as available, so a subclass that does not override this looks
    /// always ready.
    /// </summary>
    public virtual bool isAdVideoAvailable() { 
    
        return true;
    }

    public virtual void cacheAdVideo(){ }

    public virtual void showAdVideo(string placement = null) { }

    public virtual bool isInterstitialVideoAvailable() { return true; }

    public virtual void cacheInterstitialVideo() { }

    public virtual void showInterstitialVideo() { }

    public virtual void loadBanner() { }

    public virtual void showBanner() { }

    public virtual void hideBanner() { }

    public virtual void appPause(bool pauseStatus) { }

    public enum BANNER_STATUS
    {
        LOADING,
        LOADED,
        SHOWED,
        HIDE,
        FAILED
    }

    /// <summary>
    /// Starts as LOADING, the enum's first value, so AdsManager reports no banner until a subclass
    /// sets another status.
    /// </summary>
    public BANNER_STATUS bannerStatus;
}
