/*
 * Describes one connection to another account: its ids, display text, profile image and
 * relationship flags. The string getters return an empty string for null.
 */
using System;

namespace Valtelor.Services.Responses.Common
{
	public class ConnectionResponse : ValtelorSimpleResponse {
		public string connectionAccountId;
		public string connectionAccountType;
		public long connectionId;
		public string connectionPendingId;
		public long connectionViewedDate;
		public string display;
		public string locationDisplay;
		public string profileImage;
		public bool isBlocked;
		public bool isFollowing;
		public bool isFriend;
		public bool isFriendRequested;
		public bool isFriendRequestPending;
		public bool isTrusted;
		public string title;

		public string getConnectionAccountId(){
			return returnEmptyStringIfNull(connectionAccountId);
		}

		public long getConnectionId(){
			return connectionId;
		}

		/// <summary>
		/// The pending id arrives as text and is parsed: "42" gives 42, while null or unparsable
		/// text such as "abc" gives 0.
		/// </summary>
		public long getConnectionPendingId(){
			return returnZeroIfNull(connectionPendingId);
		}

		/// <summary>
		/// connectionViewedDate is milliseconds since the Unix epoch, converted to local time; 0
		/// maps to the epoch.
		/// </summary>
		public DateTime getConnectionViewedDate(){
			return TStoDT(connectionViewedDate);
		}

		public string getDisplay(){
			return returnEmptyStringIfNull(display);
		}

		public string getLocationDisplay(){
			return returnEmptyStringIfNull(locationDisplay);
		}

		public string getProfileImage(){
			return returnEmptyStringIfNull(profileImage);
		}

		public string getTitle(){
			return returnEmptyStringIfNull(title);
		}

	}
}
