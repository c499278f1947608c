/*
 * Bundles the app, connection and profile sections of one profile with yes/no flags about the
 * relationship and visibility; the class holds no logic linking the flags to the sections.
 */
namespace Valtelor.Services.Responses.Common {
	public class ProfileResponse : ValtelorResponse {
		public AppInfoResponse appInfo;
		public ConnectionInfoResponse friendInfo;
		public ProfileInfoResponse profileInfo;
		public long flagCount;
		public bool isProfileOwner;
		public bool isBlocked;
		public bool canViewAppInfo;
		public bool canViewFriendInfo;
		public bool canViewProfileInfo;
		public bool isFlagged;
		public bool isFollowing;
		public bool isFriend;
		public bool isFriendRequested;
		public bool isFriendRequestPending;
		public bool metFlagThreshold;
		public bool isTrusted;
	}

}
