// Stand-in for the Audience Network plug-in (AudienceNetwork): a load with a placement id answers loaded, an
// empty id answers failed, on the next frame; Show logs the impression and closes.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public enum AdSize { BANNER_HEIGHT_50 }
    public enum AdPosition { TOP, BOTTOM }

    public static class AdSettings
    {
        public static void AddTestDevice(string deviceId) { }
    }

    public class AdBase
    {
        protected readonly string placementId;
        public AdBase(string placementId) { this.placementId = placementId; }
        public void Register(GameObject gameObject) { }

        internal void Load(Action loaded, Action<string> failed)
        {
            UnityEngine.Debug.Log("Audience Network: load " + GetType().Name + " '" + placementId + "'");
            Engine.nextFrame.Add(() =>
            {
                if (string.IsNullOrEmpty(placementId)) failed?.Invoke("No placement id");
                else loaded?.Invoke();
            });
        }
    }

    public class AdView : AdBase
    {
        public Action AdViewDidLoad;
        public Action<string> AdViewDidFailWithError;
        public AdView(string placementId, AdSize size) : base(placementId) { }
        public void LoadAd() { Load(AdViewDidLoad, AdViewDidFailWithError); }
        public void Show(AdPosition position) { UnityEngine.Debug.Log("Audience Network: banner shown at " + position); }
        public void Dispose() { }
    }

    public class InterstitialAd : AdBase
    {
        public Action InterstitialAdDidLoad;
        public Action<string> InterstitialAdDidFailWithError;
        public Action InterstitialAdWillLogImpression;
        public Action InterstitialAdDidClose;
        public InterstitialAd(string placementId) : base(placementId) { }
        public void LoadAd() { Load(InterstitialAdDidLoad, InterstitialAdDidFailWithError); }
        public void Dispose() { }

        /// <summary>
        /// The stub shows nothing: the impression and the close both fire on the next frame. The
        /// real interstitial stays on screen until the user dismisses it.
        /// </summary>
        public void Show()
        {
            Engine.nextFrame.Add(() =>
            {
                InterstitialAdWillLogImpression?.Invoke();
                InterstitialAdDidClose?.Invoke();
            });
        }
    }

    public class RewardedVideoAd : AdBase
    {
        public Action RewardedVideoAdDidLoad;
        public Action<string> RewardedVideoAdDidFailWithError;
        public Action RewardedVideoAdWillLogImpression;
        public Action RewardedVideoAdDidClick;
        public RewardedVideoAd(string placementId) : base(placementId) { }
        public void LoadAd() { Load(RewardedVideoAdDidLoad, RewardedVideoAdDidFailWithError); }
        public void Show() { Engine.nextFrame.Add(() => RewardedVideoAdWillLogImpression?.Invoke()); }
    }
}
