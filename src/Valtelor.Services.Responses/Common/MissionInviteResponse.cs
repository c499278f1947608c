/*
 * Describes one mission invite with its status, owner and flags, plus raw numeric start, end and
 * update times that have no date getters.
 */
namespace Valtelor.Services.Responses.Common
{
	public class MissionInviteResponse : ValtelorSimpleResponse {

		public long id;
		public MissionInviteStatus status;
		public string title;
		public string description;
		public AccountShortResponse owner;
		public long permissionableId;
		public bool ranked;
		public bool rewarded;
		public long startDate;
		public long endDate;
		public long updated;

	}
}
