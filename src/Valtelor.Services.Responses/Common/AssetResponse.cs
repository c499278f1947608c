/*
 * Extends a short asset with an attached asset, location, counters and the uploader.
 */
namespace Valtelor.Services.Responses.Common
{
	public class AssetResponse : AssetShortResponse
	{
		public string attachedAssetURL;
		public string attachedMediaType;
		public int commentsCount;
		public string display;
		public double latitude;
		public long likesCount;
		public string locationDescription;
		public double longitude;
		public AccountShortResponse uploader;

		public string getAttachedAssetURL(){
			return returnEmptyStringIfNull(attachedAssetURL);
		}

		/// <summary>
		/// Reads attachedMediaType, not the inherited mediaType field, so the two can differ for
		/// the same asset.
		/// </summary>
		public string getMediaType(){
			return returnEmptyStringIfNull(attachedMediaType);
		}

		public string getDisplay(){
			return returnEmptyStringIfNull(display);
		}

		public string getLocationDescription(){
			return returnEmptyStringIfNull(locationDescription);
		}
	}
}
