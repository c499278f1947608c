/*
 * Holds ticket counts, points, rank, terms-acceptance state, purchase items and achievement
 * progress as an XML-serializable copy of the server's AppInfoResponse. The response constructor
 * copies the scalars, turns each purchase item into a PurchaseItemData through its explicit cast,
 * and takes both achievement lists from the response's getters. The reverse cast builds a response
 * from the scalars only. Purchase items can be filtered by store type, and the platform filter
 * picks its types from the app settings reached through MenuManager.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Valtelor;
using Valtelor.Services.Responses.Common;

[Serializable]
public class AppInfoData
{
    [XmlElement("ticketsEarned", typeof(double))]
    public double ticketsEarned;

    [XmlElement("ticketsPurchased", typeof(double))]
    public double ticketsPurchased;

    [XmlElement("ticketsUsed", typeof(double))]
    public double ticketsUsed;

    [XmlElement("ticketsAvailable", typeof(double))]
    public double ticketsAvailable;

    [XmlElement("points", typeof(double))]
    public double points;

    /// <summary>
    /// Backing store for the <code>Rank</code> property.
    /// </summary>
    private string _rank;

    [XmlElement("requiresTermsAcceptance", typeof(bool))]
    public bool requiresTermsAcceptance;

    [XmlElement("termsAcceptedDate", typeof(long))]
    public long termsAcceptedDate;

    
    /// <summary>
    /// List of purchase items from the server.
    /// </summary>
    [XmlArray("purchaseItems"), XmlArrayItem(typeof(PurchaseItemData))]
    public List<PurchaseItemData> purchaseItems = new List<PurchaseItemData>();

    [XmlArray("wipAchievements"), XmlArrayItem(typeof(AchievementProgressResponse))]
    public List<AchievementProgressResponse> wipAchievements = new List<AchievementProgressResponse>();

    [XmlArray("completedAchievements"), XmlArrayItem(typeof(AchievementProgressResponse))]
    public List<AchievementProgressResponse> completetedAchievements = new List<AchievementProgressResponse>();

    /// <summary>
    /// XmlSerializer builds the object through this parameterless constructor before filling the
    /// public fields; the list fields start empty from their initializers.
    /// </summary>
    public AppInfoData() :
        base() { }

    /// <summary>
    /// Constructor that takes a parse response object form the web API.
    /// </summary>
    /// <param name="obj"> Represents a parsed response from the valtelor server. </param>
    public AppInfoData(AppInfoResponse obj) :
        this()
    {
        rank = obj.rank;
        ticketsAvailable = obj.ticketsAvailable;
        ticketsEarned = obj.ticketsEarned;
        ticketsPurchased = obj.ticketsPurchased;
        ticketsUsed = obj.ticketsUsed;
        points = obj.points;
        requiresTermsAcceptance = obj.requiresTermsAcceptance;
        termsAcceptedDate = obj.termsAcceptedDate;

        // Purchase items are replaced only when the response carries a list; without one the list
        // stays empty, as the field initializer left it.
        if (obj.purchaseItemListResponse != null)
        {
            this.purchaseItems.Clear();
            List<PurchaseItemResponse> purchaseItems = obj.purchaseItemListResponse.getItems();

            foreach(PurchaseItemResponse purchaseItem in purchaseItems)
            {
                // Each item goes through PurchaseItemData's explicit conversion, so the list holds
                // PurchaseItemData values and not the response type.
                this.purchaseItems.Add((PurchaseItemData)purchaseItem);
            }
        }

        // Both achievement lists are replaced by whatever the response getters return, rather than
        // being filled item by item.
        wipAchievements = obj.getWipAchievements();
        completetedAchievements = obj.getCompletedAchievements();
    }

    /// <summary>
    /// String representation of the user rank.
    /// </summary>
    [XmlIgnore]
    public string rank
    {
        get
        {
            // A null or empty stored rank reads as the localized Core.Rank.Unknown text. Because
            // _rank is private and this property is XmlIgnore, XmlSerializer writes neither, so
            // the rank is not kept in the XML form.
            return !String.IsNullOrEmpty(_rank) ? _rank : LocalizationManager.Instance["Core.Rank.Unknown"];
        }
        set
        {
            _rank = value;
        }
    }

    /// <summary>
    /// Returns a list of purchased items given any number of the <code>PurchaseType</code>
    /// that exist in the current loaded list.
    /// </summary>
    public List<PurchaseItemData> GetPurchaseItemsByTypes(params PurchaseType[] types)
    {
        // FindAll returns a new list, in stored order, of items whose type equals any of the given
        // types. With no types passed the result is empty, and a repeated type changes nothing.
        return purchaseItems.FindAll(delegate(PurchaseItemData obj)
        {
            foreach (PurchaseType type in types)
            {
                if (obj.PurchaseType == type)
                    return true;
            }
            return false;
        });
    }

    /// <summary>
    /// Returns a list of purchased items given the <code>PurchaseType</code> provided
    /// that exist in the current loaded list.
    /// </summary>
    public List<PurchaseItemData> GetPurchaseItemsByType(PurchaseType type)
    {
        return purchaseItems.FindAll(obj => obj.PurchaseType == type);
    }

    public List<PurchaseItemData> GetPurchaseItemsForPlatform()
    {
        List<PurchaseType> applicableTypes = new List<PurchaseType>();

        // Exactly one store type is picked from the build flag, then the third type is always
        // added, so the filter always gets a two-element array.
        if (MenuManager.Instance.AppSettings.AmazonBuild)
        {
            applicableTypes.Add(PurchaseType.AMAZON);
        }
        else
        {
            applicableTypes.Add(PurchaseType.GOOGLE);
        }

        applicableTypes.Add(PurchaseType.VALTELOR);

        return GetPurchaseItemsByTypes(applicableTypes.ToArray());
    }

    public static explicit operator AppInfoData(AppInfoResponse obj)
    {
        return new AppInfoData(obj);
    }

    public static explicit operator AppInfoResponse(AppInfoData obj)
    {
        // The double counts are cast to long, which drops the fractional part toward zero, so 12.7
        // points becomes 12. Rank goes through the property, so an empty rank is sent as the
        // localized unknown text. Purchase items and achievements are not carried over.
        return new AppInfoResponse()
        {
            points = (long)obj.points,
            rank = obj.rank,
            requiresTermsAcceptance = obj.requiresTermsAcceptance,
            termsAcceptedDate = obj.termsAcceptedDate,
            ticketsAvailable = (long)obj.ticketsAvailable,
            ticketsEarned = (long)obj.ticketsEarned,
            ticketsPurchased = (long)obj.ticketsPurchased,
            ticketsUsed = (long)obj.ticketsUsed
        };
    }
}
