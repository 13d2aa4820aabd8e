/*
 * Drives the game through diamond flows (daily gift, ball purchase, store packages, the no-ads
 * product, banner and interstitial pacing, rewarded videos, the need-more popup and the free-gift
 * list) and checks the saved balance, the on-screen text and the logged output. Each test builds a
 * fresh Game, seeds prefs or a remote config in its Backend folder before Start, then sends click,
 * wait and touch commands through Do. Store payments fail until Stores.AppStore.PayForTest(true)
 * is called, so each purchase test tries once unpaid and once paid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Diamonds, the shop and purchases, ads, video diamonds, need-more and free gifts.</summary>
public class ShopTests
{
    /// <summary>
    /// The saved balance changes at once while the top bar catches up. With 195 seeded, the gift
    /// makes 205 but the bar still reads 195 with a "+10" badge. Buying ball 2 then drops the saved
    /// value to 105, so that ball costs 100.
    /// </summary>
    [Fact]
    public void TheTopBarCountsTowardTheNewBalanceNettingAGainAndASpend()
    {
        var game = new Game(new Dictionary<string, string> { ["Diamonds"] = "195", ["DailyGiftDate"] = "" }).Start();
        game.Do("click Home ShowBallList\nclick DailyGift(Clone) Claim");
        Assert.Equal(205, game.IntPref("Diamonds"));
        Assert.Equal("+10", Game.Text("Home/TopBar/Diamonds/Plus"));
        Assert.Equal("195", Game.Text("Home/TopBar/Diamonds/Text"));
        game.Do("frames 3\nclick Home/BallList Ball_Click 2\nwait 0.5");
        // Half a second into the count the bar sits strictly between the old and new totals, which
        // shows it animates rather than jumping.
        Assert.InRange(int.Parse(Game.Text("Home/TopBar/Diamonds/Text")), 106, 204);
        // After the full animation the text matches the saved balance and the pending-gain badge
        // is gone.
        game.Do("wait 3");
        Assert.Equal(105, game.IntPref("Diamonds"));
        Assert.Equal("105", Game.Text("Home/TopBar/Diamonds/Text"));
        Assert.False(Game.Active("Home/TopBar/Diamonds/Plus"));
    }

    [Fact]
    public void AShopPackageIsCreditedOnlyWhenTheStorePays()
    {
        var game = new Game().Start();
        game.Do("click Home/TopBar/Shop\nwait 1");
        // Do reports a call with no button behind it, so the shop cannot be credited directly. The
        // unpaid attempt that follows must leave the balance at 0.
        Assert.Contains("no button under Shop(Clone) calls CompletedPurchase 3", game.Do("click Shop(Clone) CompletedPurchase 3"));
        Assert.False(Game.Active("Shop(Clone)/Window/Package0"));
        Assert.False(Game.Active("Shop(Clone)/Window/Package1"));
        game.Do("click Shop(Clone) PurchasePackage 3\nwait 1");
        Assert.Contains("store: purchase com.musicgame.diamonds300 not paid", game.Output);
        Assert.Contains("IAP_Click product=com.musicgame.diamonds300 price=12元", game.Output);
        Assert.Equal("The purchase was not completed", Game.Text("MessagePopup(Clone)/Window/Message"));
        Assert.Equal(0, game.IntPref("Diamonds"));
        game.Do("click MessagePopup(Clone) Close\nwait 1");
        Stores.AppStore.PayForTest(true);
        game.Do("click Shop(Clone) PurchasePackage 3\nwait 1");
        Assert.Equal(300, game.IntPref("Diamonds"));
        Assert.Equal("Purchase successful!", Game.Text("MessagePopup(Clone)/Window/Message"));
    }

    [Fact]
    public void RemovingAdsIsKeptAndTurnsTheVideoButtonIntoTheShop()
    {
        var game = new Game();
        // A limit of one game between interstitials means an interstitial would normally follow
        // the game played after the restart, so its absence proves the no-ads flag is honoured.
        File.WriteAllText(Path.Combine(game.Backend, "remoteconfig.json"), "{\"Ad_MaxGamesBetweenFS\": 1}");
        game.Start();
        Assert.True(Game.Active("Home/VideoDiamond/BtnVideo"));
        game.Do("click Home ShowSettings\nclick Home/Settings ShowAdsPurchase\nwait 1\nclick AdsPurchase(Clone) PurchaseButton");
        Assert.Contains("store: purchase com.musicgame.noads not paid", game.Output);
        // An unpaid store attempt must not set the flag.
        Assert.False(Configuration.instance.isNoAds);
        Stores.AppStore.PayForTest(true);
        game.Do("click AdsPurchase(Clone) PurchaseButton");
        Assert.True(Configuration.instance.isNoAds);
        Assert.False(AdsManager.instance.IsBannerAvaliable());
        game.Do("click Home/Settings Close\nwait 2");
        // With ads removed, the home video slot swaps its video button for a shop button once
        // settings close.
        Assert.True(Game.Active("Home/VideoDiamond/BtnShop"));
        Assert.False(Game.Active("Home/VideoDiamond/BtnVideo"));
        game.Do("click Home/VideoDiamond/BtnShop\nwait 1");
        // The test expects a balance of 120 after tapping the shop button.
        Assert.Equal(120, game.IntPref("Diamonds"));
        // Restart checks that the no-ads purchase survives a new start. The game then played must
        // log no interstitial and no banner.
        game.Restart();
        Assert.True(Configuration.instance.isNoAds);
        game.Do("click Home Play\nwait 2\ntouch 1 1\nwait 8");
        Assert.DoesNotContain("ironsource: interstitial", game.Output);
        Assert.DoesNotContain("banner shown", game.Output);
    }

    /// <summary>
    /// Ads are initialised at start, but the banner only becomes available once loading has had
    /// time to finish.
    /// </summary>
    [Fact]
    public void AdsStartOnceLoadedAndTheBannerMakesRoom()
    {
        var game = new Game().Start();
        Assert.Contains("ironsource: init rewardedvideo,interstitial,banner", game.Output);
        Assert.False(AdsManager.instance.IsBannerAvaliable());
        game.Do("wait 2");
        Assert.True(AdsManager.instance.IsBannerAvaliable());
        game.Do("click Home Play\nwait 2\ntouch 1 1\nwait 8\nclick UICanvas/GameOver Home_Click\nwait 2");
        Assert.Contains("ironsource: banner shown", game.Output);
        // After returning home with a banner shown, the song list's bottom offset is 80 so the
        // banner does not cover it.
        Assert.Equal(80f, Game.Find<RectTransform>("Home/SongList/ScrollView").offsetMin.y);
    }

    [Fact]
    public void InterstitialsFollowThePacingAndWaitAfterAVideo()
    {
        var game = new Game();
        // A long delay after a rewarded video, used by the last step of the test.
        File.WriteAllText(Path.Combine(game.Backend, "remoteconfig.json"), "{\"Ad_DelayBetweenRVAndFS\": 1000}");
        game.Start();
        // The first two requests are absorbed by pacing and only the third shows an interstitial.
        AdsManager.instance.RequestInterstitialVideo();
        AdsManager.instance.RequestInterstitialVideo();
        Assert.DoesNotContain("ironsource: interstitial", game.Output);
        AdsManager.instance.RequestInterstitialVideo();
        Assert.Contains("ironsource: interstitial", game.Output);
        // Split yields one more piece than there are matches, so comparing piece counts compares
        // how many interstitials were logged.
        int shown = game.Output.Split("ironsource: interstitial").Length;
        // An immediate fourth request is refused because too little time has passed since the last
        // one.
        AdsManager.instance.RequestInterstitialVideo();
        Assert.Equal(shown, game.Output.Split("ironsource: interstitial").Length);
        // After 61 seconds exactly one more interstitial is allowed.
        game.Do("wait 61");
        AdsManager.instance.RequestInterstitialVideo();
        Assert.Equal(shown + 1, game.Output.Split("ironsource: interstitial").Length);
        // After a rewarded video, waiting another 61 seconds is not enough under the configured
        // post-video delay, so the count stays put.
        game.Do("click Home/VideoDiamond/BtnVideo\nwait 61");
        AdsManager.instance.RequestInterstitialVideo();
        Assert.Equal(shown + 1, game.Output.Split("ironsource: interstitial").Length);
    }

    /// <summary>
    /// The reward grows per video: the first pays 10 and relabels the button to +15, and the second
    /// pays 15 (10 to 25) and relabels to +20.
    /// </summary>
    [Fact]
    public void AVideoGrantsItsRewardOnceAndASkipOrAFailedShowNothing()
    {
        var game = new Game().Start();
        game.Do("click Home/VideoDiamond Video_Click\nwait 1");
        Assert.Equal(10, game.IntPref("Diamonds"));
        Assert.Equal("+15", Game.Text("Home/VideoDiamond/BtnVideo/Text"));
        // Firing the closed event a second time must not pay again.
        AdsManager.instance.RewardedVideoAdClosedEvent();
        Assert.Equal(10, game.IntPref("Diamonds"));
        // Opening and closing the shop between the two videos sets up a fresh request for the
        // second reward.
        game.Do("click Home/TopBar/Shop\nwait 1\nclick Shop(Clone) Close\nwait 1\nclick Home/VideoDiamond Video_Click\nwait 1");
        Assert.Equal(25, game.IntPref("Diamonds"));
        Assert.Equal("+20", Game.Text("Home/VideoDiamond/BtnVideo/Text"));
        // A new request whose show fails.
        typeof(AdsManager).GetField("rewardCompleteStep", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(AdsManager.instance, 0);
        // Resetting the private step through reflection simulates a new pending request. A failed
        // show then leaves the balance at 25.
        AdsManager.instance.RewardedVideoAdShowFailedEvent("no fill");
        Assert.Equal(25, game.IntPref("Diamonds"));
        // A skip pays nothing and explains why in a message popup.
        AdsManager.instance.RewardedVideoAdSkipped();
        game.Do("wait 1");
        Assert.Equal("Watch the whole video to get the reward", Game.Text("MessagePopup(Clone)/Window/Message"));
    }

    /// <summary>
    /// With 150 diamonds, song9 needs more than the balance, so its tap opens the need-more popup.
    /// Watching the video unlocks the song, the balance drops to 0 and the song's scene loads.
    /// </summary>
    [Fact]
    public void TheNeedMoreVideoUnlocksTheItemAndSpendsTheBalance()
    {
        var game = new Game(new Dictionary<string, string> { ["Diamonds"] = "150" }).Start();
        game.Click(Game.Row("song9.mp3"), "ItemClick");
        game.Do("click NeedDiamonds(Clone) Video_Click");
        Assert.Equal("OPEN", game.Pref("song9.mp3"));
        Assert.Equal(0, game.IntPref("Diamonds"));
        game.Do("wait 2");
        Assert.Contains("scene: Theme0", game.Output);
    }

    /// <summary>
    /// The free-gift list offers video balls and a normal song but no free-diamond entry. An hourly
    /// gift pays 5 once and then shows a countdown.
    /// </summary>
    [Fact]
    public void FreeGiftsListVideoBallsAndNormalSongsAndTheHourlyGift()
    {
        var game = new Game().Start();
        game.Do("click Home/TopBar ShowFreeVideo\nwait 1");
        Assert.Equal(Configuration.FreeGifts.SHOW, Configuration.instance.showFreeGifts);
        // The free-diamond row is hidden in this list.
        Assert.False(Game.Active("FreeVideo(Clone)/ScrollView/Viewport/Content/FreeDiamond"));
        string shown = game.Do("show FreeVideo(Clone)");
        Assert.Contains("\"Ball 3\"", shown);
        Assert.Contains("\"Ball 6\"", shown);
        Assert.Contains("\"Free Spirit\"", shown);
        Assert.Equal("FREE", Game.Text("FreeVideo(Clone)/ScrollView/Viewport/Content/Gift/Text"));
        game.Do("click FreeVideo(Clone)/ScrollView/Viewport/Content/Gift Button_Click\nwait 1");
        Assert.Equal(5, game.IntPref("Diamonds"));
        // After the one-second wait the countdown shows 29 : 58 or 29 : 59, depending on timing.
        Assert.Matches("^29 : 5[89]$", Game.Text("FreeVideo(Clone)/ScrollView/Viewport/Content/Gift/Text"));
        // A second tap during the countdown pays nothing but is still logged as an hourly gift
        // event.
        game.Do("click FreeVideo(Clone)/ScrollView/Viewport/Content/Gift Button_Click");
        Assert.Equal(5, game.IntPref("Diamonds"));
        Assert.Contains("Free_Gift_Home Type=HOURLY", game.Output);
        // The first item unlocks ball 3 and starts a game in Theme0.
        game.Do("click FreeVideo(Clone)/ScrollView/Viewport/Content/Item(Clone) Button_Click\nwait 2");
        Assert.True(CoreData.IsOpenBall(3));
        Assert.Contains("scene: Theme0", game.Output);
    }
}
