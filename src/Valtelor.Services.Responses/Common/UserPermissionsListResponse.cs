using System.Collections.Generic;
using Valtelor.Services.Responses.Games;

namespace Valtelor.Services.Responses.Common
{
	/// <summary>
	/// Exposes the inherited items as userPermissions, alongside public permissions and a
	/// visibility string.
	/// </summary>
	public class UserPermissionsListResponse : GameDataListType<UserPermissionsResponse>
	{
		public PermissionResponse publicPermissions;
		public string visibility;

		public List<UserPermissionsResponse> userPermissions {
			// When items is null, returnEmptyListIfNull hands back a new empty list without
			// storing it, so adding to that list leaves items null.
			get {
				return returnEmptyListIfNull(items);
			}
			set {
				items = value;
				if(value != null) {
					count = items.Count;
				}
			}
		}

		public string getVisibility() {
			return returnEmptyStringIfNull(visibility);
		}
	}
}
