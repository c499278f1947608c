/*
 * Holds a group of connections with its name, description, thumbnail, owner, type, permissions and
 * id in XML-serializable form. The response constructor converts each member through
 * ConnectionData's explicit cast and the permissions through PermissionsData's. The outbound cast
 * mirrors this with the ConnectionResponse and PermissionResponse casts, so group conversion
 * depends on those member conversions.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Valtelor.Services.Responses.Common;

[Serializable]
public class ConnectionGroupData
{
    [XmlElement("name", Type = typeof(string))]
    public string name;

    [XmlElement("description", Type = typeof(string))]
    public string description;

    [XmlArray("connections")]
    public List<ConnectionData> connections = new List<ConnectionData>();

    [XmlElement("thumbnailURL", Type = typeof(string))]
    public string thumbnailURL;

    [XmlElement("ownerId", Type = typeof(int))]
    public int ownerId;

    [XmlElement("groupType", Type = typeof(string))]
    public string groupType;

    [XmlElement("groupPermissions", Type = typeof(PermissionsData))]
    public PermissionsData groupPermissions;

    [XmlElement("connectionGroupId", Type = typeof(int))]
    public int connectionGroupId;

    public ConnectionGroupData()
        : base() { }

    public ConnectionGroupData(ConnectionGroupResponse response)
        : this()
    {
        // On a null response the object keeps its defaults: an empty connections list and null
        // permissions.
        if (response != null)
        {
            name = response.getName();
            description = response.getDescription();
            // A null connections list from the server leaves the local list empty instead of null.
            if(response.connections != null)
            {
                foreach(var item in response.connections)
                {
                    ConnectionData connection = (ConnectionData)item;
                    connections.Add(connection);
                }
            }
            thumbnailURL = response.thumbnailURL;
            ownerId = response.ownerId;
            groupType = response.getGroupType();
            // Permissions are converted only when present; otherwise groupPermissions stays null.
            if (response.groupPermissions != null)
            {
                groupPermissions = (PermissionsData)response.groupPermissions;
            }
            connectionGroupId = response.connectionGroupId;
        }
    }

    /// <summary>
    /// Converts the connection response into our local version
    /// </summary>
    public static explicit operator ConnectionGroupData(ConnectionGroupResponse response)
    {
        ConnectionGroupData connectionGroup = new ConnectionGroupData(response);
        return connectionGroup;
    }

    /// <summary>
    /// Converts our local ConnectionGroupData to the server's ConnectionGroupResponse
    /// </summary>
    public static explicit operator ConnectionGroupResponse(ConnectionGroupData response)
    {
        ConnectionGroupResponse connectionGroup = new ConnectionGroupResponse();
        if (response != null)
        {
            connectionGroup.name = response.name;
            connectionGroup.description = response.description;
            // The outbound list is built only when the local list is non-null. Otherwise
            // connectionGroup.connections keeps whatever the new response starts with.
            if (response.connections != null)
            {
                List<ConnectionResponse> newConnections = new List<ConnectionResponse>();
                foreach (var item in response.connections)
                {
                    ConnectionResponse connectionItem = (ConnectionResponse)item;
                    newConnections.Add(connectionItem);
                }
                connectionGroup.connections = newConnections;
            }
            connectionGroup.thumbnailURL = response.thumbnailURL;
            connectionGroup.ownerId = response.ownerId;
            connectionGroup.groupType = response.groupType;
            // Permissions are cast without a presence check, so a null groupPermissions goes
            // through the PermissionResponse conversion as is.
            connectionGroup.groupPermissions = (PermissionResponse)response.groupPermissions;
            connectionGroup.connectionGroupId = response.connectionGroupId;
        }

        return connectionGroup;
    }  
}
