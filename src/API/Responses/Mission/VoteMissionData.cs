/*
 * Vote mission data storing an album id to satisfy IAlbumId.
 */
namespace Valtelor.Services.Responses.Mission {

	public class VoteMissionData : BaseMissionData, IAlbumId {
		private long _albumId;
		public long albumId {
			get {
				return _albumId;
			}
			set {
				_albumId = value;
			}
		}
	}

}
