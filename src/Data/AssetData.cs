/*
 * Keeps a media asset's id, caption, media type and its thumbnail, cover, full and griply URLs as
 * an XML-serializable copy of the server's AssetShortResponse, with explicit casts in both
 * directions. The griplyURL field is filled from, and written back to, the response's synoriaURL.
 */
using System;
using System.Xml.Serialization;
using Valtelor.Services.Responses.Common;

[Serializable]
public class AssetData
{
    [XmlElement("assetId", Type = typeof(long))]
    public long assetId;

    [XmlElement("caption", Type = typeof(string))]
    public string caption;

    [XmlElement("mediaType", Type = typeof(string))]
    public string mediaType;

    [XmlElement("thumbnailURL", Type = typeof(string))]
    public string thumbnailURL;

    [XmlElement("coverURL", Type = typeof(string))]
    public string coverURL;

    [XmlElement("fullURL", Type = typeof(string))]
    public string fullURL;

    [XmlElement("griplyURL", Type = typeof(string))]
    public string griplyURL;

    /// <summary>
    /// XmlSerializer needs this parameterless constructor to create the object before it sets the
    /// fields.
    /// </summary>
    public AssetData()
    {

    }

    public AssetData(AssetShortResponse response)
    {
        // A null response leaves every field at its default, so the cast from a null response
        // yields an empty object rather than null.
        if (response != null)
        {
            assetId = response.assetId;
            caption = response.caption;
            mediaType = response.mediaType;
            thumbnailURL = response.thumbnailURL;
            coverURL = response.coverURL;
            fullURL = response.fullURL;
            griplyURL = response.synoriaURL;
        }
    }

    /// <summary>
    /// Converts the ShortAsset response into our local version
    /// </summary>
    public static explicit operator AssetData(AssetShortResponse response)
    {
        AssetData asset = new AssetData(response);
        return asset;
    }

    /// <summary>
    /// Converts our local AssetData to the server's AssetShortResponse
    /// </summary>
    public static explicit operator AssetShortResponse(AssetData obj)
    {
        // Unlike the inbound cast, a null AssetData maps to a null response.
        AssetShortResponse asset = null;
        if (obj != null)
        {
            asset = new AssetShortResponse();
            asset.assetId = obj.assetId;
            asset.caption = obj.caption;
            asset.coverURL = obj.coverURL;
            asset.fullURL = obj.fullURL;
            asset.mediaType = obj.mediaType;
            asset.thumbnailURL = obj.thumbnailURL;
            asset.synoriaURL = obj.griplyURL;
        }

        return asset;
    }
}
