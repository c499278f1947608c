/*
 * Holds one note: its text, owner, location, tags, like and dislike counters and a creation
 * timestamp.
 */
using System;

namespace Valtelor.Services.Responses.Common {
	public class NoteResponse : ValtelorResponse {
		public string comment;
		public long dateCreated;
		public long dislikesCount;
		public double latitude;
		public long likesCount;
		public string locationDescription;
		public double longitude;
		public long noteId;
		public AccountShortResponse owner;
		public string tags;

		public string getComment(){ 
			return returnEmptyStringIfNull(comment);
		}

		/// <summary>
		/// dateCreated is milliseconds since 1970-01-01 UTC, converted to local time; 0 yields the
		/// epoch itself, so an unset timestamp reads as 1970.
		/// </summary>
		public DateTime getDateCreated(){
			return TStoDT(dateCreated);
		}

		public string getLocationDescription() {
			return returnEmptyStringIfNull(locationDescription);
		}

		public string getTags(){
			return returnEmptyStringIfNull(tags);
		}


	}

}
