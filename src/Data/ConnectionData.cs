/*
 * Stores one connection to another account as an XML-serializable copy of the server's
 * ConnectionResponse. It holds the connection's identifiers and viewed date, its friend, block,
 * trust, follow and request flags, and its display text, image, location and title. The
 * constructor and the outbound cast each move the same fourteen values, one in each direction, so
 * adding a field means updating both.
 */
using System;
using System.Xml.Serialization;
using Valtelor.Services.Responses.Common;

[Serializable]
public class ConnectionData
{
    [XmlElement("display", Type = typeof(string))]
    public string display;

    [XmlElement("profileImage", Type = typeof(string))]
    public string profileImage;

    [XmlElement("connectionId", Type = typeof(long))]
    public long connectionId;

    [XmlElement("connectionAccountId", Type = typeof(string))]
    public string connectionAccountId;

    [XmlElement("connectionPendingId", Type = typeof(string))]
    public string connectionPendingId;

    [XmlElement("connectionViewedDate", Type = typeof(long))]
    public long connectionViewedDate;

    [XmlElement("isFriend", Type = typeof(bool))]
    public bool isFriend;

    [XmlElement("isBlocked", Type = typeof(bool))]
    public bool isBlocked;

    [XmlElement("isTrusted", Type = typeof(bool))]
    public bool isTrusted;

    [XmlElement("isFollowing", Type = typeof(bool))]
    public bool isFollowing;

    [XmlElement("locationDisplay", Type = typeof(string))]
    public string locationDisplay;

    [XmlElement("isFriendRequested", Type = typeof(bool))]
    public bool isFriendRequested;

    [XmlElement("isFriendRequestPending", Type = typeof(bool))]
    public bool isFriendRequestPending;

    [XmlElement("title", Type = typeof(string))]
    public string title;

    /// <summary>
    /// XmlSerializer builds the object through this parameterless constructor before filling the
    /// public fields.
    /// </summary>
    public ConnectionData()
        : base() { }

    public ConnectionData(ConnectionResponse response)
        : this()
    {
        // A null response leaves all fields at their defaults, so the inbound cast never returns
        // null.
        if (response != null)
        {
            connectionId = response.connectionId;
            connectionAccountId = response.connectionAccountId;
            connectionPendingId = response.connectionPendingId;
            connectionViewedDate = response.connectionViewedDate;
            // Display, profile image and location are read through the response's getter methods.
            // The outbound cast instead writes the response's plain display, profileImage and
            // locationDisplay fields.
            display = response.getDisplay();
            profileImage = response.getProfileImage();
            isFriend = response.isFriend;
            isBlocked = response.isBlocked;
            isTrusted = response.isTrusted;
            isFollowing = response.isFollowing;
            locationDisplay = response.getLocationDisplay();
            isFriendRequested = response.isFriendRequested;
            isFriendRequestPending = response.isFriendRequestPending;
            title = response.title;
        }
    }

    /// <summary>
    /// Converts the connection response into our local version
    /// </summary>
    public static explicit operator ConnectionData(ConnectionResponse response)
    {
        // This cast only wraps the constructor, so it shares the constructor's null handling.
        ConnectionData connection = new ConnectionData(response);
        return connection;
    }

    /// <summary>
    /// Converts our local ConnectionData to the server's ConnectionResponse
    /// </summary>
    public static explicit operator ConnectionResponse(ConnectionData obj)
    {
        // A response object is always created, so a null ConnectionData becomes a response with
        // default values rather than null, unlike AssetData's outbound cast.
        ConnectionResponse response = new ConnectionResponse();
        if (obj != null)
        {
            response.connectionAccountId = obj.connectionAccountId;
            response.connectionId = obj.connectionId;
            response.connectionPendingId = obj.connectionPendingId;
            response.connectionViewedDate = obj.connectionViewedDate;
            response.display = obj.display;
            response.isBlocked = obj.isBlocked;
            response.isFollowing = obj.isFollowing;
            response.isFriend = obj.isFriend;
            response.isFriendRequested = obj.isFriendRequested;
            response.isFriendRequestPending = obj.isFriendRequestPending;
            response.isTrusted = obj.isTrusted;
            response.locationDisplay = obj.locationDisplay;
            response.profileImage = obj.profileImage;
            response.title = obj.title;
        }

        return response;
    }
}
