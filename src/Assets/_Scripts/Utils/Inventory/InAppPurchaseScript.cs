/*
 * Drives in-app purchases against either the Amazon or the Google store, chosen by
 * AppSettings.AmazonBuild, and reports each purchase to the game server. Init waits for the
 * updater's IAP fetch and reads the items of the matching store type from the current profile. It
 * then fills products either from Amazon's item data or, on Google builds, from a delayed local
 * copy, after which ProductListReturned fires the one-shot onProductsReceived. A purchase goes
 * through the store, and Google purchases are consumed first. ProductPurchased then sends a
 * TicketUpdateRequest whose completion updates the profile or app data, raises onPurchaseComplete
 * and refreshes quantities. Failures go to alerts, analytics and onPurchaseFailed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Valtelor;
using Valtelor.Services;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;

public class InAppPurchaseScript : MonoBehaviour
{
    /// <summary>
    /// SKU strings sent to Amazon, rebuilt from current by GenerateRequestList.
    /// </summary>
    private List<string> productRequestList = new List<string>();
    
    /// <summary>
    /// Store-facing items shown to the player; ProductPurchased looks up each completed purchase
    /// here by PurchaseCode.
    /// </summary>
    public List<PurchaseItemData> products = new List<PurchaseItemData>();
    
    public string contact = "@valtelor.com";
    
    public bool useWP8MockAPI;
    
    /// <summary>
    /// Profile items of the active store type as read at the last Init; they supply the Id, Tickets
    /// and quantities that the store reply does not carry.
    /// </summary>
    private List<PurchaseItemData> current;
    
    /// <summary>
    /// Owned Google purchases still waiting to be consumed, taken from the front one at a time.
    /// </summary>
    private List<GooglePurchase> queryPurchaseItemsGoogle;
    
    private List<GoogleSkuInfo> querySkuItemsGoogle;
    
    public event Action onProductsReceived;
    
    public event Action<PurchaseItemData> onPurchaseComplete;
    
    public event Action<string> onPurchaseCanceled;
    
    public event Action<string> onPurchaseFailed;
    
    public bool FetchingProducts { get; set; }
    public bool AbleToPurchaseProducts { get; set; }
    
    // Use this for initialization
    private void Start()
    {
        // Only the active store's events are subscribed, so handlers of the other store never
        // fire.
        if (MenuManager.Instance.AppSettings.AmazonBuild)
        {
                // listen for events
                AmazonIAPManager.itemDataRequestFinishedEvent += ReceivedProductList;
                AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailed;
    
                AmazonIAPManager.purchaseFailedEvent += PurchaseFailed;
                AmazonIAPManager.purchaseSuccessfulEvent += PurchaseSuccessful;
            }
        else
        {
            // listen for events
            GoogleIABManager.billingSupportedEvent += billingSupportedGoogle;
            GoogleIABManager.billingNotSupportedEvent += billingNotSupportedGoogle;
    
            GoogleIABManager.purchaseFailedEvent += PurchaseFailed;
            GoogleIABManager.purchaseSucceededEvent += PurchaseSuccessfulGoogle;
    
            GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEventGoogle;
            GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEventGoogle;
    
            GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEventGoogle;
            GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEventGoogle;
    
            // optionally enable logging to get some output in the console
            GoogleIAB.enableLogging(false);  
    
            // optionally disable signature verification. Useful if you are creating a secure server yourself. never commit your key to your code!
            GoogleIAB.setAutoVerifySignatures(false);  
                
            // Billing setup reports back through billingSupportedEvent or
            // billingNotSupportedEvent, which set AbleToPurchaseProducts.
            GoogleIAB.init(MenuManager.Instance.AppSettings.AndroidPublicKey);
        }
     
    }

    void OnEnable()
    {
    }
    
    /// <summary>
    /// Unsubscribes from both stores regardless of build; removing a handler that was never added
    /// is a no-op for C# events.
    /// </summary>
    private void OnDestroy()
    {
        // remove all event handlers
        
            AmazonIAPManager.itemDataRequestFinishedEvent -= ReceivedProductList;
            AmazonIAPManager.itemDataRequestFailedEvent -= itemDataRequestFailed;
    
            AmazonIAPManager.purchaseFailedEvent -= PurchaseFailed;
            AmazonIAPManager.purchaseSuccessfulEvent -= PurchaseSuccessful;
    
            GoogleIABManager.billingSupportedEvent -= billingSupportedGoogle;
            GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedGoogle;
    
            GoogleIABManager.purchaseFailedEvent -= PurchaseFailed;
            GoogleIABManager.purchaseSucceededEvent -= PurchaseSuccessfulGoogle;
    }

    private List<PurchaseItemData> GetProductList()
    {
        Debug.Log("Initializing product list...");
        List<PurchaseItemData> tempProducts = new List<PurchaseItemData>();
        // Filters the profile's items by the purchase type matching the build, so Amazon and
        // Google products never mix.
        if (MenuManager.Instance.AppSettings.AmazonBuild)
        {
            tempProducts.AddRange(MenuManager.Instance.profiles.currentProfile.appInfo.GetPurchaseItemsByType(PurchaseType.AMAZON));
        }
        else
        {
            tempProducts.AddRange(MenuManager.Instance.profiles.currentProfile.appInfo.GetPurchaseItemsByType(PurchaseType.GOOGLE));
        }
        return tempProducts;
    }

    public void Init(bool showLoading, bool allowBanner)
    {
        // When the status is anything other than NOT_FETCHED, nothing starts, not even the loading
        // dialog.
        if (UpdaterService.Instance.FetchingIAPStatus == UpdaterService.FetchStatus.NOT_FETCHED)
        {
            StartCoroutine(InitCoroutine(showLoading, allowBanner));
        }
    }
    
    private IEnumerator InitCoroutine(bool showLoading, bool allowBanner)
    {
        if (showLoading)
        {
            DialogManager.Instance.ShowLoading(true, true, allowBanner, LocalizationManager.Instance["API.Load.ProductSearch"]);
        }        
        products.Clear();
        FetchingProducts = true;
        // The profile list is read only after the updater's StartIAPFetch coroutine has completed.
        yield return StartCoroutine(UpdaterService.Instance.StartIAPFetch());
        current = GetProductList();
        
        GenerateRequestList();
        
        // With no purchase codes the fetch ends here with FetchingProducts false and no
        // ProductListReturned call, so onProductsReceived is not raised.
        if (productRequestList.Count > 0)
        {
            if (MenuManager.Instance.AppSettings.AmazonBuild)
            {
                AmazonIAP.initiateItemDataRequest(productRequestList.ToArray());
            }
            else
            {
                // Google builds make no store lookup here; FakeAndroidProductFetch builds products
                // from the profile items instead.
                StartCoroutine(FakeAndroidProductFetch());
            }
            
            if (current != null)
            {
                FetchingProducts = true;
            }
        }
        else
        {
            FetchingProducts = false;
        }
    }
    
    /// <summary>
    /// StopAllCoroutines ends every coroutine this component started, including a pending
    /// InitCoroutine or FakeAndroidProductFetch, so the delayed Google list never arrives after a
    /// cancel.
    /// </summary>
    public void CancelProductFetch()
    {
        FetchingProducts = false;
        StopAllCoroutines();
    }
    
    private void StartAndroid()
    {
    }
    
    private void GenerateRequestList()
    {
        Debug.Log("Generating product request list...");
        if (current == null)
        {
            Debug.LogError("ProductList was null! This should only occur on a Windows build.");
            return;
        }
        
        productRequestList.Clear();
        
        // Items without a purchase code are left out; for example, codes "a", "" and null give the
        // request list ["a"].
        foreach (PurchaseItemData item in current)
        {
            if (!String.IsNullOrEmpty(item.PurchaseCode))
            {
                productRequestList.Add(item.PurchaseCode);
            }
        }
    }
    
    private IEnumerator FakeAndroidProductFetch()
    {
        // Waits three seconds, then copies each coded item from current into products.
        yield return new WaitForSeconds(3f);

        foreach (PurchaseItemData p in current)
        {
            if (!String.IsNullOrEmpty(p.PurchaseCode))
            {
                PurchaseItemData temp = new PurchaseItemData();
                temp.assetable = p.assetable;
                temp.coverAsset = p.coverAsset;
                temp.Description = p.Description;
                temp.GameType = p.GameType;
                temp.giftable = p.giftable;
                temp.Id = p.Id;
                temp.Name = p.Name;
                // Only the price changes on the copy: it gets a dollar prefix, so "0.99" becomes
                // "$0.99", the same formatting the Amazon path uses.
                temp.Price = "$" + p.Price;
                temp.promoAsset = p.promoAsset;
                temp.PurchaseCode = p.PurchaseCode;
                temp.PurchaseLimit = p.PurchaseLimit;
                temp.PurchaseType = p.PurchaseType;
                temp.Quantity = p.Quantity;
                temp.serviceAction = p.serviceAction;
                temp.Tickets = p.Tickets;
                
                products.Add(temp);
            }
        }

        // The loading dialog is hidden through onProductsReceived, which ProductListReturned
        // invokes and then clears, so this handler runs once.
        onProductsReceived += () => DialogManager.Instance.HideLoading();
        ProductListReturned(null);
    }
    #region AmazonIAP Response Methods
    
    private void itemDataRequestFailed()
    {
        Debug.Log("Product list request failed.");
        // Routed through ProductListReturned, which on Amazon builds records the failure analytic
        // without showing an alert.
        ProductListReturned(LocalizationManager.Instance["Dialog.Alert.InAppPurchase.AmazonFailed"]);
        AbleToPurchaseProducts = false;
    }
    
    // Event Delegates
    private void ReceivedProductList(List<string> unavailableSKUs, List<AmazonItem> allProducts)
    {
        if (!MenuManager.Instance.AppSettings.AmazonBuild)
        {
            return;
        }
        
        // Rebuilds products from Amazon's reply. Each item is matched to current by SKU to keep
        // the profile's Id, Tickets, Quantity and PurchaseLimit, while description, price, title
        // and icon come from Amazon.
        products.Clear();
        foreach (AmazonItem product in allProducts)
        {
            PurchaseItemData original = current.Find((PurchaseItemData obj) =>
				{
					return obj.PurchaseCode == product.sku;
				});

            PurchaseItemData temp = new PurchaseItemData();
            temp.Id = original.Id;
            temp.Tickets = original.Tickets;

            temp.Description = product.description;
            temp.Price = "$" + product.price;
            temp.PurchaseCode = product.sku;
            temp.Name = product.title;
            temp.image.thumbnailURL = product.smallIconUrl;
            temp.PurchaseType = PurchaseType.AMAZON;
            temp.Quantity = original.Quantity;
            temp.PurchaseLimit = original.PurchaseLimit;
            
            products.Add(temp);
        }
        
        ProductListReturned(null);
    }

    private void PurchaseSuccessful(AmazonReceipt receipt)
    {
        // Amazon receipts give a SKU and a token but no receipt data, so ReceiptData stays unset
        // on the server request.
        ProductPurchased(receipt.sku, null, receipt.token);
    }
    
    private void PurchaseFailed(string product, string devPayload)
    {
        Debug.Log("Product purchase failed...");
        // ProductListReturned is reused to report the failure, and on Amazon builds it sends the
        // analytic without an alert. The product and payload strings are joined without a
        // separator for onPurchaseFailed.
        ProductListReturned(LocalizationManager.Instance["App.InAppPurchase.UnableToPurchase"]);        
        HandlePurchaseFailed(product + devPayload);
    }
    #endregion
    #region GoogleIAB Response Methods

    private void billingSupportedGoogle()
    {
        // set a flag here indicating that the user can make in-app purchases
        AbleToPurchaseProducts = true;
    }


    private void billingNotSupportedGoogle(string error)
    {
        Debug.Log("Google IAP is not supported: " + error);
        // set a flag here indicating that the user cannot make in-app purchases
        AbleToPurchaseProducts = false;
    }


    // Google Event Handling
    private void PurchaseSuccessfulGoogle(GooglePurchase purchase)
    {
        Debug.Log("Google Purchase Success! Trying to consume...");
        // A Google purchase is not reported yet: consumeProduct leads to
        // consumePurchaseSucceededEvent, and only that handler sends the purchase to the server.
        if (purchase != null)
        {
            GoogleIAB.consumeProduct(purchase.productId);
            Debug.Log("IAP: GoogleIAB purchase consumption attempted");
        }
        else
        {
            Debug.Log("IAP: GoogleIAB purchase object was null! not good!");
        }
    }


    private void PurchaseFailed(string productFailed)
    {
        Debug.Log("IAP: GoogleIAB Product purchase failed: " + productFailed);

        // An already-owned reply blocks a new purchase until the owned item is consumed; querying
        // inventory for one fixed SKU lets queryInventorySucceededEventGoogle consume and report
        // it.
        if (productFailed.IsNotNull() && productFailed.Contains("Item Already Owned"))
        {
            GoogleIAB.queryInventory(new[] { "1000_coins_ff_androidv2" });
        }
        else
        {
            HandlePurchaseFailed(productFailed);
        }

        // Runs for both branches, so even the already-owned case shows the unable-to-purchase
        // alert on Google builds.
        ProductListReturned(LocalizationManager.Instance["App.InAppPurchase.UnableToPurchase"]);
    }


    private void consumePurchaseFailedEventGoogle(string error)
    {
        Debug.Log("IAP: GoogleIAB consume purchase failed: " + error);
    }


    private void consumePurchaseSucceededEventGoogle(GooglePurchase purchase)
    {
        Debug.Log("IAP: GoogleIAB consume purchase success!");
        // originalJson and purchaseToken become the receipt data and token sent to the server.
        ProductPurchased(purchase.productId, purchase.originalJson, purchase.purchaseToken);

        // Continues draining owned purchases, with each consume success starting the next. For
        // example, an inventory of three purchases gives three consume calls and three server
        // reports, one per success event.
        if (queryPurchaseItemsGoogle != null && queryPurchaseItemsGoogle.Count > 0)
        {
            var queryPurchaseItemTemp = queryPurchaseItemsGoogle[0];
            queryPurchaseItemsGoogle.RemoveAt(0);
            PurchaseSuccessfulGoogle(queryPurchaseItemTemp);
        }
    }


    private void queryInventorySucceededEventGoogle(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Debug.Log(string.Format("IAP: GoogleIAB queryInventorySucceededEvent. total purchases: {0}, total skus: {1}",
                                purchases.Count, skus.Count));
        Prime31.Utils.logObject(purchases);
        Prime31.Utils.logObject(skus);

        // Keeps the lists so that later consume successes can work through the remaining
        // purchases; only the first one is started here.
        queryPurchaseItemsGoogle = purchases;
        querySkuItemsGoogle = skus;

        if (queryPurchaseItemsGoogle != null && queryPurchaseItemsGoogle.Count > 0)
        {
            var queryPurchaseItemTemp = queryPurchaseItemsGoogle[0];
            Debug.Log("IAP: GoogleIAB purchase " + queryPurchaseItemTemp);

            queryPurchaseItemsGoogle.RemoveAt(0);
            PurchaseSuccessfulGoogle(queryPurchaseItemTemp);
        }
    }

    private void queryInventoryFailedEventGoogle(string error)
    {
        Debug.Log("IAP: GoogleIAB queryInventoryFailedEvent: " + error);

        // Clearing the list stops the consume chain from picking up purchases from an earlier
        // query.
        queryPurchaseItemsGoogle = null;
        querySkuItemsGoogle = null;
    }

    #endregion
    
    private void ProductListReturned(string message)
    {
        Debug.Log("Product list returned...");
        FetchingProducts = false;
        // A non-null message marks failure: the failure analytic is always sent, but the alert
        // only on non-Amazon builds.
        if (message != null)
        {
            ValtelorAPI.SendAnalytic("In_App_Purchase_Products_Load_Failed");
            // don't display an alert dialog, since that's handled in the store
            if (!APIHandler.Instance.AppSettings.AmazonBuild)
            {
                DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.InAppPurchase.Title"], message);
            }
        }
        else
        {
            ValtelorAPI.SendAnalytic("In_App_Purchase_Products_Loaded");
            if (onProductsReceived != null)
            {
                onProductsReceived();
            }
            // Clearing after invoking makes every subscription one-shot, so callers must subscribe
            // again before the next list arrives.
            onProductsReceived = null;
        }
    }
    
    /// <summary>
    /// Purchase product using the respective IAP manager (AmazonIAP or GoogleIABManager)
    /// </summary>
    /// <param name="P">PurchaseItemData from the prodcut list that was retrieved from the device</param>
    public void PurchaseProduct(PurchaseItemData P)
    {
        string productPurchaseIdentifier = string.Empty;
        productPurchaseIdentifier = P.PurchaseCode;
        
        Debug.Log("Attempting to purchase: " + productPurchaseIdentifier);
        if (MenuManager.Instance.AppSettings.AmazonBuild)
        {
            Debug.Log("Contacting Amazon to purchase: " + productPurchaseIdentifier);
            AmazonIAP.initiatePurchaseRequest(productPurchaseIdentifier);
        }
        else
        {
            Debug.Log("Contacting Google Play to purchase: " + productPurchaseIdentifier);
            // The login account id is passed as the second argument of the Google purchase call.
            GoogleIAB.purchaseProduct(productPurchaseIdentifier, MenuManager.Instance.LoginAccountId.ToString());
        }
    }

    private void PurchaseProductPC(string productIdentifier)
    {
        // Reports a purchase with neither receipt data nor token, without going through either
        // store.
        ProductPurchased(productIdentifier, null, null);        
    }

    private void ProductPurchased(string identifier, string receiptData, string receiptToken)
    {
        // The purchase is matched by code against the fetched products, so its Id, Tickets and
        // PurchaseType come from that entry; for example, Tickets 500 gives TICKETS and Tickets 0
        // gives APPLICATION.
        PurchaseItemData item = products.Find((PurchaseItemData obj) =>
		{
			return obj.PurchaseCode == identifier;
		});

        TicketUpdateRequest req = new TicketUpdateRequest();
        req.ExternalData = new APILoadingData(true, true, true, LocalizationManager.Instance["API.Load.Purchasing"]);
        req.ActionType = TicketActionType.PURCHASED;
		req.ObjectId = item.Id;
        req.PurchaseCode = item.PurchaseCode;
        // if there are no tickets, it's a purchase of the game or an IAP for the game
        if (item.Tickets == 0)
        {
            req.ObjectType = TicketObjectType.APPLICATION;
        }
        // otherwise, it is coin packs
        else
        {
            req.ObjectType = TicketObjectType.TICKETS;
        }
        req.PurchaseType = item.PurchaseType;
        // Carrying the item as InternalData lets the error and completion callbacks recover it
        // with GetInternalData after the request returns.
        req.InternalData = item;
        // Receipt fields stay at their defaults when null, as with Amazon receipt data.
        if (receiptData != null)
        {
            req.ReceiptData = receiptData;
        }
        if (receiptToken != null)
        {
            req.ReceiptToken = receiptToken;
        }
        // let the server know which service this came from
        if (MenuManager.Instance.AppSettings.AmazonBuild)
        {
            req.PurchaseProvider = "AMAZON";
        }
        else
        {
            req.PurchaseProvider = "GOOGLE";
        }
        
        // Shows the loading dialog when the request begins and hides it on OnRequestEnd.
        req.OnRequestBegin += (obj) => { DialogManager.Instance.ShowLoading(obj as APIRequest); };
        req.OnRequestEnd += DialogManager.Instance.HideLoading;
        // On a request error the player sees a server-unavailable alert, and the failure analytic
        // is tagged with the item's Id.
        req.OnRequestError += (obj) => 
            {
                DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"],
                    LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);

                PurchaseItemData failedPurchaseItem = obj.GetInternalData<PurchaseItemData>();
                ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Tickets_Failed, failedPurchaseItem.Id);
            };
        req.OnRequestCompletion += (obj) => 
        {
            Debug.Log(obj.Response);

            TicketUpdateRequest updateRequest = obj as TicketUpdateRequest;
            // The request decides the response shape: with ReturnProfileResponse set the body is
            // read as a ProfileResponse, otherwise as an AppResponse. Both branches handle valid,
            // invalid and missing responses the same way.
            if (updateRequest.ReturnProfileResponse)
            {
                var response = obj.GetResponse<ProfileResponse>();
                if (response != null)
                {
                    if (response.valid)
                    {
                        // Stores the returned profile for the current account, then reloads
                        // currentProfile by login id so later GetProductList calls read the
                        // updated items.
                        MenuManager.Instance.profiles.UpdateProfile(new UserProfile(MenuManager.Instance.profiles.currentProfile.accountId, response.profileInfo, response.appInfo), true);
                        MenuManager.Instance.profiles.currentProfile = MenuManager.Instance.profiles.getProfile(MenuManager.Instance.LoginAccountId.ToString());

                        PurchaseItemData completePurchase = obj.GetInternalData<PurchaseItemData>();
                        HandlePurchaseComplete(completePurchase);
                        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Tickets_Success, completePurchase.Id);

                        DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.PurchaseSuccessful.Title"],
                            LocalizationManager.Instance["Dialog.Alert.PurchaseSuccessful.Message"]);
                    }
                    else
                    {
                        if (response.message != null && response.message.Length > 0)
                        {
                            DialogManager.Instance.ShowAlert(response.message);
                        }

                        PurchaseItemData failedPurchase = obj.GetInternalData<PurchaseItemData>();
                        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Tickets_Failed, failedPurchase.Id);
                    }
                }
                else
                {
                    // When GetResponse gives null for the expected type, a plain ValtelorResponse
                    // is tried to get an error message; if that is null too, a generic server
                    // error alert is shown.
                    var valtelorError = obj.GetResponse<ValtelorResponse>();
                    if (valtelorError != null)
                    {
                        if (valtelorError.message != null && valtelorError.message.Length > 0)
                        {
                            DialogManager.Instance.ShowAlert(valtelorError.message);
                        }

                        PurchaseItemData failedPurchase = obj.GetInternalData<PurchaseItemData>();
                        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Tickets_Failed, failedPurchase.Id);
                    }
                    else
                    {
                        DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"],
                            LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);

                        PurchaseItemData failedPurchase = obj.GetInternalData<PurchaseItemData>();
                        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Tickets_Failed, failedPurchase.Id);
                    }
                }
            }
            else
            {
                var response = obj.GetResponse<AppResponse>();
                if (response != null)
                {
                    if (response.valid)
                    {
                        // AppDataHelper applies the app response and is cleared right after.
                        AppDataHelper adh = new AppDataHelper();
                        adh.ParseAppResponse(response, null);
                        adh.Clear();

                        PurchaseItemData completePurchase = obj.GetInternalData<PurchaseItemData>();
                        HandlePurchaseComplete(completePurchase);
                        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Tickets_Success, completePurchase.Id);

                        DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.PurchaseSuccessful.Title"],
                            LocalizationManager.Instance["Dialog.Alert.PurchaseSuccessful.Message"]);
                    }
                    else
                    {
                        if (response.message != null && response.message.Length > 0)
                        {
                            DialogManager.Instance.ShowAlert(response.message);
                        }

                        PurchaseItemData failedPurchase = obj.GetInternalData<PurchaseItemData>();
                        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Tickets_Failed, failedPurchase.Id);
                    }
                }
                else
                {
                    var valtelorError = obj.GetResponse<ValtelorResponse>();
                    if (valtelorError != null)
                    {
                        if (valtelorError.message != null && valtelorError.message.Length > 0)
                        {
                            DialogManager.Instance.ShowAlert(valtelorError.message);
                        }

                        PurchaseItemData failedPurchase = obj.GetInternalData<PurchaseItemData>();
                        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Tickets_Failed, failedPurchase.Id);
                    }
                    else
                    {
                        DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"],
                            LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);

                        PurchaseItemData failedPurchase = obj.GetInternalData<PurchaseItemData>();
                        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Tickets_Failed, failedPurchase.Id);
                    }
                }
            }
            
            // Runs after every completion, valid or not, copying quantities from the profile onto
            // products.
            RefreshProducts();
        };
        
        // Purchase_Tickets is logged when the request is sent, before its outcome is known.
        ValtelorAPI.UpdateTickets(req);
        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Purchase_Tickets, item.Id);
    }
    
    /// <summary>
    /// Each Handle method raises its event only when a subscriber exists.
    /// </summary>
    private void HandlePurchaseComplete(PurchaseItemData item)
    {
        if (onPurchaseComplete != null)
        {
            onPurchaseComplete(item);
        }
    }
    
    private void HandlePurchaseCanceled(string msg)
    {
        if (onPurchaseCanceled != null)
        {
            onPurchaseCanceled(msg);
        }
    }
    
    private void HandlePurchaseFailed(string msg)
    {
        if (onPurchaseFailed != null)
        {
            onPurchaseFailed(msg);
        }
    }
    
    private void RefreshProducts()
    {
        // For each displayed product, copies Quantity from the profile item with the same Id and
        // keeps the other fields; for example, a pack whose profile Quantity went from 1 to 0
        // shows 0 afterwards.
        foreach (PurchaseItemData item in products)
        {
            List<PurchaseItemData> coinComparitor = GetProductList();

            foreach (PurchaseItemData coinPack in coinComparitor)
            {
                if (item.Id == coinPack.Id)
                {
                    item.Quantity = coinPack.Quantity;
                }
            }
        }
    }
}
