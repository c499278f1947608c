/*
 * Extends the short profile with personal details, location, settings, interests and a premium
 * expiration time. Only some string fields and the interests list have getters; the other fields
 * are read directly, and nested responses such as contact or userSettings have no initializer and
 * can be null.
 */
using System;
using System.Collections.Generic;

namespace Valtelor.Services.Responses.Common {
	public class ProfileInfoResponse : ProfileShortResponse
	{
		public string aboutUs;
		public string accountType;
		public string age;
		public Contact contact;
		public PostalCodeResponse currentPostalCode;
		public string gameExperience;
		public string gender;
		public double latitude;
		public string locale;
		public double longitude;
		public int matchIndex;
		public PersonalProfileResponse personalProfile;
		public long premiumExpiration;
		public AssetShortResponse profileAvatar;
		public string summaryTitle;
		public string tags;
		public UserSettingsResponse userSettings;
		public List<InterestResponse> interests = new List<InterestResponse>();

		public string getAboutUs(){
			return returnEmptyStringIfNull(aboutUs);
		}

		public string getAge(){
			return returnEmptyStringIfNull(age);
		}

		public List<InterestResponse> getInterests() {
			return returnEmptyListIfNull(interests);
		}

		public string getLocale() {
			return returnEmptyStringIfNull(locale);
		}

		/// <summary>
		/// premiumExpiration is milliseconds since the Unix epoch, converted to local time; an
		/// unset 0 reads as 1970-01-01 UTC.
		/// </summary>
		public DateTime getPremiumExpiration(){
			return TStoDT(premiumExpiration);
		}

		public string getSummaryTitle(){
			return returnEmptyStringIfNull(summaryTitle);
		}

		public string getTags(){
			return returnEmptyStringIfNull(tags);
		}
	}
}
