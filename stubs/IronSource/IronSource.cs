// Stand-in for the IronSource ads SDK: ads are always ready; a shown rewarded video raises the
// rewarded and closed events, an interstitial its closed event, a loaded banner its loaded event.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IronSourceError
{
    readonly string description;
    public IronSourceError(string description) { this.description = description; }
    public string getDescription() => description;
}

public class IronSourcePlacement { }

public class IronSourceSegment
{
    public Dictionary<string, string> customs = new Dictionary<string, string>();
    public void setCustom(string key, string value) => customs[key] = value;
}

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo", INTERSTITIAL = "interstitial", BANNER = "banner";
}

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize();
}

public enum IronSourceBannerPosition { TOP, BOTTOM }

public class IronSourceConfig
{
    public static IronSourceConfig Instance => new IronSourceConfig();
    public void setClientSideCallbacks(bool status) { }
}

public static class IronSourceEvents
{
    public static event Action onInterstitialAdReadyEvent, onInterstitialAdClosedEvent, onInterstitialAdClickedEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent, onRewardedVideoAdShowFailedEvent, onBannerAdLoadFailedEvent;
    public static event Action onRewardedVideoAdClosedEvent, onRewardedVideoAdEndedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent, onRewardedVideoAdClickedEvent;
    public static event Action onBannerAdLoadedEvent, onBannerAdClickedEvent, onBannerAdScreenPresentedEvent, onBannerAdScreenDismissedEvent, onBannerAdLeftApplicationEvent;
    public static event Action<string> onSegmentReceivedEvent;

    internal static void RewardedShown()
    {
        onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement());
        onRewardedVideoAdClosedEvent?.Invoke();
    }
    internal static void InterstitialShown() => onInterstitialAdClosedEvent?.Invoke();
    internal static void InterstitialLoaded() => onInterstitialAdReadyEvent?.Invoke();
    internal static void BannerLoaded() => onBannerAdLoadedEvent?.Invoke();
    internal static void Segment(string s) => onSegmentReceivedEvent?.Invoke(s);
}

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();
    static void Say(string what) => Debug.Log("ironsource: " + what);
    public void setSegment(IronSourceSegment segment) { Say("segment " + string.Join(",", segment.customs.Keys)); IronSourceEvents.Segment(string.Join(",", segment.customs.Keys)); }
    /// <summary>
    /// Does nothing, where the real SDK writes an integration report to the log.
    /// </summary>
    public void validateIntegration() { }
    public void init(string appKey, params string[] adUnits) => Say("init " + string.Join(",", adUnits));
    public bool isRewardedVideoAvailable() => true;
    /// <summary>
    /// The rewarded and closed events fire before this call returns, where the real SDK raises them
    /// later, after the user closes the ad.
    /// </summary>
    public void showRewardedVideo(string placement) { Say("rewarded video " + placement); IronSourceEvents.RewardedShown(); }
    public bool isInterstitialReady() => true;
    /// <summary>
    /// The ready event fires at once, before returning, where the real SDK raises it once the ad
    /// has loaded.
    /// </summary>
    public void loadInterstitial() => IronSourceEvents.InterstitialLoaded();
    public void showInterstitial() { Say("interstitial"); IronSourceEvents.InterstitialShown(); }
    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position) => IronSourceEvents.BannerLoaded();
    public void displayBanner() => Say("banner shown");
    public void hideBanner() { }
    public void onApplicationPause(bool paused) { }
}
