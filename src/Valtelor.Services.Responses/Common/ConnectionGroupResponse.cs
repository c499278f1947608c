/*
 * Extends a connection group with a description, permissions, an owner and its member connections.
 */
using System;
using System.Collections.Generic;

namespace Valtelor.Services.Responses.Common
{
	[Serializable]
	public class ConnectionGroupResponse : ConnectionGroupShortResponse
	{
		public string description;
		public PermissionResponse groupPermissions;
		public int ownerId;
		/// <summary>
		/// [NonSerialized] keeps this list out of .NET binary serialization; getConnectionsCount
		/// reports 0 rather than throwing when the list is null.
		/// </summary>
		[NonSerialized]
		public List<ConnectionResponse> connections = new List<ConnectionResponse>();

		public int getConnectionsCount(){
			return (connections == null) ? 0 : connections.Count;
		}

		public List<ConnectionResponse> getConnections(){
			return returnEmptyListIfNull(connections);
		}

		public string getDescription(){
			return returnEmptyStringIfNull(description);
		}

	}
}
