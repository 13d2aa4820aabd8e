/*
 * Wraps the IronSource SDK behind the AdNetwork interface. init tags the user with remote-config
 * segments, starts the SDK with the platform's app key and subscribes its event handlers once. The
 * query, cache and show overrides call straight into IronSource.Agent. SDK callbacks either
 * forward to AdsManager.instance, which owns pacing and reward logic, or update the inherited
 * bannerStatus, which AdsManager reads to decide whether a banner can be shown or hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdIronSource : AdNetwork
{
	public string androidAppKey;
	public string iosAppKey;
	/// <summary>
	/// Set only after every handler is subscribed. A second init call returns at once, so no
	/// handler is added twice and no callback fires twice.
	/// </summary>
	private bool _listenerAttached;
	/// <summary>
	/// Static, so every instance shares it; init appends the remote segment to whatever entries the
	/// list already holds.
	/// </summary>
	public static List<string> segments = new List<string>();

	/// <summary>
	///   <para>Init the ad - should be called before using the other functions</para>
	/// </summary>
	public override void init()
	{
		if (_listenerAttached) return;

		try
		{
			if (!string.IsNullOrEmpty(RemoteCfg.GetString(RemoteCfg.Key.IronSourceSegment)))
			{
				segments.Add(RemoteCfg.GetString(RemoteCfg.Key.IronSourceSegment));
			}

			// Each segment gets a PlayerPrefs flag named prefix plus segment; for example, segment
			// "vip" uses key "segmentvip".
			string prefix = "segment";
			if (segments.Count > 0)
			{

				IronSourceSegment mysegment = new IronSourceSegment();
				foreach (string seg in segments)
				{

					// Writing the flag during the tutorial makes membership stick: on later
					// launches outside the tutorial, the stored 1 still passes the check below.
					if(Configuration.instance.isTutorial)
                    {
						PlayerPrefs.SetInt(prefix + seg, 1);
					}

					if (Configuration.instance.isTutorial || PlayerPrefs.GetInt(prefix + seg, 0) == 1 || Configuration.isAdmin())
					{
						mysegment.setCustom(seg, "1");
						AnalyticHelper.FireString(seg);
					}
				}

				// The segment is sent only when at least one custom value was set, so a user who
				// matches no rule gets no setSegment call.
				if (mysegment.customs.Count > 0)
				{
					IronSource.Agent.setSegment(mysegment);
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log(e.ToString());
		}

		IronSourceConfig.Instance.setClientSideCallbacks(true);
		IronSource.Agent.validateIntegration();
		// Only the iPhone player uses iosAppKey; every other platform, including the editor, uses
		// androidAppKey. Rewarded video, interstitial and banner units are all started here.
		IronSource.Agent.init(Application.platform == RuntimePlatform.IPhonePlayer ? iosAppKey : androidAppKey, IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.BANNER);

		IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
		IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
		IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
		IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;


		IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
		IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
		IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
		IronSourceEvents.onRewardedVideoAdClickedEvent += RewardedVideoAdClickedEvent;
		IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;

		IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
		IronSourceEvents.onBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
		IronSourceEvents.onBannerAdClickedEvent += BannerAdClickedEvent;
		IronSourceEvents.onBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
		IronSourceEvents.onBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
		IronSourceEvents.onBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;

		IronSourceEvents.onSegmentReceivedEvent += OnSegmentReceived;
		_listenerAttached = true;
	}

	void OnSegmentReceived(string segment)
	{
		Debug.Log("Received segment: " + segment);
	}

	/// <summary>
	///   <para>Check if a rewarded video is available</para>
	/// </summary>
	public override bool isAdVideoAvailable()
	{
		return IronSource.Agent.isRewardedVideoAvailable();
	}

	/// <summary>
	///   <para>Show a rewarded video</para>
	/// </summary>
	public override void showAdVideo(string placement = null)
	{
		IronSource.Agent.showRewardedVideo(placement);
	}

	/// <summary>
	///   <para>Cache a rewarded video</para>
	/// </summary>

	public override void cacheAdVideo() { }


	/// <summary>
	///   <para>Check if a interstitial video is available</para>
	/// </summary>
	public override bool isInterstitialVideoAvailable()
    {
		return IronSource.Agent.isInterstitialReady();
	}

	/// <summary>
	///   <para>Cache a interstitial video</para>
	/// </summary>
	public override void cacheInterstitialVideo()
    {
		IronSource.Agent.loadInterstitial();
	}

	/// <summary>
	///   <para>Show a interstitial video</para>
	/// </summary>
	public override void showInterstitialVideo()
    {
		IronSource.Agent.showInterstitial();
	}

	/// <summary>
	///   <para>Load the banner</para>
	/// </summary>
	public override void loadBanner()
    {
		// The banner is loaded at the bottom and hidden at once, so it stays invisible until
		// showBanner. BannerAdLoadedEvent later sets bannerStatus to LOADED.
		IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
		IronSource.Agent.hideBanner();
	}

	/// <summary>
	///   <para>Show a banner</para>
	/// </summary>
	public override void showBanner()
	{
		IronSource.Agent.displayBanner();
		// The status and the impression event are recorded on every call, whether or not the SDK
		// had a banner to display.
		this.bannerStatus = AdNetwork.BANNER_STATUS.SHOWED;
		AnalyticHelper.Bad(Click_Impression.impression);
	}

	/// <summary>
	///   <para>hideBanner</para>
	/// </summary>
	public override void hideBanner()
	{
		IronSource.Agent.hideBanner();
		this.bannerStatus = AdNetwork.BANNER_STATUS.HIDE;
	}

	public override void appPause(bool pauseStatus)
    {
		IronSource.Agent.onApplicationPause(pauseStatus);
	}

	/*******************************************************************************/
	void InterstitialAdReadyEvent()
	{
		AdsManager.instance.InterstitialAdReadyEvent();
	}

	void InterstitialAdClickedEvent()
	{
		AdsManager.instance.InterstitialAdClickedEvent();
	}

	void InterstitialAdLoadFailedEvent(IronSourceError error)
	{
		// AdsManager clears its pending-load flag on this call, which lets the next LoadAdData
		// request another interstitial.
		AdsManager.instance.InterstitialAdLoadFailedEvent(error.getDescription());
	}

	void InterstitialAdClosedEvent()
	{
		AdsManager.instance.InterstitialAdClosedEvent();
	}

	/// <summary>
	/// Both the rewarded and the closed callbacks forward to AdsManager, which grants the reward on
	/// the first of them.
	/// </summary>
	void RewardedVideoAdRewardedEvent(IronSourcePlacement ssp)
	{
		AdsManager.instance.RewardedVideoAdRewardedEvent();
	}

	void RewardedVideoAdClosedEvent()
	{
		AdsManager.instance.RewardedVideoAdClosedEvent();
	}

	void RewardedVideoAdEndedEvent()
	{
		AdsManager.instance.RewardedVideoAdEndedEvent();
	}

	void RewardedVideoAdShowFailedEvent(IronSourceError error)
	{
		AdsManager.instance.RewardedVideoAdShowFailedEvent(error.getDescription());
	}

	/// <summary>
	/// The placement argument is ignored here and in the rewarded handler; AdsManager logs its own
	/// stored reward type instead.
	/// </summary>
	void RewardedVideoAdClickedEvent(IronSourcePlacement ssp)
    {
		AdsManager.instance.RewardedVideoClickedEvent();
	}

	void BannerAdLoadedEvent()
	{
		bannerStatus = AdNetwork.BANNER_STATUS.LOADED;
	}

	void BannerAdLoadFailedEvent(IronSourceError error)
	{
		// FAILED makes AdsManager.IsBannerAvaliable return false, so later show and hide calls are
		// skipped until a new load succeeds.
		bannerStatus = AdNetwork.BANNER_STATUS.FAILED;
	}

	void BannerAdClickedEvent()
	{
		AnalyticHelper.Bad(Click_Impression.click);
	}

	/// <summary>
	/// The remaining banner screen callbacks are subscribed but do nothing.
	/// </summary>
	void BannerAdScreenPresentedEvent()
	{
	}

	void BannerAdScreenDismissedEvent()
	{
	}

	void BannerAdLeftApplicationEvent()
	{
	}
}
