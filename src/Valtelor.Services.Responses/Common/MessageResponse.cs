/*
 * Carries a message code, its text, an update value and a set of ids.
 */
namespace Valtelor.Services.Responses.Common
{
	public class MessageResponse : ValtelorSimpleResponse {
		public int code;
		public string ids;
		public string message;
		public string updateValue;

		public string getIds(){
			return returnEmptyStringIfNull(ids);
		}

		/// <summary>
		/// Splits the ids on commas: "3,7" gives ["3","7"], while null or empty gives one empty
		/// string, not an empty array.
		/// </summary>
		public string[] getIdsList(){
			return getIds().Split(',');
		}

		public string getMessage(){
			return returnEmptyStringIfNull(message);
		}

		public string getUpdateValue(){
			return returnEmptyStringIfNull(updateValue);
		}
	}
}
