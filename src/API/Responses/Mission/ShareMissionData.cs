/*
 * Share mission data naming the shared item's id and type.
 */
namespace Valtelor.Services.Responses.Mission {

	public class ShareMissionData : BaseMissionData {
		public long itemId;
		public string itemType;

		// safe
		public string getItemType() { return returnEmptyStringIfNull( itemType ); }

	}

}
