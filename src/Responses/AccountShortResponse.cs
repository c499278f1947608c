/*
 * Adds contact, gender and profile-image text to the account summary, read through the same
 * null-to-empty getters, under the XML root AccountShort.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace Valtelor.Services.Responses.Common {
	[Serializable]
	[XmlRoot("AccountShort")]
	public class AccountShortResponse : AccountMiniResponse {
		
		public string contactEmail;
		public string gender;
		public string profileImage;

		/// <summary>
		/// XmlSerializer skips this texture, so it never appears in the XML form.
		/// </summary>
		[XmlIgnore]
		public Texture2D displayImage;
	
		public string getContactEmail(){
			return returnEmptyStringIfNull(contactEmail);
		}

		public string getGender(){
			return returnEmptyStringIfNull(gender);
		}

		public string getProfileImage(){
			return returnEmptyStringIfNull(profileImage);
		}

	}
}
