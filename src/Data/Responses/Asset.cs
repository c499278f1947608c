/*
 * Holds one media asset with its captions, location, counts and several URLs, in a shape
 * XmlSerializer can write to and read from a file. The converter constructor builds it from an
 * AssetResponse, taking most strings through that object's get methods. Save and Load then persist
 * it by path. The get methods here return empty strings in place of null through a private helper.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using Valtelor.Services.Responses.Common;

public class Asset {

    [XmlElement("display", Type = typeof(string))]
    public string display;

    [XmlElement("locationDescription", Type = typeof(string))]
    public string locationDescription;

    [XmlElement("uploader", Type = typeof(AccountShortResponse))]
    public AccountShortResponse uploader;

    [XmlElement("likesCount", Type = typeof(long))]
    public long likesCount;

    [XmlElement("commentsCount", Type = typeof(int))]
    public int commentsCount;

    [XmlElement("latitude", Type = typeof(double))]
    public double latitude;

    [XmlElement("longitude", Type = typeof(double))]
    public double longitude;

    [XmlElement("attachedMediaType", Type = typeof(string))]
    public string attachedMediaType;

    [XmlElement("attachedAssetURL", Type = typeof(string))]
    public string attachedAssetURL;

    [XmlElement("assetId", Type = typeof(int))]
    public int assetId;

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
    /// XmlSerializer needs a public parameterless constructor. Because another constructor is
    /// declared, the default one would not exist without this line, and Save and Load would fail.
    /// </summary>
    public Asset() { }

    // Converter constructors

    public Asset(AssetResponse obj) {
        // The explicit cast narrows obj.assetId to int. If the source type is wider, values beyond
        // the int range lose their high bits in the default unchecked context.
        this.assetId = (int) obj.assetId;
        this.attachedAssetURL = obj.getAttachedAssetURL();
        // attachedMediaType and mediaType are copied from the fields rather than through getters,
        // so a null there stays null here.
        this.attachedMediaType = obj.attachedMediaType;
        this.caption = obj.getCaption();
        this.commentsCount = obj.commentsCount;
        this.coverURL = obj.getCoverURL();
        this.display = obj.getDisplay();
        this.fullURL = obj.getFullURL();
        // griplyURL is filled from getSynoriaURL, so the two names carry the same value.
        this.griplyURL = obj.getSynoriaURL();
        this.latitude = obj.latitude;
        this.likesCount = obj.likesCount;
        this.locationDescription = obj.getLocationDescription();
        this.longitude = obj.longitude;
        this.mediaType = obj.mediaType;
        this.thumbnailURL = obj.getThumbnailURL();
        this.uploader = obj.uploader;
    }

    // safe Getters

    public string getDisplay() { return this.returnEmptyStringIfNull( display ); }

    public string getLocationDescription() { return this.returnEmptyStringIfNull( locationDescription ); }

    public string getAttachedMediaType() { return this.returnEmptyStringIfNull( attachedMediaType ); }

    public string getAttachedAssetURL() { return this.returnEmptyStringIfNull( attachedAssetURL ); }

    public string getCaption() { return this.returnEmptyStringIfNull( caption ); }

    public string getMediaType() { return this.returnEmptyStringIfNull( mediaType ); }

    public string getThumbnailURL() { return this.returnEmptyStringIfNull( thumbnailURL ); }

    public string getCoverURL() { return this.returnEmptyStringIfNull( coverURL ); }

    public string getFullURL() { return this.returnEmptyStringIfNull( fullURL ); }

    public string getGriplyURL() { return this.returnEmptyStringIfNull( griplyURL ); }

    #region Save and Load

    /// <summary>
    /// Save the file to specified XML location
    /// </summary>
    /// <param name="path">The specified external path</param>
    public void Save( String path ) {
        // Writes a root element named after the class, with each field under its XmlElement name.
        // FileMode.Create overwrites any existing file at the path.
        XmlSerializer s = new XmlSerializer( typeof( Asset ) );
        using ( FileStream fstream = new FileStream( path, FileMode.Create ) ) {
            s.Serialize( fstream, this );
        }
    }

    public static Asset Load( String path ) {
        XmlSerializer s = new XmlSerializer( typeof( Asset ) );
        // FileMode.Open throws when the path does not exist. The using block closes the stream
        // whether or not Deserialize throws.
        using ( FileStream fstream = new FileStream( path, FileMode.Open ) ) {
            return s.Deserialize( fstream ) as Asset;
        }
    }
    #endregion

    private string returnEmptyStringIfNull( string toCheck ) {
        if ( toCheck == null )
            return string.Empty;
        else
            return toCheck;
    }

}
