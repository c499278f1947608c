// --------------------
// AppDataRequest.cs
//	-- AppDataRequest object
//	
// Description:
//  AppData is a request configuration object
//	used to retrieve App data.
//
// Access:
//	Everyone
// --------------------

using System;
using System.Collections.Generic;

namespace Valtelor
{
	/// <summary>
	/// Holds the settings for a POST request that fetches app data. List-valued options are
	/// collected through the Add methods into private lists. Validate then folds each list into its
	/// matching string property, together with any value already in that property. The base class
	/// carries out that folding, sending and response handling.
	/// </summary>
	public class AppDataRequest : APIRequest
	{
		/// <summary>
		/// Holds ownership filters from AddOwnershipFilters; Validate merges them into Filter, and
		/// the id and response-group lists below are merged into their string properties the same
		/// way.
		/// </summary>
		private List<string> FilterList = new List<string>();

		private List<string> MissionIdList = new List<string>();

		private List<string> ChallengeIdList = new List<string>();

		private List<string> GameIdList = new List<string>();

		private List<string> PackIdList = new List<string>();

		private List<string> GameLevelIdList = new List<string>();

		private List<string> ResponseGroupList = new List<string>();

		/// <summary>
		/// Passes RequestType.None to the base and sets nothing else; endpoint, paging, app version
		/// and purchase types are filled in by Initialize.
		/// </summary>
		public AppDataRequest ()
			: base(RequestType.None)
		{
			
		}
		public override void Initialize ()
		{
			// The base runs first so that the endpoint, paging and app version set below replace
			// anything it assigns.
			base.Initialize ();

			API = String.Format ("/api/{0}/app/get", API_VERSION);
			
			RequiresValidIdentifier = true;
			
			IsPost = true;

			// Together with the next line this asks for the first page with 25 results, overriding
			// PageSize's DefaultValue tag of 0.
			Page = 0;

			PageSize = 25;

			// Read from the MenuManager singleton, so its AppSettings must exist before Initialize
			// is called.
			AppVersion = MenuManager.Instance.AppSettings.AppVersion;

			// Purchase types are added during Initialize, so every initialized request carries the
			// platform store type plus VALTELOR in PurchaseTypeList.
			AddPurchaseTypeByOS();
		}

		/// <summary>
		/// Tagged with true both as its default and as the value to ignore.
		/// </summary>
		[DefaultValue(true)]
		[FieldData("includeGameData")]
		[Optional]
		[IgnoreOnValues(true)]
		public bool IncludeGameData 
		{ 
			get; 
			set; 
		}

		[Optional]
		[DefaultValue("")]
		[FieldData("q")]
		[FieldRequiresValidation(null)]
		public string SearchString 
		{ 
			get; 
			set; 
		}

		/// <summary>
		/// Sorting defaults to SortFields.LEVEL_UPDATED, with ResultsInDescendingOrder sent under
		/// the key "_descending".
		/// </summary>
		[Optional]
		[FieldData("sortField")]
		[DefaultValue(SortFields.LEVEL_UPDATED)]
		public SortFields SortField 
		{ 
			get; 
			set; 
		}

		[Optional]
		[DefaultValue(false)]
		[FieldData("_descending")]
		public bool ResultsInDescendingOrder 
		{ 
			get; 
			set; 
		}

		[Optional]
		[FieldData("_i")]
		[DefaultValue(0)]
		public int Page 
		{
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

		[Optional]
		[FieldData("scores")]
		[DefaultValue(false)]
		public bool ReturnScores {
			get;
			set;
		}

		[Optional]
		[FieldData("gameObjectCount")]
		[DefaultValue(true)]
		public bool ReturnGameObjectCount {
			get;
			set;
		}

		[Optional]
		[FieldData("dateCreated")]
		[DefaultValue(0L)]
		[IgnoreOnValues(0L)]
		public long DateCreated
		{
			get;
			set;
		}

		[Optional]
		[FieldData("filter")]
		[DefaultValue("")]
		[IgnoreOnValues( null, "" )]
		public string Filter 
		{ 
			get; 
			set; 
		}

		[Optional]
		[FieldData("ownerId")]
		[DefaultValue(0L)]
		[IgnoreOnValues(0L)]
		public long OwnerId {
			get;
			set;
		}

		[Optional]
		[FieldData("missionIds")]
		[DefaultValue("")]
		[IgnoreOnValues( null, "" )]
		public string MissionIds { 
			get; 
			set; 
		}

		[Optional]
		[FieldData("challengeIds")]
		[DefaultValue("")]
		[IgnoreOnValues( null, "" )]
		public string ChallengeIds { 
			get; 
			set; 
		}

		[Optional]
		[FieldData("gameIds")]
		[DefaultValue("")]
		[IgnoreOnValues( null, "" )]
		public string GameIds { 
			get; 
			set; 
		}

		[Optional]
		[FieldData("packIds")]
		[DefaultValue("")]
		[IgnoreOnValues( null, "" )]
		public string PackIds { 
			get; 
			set; 
		}

		[Optional]
		[FieldData("gameLevelIds")]
		[DefaultValue("")]
		[IgnoreOnValues( null, "" )]
		public string GameLevelIds { 
			get; 
			set; 
		}

		[Optional]
		[FieldData("responseGroups")]
		[DefaultValue("")]
		[IgnoreOnValues( null, "" )]
		public string ResponseGroups {
			get;
			set;
		}

		[Optional]
		[FieldData("appVersion")]
		[IgnoreOnValues( null, "" )]
		public string AppVersion {
			get;
			set;
		}

		[Optional]
		[FieldData("purchaseType")]
		[DefaultValue("")]
		public string PurchaseTypes {
			get;
			set;
		}

		[Optional]
		[FieldData("cache")]
		[DefaultValue(true)]
		public bool UseCachedData {
			get;
			set;
		}

		/// <summary>
		/// Filled by AddPurchaseTypeByOS during Initialize and by any later AddPurchaseTypes call;
		/// Validate folds it into PurchaseTypes.
		/// </summary>
		private List<string> PurchaseTypeList = new List<string>();

		//## Validate the request configuration object if we have sufficient data to proceed
		public override bool Validate ()
		{
			// Each string property is rebuilt from its current value and its list before base
			// validation runs. Ids added through the Add methods therefore reach the request only
			// once Validate has been called.
			Filter = ListToString( Filter, ref FilterList );
			MissionIds = ListToString( MissionIds, ref MissionIdList );
			ChallengeIds = ListToString( ChallengeIds, ref ChallengeIdList );
			GameIds = ListToString( GameIds, ref GameIdList );
			PackIds = ListToString( PackIds, ref PackIdList );
			GameLevelIds = ListToString( GameLevelIds, ref GameLevelIdList );
			ResponseGroups = ListToString( ResponseGroups, ref ResponseGroupList );
			PurchaseTypes = ListToString( PurchaseTypes, ref PurchaseTypeList );

			// Runs after the merging above, so the base checks see the final string values.
			return base.Validate ();
		}

		/// <summary>
		/// Picks the store by build flag. An Amazon build yields AMAZON then VALTELOR, and any
		/// other build yields GOOGLE then VALTELOR.
		/// </summary>
		public void AddPurchaseTypeByOS()
		{
			List<PurchaseType> types = new List<PurchaseType>();

			if (MenuManager.Instance.AppSettings.AmazonBuild)
			{
				types.Add(PurchaseType.AMAZON);
			}
			else
			{
				types.Add(PurchaseType.GOOGLE);
			}
         
			types.Add(PurchaseType.VALTELOR);

			AddPurchaseTypes(types.ToArray());
		}

		/// <summary>
		/// Ownership filters go to FilterList and reach the Filter field only when Validate runs.
		/// </summary>
		public void AddOwnershipFilters(params Ownership[] filters)
		{
			AddParamsToList(ref FilterList, filters);
		}

		public void AddResponseGroups(params ResponseGroup[] filters)
		{
			AddParamsToList(ref ResponseGroupList, filters);
		}

		/// <summary>
		/// The id adders below each append to their own list, which Validate later turns into the
		/// matching string property.
		/// </summary>
		public void AddMissionIds (params int[] ids)
		{
			AddParamsToList<int>(ref MissionIdList, ids);
		}

		public void AddChallengeIds (params int[] ids)
		{
			AddParamsToList<int>(ref ChallengeIdList, ids);
		}

		public void AddGameIds (params int[] ids)
		{
			AddParamsToList<int>(ref GameIdList, ids);
		}

		public void AddPackIds (params int[] ids)
		{
			AddParamsToList<int>(ref PackIdList, ids);
		}

		public void AddGameLevelIds (params int[] ids)
		{
			AddParamsToList<int>(ref GameLevelIdList, ids);
		}

		public void AddPurchaseTypes(params PurchaseType[] types)
		{
			AddParamsToList<PurchaseType>(ref PurchaseTypeList, types);
		}
	}
}
