// --------------------
// CommentPostRequest.cs
//	-- CommentPostRequest object
//	
// Description:
//  CommentPostRequest is a request configuration object
//	used to Add or Edit a commment.
//
// Access:
//	Everyone
// --------------------

using System;
using System.Collections.Generic;

namespace Valtelor
{
	/// <summary>
	/// Holds the settings for a POST request to the comment endpoint. The target is sent as
	/// notableType and notableId, an optional noteId identifies a comment, and the comment text and
	/// asset ids are optional.
	/// </summary>
	public class CommentPostRequest : APIRequest
	{
		/// <summary>
		/// Uses the base class's parameterless constructor rather than passing RequestType.None.
		/// </summary>
		public CommentPostRequest ()
		{
		}

		public override void Initialize ()
		{
			base.Initialize ();

			API = String.Format ("/api/{0}/comment", API_VERSION);

			RequiresValidIdentifier = true;

			IsPost = true;
		}

		/// <summary>
		/// Accumulates across AddAssetIds calls and is never cleared here.
		/// </summary>
		private List<string> AssetIdsList = new List<string>();

		/// <summary>
		/// Marked with NOT_USED as its validation value, as CommentableId below is marked with 0.
		/// </summary>
		[Required]
		[FieldData("notableType")]
		[FieldRequiresValidation(FlagObjectType.NOT_USED)]
		public FlagObjectType CommentableType
		{ 
			get;
			set;
		}

		[Required]
		[FieldData("notableId")]
		[FieldRequiresValidation(0)]
		public long CommentableId
		{ 
			get;
			set;
		}

		[Optional]
		[FieldData("noteId")]
		[DefaultValue(0)]
		[IgnoreOnValues(0)]
		public long CommentId 
		{ 
			get; 
			set; 
		}

		[Optional]
		[FieldData("comment")]
		[DefaultValue("")]
		[IgnoreOnValues( null, "" )]
		public string Comment 
		{ 
			get; 
			set; 
		}

		[Optional]
		[FieldData("assetIds")]
		[DefaultValue("")]
		[IgnoreOnValues( null, "" )]
		public string AssetIds 
		{ 
			get; 
			set; 
		}

		/// <summary>
		/// Rebuilds AssetIds from the whole list on every call. If the list holds 5, 7 and 9,
		/// AssetIds becomes "5,7,9".
		/// </summary>
		public void AddAssetIds( params long[] assetIds )
		{
			AddParamsToList<long>(ref AssetIdsList, assetIds);
			AssetIds = String.Join(",", AssetIdsList.ToArray());
		}
	}
}
