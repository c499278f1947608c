/*
 * Describes one device entry with an active flag, its names and a minimum and maximum value.
 */
namespace Valtelor.Services.Responses.Common
{
	public class AudienceDeviceResponse : ValtelorSimpleResponse
	{
		public long deviceId;
		public bool active;
		public string name;
		public string display;
		public long minimum;
		public long maximum;
	}
}
