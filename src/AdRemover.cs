using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Handles Unity IAP for the single non-consumable no-ads product. A purchase or restore writes
/// ADSREMOVED = 1, and AdManage.noAds reads that key to suppress banner, video and interstitial
/// ads.
/// </summary>
public class AdRemover : MonoBehaviour,IStoreListener
{
    private static string kProductIDNonConsumable = "nonconsumable";

    /// <summary>
    /// These are static, so they outlive this component. A later AdRemover sees m_StoreController
    /// set and does not initialize purchasing again.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    //iap item
    public GameObject objectToDisableWhenAdsAreSuccesfullyRemoved;

    public static AdRemover instance;



    public string kAppleNoAdsProductID = "com.galvelio.2.99";
    public string kGooglePlayNoAdsProductID = "com.galvelio2.99";
    // Use this for initialization
    void Awake()
    {
        // Every Awake overwrites the reference, so the most recently created AdRemover is the one
        // reachable through instance.
        instance = this;


    }
    void Start()
    {
        Debug.Log("adRemoveStart");
        // When the flag is already stored, purchasing is not initialized in this run, and Buy and
        // Restore will only log "Not initialized".
        if (!areAdsAlreadyRemoved())
        {
            Debug.Log("!areAdsAlreadyRemoved");
            if (m_StoreController == null)
            {
                InitializePurchasing();
            }
        }else{
            Debug.Log("disableAdsPre");
            disableAds();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            Debug.Log("no ads already connected");
            return;
        }
        Debug.Log("InitializePurchasing");

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // kProductIDNonConsumable is the store-independent id used by BuyNonConsumable and
        // ProcessPurchase. IDs maps it to each store's own product id, so changing a store id
        // needs only these two strings.
        builder.AddProduct(kProductIDNonConsumable, ProductType.NonConsumable, new IDs(){
            {kAppleNoAdsProductID, AppleAppStore.Name},
            {kGooglePlayNoAdsProductID, GooglePlay.Name},
        });
        // Initialization is asynchronous, and the result arrives in OnInitialized or
        // OnInitializeFailed. Until OnInitialized stores both objects, IsInitialized returns
        // false.
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        Debug.Log("  m_StoreController    "+m_StoreController);
        Debug.Log("  m_StoreExtensionProvider    " + m_StoreExtensionProvider);
        // Both must be set. RestorePurchases needs the extension provider as well as the
        // controller.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }



    public void BuyNonConsumable()
    {
        Debug.Log("BuyNonConsumable");
        BuyProductID(kProductIDNonConsumable);
    }

    void BuyProductID(string productId)
    {
        Debug.Log("IsInitialized"+IsInitialized());

        // The purchase outcome is not known here. It arrives later in ProcessPurchase or
        // OnPurchaseFailed. The catch only logs exceptions raised while looking up or starting the
        // purchase.
        try
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                    m_StoreController.InitiatePurchase(product);
                }
                // Otherwise ...
                else
                {
                    Debug.Log(" BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            // Otherwise ...
            else
            {
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        catch (Exception e)
        {
            Debug.Log(" BuyProductID: FAIL. Exception during purchase. " + e);
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }


    /// <summary>
    /// Restored transactions are delivered through ProcessPurchase, so a restore disables ads by
    /// the same path as a new purchase.
    /// </summary>
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting for initialization or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
           Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }
    // --- IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        Debug.Log(controller);
        Debug.Log(extensions);
        Debug.Log("OnInitialized: PASS 1");
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed"+error);
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.Log("Is your App correctly uploaded on the relevant publisher console?");
            break;

            case InitializationFailureReason.PurchasingUnavailable:
                Debug.Log("Billing disabled!");
                break;

            case InitializationFailureReason.NoProductsAvailable:
                Debug.Log("No products available for purchase!");
                break;
                
            default:
                Debug.Log("InitializeFailed default");
                break;
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A non-consumable product has been purchased by this user.buy no ads
        Debug.Log("buy no ads callback");
        // The comparison is against the store-independent id, not the store-specific one, and it
        // is ordinal and case-sensitive.
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            disableAds();
        }
        // Or ... an unknown product has been purchased by this user.
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }








    /// <summary>
    /// This requires AdManage.instance to be set. When called from Start, it runs after the Awake
    /// calls of objects in the same scene, where AdManage assigns instance.
    /// </summary>
    private void disableAds()
    {
        if (objectToDisableWhenAdsAreSuccesfullyRemoved != null)
        {
            objectToDisableWhenAdsAreSuccesfullyRemoved.SetActive(false);
        }
		AdManage.instance.HideAdBanner();
        saveToPlayerPrefs();
    }

    private void saveToPlayerPrefs()
    {
        // This key must match the one read by areAdsAlreadyRemoved and AdManage.noAds.
        PlayerPrefs.SetInt("ADSREMOVED", 1);
    }

    private bool areAdsAlreadyRemoved()
    {
        if (PlayerPrefs.GetInt("ADSREMOVED") == 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
