/*
 * Describes one platform with a device id, names, minimum and maximum values, a download URL and a
 * description.
 */
namespace Valtelor.Services.Responses.Common
{
	public class PlatformResponse : ValtelorSimpleResponse {

		public long deviceId;
		public bool active;
		public string name;
		public string display;
		public long minimum;
		public long maximum;
		public string downloadUrl;
		public string description;
	}
}
