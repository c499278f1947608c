/*
 * Holds four yes/no permissions: add, delete, read and write.
 */
namespace Valtelor.Services.Responses.Common
{
	public class PermissionResponse : ValtelorResponse {
		public bool add;
		public bool delete;
		public bool read;
		public bool write;
	}
}
