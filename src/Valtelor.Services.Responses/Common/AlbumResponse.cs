/*
 * Describes one album: its owner, location, counters, visibility and four timestamps. String
 * getters pass through returnEmptyStringIfNull, and each date getter turns a millisecond Unix
 * timestamp into local time.
 */
using System;

namespace Valtelor.Services.Responses.Common
{
	public class AlbumResponse : ValtelorResponse
	{
		public long albumId;
		public string albumType;
		public int assetCount;
		public string cellPhone;
		public int commentsCount;
		public AssetResponse coverAsset;
		public long dateCreated;
		public long dateUpdated;
		public string description;
		public long dislikeCount;
		public double distance;
		public long endDate;
		public string fullAddress;
		public double latitude;
		public long likeCount;
		public string locationDescription;
		public double longitude;
		public AccountShortResponse owner;
		public long ownerId;
		public long startDate;
		public string tags;
		public string title;
		public int userCount;
		public string visibility;
		public bool notifications;

		public string getAlbumType(){
			return returnEmptyStringIfNull(albumType);
		}

		public string getCellPhone(){
			return returnEmptyStringIfNull(cellPhone);
		}

		/// <summary>
		/// For example, dateCreated 86400000 is one day after 1970-01-01 00:00 UTC, shown in the
		/// device's local time zone; an unset 0 maps to the epoch itself.
		/// </summary>
		public DateTime getDateCreated(){
			return TStoDT(dateCreated);
		}

		public DateTime getDateUpdated(){
			return TStoDT(dateUpdated);
		}

		public string getDescription(){
			return returnEmptyStringIfNull(description);
		}

		public DateTime getEndDate(){
			return TStoDT(endDate);
		}

		public string getFullAddress(){
			return returnEmptyStringIfNull(fullAddress);
		}

		public string getLocationDescription() {
			return returnEmptyStringIfNull(locationDescription);
		}

		/// <summary>
		/// startDate and endDate are converted independently; nothing here checks that the start
		/// comes before the end.
		/// </summary>
		public DateTime getStartDate() {
			return TStoDT(startDate);
		}

	}
}
