/*
 * Builds a POST to the versioned friend/accept endpoint and requires a valid device or account
 * identifier. The base class's reflection sends FriendAccountId and NotifyFriend as form fields,
 * with NotifyFriend sent as 1 or 0.
 */
namespace Valtelor
{	
	public class AcceptFriendRequest : APIRequest 
	{
		public AcceptFriendRequest () : this (0) {}
		
		public AcceptFriendRequest (long accountId) : base (RequestType.None) 
		{
			this.FriendAccountId = accountId;
		}
			
		public override void Initialize ()
		{	
			base.Initialize ();
			
			API = string.Format ("/api/{0}/consumer/friend/accept", API_VERSION);
			
			RequiresValidIdentifier 		= true;
			IsPost = true;
		}

		[FieldData ("friendAccountId")]
		[Required]
		public long FriendAccountId {
			get;
			set;
		}

		[FieldData ("notifyFriend")]
		[Optional]
		public bool NotifyFriend {
			get;
			set;
		}

	}
}
