// --------------------
// ConnectionAddRequest.cs
//	-- ConnectionAddRequest object
//	
// Description:
//  ConnectionAddRequest is a request configuration object
//	used to perform all Connection related Verbs (MODIFY/DELETE).
//
// Access:
//	Account owner only
// --------------------

using System;

namespace Valtelor
{
	/// <summary>
	/// Holds a POST request to the connection add endpoint. It sends an optional target account id,
	/// pending and group ids, and the trusted, blocked and following flags.
	/// </summary>
	public class ConnectionAddRequest : APIRequest
	{
		/// <summary>
		/// Chains with account id 0, the value ConnectionAccountId is tagged to ignore.
		/// </summary>
		public ConnectionAddRequest( ) : this (0)
		{
		}

		public ConnectionAddRequest ( long connectionAccountId ) : base(RequestType.None)
		{
			ConnectionAccountId = connectionAccountId;
		}

		public override void Initialize ()
		{
			base.Initialize ();

			API = String.Format ("/api/{0}/consumer/connection/add", API_VERSION);

			RequiresValidIdentifier = true;

			IsPost = true;
		}

		/// <summary>
		/// Has no default or ignore tag, unlike the account id below.
		/// </summary>
		[Optional]
		[FieldData("connectionId")]
		public long ConnectionId
		{ 
			get;
			set;
		}
		
		[Optional]
		[FieldData("connectionAccountId")]
		[DefaultValue(0L)]
		[IgnoreOnValues(0L)]
		public long ConnectionAccountId 
		{ 
			get; 
			set; 
		}

		[Optional]
		[FieldData("pendingId")]
		[IgnoreOnValues(null)]
		public long PendingId 
		{ 
			get; 
			set; 
		}

		[Optional]
		[FieldData("groupId")]
		[IgnoreOnValues(null)]
		public long GroupId 
		{ 
			get; 
			set; 
		}
		
		/// <summary>
		/// No constructor sets this or the other two flags; they change only through their
		/// properties.
		/// </summary>
		[Optional]
		[FieldData("isTrusted")]
		[IgnoreOnValues(null)]
		public bool IsTrusted 
		{ 
			get; 
			set; 
		}

		[Optional]
		[FieldData("isBlocked")]
		[IgnoreOnValues(null)]
		public bool IsBlocked 
		{ 
			get; 
			set; 
		}

		[Optional]
		[FieldData("isFollowing")]
		[IgnoreOnValues(null)]
		public bool IsFollowing 
		{ 
			get; 
			set; 
		}		
	}
}
