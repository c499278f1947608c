/*
 * Identifies a connection group by id, type, name and thumbnail URL; each string getter passes
 * through returnEmptyStringIfNull, so callers get text instead of null.
 */
namespace Valtelor.Services.Responses.Common
{
	public class ConnectionGroupShortResponse : ValtelorResponse {
		public int connectionGroupId;
		public string groupType;
		public string name;
		public string thumbnailURL;

		public string getName(){
			return returnEmptyStringIfNull(name);
		}

		public string getThumbnailURL(){
			return returnEmptyStringIfNull(thumbnailURL);
		}

		public string getGroupType(){
			return returnEmptyStringIfNull(groupType);
		}
	}
}
