using UnityEngine;
using GoogleMobileAds.Api;
using System;

/// <summary>
/// Loads and shows AdMob banner, interstitial and rewarded video ads, keeping loaded and loading
/// flags that AdsManager reads before choosing what to show.
/// </summary>
public class AdmobLoadAds : MonoBehaviour {
	public AdsManager adsManager;

    BannerView ad_bannerView;
    [HideInInspector]
    public InterstitialAd ad_interstitial;
    [HideInInspector]
    public RewardBasedVideoAd ad_rewardBasedVideo;

    public bool admodInterLoaded;
    public bool admobRewardLoaded;
    public bool admobRewardLoading;
    bool admobInterLoading;
    bool isRewardWatched;

    string admob_bannerId = string.Empty;
    string admob_interId = string.Empty;
    string admob_RewardId = string.Empty;

    string[] testDevices = new string[] {
        "0db64cfa275d98a210891bc5302c3b18",
        "e164fab1645013e897dcfeb3a4fe8ac8",
        "7003A76E1E482E954437843374AA9D03",
        "00640FCFD2AAE344A676B91BB3F1ED80",
        "E0A2C6572F7CB177F3309B4C792A4B6E",
        "136AFB8B02B65136337AFD640996C5B9",
        "23B75A08A4BDE42B620F4F354CF5B738"};


    /// <summary>
    /// Must run before any request; until then every ad unit id is an empty string.
    /// </summary>
    public void LoadConfig(string bannerId, string InterId, string RewardId)
    {
        admob_bannerId = bannerId;
        admob_interId = InterId;
        admob_RewardId = RewardId;
    }

    public void AdmobRequestBanner(bool showBannerAtBottom)
    {
        print("AdsLog: Start admob request banner");

        string adUnitId = admob_bannerId;

        if (showBannerAtBottom)
        {
            ad_bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);
        }
        else
        {
            ad_bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Top);
        }

        // Each request is built with the simulator plus every id in testDevices registered as a
        // test device.
        var builderAdmobBanner = new AdRequest.Builder().AddTestDevice("SIMULATOR");
        foreach (string device in testDevices)
        {
            builderAdmobBanner.AddTestDevice(device);
        }
        AdRequest request = builderAdmobBanner.Build();

        // The loaded and failed handlers are attached after LoadAd is called on the new view.
        ad_bannerView.LoadAd(request);

        // Called when an ad request has successfully loaded.
        ad_bannerView.OnAdLoaded += HandleOnAdLoaded;
        // Called when an ad request failed to load.
        ad_bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
    }

    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        print("AdsLog: Admob banner loaded");
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("AdsLog: Admob banner Failed to load: "
                            + args.Message);

    }

    // load inter without show
    public void AdmobRequestInterstitial()
    {
        // Prevents a second request while one is pending or an ad is already waiting to be shown.
        if (admobInterLoading || admodInterLoaded) return;

        string adUnitId = admob_interId;
        // A new InterstitialAd is created for every request, with fresh handlers attached to it;
        // the previous one is destroyed first.
        if (ad_interstitial != null)
        {
            ad_interstitial.Destroy();
        }
        ad_interstitial = new InterstitialAd(adUnitId);

        //Called when an ad request has successfully loaded.
        ad_interstitial.OnAdLoaded += HandleInterstitialLoaded;

        //Called when an ad request failed to load.
        ad_interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;

        // Called when the ad is closed.
        ad_interstitial.OnAdClosed += HandleInterstitialClosed;

        // Called when the ad is opening.
        ad_interstitial.OnAdOpening += HandleInterstitialOpening;

        // Create an ad request.
        var builder = new AdRequest.Builder().AddTestDevice("SIMULATOR");
        foreach (string device in testDevices)
        {
            builder.AddTestDevice(device);
        }
        AdRequest request = builder.Build();

        // The interstitial is not loaded until HandleInterstitialLoaded reports it.
        admodInterLoaded = false;
        print("AdsLog: Admob Interstitial start load");
        admobInterLoading = true;

        // Load the interstitial with the request.
        ad_interstitial.LoadAd(request);
    }

    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        print("AdsLog: Admob Interstitial loaded");
        admodInterLoaded = true;
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("AdsLog: Admob Interstitial Failed to load: "
                            + args.Message);
        // Clearing the loading flag lets the next AdmobRequestInterstitial call go through.
        admobInterLoading = false;
        admodInterLoaded = false;
    }
    void HandleInterstitialClosed(object sender, EventArgs args)
    {
        print("AdsLog: Admob Interstitial Closed");
        admodInterLoaded = false;
        admobInterLoading = false;
        // Both flags are cleared before InterRequest so the guard in AdmobRequestInterstitial lets
        // a new load start at once.
        adsManager.InterRequest();

        adsManager.HandelAfterCloseInter();
    }

    void HandleInterstitialOpening(object sender, EventArgs args)
    {
        print("AdsLog: Admob Interstitial Opening");
    }

    public void AdmobRequestRewardedVideo()
    {
        // RewardBasedVideoAd.Instance is a shared object, so handlers are attached only on the
        // first call; attaching them again would fire each handler more than once per event.
        if (ad_rewardBasedVideo == null)
        {
            ad_rewardBasedVideo = RewardBasedVideoAd.Instance;

            // Called when an ad request has successfully loaded.
            ad_rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            // Called when an ad request failed to load.
            ad_rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            // Called when an ad is shown.
            ad_rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            // Called when the ad starts to play.
            ad_rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            // Called when the user should be rewarded for watching a video.
            ad_rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            // Called when the ad is closed.
            ad_rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            // Called when the ad click caused the user to leave the application.
            ad_rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
        }


        string adUnitId = admob_RewardId;

        // Create an ad request.
        var builder = new AdRequest.Builder();
        foreach (string device in testDevices)
        {
            builder.AddTestDevice(device);
        }
        AdRequest request = builder.Build();

        // Load the rewarded video ad with the request.
        ad_rewardBasedVideo.LoadAd(request, adUnitId);
    }


    // admod finish reward load ad
    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        admobRewardLoaded = true;
        print("AdsLog: Admob HandleRewardBasedVideoLoaded event received");
        admobRewardLoading = false;
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        admobRewardLoaded = false;
        admobRewardLoading = false;
        print("AdsLog: Admob HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        print("AdsLog: Admob HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        print("AdsLog: Admob HandleRewardBasedVideoStarted event received");
    }

    /// <summary>
    /// Closing decides the outcome: a reward is paid only if OnAdRewarded fired before the close,
    /// otherwise the view counts as dismissed.
    /// </summary>
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        print("AdsLog: Admob HandleRewardBasedVideoClosed event received");
        if (isRewardWatched)
        {
            RewardRecieved();
        }
        else
        {
            DismissReward();
        }
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        print("HandleRewardBasedVideoRewarded event received for " + amount.ToString() + " " + type);
        // Read on close; reset only in RewardRecieved, so a dismissal leaves a true value
        // untouched.
        isRewardWatched = true;
    }


    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLeftApplication event received");
    }


    /// <summary>
    /// Assumes an interstitial has been requested; ad_interstitial is null before the first
    /// request.
    /// </summary>
    public void AdmobShowInterAds()
    {
        ad_interstitial.Show();
        admodInterLoaded = false;

        // Stores the show time in milliseconds since the Unix epoch under the key also written by
        // FbShowInterstitial.
        PlayerPrefsX.SetLong("time_show_ads", GlobalCountDown.currentTimeMillis());
    }


    public void admodShowReward()
    {
        // The loaded flag is cleared right after Show, so the same video cannot be shown twice
        // without a new load.
        ad_rewardBasedVideo.Show();
        admobRewardLoaded = false;
    }

    public void RewardRecieved()
    {
        isRewardWatched = false;
        adsManager.RewardRecieved();
    }

    public void DismissReward()
    {
        adsManager.DismissReward();
    }

    /// <summary>
    /// Clears the interstitial flags so a later AdmobRequestInterstitial is not blocked by the
    /// guard.
    /// </summary>
    internal void DestroyAds()
    {
        if (ad_bannerView != null)
        {
            ad_bannerView.Hide();
            ad_bannerView.Destroy();
        }
        if (ad_interstitial != null)
        {
            admobInterLoading = false;
            admodInterLoaded = false;
            ad_interstitial.Destroy();
        }
    }
}
