/*
 * Holds one name and value pair; returnEmptyDictIfNull keys these by name, so a repeated name
 * keeps the last value.
 */
namespace Valtelor.Services.Responses.Common
{
	public class NameStringValueResponse : ValtelorSimpleResponse {
		public string name;
		public string valueString;

		public string getName(){
			return returnEmptyStringIfNull(name);
		}

		public string getValueString(){
			return returnEmptyStringIfNull(valueString);
		}
	}
}
