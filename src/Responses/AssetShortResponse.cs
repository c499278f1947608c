/*
 * Describes a media asset by its caption, media type and several URLs, mapped for XmlSerializer
 * under the root element AssetShortResponse with one element per field. The caption and URL
 * getters pass through returnEmptyStringIfNull, while mediaType has no getter and is read
 * directly.
 */
using System;
using System.Xml.Serialization;

namespace Valtelor.Services.Responses.Common {
	[Serializable]
	[XmlRoot("AssetShortResponse")]
	public class AssetShortResponse : ValtelorResponse {
		/// <summary>
		/// The XmlElement names fix the XML shape, so a field can be renamed without changing it.
		/// </summary>
		[XmlElement("assetId", typeof(long))]
		public long assetId;

		[XmlElement("caption", typeof(string))]
		public string caption;
		
		[XmlElement("coverURL", typeof(string))]
		public string coverURL;

		[XmlElement("fullURL", typeof(string))]
		public string fullURL;

		[XmlElement("mediaType", typeof(string))]
		public string mediaType;

		[XmlElement("thumbnailURL", typeof(string))]
		public string thumbnailURL;

		[XmlElement("synoriaURL", typeof(string))]
		public string synoriaURL;

		public string getCaption(){
			return returnEmptyStringIfNull(caption);
		}

		public string getCoverURL(){
			return returnEmptyStringIfNull(coverURL);
		}

		public string getFullURL(){
			return returnEmptyStringIfNull(fullURL);
		}

		public string getThumbnailURL(){
			return returnEmptyStringIfNull(thumbnailURL);
		}

		public string getSynoriaURL(){
			return returnEmptyStringIfNull(synoriaURL);
		}

	}
}
