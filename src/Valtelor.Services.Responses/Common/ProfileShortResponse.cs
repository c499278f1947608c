/*
 * Identifies a profile by account id, display name, location text, image and username; each string
 * getter passes through returnEmptyStringIfNull, so callers get text rather than null.
 */
namespace Valtelor.Services.Responses.Common
{
	public class ProfileShortResponse : ValtelorResponse {
		public int accountId;
		public string display;
		public string locationDisplay;
		public string profileImage;
		public string username;
		
		public string getDisplay(){
			return returnEmptyStringIfNull(display);
		}

		public string getLocationDisplay(){
			return returnEmptyStringIfNull(locationDisplay);
		}

		public string getProfileImage(){
			return returnEmptyStringIfNull(profileImage);
		}

		public string getUsername(){
			return returnEmptyStringIfNull(username);
		}
	}

}
