// --------------------
// DeleteFlagRequest.cs
//	-- DeleteFlagRequest object
//	
// Description:
//  DeleteFlagRequest is a request configuration object
//	used to delete a flag.
//
// Access:
//	Everyone
// --------------------
using System;

namespace Valtelor
{
	/// <summary>
	/// Holds a POST request to the flag delete endpoint. The flagged object's type is sent as its
	/// enum name string, alongside its id.
	/// </summary>
	public class DeleteFlagRequest : APIRequest
	{
		/// <summary>
		/// Chains with NOT_USED and 0. Those values, as "NOT_USED" once converted, are exactly the
		/// ones the validation tags below list.
		/// </summary>
		public DeleteFlagRequest (  ) : this(FlagObjectType.NOT_USED, 0)
		{
		}

		public DeleteFlagRequest ( FlagObjectType objectType, long objectId ) : base(RequestType.None)
		{
			// Enum ToString yields the member name; for example, NOT_USED becomes "NOT_USED".
			ItemBeingFlaggedType = objectType.ToString();
			ItemBeingFlaggedId = objectId;
		}

		public override void Initialize ()
		{
			base.Initialize ();
			
			API = String.Format ("/api/{0}/flag/delete", API_VERSION);

			RequiresValidIdentifier = true;

			IsPost = true;
		}

		[Required]
		[FieldData("itemBeingFlaggedType")]
		[FieldRequiresValidation(null, "", "NOT_USED")]
		public string ItemBeingFlaggedType
		{
			get;
			set;
		}
		
		[Required]
		[FieldData("itemBeingFlaggedId")]
		[FieldRequiresValidation(null, 0)]
		public long ItemBeingFlaggedId
		{
			get;
			set;
		}

		/// <summary>
		/// Converts the type the same way as the constructor, for a request built with the
		/// parameterless form.
		/// </summary>
		public void setItemBeingFlaggedType( FlagObjectType objectType )
		{
			ItemBeingFlaggedType = objectType.ToString();
		}
	}
}
