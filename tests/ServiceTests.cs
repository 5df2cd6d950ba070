/*
 * Drives the game end to end through the App harness: most tests launch it, then use App.Run to
 * advance time or tap named methods, and check the log, private fields read through App.Field,
 * PlayerPrefs and fake SDK statics. The cases cover the remote config fetch and its defaults, ad
 * loading and fallback order, the interstitial interval, rewarded payouts, ad removal by purchase,
 * the rate and store links, return reminders, the FPS overlay and the countdown clock. Before some
 * steps a test clears EngineHost.Log or resets the stored show time, so an earlier result cannot
 * satisfy a later assertion.
 */
using System;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// Looked up again on every access, so each test sees the AdsManager of its own launch.
    /// </summary>
    static AdsManager Ads { get { return App.Get<AdsManager>(); } }

    [Fact]
    public void TheRemoteConfigSetsAdIdsFlagsIntervalAndTheEnemyRange()
    {
        App.Launch();
        // A tenth of a second is enough for the served config to be fetched and applied.
        App.Run("wait 0.1");
        Assert.True(App.Logged("Fetch completed successfully!"));
        Assert.Equal("ca-app-pub-0000000000000000/2222222222", App.Field<string>(App.Get<AdmobLoadAds>(), "admob_interId"));
        Assert.Equal("000000000000000_111111111111111", App.Field<string>(App.Get<FacebookLoadAds>(), "fb_interId"));
        Assert.Equal(60000L, App.Field<long>(Ads, "time_show_ads"));
        Assert.Equal("true", App.Field<string>(Ads, "enable_inter"));
        Assert.Equal("fb", App.Field<string>(Ads, "adsCat"));
        ConfigEnemy config = App.Get<ConfigEnemy>();
        Assert.Equal(8, config.min_enemy);
        Assert.Equal(16, config.max_e);
    }

    [Fact]
    public void WithoutTheServedFileTheFetchFailsAndTheDefaultsStay()
    {
        // The config path points at a missing file, so the fetch fails and every checked value
        // stays at its default.
        App.Launch(1, "/nonexistent/remote_config.json");
        App.Run("wait 3");
        Assert.True(App.Logged("Fetch encountered an error."));
        Assert.True(App.Logged("Fetch failed for unknown reason"));
        Assert.Equal("false", App.Field<string>(Ads, "enable_inter"));
        Assert.Equal(0L, App.Field<long>(Ads, "time_show_ads"));
        Assert.Equal(10, App.Get<ConfigEnemy>().min_enemy);
        Assert.Equal(20, App.Get<ConfigEnemy>().max_e);
        // With enable_inter left at "false", no interstitial is loaded even after three seconds.
        Assert.False(App.Logged("load InterstitialAd"));
    }

    [Fact]
    public void AdsLoadTwoSecondsAfterStartAndARequestedInterstitialKeepsTheLoadedVideo()
    {
        App.Launch();
        // 1.9 s and then 0.2 s bracket the two-second delay: nothing has loaded before it, and
        // both networks have loaded after it.
        App.Run("wait 1.9");
        Assert.False(App.Logged("load InterstitialAd"));
        App.Run("wait 0.2");
        Assert.True(App.Get<FacebookLoadAds>().fbInterLoaded);
        AdmobLoadAds admob = App.Get<AdmobLoadAds>();
        Assert.True(admob.admobRewardLoaded);
        // Requesting an interstitial must not discard the rewarded video that is already loaded.
        App.Run("tap AdsManager.AdmobRequestInterstitial", "wait 0.1");
        Assert.True(admob.admobRewardLoaded);
        Assert.True(admob.admodInterLoaded);
    }

    [Fact]
    public void AFailedFacebookInterstitialAndAFourthFailedBannerFallBackToAdMob()
    {
        // Blanking the Facebook interstitial id makes that load fail, and AdMob loads its
        // interstitial in its place.
        App.LaunchWithConfig(c => c.Replace("\"fb_interID\": \"000000000000000_111111111111111\"", "\"fb_interID\": \"\""));
        App.Run("wait 1.5");
        Assert.True(App.Logged("FB Interstitial failed to load"));
        Assert.True(App.Get<AdmobLoadAds>().admodInterLoaded);
        // The first three banner requests do not reach AdMob; only the fourth falls back to it.
        for (int i = 0; i < 3; i++) App.Run("tap AdsManager.BannerRequest", "wait 0.1");
        Assert.False(App.Logged("Start admob request banner"));
        App.Run("tap AdsManager.BannerRequest", "wait 0.1");
        Assert.True(App.Logged("Admob banner loaded"));
    }

    [Fact]
    public void InterstitialsGoUnityThenFacebookThenAdMobAndWaitTheInterval()
    {
        App.Launch();
        App.Run("wait 3", "tap AdsManager.buttonInterClick");
        Assert.True(App.Logged("UnityAds: show video"));
        Assert.True(App.Logged("Unity inter closed"));
        // Within the interval (60 s) from that show the game goes straight on.
        EngineHost.Log.Clear();
        App.Run("tap AdsManager.buttonInterClick");
        Assert.False(App.Logged("UnityAds: show"));

        // Zeroing the stored last-show time makes the interval count as elapsed.
        PlayerPrefsX.SetLong("time_show_ads", 0);
        // With Unity Ads not ready, the next network in the order, Facebook, shows the
        // interstitial.
        Advertisement.ready = false;
        SceneController before = App.Scene;
        App.Run("tap AdsManager.buttonInterClick");
        Assert.True(App.Logged("fbInter ads Close"));
        // The scene captured before the Facebook close compares equal to null afterwards.
        Assert.True(before == null);

        EngineHost.Log.Clear();
        App.Run("tap AdsManager.buttonInterClick");
        // The interval was restarted by the Facebook show, so no interstitial runs.
        Assert.False(App.Logged("Interstitial"));
        Assert.True(App.Get<FacebookLoadAds>() != null && App.Scene != null);

        PlayerPrefsX.SetLong("time_show_ads", 0);
        // Marking Facebook unloaded leaves AdMob as the last fallback.
        App.Get<FacebookLoadAds>().fbInterLoaded = false;
        App.Run("tap AdsManager.AdmobRequestInterstitial", "wait 0.1", "tap AdsManager.buttonInterClick");
        Assert.True(App.Logged("Admob Interstitial Closed"));
    }

    [Theory]
    [InlineData(ShowResult.Finished, true)]
    [InlineData(ShowResult.Skipped, false)]
    public void AUnityRewardedVideoPaysOnlyWhenFinished(ShowResult result, bool paid)
    {
        App.Launch();
        App.Run("wait 0.5");
        // Coins start at zero, so a balance of at least 10 can only come from this reward.
        PlayerPrefs.SetInt("key_coin", 0);
        App.Run("tap SceneController.OpenShop");
        SceneController before = App.Scene;
        Advertisement.result = result;
        App.Run("tap AdsManager.buttonRewardCLick", "wait 1");
        Assert.Equal(paid, PlayerPrefs.GetInt("key_coin") >= 10);
        // The captured scene is still live only when the video finished and paid out.
        Assert.Equal(paid, before != null);
    }

    [Fact]
    public void RemoveAdsFailsUnpaidAndAnOwnedPurchaseRemovesEveryInterstitial()
    {
        App.Launch();
        // Neither buying nor restoring can succeed while nothing is owned, so remove_ads stays 0.
        App.Run("wait 3", "tap SceneController.RemoveAds", "wait 0.1", "tap SceneController.RestorePurchased", "wait 0.1");
        Assert.True(App.Logged("Toast: Purchase failed"));
        Assert.True(App.Logged("Toast: No purchase to restore"));
        Assert.Equal(0, PlayerPrefs.GetInt("remove_ads"));

        // Once the store reports remove_ads as owned, a restore stores remove_ads as 1 and unloads
        // the AdMob interstitial requested just before it.
        UnityPurchasing.Owned.Add("remove_ads");
        App.Run("tap AdsManager.AdmobRequestInterstitial", "wait 0.1", "tap SceneController.RestorePurchased", "wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt("remove_ads"));
        Assert.False(App.Get<AdmobLoadAds>().admodInterLoaded);
        EngineHost.Log.Clear();
        App.Run("tap AdsManager.buttonInterClick");
        Assert.True(App.Logged("AdsLog: Remove Ads Successfull"));
        Assert.False(App.Logged("UnityAds: show"));
    }

    [Fact]
    public void TheRatePromptOpensTheStoreAndCloses()
    {
        App.Launch();
        App.Run("tap RateMeNow.ActiveRate");
        GameObject dialog = App.Get<RateMeNow>().dialogRate;
        Assert.True(dialog.activeSelf);
        App.Run("tap RateMeNow.RateNow");
        Assert.True(App.Logged("OpenURL: market://details?id=" + Application.identifier));
        App.Run("tap RateMeNow.CloseRate");
        Assert.False(dialog.activeSelf);
    }

    [Fact]
    public void PausingSchedulesFourRemindersAndResumingCancelsThem()
    {
        App.Launch();
        App.Run("wait 0.1", "pause");
        // Reminders are scheduled 1, 3, 7 and 14 days out, in that order.
        Assert.Equal(new[] { 1.0, 3, 7, 14 }, NotificationManager.Scheduled.Select(n => n.Delay.TotalDays));
        Assert.Equal("Hey, Come Back!", NotificationManager.Scheduled[3].Title);
        Assert.Equal("The cats miss you and we miss you, too", NotificationManager.Scheduled[0].Message);
        App.Run("resume");
        Assert.Empty(NotificationManager.Scheduled);
    }

    [Fact]
    public void TheFpsOverlayShowsTheSmoothedFrameTime()
    {
        App.Launch();
        App.Run("wait 2");
        // A smoothed frame time of 20 ms gives 1000 / 20 = 50 fps.
        Assert.Contains("20.0 ms (50 fps)", GUI.labels);
    }

    [Fact]
    public void TheCountdownNeverGoesBelowZeroAndTheClockIsUnixMilliseconds()
    {
        // A negative duration is clamped, so the time left is zero.
        App.Run("tap GlobalCountDown.StartCountDown -00:00:05");
        Assert.Equal(TimeSpan.Zero, GlobalCountDown.TimeLeft);
        App.Run("tap GlobalCountDown.StartCountDown 00:01:00");
        // One minute is set, but some time passes before the read, so the result falls between 59
        // and 60 seconds.
        Assert.InRange(GlobalCountDown.TimeLeft.TotalSeconds, 59, 60);
        // The clock must agree with the UTC Unix time in milliseconds to within one second.
        Assert.InRange(GlobalCountDown.currentTimeMillis() - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), -1000, 1000);
    }

    [Fact]
    public void TheAppStorePageOpensForTheId()
    {
        App.Launch();
        // The id passed in is appended to the App Store URL that gets opened.
        App.Run("tap AppstoreHandler.openAppInStore 1441083901", "tap AppstoreHandler.appstoreClosed");
        Assert.True(App.Logged("OpenURL: itms-apps://itunes.apple.com/app/id1441083901"));
        Assert.True(App.Logged("AppstoreHandler:: Appstore closed."));
    }
}
