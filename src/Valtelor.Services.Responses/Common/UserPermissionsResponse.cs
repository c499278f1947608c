/*
 * Pairs a connection and a connection group with permissions and blocked, exclude and friendGroup
 * flags.
 */
namespace Valtelor.Services.Responses.Common
{
	public class UserPermissionsResponse : ValtelorResponse {
		public ConnectionResponse connection;
		public ConnectionGroupResponse connectionGroup;
		public PermissionResponse permissions;
		public bool blocked;
		public bool exclude;
		public bool friendGroup;
	}
}
