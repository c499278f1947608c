/*
 * Maps a postal code with city, state code, coordinates and time zone for XmlSerializer under the
 * root PostalCodeResponse; the string getters return empty text for null.
 */
using System;
using System.Xml.Serialization;

namespace Valtelor.Services.Responses.Common
{
	[Serializable]
	[XmlRoot("PostalCodeResponse")]
	public class PostalCodeResponse : ValtelorSimpleResponse {
		[XmlElement("city", typeof(string))]
		public string city;
		[XmlElement("code", typeof(string))]
		public string code;
		[XmlElement("latitude", typeof(double))]
		public double latitude;
		[XmlElement("longitude", typeof(double))]
		public double longitude;
		[XmlElement("stateCode", typeof(string))]
		public string stateCode;
		/// <summary>
		/// The element is named timeZone while the field is timezone; XML names are case-sensitive,
		/// so the element must be spelled timeZone to fill this field.
		/// </summary>
		[XmlElement("timeZone", typeof(string))]
		public string timezone;

		public string getCity(){
			return returnEmptyStringIfNull(city);
		}

		public string getCode(){
			return returnEmptyStringIfNull(code);
		}

		public string getStateCode(){
			return returnEmptyStringIfNull(stateCode);
		}

		public string getTimezone(){
			return returnEmptyStringIfNull(timezone);
		}
	}
}
