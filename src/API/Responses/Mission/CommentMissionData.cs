/*
 * Mission data that satisfies INoteableId by storing a noteable id in a private field.
 */
namespace Valtelor.Services.Responses.Mission {

	public class CommentMissionData : BaseMissionData, INoteableId {
		private long _noteableId;
		public long noteableId {
			get {
				return _noteableId;
			}
			set {
				_noteableId = value;
			}
		}
	}

}
