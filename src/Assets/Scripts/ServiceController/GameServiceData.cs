/*
 * Holds serializable local copies of the service's score, ticket, note, permission and
 * user-permission responses, with XmlElement names for XML storage. Explicit casts copy the fields
 * between a local copy and its response type. For the score, ticket, permission and
 * user-permission types, the two casts copy the same fields in opposite directions; Comment only
 * converts from a NoteResponse. Nested types convert through their own explicit casts, and a
 * nested part the response lacks is left at the copy's default.
 */
using System;
using System.Xml.Serialization;
using Valtelor;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;

/// <summary>Local copy of a score posted on a mission, game, pack, level or object.</summary>
[Serializable]
public class ScoreData {
    /// <summary>
    /// Each XmlElement sets the element name XmlSerializer writes and reads for its field, with a
    /// Type that matches the field's declared type.
    /// </summary>
    [XmlElement("scoreId", Type = typeof(long))]
    public long scoreId;

    [XmlElement("points", Type = typeof(int))]
    public int points;

    [XmlElement("timeTaken", Type = typeof(int))]
    public int timeTaken;

    [XmlElement("accountId", Type = typeof(long))]
    public long accountId;

    /// <summary>
    /// String fields start empty rather than null, so a score built without a response holds empty
    /// text.
    /// </summary>
    [XmlElement("accountDisplay", Type = typeof(string))]
    public string accountDisplay = string.Empty;

    [XmlElement("status", Type = typeof(string))]
    public string status = string.Empty;

    [XmlElement("ticketsEarned", Type = typeof(long))]
    public long ticketsEarned;

    [XmlElement("gameType", Type = typeof(string))]
    public string gameType = string.Empty;

    /// <summary>
    /// Expects a non-null response, and every field is copied as is, with no check or conversion.
    /// </summary>
    public static explicit operator ScoreData(ScoreResponse response) {
        ScoreData score = new ScoreData();
        score.scoreId = response.scoreId;
        score.points = response.points;
        score.timeTaken = response.timeTaken;
        score.accountId = response.accountId;
        score.accountDisplay = response.accountDisplay;
        score.status = response.status;
        score.ticketsEarned = response.ticketsEarned;
        score.gameType = response.gameType;
        return score;
    }

    /// <summary>
    /// Builds a new ScoreResponse from the same eight fields, the reverse of the cast above.
    /// </summary>
    public static explicit operator ScoreResponse(ScoreData score) {
        ScoreResponse response = new ScoreResponse();
        response.scoreId = score.scoreId;
        response.points = score.points;
        response.timeTaken = score.timeTaken;
        response.accountId = score.accountId;
        response.accountDisplay = score.accountDisplay;
        response.status = score.status;
        response.ticketsEarned = score.ticketsEarned;
        response.gameType = score.gameType;
        return response;
    }
}

/// <summary>Local copy of a ticket given to a level, object or pack.</summary>
[Serializable]
public class TicketData {
    [XmlElement("id", Type = typeof(long))]
    public long id;

    [XmlElement("accountId", Type = typeof(long))]
    public long accountId;

    [XmlElement("actionType", Type = typeof(string))]
    public string actionType;

    [XmlElement("count", Type = typeof(long))]
    public long count;

    [XmlElement("objectId", Type = typeof(long))]
    public long objectId;

    [XmlElement("type", Type = typeof(string))]
    public string type;

    [XmlElement("used", Type = typeof(long))]
    public long used;

    [XmlElement("customMessage", Type = typeof(string))]
    public string customMessage;

    [XmlElement("receiptToken", Type = typeof(string))]
    public string receiptToken;

    /// <summary>
    /// A nested AssetData, converted from the response's asset through AssetData's own cast.
    /// </summary>
    [XmlElement("customAsset", Type = typeof(AssetData))]
    public AssetData customAsset;

    /// <summary>
    /// Kept as the service's own response type; both casts assign it unchanged.
    /// </summary>
    [XmlElement("sender", Type = typeof(AccountShortResponse))]
    public AccountShortResponse sender;

    public static explicit operator TicketData(TicketResponse response) {
        TicketData ticket = new TicketData();
        ticket.id = response.id;
        ticket.accountId = response.accountId;
        ticket.actionType = response.actionType;
        ticket.count = response.count;
        ticket.objectId = response.objectId;
        ticket.type = response.type;
        ticket.used = response.used;
        // The message and receipt token come from the response's getters, while the reverse cast
        // sets the response's fields directly.
        ticket.customMessage = response.getCustomMessage();
        ticket.receiptToken = response.getReceiptToken();
        // Without a response asset, customAsset stays null.
        if (response.customAsset != null)
            ticket.customAsset = (AssetData)response.customAsset;
        ticket.sender = response.sender;
        return ticket;
    }

    public static explicit operator TicketResponse(TicketData ticket) {
        TicketResponse response = new TicketResponse();
        response.id = ticket.id;
        response.accountId = ticket.accountId;
        response.actionType = ticket.actionType;
        response.count = ticket.count;
        response.objectId = ticket.objectId;
        response.type = ticket.type;
        response.used = ticket.used;
        response.customMessage = ticket.customMessage;
        response.receiptToken = ticket.receiptToken;
        // Unlike the forward cast, this converts customAsset with no null test, so what a missing
        // asset becomes depends on AssetData's cast.
        response.customAsset = (AssetShortResponse)ticket.customAsset;
        response.sender = ticket.sender;
        return response;
    }
}

/// <summary>Local copy of a comment (note) left on a level.</summary>
[Serializable]
public class Comment {
    [XmlElement("noteId", Type = typeof(long))]
    public long noteId;

    [XmlElement("comment", Type = typeof(string))]
    public string comment = string.Empty;

    [XmlElement("author", Type = typeof(string))]
    public string author = string.Empty;

    [XmlElement("dateCreated", Type = typeof(long))]
    public long dateCreated;

    [XmlElement("likesCount", Type = typeof(long))]
    public long likesCount;

    [XmlElement("dislikesCount", Type = typeof(long))]
    public long dislikesCount;

    [XmlElement("tags", Type = typeof(string))]
    public string tags = string.Empty;

    /// <summary>
    /// XmlSerializer needs a public parameterless constructor, and declaring the note constructor
    /// would otherwise remove the default one.
    /// </summary>
    public Comment() {
    }

    public Comment(NoteResponse note) {
        noteId = note.noteId;
        comment = note.getComment();
        // A note without an owner leaves author as the empty string.
        if (note.owner != null)
            author = note.owner.getDisplay();
        dateCreated = note.dateCreated;
        likesCount = note.likesCount;
        dislikesCount = note.dislikesCount;
        // Expects a non-null note: the text fields come from its getters, and the counts and date
        // come straight from its fields.
        tags = note.getTags();
    }
}

/// <summary>Local copy of a set of add/delete/read/write rights (a level's, a connection group's).</summary>
[Serializable]
public class PermissionsData {
    [XmlElement("add", Type = typeof(bool))]
    public bool add;

    [XmlElement("delete", Type = typeof(bool))]
    public bool delete;

    [XmlElement("read", Type = typeof(bool))]
    public bool read;

    [XmlElement("write", Type = typeof(bool))]
    public bool write;

    public static explicit operator PermissionsData(PermissionResponse response) {
        // Null maps to null in both directions, so nested conversions pass a missing permission
        // set through as null.
        if (response == null)
            return null;
        PermissionsData permissions = new PermissionsData();
        permissions.add = response.add;
        permissions.delete = response.delete;
        permissions.read = response.read;
        permissions.write = response.write;
        return permissions;
    }

    public static explicit operator PermissionResponse(PermissionsData permissions) {
        if (permissions == null)
            return null;
        PermissionResponse response = new PermissionResponse();
        response.add = permissions.add;
        response.delete = permissions.delete;
        response.read = permissions.read;
        response.write = permissions.write;
        return response;
    }
}

/// <summary>Local copy of the rights one connection or connection group has on a level.</summary>
[Serializable]
public class UserPermissionsData {
    [XmlElement("connection", Type = typeof(ConnectionData))]
    public ConnectionData connection;

    [XmlElement("connectionGroup", Type = typeof(ConnectionGroupData))]
    public ConnectionGroupData connectionGroup;

    /// <summary>
    /// Starts as an all-false set, so a copy built without permissions answers add, delete, read
    /// and write as false.
    /// </summary>
    [XmlElement("permissions", Type = typeof(PermissionsData))]
    public PermissionsData permissions = new PermissionsData();

    [XmlElement("blocked", Type = typeof(bool))]
    public bool blocked;

    [XmlElement("exclude", Type = typeof(bool))]
    public bool exclude;

    [XmlElement("friendGroup", Type = typeof(bool))]
    public bool friendGroup;

    public static explicit operator UserPermissionsData(UserPermissionsResponse response) {
        UserPermissionsData data = new UserPermissionsData();
        // Connection and group are converted only when present, and otherwise stay null.
        if (response.connection != null)
            data.connection = (ConnectionData)response.connection;
        if (response.connectionGroup != null)
            data.connectionGroup = (ConnectionGroupData)response.connectionGroup;
        // A response without permissions keeps the all-false default here, not null.
        if (response.permissions != null)
            data.permissions = (PermissionsData)response.permissions;
        data.blocked = response.blocked;
        data.exclude = response.exclude;
        data.friendGroup = response.friendGroup;
        return data;
    }

    /// <summary>
    /// Expects a non-null data object.
    /// </summary>
    public static explicit operator UserPermissionsResponse(UserPermissionsData data) {
        UserPermissionsResponse response = new UserPermissionsResponse();
        if (data.connection != null)
            response.connection = (ConnectionResponse)data.connection;
        if (data.connectionGroup != null)
            response.connectionGroup = (ConnectionGroupResponse)data.connectionGroup;
        // Converted without a test: a null permissions field becomes a null response field through
        // PermissionsData's cast.
        response.permissions = (PermissionResponse)data.permissions;
        response.blocked = data.blocked;
        response.exclude = data.exclude;
        response.friendGroup = data.friendGroup;
        return response;
    }
}
