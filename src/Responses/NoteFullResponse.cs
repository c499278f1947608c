/*
 * Adds attached assets, likes and the hasLiked and hasDisliked flags to a note; the list getters
 * guard against null lists.
 */
using System.Collections.Generic;

namespace Valtelor.Services.Responses.Common {
	public class NoteFullResponse : NoteResponse
	{
		public List<AssetShortResponse> attachedAssets = new List<AssetShortResponse>();
		public List<LikeResponse> likes = new List<LikeResponse>();
		public bool hasDisliked;
		public bool hasLiked;

		public List<AssetShortResponse> getAttachedAssets(){
			return returnEmptyListIfNull(attachedAssets);
		}

		public List<LikeResponse> getLikes(){
			return returnEmptyListIfNull(likes);
		}
	}
}
