/*
 * Picks and shows ads from Unity Ads plus the Admob and Facebook loaders on the same GameObject,
 * with the provider and which ad kinds are on set by Firebase Remote Config. Awake gets the
 * sibling loaders, and Start finds the SceneController and calls Onload. When the internet is
 * reachable, Onload fetches remote config once and, two seconds later, requests an interstitial
 * and a rewarded ad. A successful fetch parses the "ads" JSON and passes the IDs to the loaders.
 * Showing an interstitial is gated by the remove_ads preference and a saved cooldown; whenever no
 * ad runs, control goes back to SceneController.LoadScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Threading.Tasks;
using Firebase.RemoteConfig;
using Firebase.Analytics;
using Firebase;
using System;

using UnityEngine.Advertisements;
using LitJson;

public class AdsManager : MonoBehaviour {

    /// <summary>
    /// LitJson target for the "ads" remote value; only the android branch is read, and every field
    /// is a string, so the enable flags and the time_show_ads number are text.
    /// </summary>
    public class AdsObject
    {
        public AdsField android { get; set; }
        public AdsField ios { get; set; }
        
        public class AdsField
        {
            public string admob_bannerID { get; set; }
            public string admob_interID { get; set; }
            public string admob_rewardID { get; set; }
            public string fb_bannerID { get; set; }
            public string fb_interID { get; set; }
            public string fb_rewardID { get; set; }
            public string time_show_ads { get; set; }
            public string enable_banner { get; set; }
            public string enable_inter { get; set; }
            public string enable_reward { get; set; }
            public string adsCat { get; set; }
        }
    }
    #region declare
    /// <summary>
    /// Cooldown compared in ShowInter against the time since the saved "time_show_ads" preference;
    /// it stays 0 until config loads, so any positive elapsed time passes.
    /// </summary>
    long time_show_ads;
    public bool showBannerAtBottom;
    string admob_bannerID = string.Empty;
    string admob_interID = string.Empty ;
    string admob_rewardID = string.Empty;
    /// <summary>
    /// Only the exact text "true" turns a kind of ad on, so with these defaults nothing is
    /// requested before config arrives.
    /// </summary>
    string enable_banner = "false";
    string enable_inter = "false";
    string enable_reward = "false";
    /// <summary>
    /// "fb" or "admob" picks the banner and interstitial provider; any other value requests
    /// neither, and rewarded requests ignore it.
    /// </summary>
    string adsCat = "fb";
    string fb_bannerID = string.Empty;
    string fb_interID = string.Empty;
    string fb_rewardID = string.Empty;

    string json = string.Empty;
    AdmobLoadAds admobAds;
    FacebookLoadAds fbAds;
    SceneController sceneController;
    UnityLoadAds unityLoadAds;
    /// <summary>
    /// Set on the first reachable Onload and never cleared, so the fetch and first load run at most
    /// once per instance, even if that fetch fails.
    /// </summary>
    bool isLoaded = false;
    #endregion
    // Use this for initialization
    void Awake()
    {
        InitField();
    }

    void InitField()
    {
        admobAds = GetComponent<AdmobLoadAds>();
        fbAds = GetComponent<FacebookLoadAds>();
        unityLoadAds = GetComponent<UnityLoadAds>();
    }

    void Start () {
        
        try
        {
            // If no object named SceneController exists, GetComponent on null throws and the catch
            // leaves the field null; FindScene looks it up again later.
            sceneController = GameObject.Find("SceneController").GetComponent<SceneController>();
           
        }
        //try catch nay de sceneController bi null chay test game ngoai editor cho khi scenecontroller null
        catch (Exception)
        {}
        admobAds.admobRewardLoading = false;//de lap lai khi load ads lan sau se bat bien load
        Onload();
	}

    void Onload()
    {
        // ShowInter and ShowReward also call this, so a session that started offline fetches
        // config on its first show once the network is back.
        if(Application.internetReachability != NetworkReachability.NotReachable && !isLoaded)
        {
            isLoaded = true;
            FetchData();
            // The delay does not wait for FetchComplete, so if config is not in yet these requests
            // see the "false" defaults and load nothing.
            StartCoroutine(LoadAllAds(2));
            
        }
    }

    #region load ads
    public void BannerRequest()
    {
        // Unlike InterRequest, banners are not checked against the remove_ads preference.
        if (enable_banner.Equals("true")) {
            if (adsCat.Equals("fb")) {
                FbBannerRequest();
                print("AdsLog: fb BannerRequest");
            }
            else if (adsCat.Equals("admob")) {
                AdmobRequestBanner();
                print("AdsLog: admob BannerRequest");
            }
        }
        
        
    }
    public void InterRequest()
    {
        if (DetectRemoveAds()) return;//an qc
        if (enable_inter.Equals("true")) {
            if (adsCat.Equals("fb")) {
                FbLoadInterstitial();
                
            }
            else if (adsCat.Equals("admob")) {
                AdmobRequestInterstitial();
            }
        }
        
        
    }

    public void RewairdRequest() {
        print("AdsLog: Load Reward, enable reward ="+enable_reward);
        // Rewarded ads always come from Admob; the loading flag, set just below and cleared in
        // Start, blocks a second request while one is in flight.
        if (enable_reward.Equals("true") && !admobAds.admobRewardLoading && !admobAds.admobRewardLoaded)
        {
            AdmobRequestRewardedVideo();
            admobAds.admobRewardLoading = true;
        }
    }
    #endregion

    #region show inter,reward
    public void ShowInter()
    {
        if (DetectRemoveAds())// an qc
        {
            HandelAfterCloseInter();
            return;
        } 

        Onload();
        // Example: with time_show_ads 300000, a saved time of 1000000 and a current time of
        // 1200000, the elapsed 200000 is not above 300000, so no ad runs and the scene moves on.
        // Within this class, only ShowReward writes the saved time.
        if (GlobalCountDown.currentTimeMillis()-PlayerPrefsX.GetLong("time_show_ads")>time_show_ads)
        {
            // Order of preference: Unity "video", then a loaded Facebook interstitial, then a
            // loaded Admob interstitial, then a rewarded ad as fallback.
            if (UnityEngine.Advertisements.Advertisement.IsReady("video")) {
                this.unityLoadAds.ShowInter();
                FirebaseAnalytics.LogEvent("Show_untiy_Inter_ads", "unity_ads", 1);
            }
            else if (this.fbAds.fbInterstitialAd != null && this.fbAds.fbInterLoaded) {
                this.fbAds.FbShowInterstitial();
            }
            else if (this.admobAds.ad_interstitial != null && this.admobAds.admodInterLoaded) {
                this.admobAds.AdmobShowInterAds();
                FirebaseAnalytics.LogEvent("Show_admob_ads", "admob_ads", 1);
            }
            else {
                // ShowReward either plays a Unity rewarded ad or advances the scene itself; the
                // interstitial request after it prepares for the next call.
                ShowReward();
                print("AdsLog: No ads loaded");
                InterRequest();
            }
        }
        else
            HandelAfterCloseInter();
        
    }
    public void ShowReward()
    {
        Onload();
        if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
        {
            this.unityLoadAds.ShowRewardedAd();
            FirebaseAnalytics.LogEvent("show_unity_rewardAds", "Reward_ads",1);
            // Saving this time starts the cooldown that ShowInter checks.
            PlayerPrefsX.SetLong("time_show_ads", GlobalCountDown.currentTimeMillis());
        }
        else
        {
            print("AdsLog: No rewardLoaded");
            FirebaseAnalytics.LogEvent("No_ads_to_show","No_ads_to_show",1);
            // With no rewarded ad ready, the scene still advances through the same path used after
            // an interstitial closes.
            HandelAfterCloseInter();
        }   
    }
    #endregion



    #region load method

    public void AdmobRequestBanner()
    {
      admobAds.AdmobRequestBanner(showBannerAtBottom);
    }
    public void FbBannerRequest()
    {
        fbAds.FbBannerRequest(showBannerAtBottom);
    }
    public void FbLoadInterstitial()
    {
        fbAds.FbLoadInterstitial();
    }
    public void AdmobRequestInterstitial()
    {
        admobAds.AdmobRequestInterstitial();
    }
    void AdmobRequestRewardedVideo()
    {
        admobAds.AdmobRequestRewardedVideo();
    }
    #endregion

    #region firebase config
    /// <summary>
    /// Sets defaults and reads flat remote keys rather than the "ads" JSON; the default cooldown
    /// 300000 is five minutes if the values are milliseconds.
    /// </summary>
    void firebaseConfig()
    {
        
        Dictionary<string, System.Object> defaults = new Dictionary<string, System.Object>();
        defaults.Add("time_show_ads", 300000);
        defaults.Add("enable_banner", "false");
        defaults.Add("enable_inter", "false");
        defaults.Add("enable_reward", "false");
        defaults.Add("adsCat", "fb");
        

        FirebaseRemoteConfig.SetDefaults(defaults);
        admob_bannerID = FirebaseRemoteConfig.GetValue("admob_bannerID").StringValue;
        admob_interID = FirebaseRemoteConfig.GetValue("admob_interID").StringValue;
        admob_rewardID = FirebaseRemoteConfig.GetValue("admob_rewardID").StringValue;

        fb_bannerID = FirebaseRemoteConfig.GetValue("fb_bannerID").StringValue;
        fb_interID = FirebaseRemoteConfig.GetValue("fb_interID").StringValue;
        fb_rewardID = FirebaseRemoteConfig.GetValue("fb_rewardID").StringValue;

        enable_banner = FirebaseRemoteConfig.GetValue("enable_banner").StringValue;
        enable_inter = FirebaseRemoteConfig.GetValue("enable_inter").StringValue;
        enable_reward = FirebaseRemoteConfig.GetValue("enable_reward").StringValue;
        time_show_ads = FirebaseRemoteConfig.GetValue("time_show_ads").LongValue;
        adsCat = FirebaseRemoteConfig.GetValue("adsCat").StringValue;
    }
    public void FetchData()
    {
        ConfigSettings settings = new ConfigSettings();
        // Developer mode makes the fetch use a zero cache age, so every call asks the server for
        // fresh values.
        settings.IsDeveloperMode = true;
        UnityEngine.Debug.Log("Fetching data...");
        Task fetchTask = null;
        if (settings.IsDeveloperMode)
        {
            fetchTask = FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
        } else
        {
            fetchTask = FirebaseRemoteConfig.FetchAsync(new TimeSpan(36000000000));
        }
        // FetchComplete calls the engine (GetComponent), so it runs on the main thread.
        fetchTask.ContinueWith(FetchComplete, TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// The task status is only logged; what happens next depends on
    /// FirebaseRemoteConfig.Info.LastFetchStatus.
    /// </summary>
    void FetchComplete(Task fetchTask)
    {
        if (fetchTask.IsCanceled)
        {
            UnityEngine.Debug.Log("Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            UnityEngine.Debug.Log("Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            UnityEngine.Debug.Log("Fetch completed successfully!");
        }

        var info = FirebaseRemoteConfig.Info;
        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                // Activation must come before GetValue, or the reads below would still return the
                // old or default values.
                FirebaseRemoteConfig.ActivateFetched();
                UnityEngine.Debug.Log(String.Format("Remote data loaded and ready (last fetch time {0}).",
                       info.FetchTime));
                // The "ads" value holds the JSON parsed into AdsObject; the enemy limits go to
                // ConfigEnemy on this GameObject, with the maximum passed first.
                json = FirebaseRemoteConfig.GetValue("ads").StringValue;
                LoadDataFromFireBase(json);
                int maxEnemy = (int)FirebaseRemoteConfig.GetValue("max_enemy").LongValue;
                int minEnemy = (int)FirebaseRemoteConfig.GetValue("min_enemy").LongValue;
                GetComponent<ConfigEnemy>().SetMinMaxEenemy(maxEnemy, minEnemy);
                break;
            // Failure and pending only log, so the ad fields keep their defaults, and because
            // isLoaded stays true no new fetch is made.
            case LastFetchStatus.Failure:
                switch (info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        UnityEngine.Debug.Log("Fetch failed for unknown reason");
                        break;
                    case FetchFailureReason.Throttled:
                        UnityEngine.Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }
                break;
            case LastFetchStatus.Pending:
                UnityEngine.Debug.Log("Latest Fetch call still pending.");
                break;
        }
    }
    #endregion



    bool DetectRemoveAds()
    {
        //return true: no ad
        //return false, tiep tuc load ads binh thuong
        if (UnityEngine.PlayerPrefs.GetInt("remove_ads")==1) {
            print("AdsLog: Remove Ads Successfull");
            return true;
        }
        return false;
    }



    internal void DestroyAds()
    {
        admobAds.DestroyAds();
        fbAds.DestroyAds();
    }

    #region auto load
    void LoadDataFromFireBase(string json)
    {
        // A JSON string without an android object, or with a non-numeric time_show_ads, throws
        // here before the loaders get any IDs.
        AdsObject ads = JsonMapper.ToObject<AdsObject>(json);
        admob_bannerID = ads.android.admob_bannerID;
        admob_interID = ads.android.admob_interID;
        admob_rewardID = ads.android.admob_rewardID;

        fb_bannerID = ads.android.fb_bannerID;
        fb_interID = ads.android.fb_interID;
        fb_rewardID = ads.android.fb_rewardID;

       
        enable_banner = ads.android.enable_banner;
        enable_inter = ads.android.enable_inter;
        enable_reward = ads.android.enable_reward;
        time_show_ads = long.Parse(ads.android.time_show_ads);
        adsCat = ads.android.adsCat;

        // The loaders get their IDs only at this point, which may come after the two-second
        // LoadAllAds has already run.
        admobAds.LoadConfig(admob_bannerID, admob_interID, admob_rewardID);
        fbAds.LoadConfig(fb_bannerID, fb_interID, fb_rewardID);

        print("AdsLog: fbbannerId " + fb_bannerID + ",adMobBannerId " + admob_bannerID);
        print("AdsLog: fbInterID " + fb_interID + ",adMobInterID " + admob_interID);
        print("AdsLog: fbRewadID " + fb_rewardID + ",adMobRewardID " + admob_rewardID);
    }
    IEnumerator LoadAllAds(float t)
    {
        yield return new WaitForSeconds(t);
        LoadALlADs();
    }
    /// <summary>
    /// Requests no banner; it also runs after a reward is granted, so the next ads are prepared.
    /// </summary>
    public void LoadALlADs()
    {
        InterRequest();
        RewairdRequest();
        
    }
    #endregion

    #region buttonClick
    public void buttonInterClick()
    {
        ShowInter();
    }
    public void buttonRewardCLick()
    {
        ShowReward();
    }
    #endregion

    #region Reward + Inter
    /// <summary>
    /// Waits half a second before granting, through WaitToGetRerward.
    /// </summary>
    public void RewardRecieved()
    {
        StartCoroutine(WaitToGetRerward(0.5f));
    }
    /// <summary>
    /// Closing a rewarded ad without a reward goes to the next scene, just as closing an
    /// interstitial does.
    /// </summary>
    public void DismissReward()
    {
        FindScene();
        sceneController.LoadScene();
    }
      
    public void HandelAfterCloseInter()
    {
        FindScene();
        sceneController.LoadScene();
    }

    /// <summary>
    /// The coin dialog is hidden at once, the reward is granted after the wait, and new ads are
    /// then requested.
    /// </summary>
    IEnumerator WaitToGetRerward(float t)
    {
        FindScene();
        sceneController.dialogMoreCoin.SetActive(false);
        yield return new WaitForSeconds(t);
        sceneController.GetReward();
        LoadALlADs();
    }
    /// <summary>
    /// Lazy lookup for when Start could not find the controller; if the object is still missing,
    /// the call throws here, since no catch wraps it.
    /// </summary>
    void FindScene()
    {
        if (sceneController==null)
        {
            sceneController = GameObject.Find("SceneController").GetComponent<SceneController>();
        }
    }
    #endregion
}
