/*
 * Loads and shows Audience Network banner, interstitial and rewarded video ads using the ids
 * stored by LoadConfig, which should run before any request because the ids start empty. Each
 * request builds a new ad object, registers it with this GameObject, and attaches callbacks that
 * set the public loaded flags that AdsManager can read; the show methods clear those flags again.
 * Load failures of the interstitial, and of the banner after more than three tries, hand off to
 * AdsManager to request Admob ads instead. Showing an interstitial stores the current Unix time in
 * milliseconds under "time_show_ads".
 */
using UnityEngine;
using AudienceNetwork;

public class FacebookLoadAds : MonoBehaviour
{
    public AdsManager adsManager;
    AdView Fbbanner;

    public bool fbInterLoaded;
    public bool fbrewardIsLoaded;

    public InterstitialAd fbInterstitialAd;
    RewardedVideoAd fbrewardedVideoAd;
    /// <summary>
    /// Static, so it counts banner failures across every instance and every banner request; neither
    /// a successful load nor a new request resets it.
    /// </summary>
    static int ntry = 0;

    string[] testDevicesFB = new string[]{
            "2cb2d0b53ff2a68aae4beffdc10467e3",
            "ea46de0a-1ca8-4a3d-a06d-6ef0649de898"
        };

    string fb_bannerId = string.Empty;
    string fb_interId = string.Empty;
    string fb_rewardId = string.Empty;


    public void LoadConfig(string bannerId, string InterId, string RewardId)
    {
        fb_bannerId = bannerId;
        fb_interId = InterId;
        fb_rewardId = RewardId;
    }

    public void FbBannerRequest(bool showBannerAtBottom)
    {
        Fbbanner = new AdView(fb_bannerId, AdSize.BANNER_HEIGHT_50);

        // Test devices go into the global AdSettings, so they apply to every Audience Network ad,
        // not just this banner.
        foreach (string testDevice in testDevicesFB)
        {
            AdSettings.AddTestDevice(testDevice);
        }

        Fbbanner.Register(gameObject);
        // The banner is shown only after it loads, at the position chosen by showBannerAtBottom
        // when the request was made.
        Fbbanner.AdViewDidLoad = (() =>
        {
            print("AdsLog: FB banner loaded");

            // Fb
            if (showBannerAtBottom)
            {
                Fbbanner.Show(AdPosition.BOTTOM);
            }
            else
            {
                Fbbanner.Show(AdPosition.TOP);
            }
        });

        Fbbanner.AdViewDidFailWithError = ((string error) =>
        {
            ntry++;
            print("AdsLog: FB banner load error " + ntry);

            // Failures 1 to 3 only log; on the 4th, ntry is 4, so the banner is disposed and
            // AdsManager requests an Admob banner. Every later failure also takes this branch.
            if (ntry > 3)
            {
                Fbbanner.Dispose();
                adsManager.AdmobRequestBanner();
            }
        });

        Fbbanner.LoadAd();
    }

    public void FbLoadInterstitial()
    {
        // The previous interstitial is disposed before a new one replaces it.
        if (fbInterstitialAd != null)
        {
            fbInterstitialAd.Dispose();
        }
        fbInterstitialAd = new InterstitialAd(fb_interId);

        // Register for InterstitialAdDidLoad.
        fbInterstitialAd.Register(gameObject);
        fbInterstitialAd.InterstitialAdDidLoad = (() =>
        {
            print("AdsLog: FB Interstitial ad loaded.");
            fbInterLoaded = true;
        });

        // Register for InterstitialAdDidFailWithError, and retry with the Admob ads while FB load error
        fbInterstitialAd.InterstitialAdDidFailWithError = ((string error) =>
        {
            print("AdsLog: FB Interstitial failed to load with error: " + error);
            // fbInterLoaded stays false, as set before LoadAd, and AdsManager requests an Admob
            // interstitial instead.
            adsManager.AdmobRequestInterstitial();
        });

        // Register for InterstitialAdWillLogImpression.
        fbInterstitialAd.InterstitialAdWillLogImpression = (() =>
        {
            print("AdsLog: FB Interstitial logged impression.");
        });

        // Register for InterstitialAdDidClose.
        fbInterstitialAd.InterstitialAdDidClose = (() =>
        {
            print("AdsLog: fbInter ads Close");

            // The flags are not changed here, because FbShowInterstitial already cleared
            // fbInterLoaded.
            adsManager.HandelAfterCloseInter();
        });

        // Cleared before loading, so a true value left over from the disposed ad is not read while
        // the new one loads.
        fbInterLoaded = false;
        fbInterstitialAd.LoadAd();
    }

    public void FBLoadRewardedVideo()
    {
        fbrewardedVideoAd = new RewardedVideoAd(fb_rewardId);

        // Register for RewardedVideoAdDidLoad.
        fbrewardedVideoAd.Register(gameObject);
        fbrewardedVideoAd.RewardedVideoAdDidLoad = (() =>
        {
            Debug.Log("RewardedVideo ad loaded.");
            fbrewardIsLoaded = true;
        });

        // Register for RewardedVideoAdDidFailWithError.
        fbrewardedVideoAd.RewardedVideoAdDidFailWithError = ((string error) =>
        {
            // Only logs; fbrewardIsLoaded is left unchanged and no fallback is requested.
            Debug.Log("RewardedVideo ad failed to load with error: " + error);
        });

        // Register for RewardedVideoAdWillLogImpression.
        fbrewardedVideoAd.RewardedVideoAdWillLogImpression = (() =>
        {
            Debug.Log("RewardedVideo ad logged impression.");
        });

        // Register for RewardedVideoAdDidClick.
        fbrewardedVideoAd.RewardedVideoAdDidClick = (() =>
        {
            Debug.Log("RewardedVideo ad clicked.");
        });

        fbrewardedVideoAd.LoadAd();
    }

    public void FbShowInterstitial()
    {
        // Needs a prior FbLoadInterstitial; otherwise fbInterstitialAd is null.
        fbInterstitialAd.Show();
        fbInterLoaded = false;

        PlayerPrefsX.SetLong("time_show_ads", GlobalCountDown.currentTimeMillis());
    }

    public void FbShowRewardedVideo()
    {
        fbrewardedVideoAd.Show();
        fbrewardIsLoaded = false;
    }

    internal void DestroyAds()
    {
    }
}
