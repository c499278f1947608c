using System;
using System.Xml.Serialization;
using Valtelor.Services.Responses.Common;

/// <summary>Local copy of the rights a connection group's members have (ConnectionGroupData.groupPermissions).</summary>
[Serializable]
public class GroupPermissionsData
{
    [XmlElement("add", Type = typeof(bool))]
    public bool add;

    [XmlElement("delete", Type = typeof(bool))]
    public bool delete;

    [XmlElement("read", Type = typeof(bool))]
    public bool read;

    [XmlElement("write", Type = typeof(bool))]
    public bool write;

    public static explicit operator GroupPermissionsData(GroupPermissions response)
    {
        if (response == null)
            return null;
        GroupPermissionsData permissions = new GroupPermissionsData();
        permissions.add = response.add;
        permissions.delete = response.delete;
        permissions.read = response.read;
        permissions.write = response.write;
        return permissions;
    }

    public static explicit operator GroupPermissions(GroupPermissionsData permissions)
    {
        if (permissions == null)
            return null;
        GroupPermissions response = new GroupPermissions();
        response.add = permissions.add;
        response.delete = permissions.delete;
        response.read = permissions.read;
        response.write = permissions.write;
        return response;
    }
}
