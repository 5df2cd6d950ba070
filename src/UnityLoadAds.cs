using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows Unity Ads placements and hands the outcome back to AdsManager.
/// </summary>
public class UnityLoadAds : MonoBehaviour
{
    public AdsManager adsManager;

    public void ShowInter()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleInterResult;
        Advertisement.Show("video", options);
        PlayerPrefsX.SetLong("time_show_ads", GlobalCountDown.currentTimeMillis());
    }

    void HandleInterResult(ShowResult result)
    {
        print("AdsLog: Unity inter closed " + result);
        adsManager.HandelAfterCloseInter();
    }

    public void ShowRewardedAd()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleRewardResult;
        Advertisement.Show("rewardedVideo", options);
    }

    // Only a finished video pays; a skipped or failed one lets the game go on.
    void HandleRewardResult(ShowResult result)
    {
        print("AdsLog: Unity reward " + result);
        if (result == ShowResult.Finished)
        {
            adsManager.RewardRecieved();
        }
        else
        {
            adsManager.DismissReward();
        }
    }
}
