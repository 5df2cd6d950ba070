using UnityEngine;

public class AppstoreHandler : MonoBehaviour
{
    /// <summary>
    /// In the editor this only logs and returns; on a device it opens the App Store page of appID.
    /// </summary>
    public void openAppInStore(string appID)
    {
        if (Application.isEditor)
        {
            Debug.Log("AppstoreHandler:: Cannot open Appstore in Editor.");
            return;
        }
        Application.OpenURL("itms-apps://itunes.apple.com/app/id" + appID);
    }

    public void appstoreClosed()
    {
        Debug.Log("AppstoreHandler:: Appstore closed.");
    }
}
