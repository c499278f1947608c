/*
 * Carries one token string, read through returnEmptyStringIfNull.
 */
namespace Valtelor.Services.Responses.Common
{
	public class TokenResponse : ValtelorResponse {
		public string token;

		public string getToken(){
			return returnEmptyStringIfNull(token);
		}
	}
}
