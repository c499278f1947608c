/*
 * Holds points, ticket counts, rank, terms state and completed and in-progress achievement lists.
 * The two achievement lists start empty, and their getters return an empty list if either has been
 * set to null. The other fields are read directly, and termsAcceptedDate stays a raw number with
 * no date getter.
 */
using System.Collections.Generic;

namespace Valtelor.Services.Responses.Common
{
	public class AppInfoResponse : ValtelorSimpleResponse
	{
		public List<AchievementProgressResponse> completedAchievements = new List<AchievementProgressResponse>();
		public long maxPoints;
		public long maxTickets;
		public long points;
		public double pointToTicketModifier;
		public PurchaseItemListResponse purchaseItemListResponse;
		public string rank;
		public bool requiresTermsAcceptance;
		public string scoringType;
		public long termsAcceptedDate;
		public long ticketsAvailable;
		public long ticketsEarned;
		public long ticketsPurchased;
		public long ticketsUsed;
		public List<AchievementProgressResponse> wipAchievements = new List<AchievementProgressResponse>();

		public List<AchievementProgressResponse> getCompletedAchievements()
		{
			return returnEmptyListIfNull(completedAchievements);
		}

		public string getRank()
		{
			return returnEmptyStringIfNull(rank);
		}

		public List<AchievementProgressResponse> getWipAchievements()
		{
			return returnEmptyListIfNull(wipAchievements);
		}
	}
}
