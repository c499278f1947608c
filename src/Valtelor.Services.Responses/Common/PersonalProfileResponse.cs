/*
 * Holds personal details and the preferred-* settings for XmlSerializer under the root
 * PersonalProfileResponse, with each field mapped to an element of the same name. String fields
 * are read through returnEmptyStringIfNull getters, birthday goes through a date conversion, and
 * every int or double field is read directly.
 */
using System;
using System.Xml.Serialization;

namespace Valtelor.Services.Responses.Common {
	[Serializable]
	[XmlRoot("PersonalProfileResponse")]
	public class PersonalProfileResponse : ValtelorResponse {
		/// <summary>
		/// The type given in each XmlElement must match the field's own type, so changing a field's
		/// type means changing its attribute as well.
		/// </summary>
		[XmlElement("birthday", typeof(long))]
		public long birthday;
		[XmlElement("bodyType", typeof(string))]
		public string bodyType;
		[XmlElement("children", typeof(string))]
		public string children;
		[XmlElement("companionship", typeof(string))]
		public string companionship;
		/// <summary>
		/// The *Index ints sit beside their matching text fields, but nothing here keeps a text
		/// value and its index in step; each one is set and read on its own.
		/// </summary>
		[XmlElement("companionshipIndex", typeof(int))]
		public int companionshipIndex;
		[XmlElement("drink", typeof(string))]
		public string drink;
		[XmlElement("education", typeof(string))]
		public string education;
		[XmlElement("educationIndex", typeof(int))]
		public int educationIndex;
		[XmlElement("ethnicity", typeof(string))]
		public string ethnicity;
		[XmlElement("height", typeof(string))]
		public string height;
		[XmlElement("heightIndex", typeof(int))]
		public int heightIndex;
		[XmlElement("hometown", typeof(string))]
		public string hometown;
		[XmlElement("maritalStatus", typeof(string))]
		public string maritalStatus;
		[XmlElement("preferredBodyType", typeof(string))]
		public string preferredBodyType;
		[XmlElement("preferredEducation", typeof(string))]
		public string preferredEducation;
		[XmlElement("preferredEducationIndex", typeof(int))]
		public int preferredEducationIndex;
		[XmlElement("preferredEthnicity", typeof(string))]
		public string preferredEthnicity;
		[XmlElement("preferredGender", typeof(string))]
		public string preferredGender;
		/// <summary>
		/// Numeric fields that are absent from the XML keep their default value of 0.
		/// </summary>
		[XmlElement("preferredLocationRange", typeof(double))]
		public double preferredLocationRange;
		/// <summary>
		/// The minimum and maximum age and height limits are plain ints; no code here checks that a
		/// minimum is not above its maximum.
		/// </summary>
		[XmlElement("preferredMaxAge", typeof(int))]
		public int preferredMaxAge;
		[XmlElement("preferredMaxHeight", typeof(int))]
		public int preferredMaxHeight;
		[XmlElement("preferredMinAge", typeof(int))]
		public int preferredMinAge;
		[XmlElement("preferredMinHeight", typeof(int))]
		public int preferredMinHeight;
		[XmlElement("religion", typeof(string))]
		public string religion;
		[XmlElement("smoke", typeof(string))]
		public string smoke;

		/// <summary>
		/// birthday is milliseconds from 1970-01-01 UTC, and negative values reach back before
		/// 1970: -86400000 gives 1969-12-31 00:00 UTC, shown in local time.
		/// </summary>
		public DateTime getBirthday(){
			return TStoDT(birthday);
		}

		public string getBodyType(){
			return returnEmptyStringIfNull(bodyType);
		}

		public string getChildren(){
			return returnEmptyStringIfNull(children);
		}

		public string getCompanionship(){
			return returnEmptyStringIfNull(companionship);
		}

		public string getDrink() {
			return returnEmptyStringIfNull(drink);
		}

		public string getEducation() {
			return returnEmptyStringIfNull(education);
		}

		public string getEthnicity(){
			return returnEmptyStringIfNull(ethnicity);
		}

		public string getHeight() {
			return returnEmptyStringIfNull(height);
		}

		public string getHometown(){
			return returnEmptyStringIfNull(hometown);
		}

		public string getMaritalStatus(){
			return returnEmptyStringIfNull(maritalStatus);
		}

		public string getPreferredBodyType(){
			return returnEmptyStringIfNull(preferredBodyType);
		}

		public string getPreferredEducation(){
			return returnEmptyStringIfNull(preferredEducation);
		}

		public string getPreferredEthnicity(){
			return returnEmptyStringIfNull(preferredEthnicity);
		}

		public string getReligion(){
			return returnEmptyStringIfNull(religion);
		}

		public string getSmoke(){
			return returnEmptyStringIfNull(smoke);
		}

	}
}
