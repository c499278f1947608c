/*
 * Presents the inherited items list and count under the names connections and itemCount.
 */
using System.Collections.Generic;

namespace Valtelor.Services.Responses.Common
{
	public class ConnectionListResponse : ValtelorListResponse<ConnectionResponse> {

		public List<ConnectionResponse> connections {
			get {
				return items;
			}
			// A non-null list also sets count to its size; null clears items but keeps the old
			// count.
			set {
				items = value;
				if(value != null) {
					count = items.Count;
				}
			}
		}
		//Kept for backend reasons.
		public int itemCount{
			get {
				return count;
			}
			set {
				count = value;
			}
		}
		public int followingCount;
		public int friendCount;

		public List<ConnectionResponse> getConnections(){
			return returnEmptyListIfNull(connections);
		}

		public int getConnectionsCount () {
			return getConnections().Count;
		}

		/// <summary>
		/// Indexes items directly, so i must be a valid index and items must be non-null.
		/// </summary>
		public ConnectionResponse getConnection(int i){
			return items [i];
		}

	}
}
