// --------------------
// BlockAccountRequest.cs
//	-- BlockAccountRequest object
//	
// Description:
//  BlockAccountRequest is a request configuration object
//	used to block an account.
//
// Access:
//	Everyone
// --------------------

using System;

namespace Valtelor
{
	/// <summary>
	/// Holds the settings for a POST request to the block endpoint, naming the target account and
	/// the block flag value.
	/// </summary>
	public class BlockAccountRequest : APIRequest
	{
		/// <summary>
		/// Chains with account id 0, so AccountIdBeingBlocked stays 0 until it is set.
		/// </summary>
		public BlockAccountRequest (  ) : this(0)
		{
		}

		public BlockAccountRequest ( long accountId ) : base(RequestType.None)
		{
			AccountIdBeingBlocked = accountId;
		}

		/// <summary>
		/// Only this constructor assigns BlockFlagValue directly; the other two leave it to the
		/// property's initial state.
		/// </summary>
		public BlockAccountRequest (long accountId, bool block ) : base(RequestType.None)
		{
			AccountIdBeingBlocked = accountId;
			BlockFlagValue = block;
		}

		public override void Initialize ()
		{
			base.Initialize ();

			API = String.Format ("/api/{0}/block/account", API_VERSION);

			RequiresValidIdentifier = true;

			IsPost = true;
		}

		[FieldData("accountIdBeingBlocked")]
		[Required]
		public long AccountIdBeingBlocked 
		{
			get;
			set;
		}

		[Required]
		[FieldData("blockFlagValue")]
		[DefaultValue(true)]
		public bool BlockFlagValue
		{
			get;
			set;
		}

		/// <summary>
		/// No constructor sets this; it changes only through the property.
		/// </summary>
		[Required]
		[FieldData("removeFromGroupsIfBlocked")]
		[DefaultValue(false)]
		public bool RemoveFromGroupsIfBlocked
		{
			get;
			set;
		}
	}
}
