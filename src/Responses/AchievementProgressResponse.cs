/*
 * Describes progress on one achievement tier; the string getters return empty text for null.
 */
using System;

namespace Valtelor.Services.Responses.Common
{
	public class AchievementProgressResponse : ValtelorSimpleResponse
	{
		public long achievementId;
		public long achievementTierId;
		public long dateUpdated;
		public string description;
		public AssetShortResponse icon;
		public long progressCount;
		public string title;
		public bool completed;

		public string getDescription()
		{
			return returnEmptyStringIfNull(description);
		}

		public string getTitle()
		{
			return returnEmptyStringIfNull(title);
		}

		/// <summary>
		/// dateUpdated counts milliseconds since 1970-01-01 00:00 UTC and comes back in local time,
		/// so 60000 gives 00:01 UTC on that day.
		/// </summary>
		public DateTime getDateUpdated ()
		{
			return this.TStoDT (dateUpdated);
		}
	}
}
