// --------------------
// DeleteLikePostRequest.cs
//	-- DeleteLikePostRequest object
//	
// Description:
//  DeleteLikePostRequest is a request configuration object
//	used to delete a like.
//
// Access:
//	Everyone
// --------------------

using System;

namespace Valtelor
{
	/// <summary>
	/// Holds a POST request to the like endpoint, naming the liked object by type and id.
	/// </summary>
	public class DeleteLikePostRequest : APIRequest
 	{
		/// <summary>
		/// Uses the base parameterless constructor and leaves LikableType and LikableId unset.
		/// </summary>
		public DeleteLikePostRequest()
		{
		}

		public DeleteLikePostRequest( FlagObjectType objectType, long objectId ) : base(RequestType.None)
		{
			LikableType = objectType;
			LikableId = objectId;
		}

		public override void Initialize ()
		{
			base.Initialize ();
			
			API = String.Format ("/api/{0}/like", API_VERSION);

			RequiresValidIdentifier = true;

			IsPost = true;
		}

		/// <summary>
		/// Marked with NOT_USED as its validation value, and LikableId with 0, matching the flag
		/// and comment requests.
		/// </summary>
		[Required]
		[FieldData("likableType")]
		[FieldRequiresValidation(FlagObjectType.NOT_USED)]
		public FlagObjectType LikableType
		{
			get;
			set;
		}
		
		[Required]
		[FieldData("likableId")]
		[FieldRequiresValidation(0)]
		public long LikableId
		{
			get;
			set;
		}
	}
}
