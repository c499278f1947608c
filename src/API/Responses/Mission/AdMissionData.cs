/*
 * Mission data for ad missions, adding an action and info text.
 */
namespace Valtelor.Services.Responses.Mission {

	public class AdMissionData : BaseMissionData {
		public string action;
		public string info;
	}

}
