/*
 * Extends an album with its assets, comments, connection groups, connections, likes and two
 * permission sets. Each list starts empty, and its getter also returns an empty list when the
 * field has been set to null, so loops over them need no null check. The two PermissionResponse
 * fields have no default and can be null.
 */
using System.Collections.Generic;

namespace Valtelor.Services.Responses.Common
{
	public class AlbumFullResponse : AlbumResponse
	{
		public List<AssetResponse> assets = new List<AssetResponse>();
		public List<NoteFullResponse> comments = new List<NoteFullResponse>();
		public List<ConnectionGroupShortResponse> connectionGroups = new List<ConnectionGroupShortResponse>();
		public List<ConnectionResponse> connections = new List<ConnectionResponse>();
		public List<LikeResponse> likes = new List<LikeResponse>();
		public PermissionResponse publicPermissions;
		public PermissionResponse userPermissions;
		public bool hasDisliked;
		public bool hasLiked;

		public List<AssetResponse> getAssets(){
			return returnEmptyListIfNull(assets);
		}

		public List<NoteFullResponse> getComments() {
			return returnEmptyListIfNull(comments);
		}

		public List<ConnectionGroupShortResponse> getConnectionGroups(){
			return returnEmptyListIfNull(connectionGroups);
		}

		public List<ConnectionResponse> getConnections(){
			return returnEmptyListIfNull(connections);
		}

		public List<LikeResponse> getLikes(){
			return returnEmptyListIfNull(likes);
		}

	}
}
