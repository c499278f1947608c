/*
 * Holds one named configuration setting as text, with its type name, an active flag and raw
 * numeric created and updated times.
 */
namespace Valtelor.Services.Responses.Common
{
	public class GlobalConfigResponse : ValtelorSimpleResponse {

		public long globalConfigId;
		public string name;
		public string description;
		public string setting;
		public string settingType;
		public long createdDate;
		public long updatedDate;
		public bool active;
	}
}
