/*
 * Holds follower, following, friend and private-group counts plus the group list; the counts are
 * separate numbers and are not derived from the groups.
 */
using System.Collections.Generic;

namespace Valtelor.Services.Responses.Common
{
	public class ConnectionInfoResponse : ValtelorResponse {

		public int followerCount;
		public int followingCount;
		public int friendCount;
		public int privateGroupCount;
		public List<ConnectionGroupResponse> groups = new List<ConnectionGroupResponse>();

		public List<ConnectionGroupResponse> getGroups(){
			return returnEmptyListIfNull(groups);
		}

	}
}
