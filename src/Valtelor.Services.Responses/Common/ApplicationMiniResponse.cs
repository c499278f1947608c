/*
 * Identifies an application by id, key, title and current build and API versions.
 */
namespace Valtelor.Services.Responses.Common
{
	public class ApplicationMiniResponse : ValtelorResponse {
		public long applicationId;
		public string appKey;
		public string title;
		public string currentBuildVersion;
		public string currentApiVersion;
		public bool active;
	}
}
