// Stand-in for the AdMob plug-in (GoogleMobileAds.Api): a load with an ad unit id answers loaded, an empty id
// answers failed, on the next frame; Show answers opening, (rewarded for a video) and closed.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            /// <summary>
            /// The device id is dropped here, whereas the plug-in marks requests from a listed
            /// device as test requests.
            /// </summary>
            public Builder AddTestDevice(string deviceId) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>What the three ad kinds share: a load answered on the next frame.</summary>
    public class AdBase
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        internal void Load(string adUnitId)
        {
            UnityEngine.Debug.Log("AdMob: load " + GetType().Name + " '" + adUnitId + "'");
            Engine.nextFrame.Add(() =>
            {
                if (string.IsNullOrEmpty(adUnitId)) OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No ad unit id" });
                else OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        internal void Present(Action middle)
        {
            Engine.nextFrame.Add(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                middle?.Invoke();
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public class BannerView : AdBase
    {
        readonly string adUnitId;
        public BannerView(string adUnitId, AdSize size, AdPosition position) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) { Load(adUnitId); }
        /// <summary>
        /// Hide and Destroy do nothing here, whereas the plug-in hides or removes the banner.
        /// </summary>
        public void Hide() { }
        public void Destroy() { }
    }

    public class InterstitialAd : AdBase
    {
        readonly string adUnitId;
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) { Load(adUnitId); }
        public void Show() { Present(null); }
        public void Destroy() { }
    }

    public class RewardBasedVideoAd : AdBase
    {
        static RewardBasedVideoAd instance = new RewardBasedVideoAd();
        public static RewardBasedVideoAd Instance { get { return instance; } }
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request, string adUnitId) { Load(adUnitId); }

        public void Show()
        {
            Present(() =>
            {
                OnAdStarted?.Invoke(this, EventArgs.Empty);
                // The reward is always one of type coins here, whereas AdMob reports the reward
                // set for the ad unit.
                OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
            });
        }
    }
}
