/*
 * Sends a POST level search to the app/get endpoint. Callers set the scalar properties directly.
 * They add ids, ownership filters, response groups and purchase types through the Add methods, and
 * each Add method feeds its own private string list. Validate folds every list into its matching
 * string property through ListToString, then runs the base validation. Initialize sets the
 * endpoint, copies the app version from the menu settings and queues purchase types chosen by the
 * AmazonBuild setting.
 */
using Valtelor.Models.Leaderboard;
using System.Collections.Generic;

namespace Valtelor
{
    public class FindLevelRequest : APIRequest
    {
        /// <summary>
        /// Each list collects values from one Add method and is paired with the string property of
        /// the same stem. Validate passes the list by ref to ListToString and stores the result in
        /// that property.
        /// </summary>
        private List<string> FilterList = new List<string>();
        private List<string> MissionIdList = new List<string>();
        private List<string> ChallengeIdList = new List<string>();
        private List<string> GameIdList = new List<string>();
        private List<string> PackIdList = new List<string>();
        private List<string> GameLevelIdList = new List<string>();
        private List<string> ResponseGroupList = new List<string>();
        private List<string> PurchaseTypeList = new List<string>();

        /// <summary>
        /// Passes RequestType.None to the base; the endpoint and flags are set in Initialize, not
        /// here.
        /// </summary>
        public FindLevelRequest()
            : base(RequestType.None)
        {

        }

        public override void Initialize()
        {
            // Base setup runs first, so the endpoint, flags and app version assigned after it are
            // the values that stay in place.
            base.Initialize();
            // The path embeds APIRequest.API_VERSION; a version v gives /api/v/app/get.
            API = string.Format("/api/{0}/app/get", APIRequest.API_VERSION);
            // The app version is read from the menu settings each time Initialize runs. The
            // property is tagged to be ignored when it is null or empty.
            AppVersion = MenuManager.Instance.AppSettings.AppVersion;
            RequiresValidIdentifier = true;
            IsPost = true;
            // Hands URLEncode the field name q, which is the name SearchString is tagged with.
            this.URLEncode("q");

            // Purchase types are queued during Initialize, so every request gets the
            // store-dependent pair through AddPurchaseTypes.
            AddPurchaseTypeByOS();
        }

        [FieldData("includeGameData")]
        [IgnoreOnValues(true)]
        [DefaultValue(true)]
        [Optional]
        public bool IncludeGameData { get; set; }

        [FieldData("q")]
        [FieldRequiresValidation(null)]
        [DefaultValue("")]
        [Optional]
        public string SearchString { get; set; }

        /// <summary>
        /// The Optional tag on this property carries SortFields.LEVEL_CREATED; there is no separate
        /// DefaultValue tag.
        /// </summary>
        [FieldData("sortField")]
        [Optional(SortFields.LEVEL_CREATED)]
        public SortFields SortField { get; set; }

        [FieldData("_descending")]
        [Optional]
        [DefaultValue(false)]
        public bool ResultsInDescendingOrder { get; set; }

        /// <summary>
        /// Page and PageSize go out under the short field names _i and _l, and both have a
        /// DefaultValue of 0.
        /// </summary>
        [DefaultValue(0)]
        [FieldData("_i")]
        [Optional]
        public int Page { get; set; }

        [FieldData("_l")]
        [Optional]
        [DefaultValue(0)]
        public int PageSize { get; set; }

        [Optional]
        [FieldData("scores")]
        [DefaultValue(false)]
        public bool ReturnScores { get; set; }

        [FieldData("gameObjectCount")]
        [DefaultValue(true)]
        [Optional]
        public bool ReturnGameObjectCount { get; set; }

        /// <summary>
        /// DateCreated and OwnerId are tagged to be ignored on 0L, which is also their
        /// DefaultValue.
        /// </summary>
        [FieldData("dateCreated")]
        [IgnoreOnValues(0L)]
        [Optional]
        [DefaultValue(0L)]
        public long DateCreated { get; set; }

        [Optional]
        [FieldData("filter")]
        [DefaultValue("")]
        [IgnoreOnValues(null, "")]
        public string Filter { get; set; }

        [IgnoreOnValues(0L)]
        [FieldData("ownerId")]
        [DefaultValue(0L)]
        [Optional]
        public long OwnerId { get; set; }

        [DefaultValue("")]
        [Optional]
        [FieldData("missionIds")]
        [IgnoreOnValues(null, "")]
        public string MissionIds { get; set; }

        [FieldData("challengeIds")]
        [Optional]
        [DefaultValue("")]
        [IgnoreOnValues(null, "")]
        public string ChallengeIds { get; set; }

        [IgnoreOnValues(null, "")]
        [Optional]
        [DefaultValue("")]
        [FieldData("gameIds")]
        public string GameIds { get; set; }

        [IgnoreOnValues(null, "")]
        [Optional]
        [DefaultValue("")]
        [FieldData("packIds")]
        public string PackIds { get; set; }

        [IgnoreOnValues(null, "")]
        [Optional]
        [DefaultValue("")]
        [FieldData("gameLevelIds")]
        public string GameLevelIds { get; set; }

        [FieldData("responseGroups")]
        [Optional]
        [DefaultValue("")]
        [IgnoreOnValues(null, "")]
        public string ResponseGroups { get; set; }

        [IgnoreOnValues(null, "")]
        [Optional]
        [FieldData("appVersion")]
        public string AppVersion { get; set; }

        /// <summary>
        /// Unlike the other list-backed strings, PurchaseTypes has no IgnoreOnValues tag.
        /// </summary>
        [Optional]
        [FieldData("purchaseType")]
        [DefaultValue("")]
        public string PurchaseTypes { get; set; }

        [DefaultValue(false)]
        [FieldData("cache")]
        [Optional]
        public bool UseCachedData { get; set; }

        /// <summary>
        /// Each ListToString call receives the property's current value and its list, and the
        /// result replaces the property. These conversions run before base.Validate, so the base
        /// check sees the folded strings rather than the values the caller set.
        /// </summary>
        public override bool Validate()
        {
            Filter = ListToString(Filter, ref FilterList);
            MissionIds = ListToString(MissionIds, ref MissionIdList);
            ChallengeIds = ListToString(ChallengeIds, ref ChallengeIdList);
            GameIds = ListToString(GameIds, ref GameIdList);
            PackIds = ListToString(PackIds, ref PackIdList);
            GameLevelIds = ListToString(GameLevelIds, ref GameLevelIdList);
            ResponseGroups = ListToString(ResponseGroups, ref ResponseGroupList);
            PurchaseTypes = ListToString(PurchaseTypes, ref PurchaseTypeList);
            return base.Validate();
        }

        /// <summary>
        /// Chooses the store by the AmazonBuild setting. An Amazon build queues AMAZON then
        /// VALTELOR; any other build queues GOOGLE then VALTELOR.
        /// </summary>
        public void AddPurchaseTypeByOS()
        {
            var types = new List<PurchaseType>();
            if (MenuManager.Instance.AppSettings.AmazonBuild)
                types.Add(Valtelor.PurchaseType.AMAZON);
            else
                types.Add(Valtelor.PurchaseType.GOOGLE);

            types.Add(Valtelor.PurchaseType.VALTELOR);
            AddPurchaseTypes(types.ToArray());
        }

        /// <summary>
        /// Ownership values go into FilterList, which Validate folds into the filter field.
        /// </summary>
        public void AddOwnershipFilters(params Ownership[] filters)
        {
            this.AddParamsToList(ref FilterList, filters);
        }

        /// <summary>
        /// Response groups go into ResponseGroupList, which Validate folds into responseGroups.
        /// </summary>
        public void AddResponseGroups(params ResponseGroup[] filters)
        {
            this.AddParamsToList(ref ResponseGroupList, filters);
        }

        /// <summary>
        /// The id Add methods each feed their own list. In this class, Validate is the only place
        /// that copies a list into its string property, such as MissionIds.
        /// </summary>
        public void AddMissionIds(params int[] ids)
        {
            this.AddParamsToList(ref MissionIdList, ids);
        }

        public void AddChallengeIds(params int[] ids)
        {
            this.AddParamsToList(ref ChallengeIdList, ids);
        }
        public void AddGameIds(params int[] ids)
        {
            this.AddParamsToList(ref GameIdList, ids);
        }
        public void AddPackIds(params int[] ids)
        {
            this.AddParamsToList(ref PackIdList, ids);
        }
        public void AddGameLevelIds(params int[] ids)
        {
            this.AddParamsToList(ref GameLevelIdList, ids);
        }

        /// <summary>
        /// Called from AddPurchaseTypeByOS during Initialize; callers may also use it to queue
        /// further types.
        /// </summary>
        public void AddPurchaseTypes(params PurchaseType[] types)
        {
            this.AddParamsToList(ref PurchaseTypeList, types);
        }
    }
}
