using UnityEngine;

public class AppstoreHandler : MonoBehaviour
{
    /// <summary>
    /// In the editor this only logs and returns.
    /// </summary>
    public void openAppInStore(string appID)
    {
        if (Application.isEditor)
        {
            Debug.Log("AppstoreHandler:: Cannot open Appstore in Editor.");
            return;
        }
    }

    public void appstoreClosed()
    {
        Debug.Log("AppstoreHandler:: Appstore closed.");
    }
}
