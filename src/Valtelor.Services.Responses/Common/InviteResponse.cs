/*
 * Holds an invite URL and token, both read through returnEmptyStringIfNull.
 */
namespace Valtelor.Services.Responses.Common
{
	public class InviteResponse : ValtelorResponse
	{
		public string url;
		public string token;

		public string getURL(){
			return returnEmptyStringIfNull(url);
		}

		public string getToken() {
			return returnEmptyStringIfNull(token);
		}

	}


}
