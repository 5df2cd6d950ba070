/*
 * Starts Unity IAP with one non-consumable product and keeps the controller and extensions it gets
 * back. Until OnInitialized runs, buying or restoring shows only a toast. A completed remove-ads
 * purchase, including one replayed by a restore, sets "remove_ads" to 1 and makes the AdsManager
 * object destroy its ads.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using ToastPlugin;

/// <summary>
/// The remove-ads purchase and its restore. An owned remove-ads product is saved as "remove_ads" = 1, which
/// AdsManager.DetectRemoveAds reads, and the loaded ads are destroyed.
/// </summary>
public class IAP : MonoBehaviour, IStoreListener
{
    public static string productRemoveAds = "remove_ads";
    IStoreController storeController;
    IExtensionProvider storeExtensions;

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(productRemoveAds, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyRemoveAds()
    {
        if (storeController == null)
        {
            ToastHelper.ShowToast("Store is not ready, please try again", false);
            return;
        }
        storeController.InitiatePurchase(productRemoveAds);
    }

    public void RestorePurchases()
    {
        if (storeExtensions == null)
        {
            ToastHelper.ShowToast("Store is not ready, please try again", false);
            return;
        }
        // Restore goes through the Apple extension. The callback only checks the saved flag, so it
        // shows the toast whenever nothing set "remove_ads" to 1 before it ran.
        storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
        {
            if (PlayerPrefs.GetInt("remove_ads") != 1)
                ToastHelper.ShowToast("No purchase to restore", false);
        });
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        storeExtensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        print("IAP: initialize failed " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        if (e.purchasedProduct.definition.id == productRemoveAds)
        {
            PlayerPrefs.SetInt("remove_ads", 1);
            // The AdsManager is found by object name; scene 0 creates it.
            GameObject.Find("AdsManager").GetComponent<AdsManager>().DestroyAds();
        }
        // Every product is reported complete, remove-ads or not.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        ToastHelper.ShowToast("Purchase failed: " + reason, false);
    }
}
