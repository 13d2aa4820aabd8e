/*
 * Singleton that drives ads through one AdNetwork, adn, which Awake sets to mainAdn. Init starts
 * the network, arms the first interstitial delay, preloads ads and later loads a banner.
 * Interstitials are paced by a time deadline and a game counter; SetNextAdsTime resets both after
 * an interstitial closes or a reward is granted. A rewarded request stores its type, item and
 * source. The network's callbacks then come back here, and CheckCompleteAdRewarded hands the
 * reward once to whichever UI instance is present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
	public static AdsManager instance;

	[HideInInspector]
    public VIDEOREWARD rewardType;
	[HideInInspector]
	public string rewardItemName;
	Transform source;

	[HideInInspector]
    public AdNetwork adn;
	public AdNetwork mainAdn;
	public AdNetwork secondaryAdn;
	public List<string> secondaryCountries;

	float nextAdsTime;
	int nextGameCount = 0;

    VIDEOREWARD interstitialType = VIDEOREWARD.SKIPABLE_ENDGAME;
	public bool isInterstitialAdShow;

	public bool allowBanner = true;

	/// <summary>
	/// Reset to 0 by ShowRewardAds; any value above 0 blocks further grants until the next request.
	/// </summary>
	int rewardCompleteStep;
	bool isFirst = true;

	public bool isInited;
	/// <summary>
	/// True while an interstitial load is pending, so LoadAdData does not request another. It is
	/// cleared by the ready or load-failed callback, or when an ad is found ready.
	/// </summary>
	public bool isCaching;

    void Awake()
    {
		// Only the first instance survives scene loads and sets adn; any later copy destroys its
		// own game object.
		if (instance == null) { instance = this; adn = mainAdn; DontDestroyOnLoad(gameObject); }
		else if (instance != null) { Destroy(gameObject); }
	}

	public void Init()
    {
		isInited = true;
		// The network is started before pacing and preloading, so LoadAdData queries an
		// initialized network. The banner load waits a further second in PrepareShowBanner.
		adn.init();
		SetNextAdsTime(0);
		StartCoroutine(LoadAdData(0, true));
		if (!Configuration.instance.isNoAds) StartCoroutine(PrepareShowBanner());
	}

	public void ChangeAdn()
    {
    }

	IEnumerator PrepareShowBanner()
    {
		yield return new WaitForSeconds(1);

		adn.loadBanner();
	}

	public void ShowRewardAds(VIDEOREWARD type, string itemName = null, Transform src = null, bool wait = true)
	{
		// The reset lets the next completion callback grant this reward. GetPlacement and
		// CheckCompleteAdRewarded later read the stored type, item and source.
		rewardCompleteStep = 0;
		this.rewardItemName = itemName;

		ToggleGameActivities();

		this.rewardType = type;
		source = src;

		Configuration.loadAd(1);
	}

	public string GetPlacement()
    {

		// Maps the reward type and the UI currently present to a placement name, testing screens
		// in a fixed order. For example, GETDIAMOND with FreeVideo open gives "diamond_freegift"
		// even if Shop also exists, and with neither present it falls through to null.
		switch (rewardType)
		{
			case VIDEOREWARD.CONTINUE:
				return "reborn";
			case VIDEOREWARD.X2DIAMOND:
				return "double";
			case VIDEOREWARD.GETDIAMOND:
				if (FreeVideo.instance)
				{
					return "diamond_freegift";
				}

				if (Shop.instance)
				{
					return "diamond_shop";
				}
				break;
			case VIDEOREWARD.UNLOCKBALL:

				if (BallList.instance && BallList.instance.gameObject.activeSelf)
                {
					return "character_collection";
				}

				if (FreeVideo.instance)
				{
					return "character_freegift";
				}

				if (UIController.ui && UIController.ui.gameover.activeSelf)
				{
					return "character_result";
				}
				break;
			case VIDEOREWARD.UNLOCKSONG:

				// A song whose remote type is PUSH or HIDE gives "trial_home" before any screen
				// check.
				if (source)
				{
					SongItem item = source.GetComponent<SongItem>();
					if (item)
					{
						if (RemoteFilesData.instance.songList.ContainsKey(item.songID))
						{
							if (RemoteFilesData.instance.songList[item.songID].type == SONGTYPE.PUSH.ToString()
								|| RemoteFilesData.instance.songList[item.songID].type == SONGTYPE.HIDE.ToString())
							{
								return "trial_home";
							}
						}
					}
				}

				if (FreeVideo.instance)
				{
					return "stage_freegift";
				}
				if (HomeManager.instance)
				{
					return "stage_home";
				}
				if (UIController.ui && UIController.ui.gameover.activeSelf)
				{
					return "stage_result";
				}

				break;
			case VIDEOREWARD.CHALLENGE:
				return "challenge_home";
		}

		return null;
	}

	IEnumerator WatingRewardedVideo()
    {
		yield return new WaitForSeconds(3f);
		SceneFader.instance.HideOverlay();

		ShowRewardAds(rewardType, rewardItemName, source, false);
	}

	public void InterstitialAdReadyEvent()
	{

		isCaching = false;

		AnalyticHelper.FireString(FIRE_EVENT.fad_game_cached.ToString());
	}

	public void RequestInterstitialVideo()
	{
		if (Configuration.instance.isNoAds || Configuration.instance.isDebug)
			return;

		isInterstitialAdShow = false;

        // An interstitial is attempted once the deadline passes or this count reaches the remote
        // maximum. For example, with a maximum of 3 and the delay still running, the third call
        // tries to show. Only SetNextAdsTime resets the count, so if no ad is ready, each later
        // call tries again.
        nextGameCount++;

        if (Time.time > nextAdsTime || nextGameCount >= RemoteCfg.GetInt(RemoteCfg.Key.Ad_MaxGamesBetweenFS))
        {
			ShowInterstitialVideo(VIDEOREWARD.SKIPABLE_ENDGAME);
		}
	}

	public void SetNextAdsTime(int opt)
	{

		nextGameCount = 0;

		// Delays are remote-config seconds added to Time.time. Option 0 selects the
		// first-interstitial delay, 1 the delay between interstitials, and any other value the
		// delay after a rewarded video. For example, Time.time 100 with a delay of 30 sets the
		// deadline to 130.
		if (opt == 0)
        {
			nextAdsTime = Time.time + RemoteCfg.GetInt(RemoteCfg.Key.Ad_DelayBeforeFirstFS);
		}
		else if (opt == 1)
        {
			nextAdsTime = Time.time + RemoteCfg.GetInt(RemoteCfg.Key.Ad_DelayBetweenFS);
		}
		else
        {
			nextAdsTime = Time.time + RemoteCfg.GetInt(RemoteCfg.Key.Ad_DelayBetweenRVAndFS);
		}
	}

	IEnumerator LoadAdData(float delay = 0, bool isFirstLoad = false)
    {
		if (!Configuration.instance.isNoAds)
		{
			if (delay > 0)
            {
				yield return new WaitForSeconds(delay);
            }

			if (!adn.isInterstitialVideoAvailable())
			{
				if (!isCaching)
				{
					isCaching = true;
					AnalyticHelper.FireString(FIRE_EVENT.fad_game_request.ToString());
					adn.cacheInterstitialVideo();
                }
			}
			else
            {
				isCaching = false;
            }
		}

		// The rewarded check sits outside the no-ads test, so the first load asks for a rewarded
		// video even for no-ads users.
		if (isFirstLoad)
        {
			if (!adn.isAdVideoAvailable())
			{
				adn.cacheAdVideo();
			}
		}
	}
	

	#region Banner

	public void LoadBanner()
    {
		if (Configuration.instance.isNoAds)
        {
			return;
        }

		if (allowBanner)
        {
			adn.loadBanner();
		}
	}

	public void ShowBanner()
    {
		if (IsBannerAvaliable())
        {
			// While the scene fader's canvas is active, the banner is hidden instead of shown.
			if (!SceneFader.instance.canvas.activeSelf)
            {
				adn.showBanner();
            }
            else
            {
				adn.hideBanner();
			}
		}
    }

	public void HideBanner()
    {
		if (IsBannerAvaliable())
        {
			adn.hideBanner();
		}
	}

	public bool IsBannerAvaliable()
    {
		// True for LOADED, SHOWED and HIDE. LOADING, FAILED or a no-ads user blocks showing and
		// hiding.
		return !Configuration.instance.isNoAds
			&& adn.bannerStatus != AdNetwork.BANNER_STATUS.LOADING && adn.bannerStatus != AdNetwork.BANNER_STATUS.FAILED;
    }

	#endregion

	#region InterstitialVideoAd

	public void ShowInterstitialVideo(VIDEOREWARD type)
	{
		AnalyticHelper.Fad(Click_Impression.request);

		interstitialType = type;

		if (isFirst)
		{
			isFirst = false;
		}

		// When nothing is ready, the request is dropped and a load is started; the ad is not shown
		// once it arrives.
		if (adn.isInterstitialVideoAvailable())
		{
			ToggleGameActivities();
			AnalyticHelper.Fad(Click_Impression.impression);
			adn.showInterstitialVideo();
		}
		else
		{
			StartCoroutine(LoadAdData());
		}
	}

	public void InterstitialAdClickedEvent()
	{
		AnalyticHelper.Fad(Click_Impression.click);
	}

	public void RewardedVideoClickedEvent()
    {
		AnalyticHelper.Rad(Click_Impression.click, rewardType, rewardItemName);
	}

	public void InterstitialAdLoadFailedEvent(string error)
	{
		isCaching = false;
		AnalyticHelper.Fad(Click_Impression.loadfailed);
	}

	public void ToggleGameActivities(bool isPause = true)
    {
		if (isPause)
		{
			isInterstitialAdShow = true;
		}
        else
        {
			isInterstitialAdShow = false;
		}
	}

	public void InterstitialAdClosedEvent()
	{
		// Restarts the between-interstitials delay and count, then preloads the next interstitial.
		SetNextAdsTime(1);
		ToggleGameActivities(false);
		StartCoroutine(LoadAdData());
	}

	#endregion

	#region RewardedVideoAd
	public void RewardedVideoAdRewardedEvent()
	{
		CheckCompleteAdRewarded();
	}

	public void RewardedVideoAdClosedEvent()
    {
		ToggleGameActivities(false);

		// Completion runs here as well as in the rewarded callback; rewardCompleteStep lets only
		// the first of them grant the reward.
		adn.cacheAdVideo();

		CheckCompleteAdRewarded();
	}

    public void CheckCompleteAdRewarded()
    {
		if (rewardCompleteStep > 0) return;
		rewardCompleteStep = 1;
		// A granted reward restarts interstitial pacing with the rewarded-to-interstitial delay.
		SetNextAdsTime(2);

		// Each type goes to the first UI instance found present. For example, UNLOCKBALL prefers
		// FreeVideo, then BallList, then the game-over screen; if none exists, nothing is granted
		// for that type.
		switch (rewardType)
		{
			case VIDEOREWARD.UNLOCKBALL:

				if (FreeVideo.instance != null)
				{
					FreeVideo.instance.CompletedVideoAds();
				}
				else
				{
					if (BallList.instance != null)
					{
						BallList.instance.UnlockBall(0);
					}
					else if (UIController.ui != null)
                    {
						UIController.ui.gameover.GetComponent<GameCompletedUI>().NextBall_VideoCompleted();
					}
				}

				break;

			case VIDEOREWARD.UNLOCKSONG:

				if (FreeVideo.instance != null)
				{
					FreeVideo.instance.CompletedVideoAds();
				}
				else
				{
					if (source != null)
					{
						SongList.instance.OpenSongAndPlay(source, 0);
					}
					else if (UIController.ui != null)
                    {
						UIController.ui.gameover.GetComponent<GameCompletedUI>().NextSong_VideoCompleted();
					}
				}

				break;

			case VIDEOREWARD.CONTINUE:

				if (GameController.controller != null)
				{
					GameController.controller.GameContinue(SONG_PLAY_COST.RewardVideo);
					UIController.ui.continueui.SetActive(false);
				}

				break;

			case VIDEOREWARD.GETDIAMOND:

				TopBar.instance.UpdateDiamond(Configuration.instance.diamondsVideoBonus, Income_Type.VIDEO);
				if (VideoDiamondBtn.instance != null)
				{
					VideoDiamondBtn.instance.IncreaseDiamondsVideoBonus();
				}
				break;

			case VIDEOREWARD.X2DIAMOND:
				if(X2Diamond.instance != null)
                {
					X2Diamond.instance.X2DiamondFinish();
                }else if(UIController.ui != null)
                {
					UIController.ui.gameover.GetComponent<GameCompletedUI>().X2DiamondFinish();
				}
				break;

			case VIDEOREWARD.UPLOADSONG:
				if (SongList.instance != null)
				{
					// The video paid for this import: the file selector takes no price after it.
					SongList.instance.buttonType = 2;
					SongList.instance.AskConfirmPermission(0.3f);
				}
				break;

            case VIDEOREWARD.LUCKY_SPIN:
                
				if (LuckySpin.instance != null)
				{
					LuckySpin.instance.Spin();
				}

                break;
				
		}

		if (NeedDiamonds.instance != null)
		{
			NeedDiamonds.instance.CompleteReward();
		}
    }

	/// <summary>
	/// Does not touch rewardCompleteStep, so no reward is granted; an open continue screen is
	/// cancelled.
	/// </summary>
	public void RewardedVideoAdSkipped()
    {
		Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("REWARD_VIDEO_SKIP"));
		adn.cacheAdVideo();

		if(UIController.ui != null && UIController.ui.continueui.activeSelf)
        {
			UIController.ui.continueui.GetComponent<ContinueUI>().Cancel();
		}	
    }

	public void RewardedVideoAdShowFailedEvent(string error)
	{
		// Clears isInterstitialAdShow without granting anything; rewardCompleteStep stays 0.
		ToggleGameActivities(false);

		AnalyticHelper.Rad(Click_Impression.showfailed, rewardType, rewardItemName);
	}

	public void RewardedVideoAdEndedEvent()
	{
	}
	#endregion

	public void OnApplicationPause(bool pauseStatus)
    {
		if (adn != null)
		{
			adn.appPause(pauseStatus);
		}
	}
}
