// --------------------
// ConnectionGetRequest.cs
//	-- ConnectionGetRequest object
//	
// Description:
//  ConnectionGetRequest is a request configuration object
//	used to perform all Connection related Verbs (MODIFY/DELETE).
//
// Access:
//	Account owner only
// --------------------

using System;

namespace Valtelor
{
	/// <summary>
	/// Holds a POST request that reads connections, with optional account id, search text, filter,
	/// sort and paging. Nothing is set beyond the endpoint, so every option comes from its
	/// property.
	/// </summary>
	public class ConnectionGetRequest : APIRequest
	{
		public ConnectionGetRequest( ) : base(RequestType.None)
		{
		}

		public override void Initialize ()
		{
			base.Initialize ();

			API = String.Format ("/api/{0}/consumer/connection/get", API_VERSION);

			RequiresValidIdentifier = true;

			IsPost = true;
		}

		[Optional]
		[FieldData("connectionAccountId")]
		[DefaultValue(0L)]
		[IgnoreOnValues(0L)]
		public long ConnectionAccountId { 
			get; 
			set; 
		}

		/// <summary>
		/// A plain string here, as is SortingOption below, where AppDataRequest uses typed values.
		/// </summary>
		[Optional]
		[FieldData("filter")]
		[DefaultValue("")]
		public string FilterOption {
			get;
			set;
		}

		[Optional]
		[FieldData("q")]
		[DefaultValue("")]
		[FieldRequiresValidation(null)]
		public string SearchString {
			get;
			set;
		}

		[Optional]
		[FieldData("sortField")]
		[DefaultValue("")]
		public string SortingOption {
			get;
			set;
		}

		/// <summary>
		/// Sent under the key "descending", without the leading underscore AppDataRequest uses.
		/// </summary>
		[Optional]
		[FieldData("descending")]
		[DefaultValue(false)]
		public bool ResultsInDescendingOrder {
			get;
			set;
		}

		/// <summary>
		/// Initialize sets no paging here, so Page and PageSize stay as assigned by the caller.
		/// </summary>
		[Optional]
		[FieldData("_i")]
		[DefaultValue(0)]
		public int Page {
			get;
			set;
		}

		[Optional]
		[FieldData("_l")]
		[DefaultValue(0)]
		public int PageSize
		{
			get;
			set;
		}

	}
}
