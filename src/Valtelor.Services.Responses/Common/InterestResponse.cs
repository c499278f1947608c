/*
 * Maps one interest, its id and its asset for XmlSerializer under the root InterestResponse; the
 * nested asset uses AssetShortResponse's own element mapping.
 */
using System;
using System.Xml.Serialization;

namespace Valtelor.Services.Responses.Common {
	[Serializable]
	[XmlRoot("InterestResponse")]
	public class InterestResponse : ValtelorResponse {

		[XmlElement("asset", typeof(AssetShortResponse))]
		public AssetShortResponse asset;
		[XmlElement("interest", typeof(string))]
		public string interest;
		[XmlElement("interestId", typeof(long))]
		public long interestId;

		public string getInterest(){
			return returnEmptyStringIfNull(interest);
		}
	
	}
}
