/*
 * Carries one application configuration record; Newtonsoft.Json throws while deserializing if
 * configJson or configVersion is missing or null.
 */
using Newtonsoft.Json;

namespace Valtelor.Services.Responses.Common
{
	public class ApplicationConfigurationResponse:ValtelorResponse
	{
		public long configId;
		[JsonProperty(Required = Newtonsoft.Json.Required.Always)]
		public string configJson;
		[JsonProperty(Required = Newtonsoft.Json.Required.Always)]
		public string configVersion;
		public long created;
		public long updated;
	}
}
