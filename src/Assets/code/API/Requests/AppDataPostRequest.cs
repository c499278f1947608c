/*
 * Posts a serialized data object to the app post endpoint along with paging, sorting, search and
 * id filters. Callers add ids, ownership filters, response groups and purchase types through the
 * Add methods, which collect them in private lists. Validate folds each list into its matching
 * string field before the base validation runs, so all Add calls must happen before Validate.
 * Initialize sets the endpoint, the first page, a page size of 25 and the app version, and appends
 * the store purchase types for the build.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using Valtelor.Services.Responses;
using Valtelor;
using Newtonsoft.Json;

namespace Valtelor
{
    public class AppDataPostRequest : APIRequest
    {
        public AppDataPostRequest()
            : base(RequestType.None)
        {
        }

        /// <summary>
        /// These lists hold pending values for the list-backed fields. Each grows with every Add
        /// call and is only turned into its string field inside Validate.
        /// </summary>
        private List<string> FilterList = new List<string>();
        private List<string> MissionIdList = new List<string>();
        private List<string> ChallengeIdList = new List<string>();
        private List<string> GameIdList = new List<string>();
        private List<string> PackIdList = new List<string>();
        private List<string> GameLevelIdList = new List<string>();
        private List<string> ResponseGroupList = new List<string>();
        private List<string> PurchaseTypeList = new List<string>();

        public override void Initialize()
        {
            base.Initialize();
            this.API = String.Format("/api/{0}/app/post", API_VERSION);
            this.RequiresValidIdentifier = true;
            this.IsPost = true;

            // Page is reset to 0 and PageSize to 25 here, so a caller wanting other paging must
            // set them after Initialize.
            this.Page = 0;
            this.PageSize = 25;
            this.AppVersion = MenuManager.Instance.AppSettings.AppVersion;

            // This appends to PurchaseTypeList without clearing it, so running Initialize twice
            // adds the store types a second time.
            AddPurchaseTypeByOS();
        }

        /// <summary>
        /// An initialized serialized object.
        /// Seee: Level, MissionRequest
        /// </summary>
        [Required]
        [FieldData("data")]
        [FieldRequiresValidation(null, "")]
        public string Data { get; set; }

        [Optional]
        [DefaultValue(true)]
        [IgnoreOnValues(true)]
        [FieldData("includeGameData")]
        public bool IncludeGameData { get; set; }

        /// <summary>
        /// A string to search against in the subdocument data
        /// </summary>
        [FieldRequiresValidation(null)]
        [Optional]
        [DefaultValue("")]
        [FieldData("q")]
        public string SearchString { get; set; }

        /// <summary>
        /// This will default to LEVEL_UPDATED.  Specific table update modification times. Supported only in "table" -> "updated" requests.
        /// </summary>
        [Optional]
        [DefaultValue(SortFields.LEVEL_UPDATED)]
        [FieldData("sortField")]
        public SortFields SortField { get; set; }

        [Optional]
        [DefaultValue(false)]
        [FieldData("_descending")]
        public bool ResultsInDescendingOrder { get; set; }

        [Optional]
        [DefaultValue(0)]
        [FieldData("_i")]
        public int Page { get; set; }

        [Optional]
        [DefaultValue(0)]
        [FieldData("_l")]
        public int PageSize { get; set; }

        [Optional]
        [DefaultValue(false)]
        [FieldData("scores")]
        public bool ReturnScores { get; set; }

        [Optional]
        [DefaultValue(true)]
        [FieldData("gameObjectCount")]
        public bool ReturnGameObjectCount { get; set; }

        [Optional]
        [DefaultValue(0L)]
        [IgnoreOnValues(0L)]
        [FieldData("dateCreated")]
        public long DateCreated { get; set; }

        [Optional]
        [DefaultValue("")]
        [IgnoreOnValues(null, "")]
        [FieldData("filter")]
        public string Filter { get; set; }

        [Optional]
        [DefaultValue(0L)]
        [IgnoreOnValues(0L)]
        [FieldData("ownerId")]
        public long OwnerId { get; set; }

        [Optional]
        [DefaultValue("")]
        [IgnoreOnValues(null, "")]
        [FieldData("missionIds")]
        public string MissionIds { get; set; }

        [Optional]
        [DefaultValue("")]
        [IgnoreOnValues(null, "")]
        [FieldData("challengeIds")]
        public string ChallengeIds { get; set; }

        [Optional]
        [DefaultValue("")]
        [IgnoreOnValues(null, "")]
        [FieldData("gameIds")]
        public string GameIds { get; set; }

        [Optional]
        [DefaultValue("")]
        [IgnoreOnValues(null, "")]
        [FieldData("packIds")]
        public string PackIds { get; set; }

        [Optional]
        [DefaultValue("")]
        [IgnoreOnValues(null, "")]
        [FieldData("gameLevelIds")]
        public string GameLevelIds { get; set; }

        /// <summary>
        /// Unlike the other id fields, its default is null rather than empty.
        /// </summary>
        [Optional]
        [DefaultValue(null)]
        [IgnoreOnValues(null)]
        [FieldData("responseGroups")]
        public string ResponseGroups { get; set; }

        [Optional]
        [IgnoreOnValues(null, "")]
        [FieldData("appVersion")]
        public string AppVersion { get; set; }

        [Optional]
        [DefaultValue("")]
        [FieldData("purchaseType")]
        public string PurchaseTypes { get; set; }

        [Optional]
        [DefaultValue(true)]
        [FieldData("cache")]
        public bool UseCachedData { get; set; }

        /// <summary>
        /// Each string field is rebuilt from its current value and its list by the inherited
        /// ListToString, which takes the list by reference. All string fields are reassigned before
        /// base.Validate checks the request.
        /// </summary>
        public override bool Validate()
        {   
            Filter = ListToString(this.Filter, ref FilterList);
            MissionIds = ListToString(this.MissionIds, ref MissionIdList);
            ChallengeIds = ListToString(this.ChallengeIds, ref ChallengeIdList);
            GameIds = ListToString(this.GameIds, ref GameIdList);
            PackIds = ListToString(this.PackIds, ref PackIdList);
            GameLevelIds = ListToString(this.GameLevelIds, ref GameLevelIdList);
            ResponseGroups = ListToString(this.ResponseGroups, ref ResponseGroupList);
            PurchaseTypes = ListToString(this.PurchaseTypes, ref PurchaseTypeList);
            return base.Validate();
        }

        /// <summary>
        /// An Amazon build gives AMAZON then VALTELOR, and any other build gives GOOGLE then
        /// VALTELOR. Both go through AddPurchaseTypes and so into PurchaseTypeList.
        /// </summary>
        public void AddPurchaseTypeByOS()
        {
            List<PurchaseType> purchases = new List<PurchaseType>();
            if(MenuManager.Instance.AppSettings.AmazonBuild)
            {
                purchases.Add(PurchaseType.AMAZON);
            } else {
                purchases.Add(PurchaseType.GOOGLE);
            }
            purchases.Add(PurchaseType.VALTELOR);
            AddPurchaseTypes(purchases.ToArray());
        }

        /// <summary>
        /// Ownership values collect in FilterList, which Validate turns into the filter field.
        /// Repeated calls append.
        /// </summary>
        public void AddOwnershipFilters(params Ownership[] filters)
        {
            AddParamsToList<Ownership>(ref FilterList, filters);
        }

        /// <summary>
        /// Response groups go to ResponseGroupList and become the responseGroups field during
        /// Validate.
        /// </summary>
        public void AddResponseGroups(params ResponseGroup[] filters)
        {
            AddParamsToList<ResponseGroup>(ref ResponseGroupList, filters);
        }

        /// <summary>
        /// Integer ids are kept in the string list MissionIdList and reach the missionIds field
        /// only at Validate.
        /// </summary>
        public void AddMissionIds(params int[] ids)
        {
            AddParamsToList<int>(ref MissionIdList, ids);
        }

        public void AddChallengeIds(params int[] ids)
        {
            AddParamsToList<int>(ref ChallengeIdList, ids);
        }

        public void AddGameIds(params int[] ids)
        {
            AddParamsToList<int>(ref GameIdList, ids);
        }

        public void AddPackIds(params int[] ids)
        {
            AddParamsToList<int>(ref PackIdList, ids);
        }

        public void AddGameLevelIds(params int[] ids)
        {
            AddParamsToList<int>(ref GameLevelIdList, ids);
        }

        /// <summary>
        /// This is also called by AddPurchaseTypeByOS, so types added here after Initialize follow
        /// the store types appended there.
        /// </summary>
        public void AddPurchaseTypes(params PurchaseType[] types)
        {
            AddParamsToList<PurchaseType>(ref PurchaseTypeList, types);
        }
    }
}
