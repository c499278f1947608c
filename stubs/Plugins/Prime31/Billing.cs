// Stand-in for Prime31's Google In-App Billing and Amazon IAP plug-ins. A store that answers unpaid: init reports
// billing supported, an inventory/item query returns the SKUs asked (no prices known, no purchases), a purchase ends
// in the failed event as cancelled. Only a test may make a purchase succeed, through GoogleIAB.TestPurchaseHandler.
// Answers come on the next frame, as the native plug-ins answer through UnitySendMessage.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
    public string productId;
    public string originalJson;
    public string purchaseToken;
    public string developerPayload;
    public override string ToString() { return "<GooglePurchase> productId: " + productId + ", purchaseToken: " + purchaseToken; }
}

public class GoogleSkuInfo
{
    public string productId;
    public string title;
    public string description;
    public string price;
}

public static class GoogleIAB
{
    /// <summary>For tests only (not in the real plug-in): when set, purchaseProduct succeeds with the purchase it
    /// returns for the SKU (null = the purchase fails).</summary>
    public static Func<string, GooglePurchase> TestPurchaseHandler;

    static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
    /// <summary>
    /// Both bodies are empty, so these calls change nothing here. In the Prime31 plug-in, they
    /// switch detailed native logging and the automatic check of purchase signatures on or off.
    /// </summary>
    public static void enableLogging(bool enable) { }
    public static void setAutoVerifySignatures(bool verify) { }

    /// <summary>
    /// The key is ignored, and the not-supported event is never raised. The plug-in uses this
    /// public key to check purchase signatures and reports either outcome of connecting to the
    /// billing service.
    /// </summary>
    public static void init(string key)
    {
        PluginRunner.Later(GoogleIABManager.OnBillingSupported);
    }

    public static void queryInventory(string[] skus)
    {
        List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
        foreach (string sku in skus ?? new string[0])
            infos.Add(new GoogleSkuInfo { productId = sku, title = sku, description = "", price = "" });
        List<GooglePurchase> purchases = new List<GooglePurchase>(owned);
        PluginRunner.Later(() => GoogleIABManager.OnQueryInventorySucceeded(purchases, infos));
    }

    public static void purchaseProduct(string sku, string developerPayload)
    {
        GooglePurchase p = TestPurchaseHandler != null ? TestPurchaseHandler(sku) : null;
        if (p == null) { PluginRunner.Later(() => GoogleIABManager.OnPurchaseFailed("User canceled. (response: -1005:User cancelled)")); return; }
        if (p.developerPayload == null) p.developerPayload = developerPayload;
        owned.Add(p);
        PluginRunner.Later(() => GoogleIABManager.OnPurchaseSucceeded(p));
    }

    // Consumes an owned purchase of that SKU; an SKU not owned fails.
    public static void consumeProduct(string sku)
    {
        GooglePurchase p = owned.Find(x => x.productId == sku);
        if (p == null) { PluginRunner.Later(() => GoogleIABManager.OnConsumeFailed("Item not owned: " + sku)); return; }
        owned.Remove(p);
        PluginRunner.Later(() => GoogleIABManager.OnConsumeSucceeded(p));
    }
}

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;

    internal static void OnBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
    internal static void OnPurchaseSucceeded(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
    internal static void OnPurchaseFailed(string error) { if (purchaseFailedEvent != null) purchaseFailedEvent(error); }
    internal static void OnConsumeSucceeded(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
    internal static void OnConsumeFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }
    internal static void OnQueryInventorySucceeded(List<GooglePurchase> p, List<GoogleSkuInfo> s) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(p, s); }
}

public class AmazonItem
{
    public string sku;
    public string title;
    public string description;
    public string price;
    public string smallIconUrl;
}

public class AmazonReceipt
{
    public string sku;
    public string token;
}

public static class AmazonIAP
{
    public static void initiateItemDataRequest(string[] skus)
    {
        List<AmazonItem> items = new List<AmazonItem>();
        foreach (string sku in skus ?? new string[0])
            items.Add(new AmazonItem { sku = sku, title = sku, description = "", price = "", smallIconUrl = "" });
        PluginRunner.Later(() => AmazonIAPManager.OnItemData(new List<string>(), items));
    }

    public static void initiatePurchaseRequest(string sku)
    {
        PluginRunner.Later(() => AmazonIAPManager.OnPurchaseFailed(sku, "purchase cancelled"));
    }
}

public static class AmazonIAPManager
{
    public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
    public static event Action itemDataRequestFailedEvent;
    public static event Action<string, string> purchaseFailedEvent;
    public static event Action<AmazonReceipt> purchaseSuccessfulEvent;

    internal static void OnItemData(List<string> unavailable, List<AmazonItem> items) { if (itemDataRequestFinishedEvent != null) itemDataRequestFinishedEvent(unavailable, items); }
    internal static void OnPurchaseFailed(string sku, string reason) { if (purchaseFailedEvent != null) purchaseFailedEvent(sku, reason); }
}
