// Told when the local user's peer status changes (UserData.changeStatusTo).
public interface UserStatusDelegator
{
	void userChangedStatusFromTo(UserStatus from, UserStatus to);
}
