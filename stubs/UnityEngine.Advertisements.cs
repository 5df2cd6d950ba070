// Stand-in for the Unity Ads service (UnityEngine.Advertisements): every placement is ready and a shown ad
// answers its callback on the next frame. A test may set ready or result.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool ready = true;
        public static ShowResult result = ShowResult.Finished;

        public static bool IsReady(string placementId) { return ready; }

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("UnityAds: show " + placementId);
            ShowResult answer = result;
            Engine.nextFrame.Add(() => options.resultCallback?.Invoke(answer));
        }
    }
}
