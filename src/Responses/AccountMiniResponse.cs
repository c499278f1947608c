/*
 * Holds a small account summary; each string getter returns String.Empty instead of null through
 * returnEmptyStringIfNull, so callers can use the text without null checks.
 */
using System;

namespace Valtelor.Services.Responses.Common {
	[Serializable]
	public class AccountMiniResponse : ValtelorSimpleResponse {
		
		public long accountId;
		public string accountType;
		public string display;
		public string locationDisplay;
		public string username;

		public string getAccountType(){
			return returnEmptyStringIfNull(accountType);
		}

		public string getDisplay(){
			return returnEmptyStringIfNull(display);
		}

		public string getLocationDisplay(){
			return returnEmptyStringIfNull(locationDisplay);
		}

		public string getUsername(){
			return returnEmptyStringIfNull(username);
		}

	}
}
