/*
 * Registers the shop's gem packs as consumable Unity IAP products, starts purchases, and settles
 * each bought product with the game's web server before finishing it with the store.
 * InitializePurchasing has to be answered by OnInitialized, which stores the controller, before
 * BuyProductID can buy. The store then calls ProcessPurchase, which checks the receipt locally,
 * keeps the product in productList, returns Pending and sends a Google or Apple check request. The
 * server callback applies the gem total and save data, then confirms the pending product whose
 * transaction id the server returns. The receipt fields, receiptData and checkPurchaseTryCount
 * carry state from ProcessPurchase to the request and its retries.
 */
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine;
using Renvanex;
using System.Text.RegularExpressions;
using System;
using UnityEngine.Purchasing.Security;

public class IAPManager : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// Cached singleton, cleared in OnDestroy so that the next Instance access searches or creates
	/// again.
	/// </summary>
	private static IAPManager instance;

	GooglePlayReceipt googlePlayReceipt;
	AppleInAppPurchaseReceipt appleInAppPurchaseReceipt;

	/// <summary>
	/// Static, so every IAPManager shares one store connection. Both this and extensionProvider are
	/// set only in OnInitialized, and together they decide IsInitialized.
	/// </summary>
	static IStoreController storeController;
	static IExtensionProvider extensionProvider;
    IAppleExtensions appleExtensions;

    /// <summary>
    /// Matches each capitalised word, and the replacement puts an underscore before the match. With
    /// ToLower, a gem id such as "shopGem01" becomes "shop_gem01". InitializePurchasing and
    /// BuyProductID both apply this conversion, so their ids agree.
    /// </summary>
    const string pattenStr = "([A-Z][a-z]+)";
    const string convertPattenStr = "_$&";
    #region props
    /// <summary>
    /// Reuses an IAPManager already in the scene, or else builds a GameObject carrying one, so
    /// callers never have to place it by hand.
    /// </summary>
    public static IAPManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (IAPManager)GameObject.FindObjectOfType(typeof(IAPManager));
				if (instance == null)
				{
					GameObject container = new GameObject();
					container.name = "IAPManager";
					// Keeps the created manager alive across scene loads, so the store connection
					// and pending products outlive them.
					DontDestroyOnLoad(container);
					instance = container.AddComponent<IAPManager>();
				}
			}

            if (instance == null)
            {
				Debug.Log("IAPManager가 붙은 Object가 없음");
            }

			return instance;
		}
	}
	#endregion

	#region MonoBehaviour
	void OnDestroy()
	{
		// Clearing the statics makes IsInitialized false again, so a later InitializePurchasing
		// starts a fresh initialization instead of returning early.
		instance = null;
		storeController = null;
		extensionProvider = null;
	}
	#endregion

	#region utils
	bool IsInitialized()
	{
		return storeController != null && extensionProvider != null;
	}
	#endregion

	#region public methods
	public void InitializePurchasing()
	{
		// Returns early once OnInitialized has stored both store objects, so repeated calls after
		// success register nothing.
		if (IsInitialized())
		{
			return;
		}

		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        string productId = "";

        int count = 0;
        // Adds one consumable product per shop gem entry, each registered under the same converted
        // id for both the App Store and Google Play.
        int productCount = GameData.shopGemDataList.Count;
		for (count = 0; count < productCount; count++)
        {
            productId = GameData.shopGemDataList[count].gemId;
            productId = Regex.Replace(productId, pattenStr, convertPattenStr).ToLower();
			
			builder.AddProduct(productId, ProductType.Consumable, new IDs()
			{
				{productId, AppleAppStore.Name},
				{productId, GooglePlay.Name}
			});
        }

        // Initialization is asynchronous: the result arrives later through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
	}


	/// <summary>
	/// Called by Unity IAP on success. The Apple extensions kept here later supply the App Store
	/// receipt in ProcessPurchase.
	/// </summary>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.LogWarning("IAP Manager > OnInitialized!");

		storeController = controller;
		extensionProvider	= extensions;
        appleExtensions = extensions.GetExtension<IAppleExtensions>();
	}

	/// <summary>
	/// Only logs. The statics stay null, so BuyProductID keeps reporting that the store is not
	/// initialized until InitializePurchasing succeeds.
	/// </summary>
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.LogWarning("IAP Manager > OnInitializeFailed! / " + error);
	}

	/// <summary>
	/// Takes the raw gem id, converts it the same way InitializePurchasing does, and asks the store
	/// to buy it. The outcome comes back through ProcessPurchase or OnPurchaseFailed.
	/// </summary>
	public void BuyProductID(string productId)
	{
        try
        {
            
            if (IsInitialized ())
            {
                productId = Regex.Replace(productId, pattenStr, convertPattenStr).ToLower();
                
                Product product = storeController.products.WithID(productId);

                // An id that was never registered gives null, and a product the store marks
                // unavailable is skipped. Both cases only log, without the error popup shown for
                // the other failures.
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("IAPManager > BuyProductID / Purchasing product asychronously: '{0}'", product.definition.id));
                    storeController.InitiatePurchase(product);
                }
                else
                {
                    Debug.LogWarning("IAPManager > BuyProductID Failed! / Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.LogWarning("IAPManager > BuyProductID Failed! / Not initialized.");

                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("payError")); ;
            }
        }
        catch(Exception e)
        {
            Debug.LogWarning("IAPManager > BuyProductID Failed! / Exception during purchase. / Error = " + e);

            PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("payError")); ;
        }
	}

    /// <summary>
    /// Holds products whose purchase returned Pending and still await server confirmation. An entry
    /// leaves the list only when a server reply names its transaction id.
    /// </summary>
    List<UnityEngine.Purchasing.Product> productList = new List<UnityEngine.Purchasing.Product> ();
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.LogWarning("IAP Manager > ProcessPurchase! / " + e.purchasedProduct.definition.id);

        // Checks the receipt against the bundled Google Play and Apple keys and the app's
        // identifier, and returns the receipts it contains.
        IPurchaseReceipt[] purchaseProductList = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier).Validate(e.purchasedProduct.receipt);

        int count = 0;
        int length = purchaseProductList.Length;
        // Each pass overwrites both fields with the matching cast and sets the other to null, so
        // after the loop they describe the last receipt in the array. An empty array leaves
        // whatever the fields held before.
        for (count = 0; count < length; count++)
        {
            googlePlayReceipt = purchaseProductList[count] as GooglePlayReceipt;
            appleInAppPurchaseReceipt = purchaseProductList[count] as AppleInAppPurchaseReceipt;
        }

        // A Google receipt counts only in the Purchased state. An Apple receipt needs no state
        // check, and its branch also fetches the App Store transaction receipt to send to the
        // server.
        if (googlePlayReceipt != null && googlePlayReceipt.purchaseState == GooglePurchaseState.Purchased)
        {
            productList.Add(e.purchasedProduct);
            RequestCheckPurchaseGoogleToWebServer();
        }
        else if (appleInAppPurchaseReceipt != null)
        {
            productList.Add(e.purchasedProduct);

            receiptData = appleExtensions.GetTransactionReceiptForProduct(e.purchasedProduct);

            RequestCheckPurchaseAppleToWebServer();
        }
        else
        {
            Debug.Log("IAP Manager > ProcessPurchase Error!");

            // With no usable receipt, Complete lets the store finish the transaction without any
            // server check or reward.
            return PurchaseProcessingResult.Complete;
        }

        // Pending keeps the transaction open in the store until a server callback calls
        // ConfirmPendingPurchase.
        return PurchaseProcessingResult.Pending;
    }

    /// <summary>
    /// Any failure reason, including a user cancel, clears the stored receipts and shows the cancel
    /// popup.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
	{
		Debug.LogWarning("IAP Manager > OnPurchaseFailed! / productId = " + i.definition.id + " / " + p);

        googlePlayReceipt = null;
        appleInAppPurchaseReceipt = null;

        PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("payCancel")); ;
    }
	#endregion

    /// <summary>
    /// Shared by the Google and Apple checks and reset after each settled reply. Trace: the first
    /// request moves it from 0 to 1, and retries take it to 2 and 3. A fourth call finds 3, resets
    /// it to 0 and shows the server error instead, so at most three requests go out per check.
    /// </summary>
    int checkPurchaseTryCount = 0;
    /// <summary>
    /// Reads the Google receipt stored by ProcessPurchase, so it has to run after that method has
    /// set googlePlayReceipt.
    /// </summary>
    private void RequestCheckPurchaseGoogleToWebServer()
    {
        if (checkPurchaseTryCount < 3)
        {
            checkPurchaseTryCount++;

            string url = "/payment/iapGoogle";

            List<WebParameter> webParameterList = new List<WebParameter>();
            webParameterList.Add(new WebParameter("cmd", "check_purchase_google"));
            webParameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            webParameterList.Add(new WebParameter("productId", googlePlayReceipt.productID));
            webParameterList.Add(new WebParameter("purchaseToken", googlePlayReceipt.purchaseToken));
            webParameterList.Add(new WebParameter("transactionId", googlePlayReceipt.transactionID));

            // The request runs as a coroutine on this component and hands the raw response text to
            // the callback.
            StartCoroutine(WebManager.Instance.RequestToWebServer(url, webParameterList, CallbackCheckPurchaseGoogleToWebServer));
        }
        else
        {
            checkPurchaseTryCount = 0;

            PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("serverResponseError")); ;
        }
    }

    /// <summary>
    /// Acts on the server's result code. A 1 grants the gems and confirms the product, a 2 or 3
    /// retries, a 6 confirms without granting, and a 7 only resets the counter. Any other code
    /// changes nothing.
    /// </summary>
    private void CallbackCheckPurchaseGoogleToWebServer(string wwwStr)
    {
        Debug.Log(wwwStr);

        WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

        if (webResult.resultCode == 1)
        {
            string transactionId = null;
            RewardResourceData rewardGemData = null;
            UserSaveData userSaveData = null;

            WebResponseData webResponseData = null;
            int count = 0;
            int length = webResult.responseData.Count;
            // Picks each response entry by its type tag. If a tag repeats, the later entry wins,
            // and unknown tags are ignored.
            for (count = 0; count < length; count++)
            {
                webResponseData = webResult.responseData[count];

                switch (webResponseData.type)
                {
                    case "PurchaseData":
                        transactionId = webResponseData.data;
                        break;
                    case "GetResourceData":
                        rewardGemData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                        break;
                    case "UserSaveData":
                        userSaveData = JsonUtility.FromJson<UserSaveData>(webResponseData.data);
                        break;
                }
            }

            // The gem total is replaced with the server's current amount rather than added to, and
            // then the top menu reloads it.
            if (rewardGemData.resourceType.Equals(REWARD_TYPE.GEM.ToString()))
            {
                GameData.userDataInfo.userResourceData.gem = rewardGemData.currentAmount;

                TopMenuManager.Instance.GetGem();
            }

            if (userSaveData != null)
            {
                GameData.userDataInfo.userSaveData = userSaveData;
            }

            // Matches the server's transaction id against the pending products. With no match
            // (-1), nothing is confirmed and the product stays pending, though the success popup
            // still shows.
            int index = productList.FindIndex(tempData => tempData.transactionID.Equals (transactionId));
            Debug.Log("Index = " + index + " / Product List = " + productList.Count);
            if (index >= 0)
            {
                storeController.ConfirmPendingPurchase(productList[index]);
                productList.RemoveAt(index);

                Debug.LogWarning("Product List = " + productList.Count);
            }

            PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("paySuccess")); ;

            checkPurchaseTryCount = 0;
        }
        else if (webResult.resultCode == 2 || webResult.resultCode == 3)
        {
            RequestCheckPurchaseGoogleToWebServer();
        }
        else if (webResult.resultCode == 6)
        {
            // Code 6 carries the transaction id in the first response entry. The product is
            // confirmed and dropped from productList, with no gem update and no popup.
            string transactionId = webResult.responseData[0].data;

            int index = productList.FindIndex(tempData => tempData.transactionID.Equals(transactionId));
            if (index >= 0)
            {
                storeController.ConfirmPendingPurchase(productList[index]);
                productList.RemoveAt(index);

                Debug.LogWarning("Product List = " + productList.Count);
            }

            checkPurchaseTryCount = 0;
        }
        else if (webResult.resultCode == 7)
        {
            // The product stays pending both in the store and in productList.
            checkPurchaseTryCount = 0;
        }
    }

    /// <summary>
    /// Holds the App Store receipt for the product being checked. It is set in ProcessPurchase
    /// right before the Apple request that sends it.
    /// </summary>
    string receiptData = string.Empty;

    /// <summary>
    /// Apple counterpart of the Google request, which also sends the App Store receipt data. It
    /// shares checkPurchaseTryCount and the three-request limit.
    /// </summary>
    private void RequestCheckPurchaseAppleToWebServer()
    {
        if (checkPurchaseTryCount < 3)
        {
            checkPurchaseTryCount++;

            string url = "/payment/iapApple";

            List<WebParameter> webParameterList = new List<WebParameter>();
            webParameterList.Add(new WebParameter("cmd", "check_purchase_apple"));
            webParameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            webParameterList.Add(new WebParameter("productId", appleInAppPurchaseReceipt.productID));
            webParameterList.Add(new WebParameter("transactionId", appleInAppPurchaseReceipt.transactionID));
            webParameterList.Add(new WebParameter("receiptData", receiptData));

            StartCoroutine(WebManager.Instance.RequestToWebServer(url, webParameterList, CallbackCheckPurchaseAppleToWebServer));
        }
        else
        {
            checkPurchaseTryCount = 0;

            PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("serverResponseError")); ;
        }
    }

    /// <summary>
    /// Code 1 is handled as in the Google callback, and codes 2, 3 and 5 retry. Every other code
    /// confirms the product named by the first response entry without granting gems.
    /// </summary>
    private void CallbackCheckPurchaseAppleToWebServer(string wwwStr)
    {
        Debug.Log(wwwStr);

        WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

        if (webResult.resultCode == 1)
        {
            string transactionId = null;
            RewardResourceData rewardGemData = null;
            UserSaveData userSaveData = null;
            
            WebResponseData webResponseData = null;
            int count = 0;
            int length = webResult.responseData.Count;
            for (count = 0; count < length; count++)
            {
                webResponseData = webResult.responseData[count];

                switch (webResponseData.type)
                {
                    case "PurchaseData":
                        transactionId = webResponseData.data;
                        break;
                    case "GetResourceData":
                        rewardGemData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                        break;
                    case "UserSaveData":
                        userSaveData = JsonUtility.FromJson<UserSaveData>(webResponseData.data);
                        break;
                }
            }

            if (rewardGemData.resourceType.Equals(REWARD_TYPE.GEM.ToString()))
            {
                GameData.userDataInfo.userResourceData.gem = rewardGemData.currentAmount;

                TopMenuManager.Instance.GetGem();
            }

            if (userSaveData != null)
            {
                GameData.userDataInfo.userSaveData = userSaveData;
            }
            
            int index = productList.FindIndex(tempData => tempData.transactionID.Equals(transactionId));
            Debug.Log("Index = " + index + " / Product List = " + productList.Count);
            if (index >= 0)
            {
                storeController.ConfirmPendingPurchase(productList[index]);
                productList.RemoveAt(index);

                Debug.LogWarning("Product List = " + productList.Count);
            }

            PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("paySuccess")); ;

            checkPurchaseTryCount = 0;
        }
        else if (webResult.resultCode == 2 || webResult.resultCode == 3 || webResult.resultCode == 5)
        {
            RequestCheckPurchaseAppleToWebServer();
        }
        else
        {
            string transactionId = webResult.responseData[0].data;

            int index = productList.FindIndex(tempData => tempData.transactionID.Equals(transactionId));
            if (index >= 0)
            {
                storeController.ConfirmPendingPurchase(productList[index]);
                productList.RemoveAt(index);

                Debug.LogWarning("Product List = " + productList.Count);
            }

            checkPurchaseTryCount = 0;
        }
    }
}
