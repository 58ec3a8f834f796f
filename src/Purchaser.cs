using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Handles Unity IAP for three consumable coin packs and shows their localized prices in
/// GameManager's price texts once the store is ready.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{

	/// <summary>
	/// These are static, so a second Purchaser returns early from InitializePurchasing once a first
	/// one has initialized.
	/// </summary>
	private static IStoreController m_StoreController;          
	private static IExtensionProvider m_StoreExtensionProvider; 


    public static string BUY300COINS = "com.welridex.helixroll.buy300";
    public static string BUY700COINS = "com.welridex.helixroll.buy700";
    public static string BUY1600COINS = "com.welridex.helixroll.buy1600";       

    public string price1;        
    public string price2;
    public string price3;

    void Start(){
        InitializePurchasing();
    }

	public void InitializePurchasing() 
	{
		if (IsInitialized())
		{
			return;
		}


		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());


        // Consumable, so each pack can be bought again. No IDs mapping is given, so the same id is
        // used for every store.
        builder.AddProduct(BUY300COINS, ProductType.Consumable);
        builder.AddProduct(BUY700COINS, ProductType.Consumable);
        builder.AddProduct(BUY1600COINS, ProductType.Consumable);
       

		UnityPurchasing.Initialize(this, builder);
	}


	private bool IsInitialized()
	{
        return m_StoreController != null && m_StoreExtensionProvider != null;
	}

    /// <summary>
    /// Requires OnInitialized to have run and all three ids to be present in the controller,
    /// because each WithID result is dereferenced directly.
    /// </summary>
    public void GetLocalPrices(){

        price1 = m_StoreController.products.WithID(BUY300COINS).metadata.localizedPriceString;
        price2 = m_StoreController.products.WithID(BUY700COINS).metadata.localizedPriceString;
        price3 = m_StoreController.products.WithID(BUY1600COINS).metadata.localizedPriceString;
        GameManager.game.price1Text.text = price1;
        GameManager.game.price2Text.text = price2;
        GameManager.game.price3Text.text = price3;

    }

    public void Get300coins(){
        BuyProductID(BUY300COINS);
    }

    public void Get700coins(){
        BuyProductID(BUY700COINS);
    }

    public void Ge1600coins(){
        BuyProductID(BUY1600COINS);
    }


    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {

            Product product = m_StoreController.products.WithID(productId);


            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                m_StoreController.InitiatePurchase(product);
            }
           
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

  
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

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
        // Prices are read only here, once per successful initialization.
        GetLocalPrices();
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Each pack adds its coins and also sets the noads flag, both in GameManager and in the
    /// "noads" key that AdManage.noAds checks. Ids that match no pack change nothing and are still
    /// reported Complete.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, BUY300COINS, StringComparison.Ordinal))
        {
            GameManager.noads = 1;
            // For example, a stored balance of 250 followed by the 700 pack leaves 950, which is
            // written to the "coin" key below.
            GameManager.coin += 300;
            GameManager.game.SetCoinUI();
            PlayerPrefs.SetInt("noads",1);
            // This writes the running total, not the increment, so GameManager.coin must already
            // hold the loaded balance.
            PlayerPrefs.SetInt("coin", GameManager.coin);
            // Save flushes to disk before Complete is returned, so the coins are stored before the
            // store is told that delivery has finished.
            PlayerPrefs.Save();
            sound.sd.PlayCoinSd();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, BUY700COINS, StringComparison.Ordinal))
        {
            GameManager.noads = 1;
            GameManager.coin += 700;
            GameManager.game.SetCoinUI();
            PlayerPrefs.SetInt("noads",1);
            PlayerPrefs.SetInt("coin", GameManager.coin);
            PlayerPrefs.Save();
            sound.sd.PlayCoinSd();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, BUY1600COINS, StringComparison.Ordinal))
        {
            GameManager.noads = 1;
            GameManager.coin += 1600;
            GameManager.game.SetCoinUI();
            PlayerPrefs.SetInt("noads",1);
            PlayerPrefs.SetInt("coin", GameManager.coin);
            PlayerPrefs.Save();
            sound.sd.PlayCoinSd();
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
}
