/*
 * Turns a backend store product reply into a serializable PurchaseItemData through an explicit
 * cast, and a null reply casts to null. The price becomes a fixed two-decimal string. The purchase
 * type is parsed from text and falls back to VALTELOR. The cast leaves image as its fresh empty
 * AssetData.
 */
using System;
using System.Xml.Serialization;
using Valtelor;
using Valtelor.Services.Responses.Common;

/// <summary>A store product (coin/ticket pack or app unlock) as the account's app info lists it.</summary>
[Serializable]
public class PurchaseItemData
{
    public long Id;
    public string Name;
    public string Description;
    public string Price;
    public string PurchaseCode;
    public int PurchaseLimit;
    public PurchaseType PurchaseType;
    public int Quantity;
    public int Tickets;
    public string GameType;
    public string serviceAction;
    public bool assetable;
    public bool giftable;
    /// <summary>
    /// XML serialization skips both asset fields, but the cast still fills them.
    /// </summary>
    [XmlIgnore] public AssetShortResponse coverAsset;
    [XmlIgnore] public AssetShortResponse promoAsset;
    public AssetData image = new AssetData();

    public static explicit operator PurchaseItemData(PurchaseItemResponse response)
    {
        if (response == null)
        {
            return null;
        }
        PurchaseItemData item = new PurchaseItemData();
        item.Id = response.id;
        item.Name = response.getName();
        item.Description = response.getDescription();
        // The invariant culture keeps a dot separator whatever the device locale, so 1.5 becomes
        // "1.50".
        item.Price = response.price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        item.PurchaseCode = response.getPurchaseCode();
        item.PurchaseLimit = response.purchaseLimit;
        PurchaseType type = PurchaseType.VALTELOR;
        if (!string.IsNullOrEmpty(response.purchaseType))
        {
            // Parsing ignores case; an unknown name logs a warning and keeps the VALTELOR default.
            try { type = (PurchaseType)Enum.Parse(typeof(PurchaseType), response.purchaseType, true); }
            catch (ArgumentException) { UnityEngine.Debug.LogWarning("PurchaseItemData: unknown purchase type " + response.purchaseType); }
        }
        item.PurchaseType = type;
        item.Quantity = response.quantity;
        item.serviceAction = response.getServiceAction();
        item.Tickets = response.tickets;
        item.GameType = response.getGameType();
        item.assetable = response.assetable;
        item.giftable = response.giftable;
        item.coverAsset = response.coverAsset;
        item.promoAsset = response.promoAsset;
        return item;
    }
}
