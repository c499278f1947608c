/*
 * Defines the Valtelor web-service requests. Each APIRequest subclass sets its path, whether it
 * needs a valid identifier, and POST in Initialize, and declares its parameters as attributed
 * properties. Several requests hook OnRequestCompletion, OnRequestError and OnRequestFailed in
 * their constructors. Completions go through ResponseSorter.Sort to the matching ValtelorAPI
 * success, invalid or exception callback, and the other two events go to the failure callback.
 * List-valued parameters are collected with AddParamsToList and joined into one string in
 * PrepareRequest before the base class runs.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;

namespace Valtelor
{
    /// <summary>
    /// Sorts a service reply the way every Valtelor request does: HTML / unknown format / not a ValtelorResponse
    /// become exceptions, valid == false is invalid, otherwise the (wrapped) item is parsed and handed to success.
    /// </summary>
    internal static class ResponseSorter
    {
        /// <summary>
        /// Each path ends in one of the three callbacks. The body is parsed twice: first as
        /// ValtelorResponse for the valid flag, then as T, read from the item of a
        /// WrappedValtelorResponse&lt;T&gt; when wrapped is true. For example, a body
        /// {"valid":false,"message":"x"} goes to invalid and T is never parsed. signedUrl is used
        /// only to fill Params on the HTML exception.
        /// </summary>
        public static void Sort<T>(APIRequest request, string signedUrl, bool wrapped, Action<T> success, Action<ValtelorResponse> invalid, Action<Exception> exception)
        {
            string body = request.Response;
            if (!APIRequest.IsValidJson(body))
            {
                // HTML is checked only once the body fails the JSON test; any other non-JSON body
                // becomes an unknown-format exception.
                if (APIRequest.IsHTML(body))
                    exception(new ValtelorHTMLException(body) { API = request.API, Params = signedUrl });
                else
                    exception(new ValtelorUnknownResponseFormatException(body));
                return;
            }
            ValtelorResponse basic = request.GetResponse<ValtelorResponse>();
            // A null from GetResponse counts as a format mismatch against ValtelorResponse, not as
            // an invalid reply.
            if (basic == null)
            {
                exception(new ValtelorJsonFormatMismatchException(body, typeof(ValtelorResponse)));
                return;
            }
            if (!basic.valid)
            {
                invalid(basic);
                return;
            }
            T result;
            try
            {
                // Any exception from either parse is reported as a mismatch against T, even when
                // the failure was in the wrapper.
                result = wrapped ? JsonConvert.DeserializeObject<WrappedValtelorResponse<T>>(body).item : JsonConvert.DeserializeObject<T>(body);
            }
            catch (Exception)
            {
                exception(new ValtelorJsonFormatMismatchException(body, typeof(T)));
                return;
            }
            // This sits outside the try, so an exception thrown by the success callback reaches
            // the caller instead of being reported as a mismatch.
            success(result);
        }
    }

    #region account
    public class LoginRequest : APIRequest
    {
        public LoginRequest() : base(RequestType.None) { }

        public override void Initialize()
        {
            base.Initialize();
            // Every path shares the /api/{API_VERSION}/ prefix, and the account requests sit under
            // consumer.
            API = string.Format("/api/{0}/consumer/login", API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }

        [Required, FieldData("email"), FieldRequiresValidation(null, EMPTY_STRING)]
        public string Email { get; set; }

        [Required, FieldData("password"), FieldRequiresValidation(null, EMPTY_STRING)]
        public string Password { get; set; }
    }

    /// <summary>Login whose e-mail and password are URL encoded.</summary>
    public class LoginRequestEncoded : LoginRequest
    {
        public override void Initialize()
        {
            // base.Initialize runs first so the path and flags are already set. URLEncode takes
            // the FieldData names ("email"), not the property names.
            base.Initialize();
            URLEncode("email");
            URLEncode("password");
        }
    }

    public class LoginWFacebookRequest : APIRequest
    {
        public LoginWFacebookRequest() : base(RequestType.None) { }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/consumer/login/facebook", API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }

        [Required, FieldData("fbToken"), FieldRequiresValidation(null, EMPTY_STRING)]
        public string FBToken { get; set; }
    }

    public class SignupFullNameRequest : APIRequest
    {
        public SignupFullNameRequest() : base(RequestType.None) { }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/consumer/signup", API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }

        [Required, FieldData("name"), FieldRequiresValidation(null, EMPTY_STRING)]
        public string Name { get; set; }

        [Required, FieldData("email"), FieldRequiresValidation(null, EMPTY_STRING)]
        public string Email { get; set; }

        [Required, FieldData("password"), FieldRequiresValidation(null, EMPTY_STRING)]
        public string Password { get; set; }
    }

    public class SignupFullNameRequestEncoded : SignupFullNameRequest
    {
        public override void Initialize()
        {
            // Works the same way as LoginRequestEncoded, with the name field added.
            base.Initialize();
            URLEncode("name");
            URLEncode("email");
            URLEncode("password");
        }
    }

    public class LogoutRequest : APIRequest
    {
        public LogoutRequest() : base(RequestType.None) { }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/consumer/logout", API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }
    }

    public class ProfileRequest : APIRequest
    {
        private List<string> FilterList = new List<string>();

        /// <summary>
        /// Defaults ProfileAccountId to 0. Unlike FriendAccountId, this id carries no
        /// FieldRequiresValidation(0L).
        /// </summary>
        public ProfileRequest() : this(0L) { }

        public ProfileRequest(long accountId) : base(RequestType.None)
        {
            ProfileAccountId = accountId;
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/consumer/profile/get", API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }

        [Required, FieldData("profileAccountId")]
        public long ProfileAccountId { get; set; }

        [Optional, FieldData("filter"), IgnoreOnValues(null, EMPTY_STRING)]
        public string Filter { get; set; }

        public void AddFilter(params ProfileFilters[] filters)
        {
            // The list is passed by ref, so AddParamsToList can change or replace it. It is turned
            // into Filter only in PrepareRequest.
            AddParamsToList<ProfileFilters>(ref FilterList, filters);
        }

        public override void PrepareRequest()
        {
            // Filter is combined with the collected list before base.PrepareRequest, which runs
            // last so it sees the combined value.
            Filter = ListToString(Filter, ref FilterList);
            base.PrepareRequest();
        }
    }

    public class ProfileEditRequest : APIRequest
    {
        public ProfileEditRequest() : base(RequestType.None) { }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/consumer/profile/edit", API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }

        [Optional, FieldData("name"), IgnoreOnValues(null, EMPTY_STRING)]
        public string Name { get; set; }

        /// <summary>
        /// Replaces the base identifier check with one test: the id counts as valid only when
        /// AccountID is above 0, so 0 or a negative id fails.
        /// </summary>
        protected override bool HasValidID()
        {
            return AccountID > 0;
        }
    }

    public class RegisterNotificationTokenRequest : APIRequest
    {
        public RegisterNotificationTokenRequest() : base(RequestType.None) { }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/notification/token/register", API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }

        [Optional, FieldData("token"), DefaultValue(EMPTY_STRING)]
        public string Token { get; set; }

        [Required, FieldData("isActive")]
        public bool IsActive { get; set; }

        [Required, FieldData("pushType"), DefaultValue("GCM")]
        public string PushType { get; set; }
    }

    public class RegisterApnsTokenRequest : RegisterNotificationTokenRequest
    {
        public RegisterApnsTokenRequest()
        {
            // This runs after the base constructor, so this class sends APNS in place of the GCM
            // named in the base's DefaultValue.
            PushType = "APNS";
        }
    }

    public class GlobalConfigRequest : APIRequest
    {
        public GlobalConfigRequest() : base(RequestType.None) { }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/globalconfig/get", API_VERSION);
            // Along with SearchGameLevels, MissionFind and GetTournament, this is one of the
            // requests that does not require a valid identifier.
            RequiresValidIdentifier = false;
            IsPost = true;
        }

        [Required, FieldData("globalConfigId"), FieldRequiresValidation(0L)]
        public long GlobalConfigId { get; set; }
    }

    public class SearchUsersRequest : APIRequest
    {
        public SearchUsersRequest() : base(RequestType.None) { }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/consumer/search", API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }

        [Required, FieldData("q"), DefaultValue(EMPTY_STRING)]
        public string SearchString { get; set; }

        [Optional, FieldData("start"), DefaultValue(0)]
        public int Start { get; set; }

        [Optional, FieldData("limit"), DefaultValue(20)]
        public int Limit { get; set; }
    }

    /// <summary>Base of the friend requests: the other account's id.</summary>
    public abstract class FriendRequestBase : APIRequest
    {
        /// <summary>
        /// Holds the last path segment, chosen by each subclass; for example, RequestFriendRequest
        /// gives /api/{API_VERSION}/consumer/friend/request.
        /// </summary>
        private string endpoint;

        protected FriendRequestBase(string endpoint, long accountId) : base(RequestType.None)
        {
            this.endpoint = endpoint;
            FriendAccountId = accountId;
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/consumer/friend/{1}", API_VERSION, endpoint);
            RequiresValidIdentifier = true;
            IsPost = true;
        }

        [Required, FieldData("friendAccountId"), FieldRequiresValidation(0L)]
        public long FriendAccountId { get; set; }
    }

    public class RequestFriendRequest : FriendRequestBase
    {
        /// <summary>
        /// The parameterless forms leave FriendAccountId at 0 until a caller sets it.
        /// </summary>
        public RequestFriendRequest() : this(0L) { }
        public RequestFriendRequest(long accountId) : base("request", accountId) { }
    }

    public class RejectFriendRequest : FriendRequestBase
    {
        public RejectFriendRequest() : this(0L) { }
        public RejectFriendRequest(long accountId) : base("reject", accountId) { }
    }

    public class RemoveFriendRequest : FriendRequestBase
    {
        public RemoveFriendRequest() : this(0L) { }
        public RemoveFriendRequest(long accountId) : base("remove", accountId) { }
    }

    public class GroupAddRequest : APIRequest
    {
        public GroupAddRequest() : base(RequestType.None) { }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/consumer/connection/group/add", API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }

        [Required, FieldData("name"), FieldRequiresValidation(null, EMPTY_STRING)]
        public string Name { get; set; }
    }

    public class InviteGameRequest : APIRequest
    {
        public InviteGameRequest() : base(RequestType.None) { }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/game/invite", API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }

        [Required, FieldData("gameLevelId"), FieldRequiresValidation(0)]
        public int GameLevelId { get; set; }
    }

    public class PublishMediaImageRequest : APIRequest
    {
        public PublishMediaImageRequest() : base(RequestType.None) { }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/media/image/publish", API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }

        [Optional, FieldData("title"), IgnoreOnValues(null, EMPTY_STRING)]
        public string Title { get; set; }

        [Required, BinaryData("image", "image.png", "image/png")]
        public byte[] Image { get; set; }
    }

    /// <summary>Records a store purchase (or redeem) of tickets; the reply is the account's profile.</summary>
    public class TicketUpdateRequest : ValtelorAPI.TicketAPI.TicketRequest
    {
        /// <summary>
        /// new hides the base string property, so code holding the object as a TicketRequest still
        /// reads and writes the raw string.
        /// </summary>
        public new PurchaseType PurchaseType
        {
            // Parses only the text before the first comma, ignoring case; for example, a stored
            // "A,B" reads as member A. A null base value throws NullReferenceException, and an
            // empty one makes Enum.Parse throw. The setter writes a single name, so a value set
            // here reads back unchanged.
            get { return (PurchaseType)Enum.Parse(typeof(PurchaseType), base.PurchaseType.Split(',')[0], true); }
            set { base.PurchaseType = value.ToString(); }
        }
    }
    #endregion

    #region leaderboard, scores, levels
    public class LeaderboardRequest : APIRequest
    {
        public LeaderboardRequest() : base(RequestType.None) { }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/leaderboard/get", API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }

        [Required, FieldData("leaderboardMode")]
        public LeaderboardMode LeaderboardMode { get; set; }

        [Required, FieldData("rankType")]
        public RankType RankType { get; set; }

        [Required, FieldData("sortField")]
        public LeaderboardSortFields SortField { get; set; }

        [Optional, FieldData("start"), DefaultValue(0)]
        public int Start { get; set; }

        [Optional, FieldData("limit"), DefaultValue(20)]
        public int Limit { get; set; }
    }

    public class TournamentScoreRequest : APIRequest
    {
        public TournamentScoreRequest() : base(RequestType.None)
        {
            // Completion is sorted with T = ValtelorResponse and no wrapper, so success receives
            // the basic reply. An error passes the response text to the failure callback, and a
            // failed request passes a fixed not-connected message. The later requests hook the
            // same three events the same way.
            OnRequestCompletion += (r) => ResponseSorter.Sort<ValtelorResponse>(r, SignedURL, false, ValtelorAPI.PostOnSendTournamentScoreSuccess, ValtelorAPI.PostOnSendTournamentScoreInvalid, ValtelorAPI.PostOnSendTournamentScoreException);
            OnRequestError += (r) => ValtelorAPI.PostOnSendTournamentScoreFailure(r.Response);
            OnRequestFailed += (r) => ValtelorAPI.PostOnSendTournamentScoreFailure("Not connected to the internet");
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/tournament/score", API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }

        [Required, FieldData("tournamentId"), FieldRequiresValidation(0L)]
        public long TournamentId { get; set; }
        [Required, FieldData("gameId")]
        public long GameId { get; set; }
        [Required, FieldData("roundId")]
        public long RoundId { get; set; }
        [Required, FieldData("matchId")]
        public long MatchId { get; set; }

        /// <summary>JSON list of {accountId, points, timeTaken}.</summary>
        [Required, FieldData("scores"), FieldRequiresValidation(null, EMPTY_STRING)]
        public string Scores { get; set; }

        /// <summary>
        /// Builds one dictionary per score and serializes the list with Json.NET; for example, one
        /// score gives a one-element JSON array of an object with accountId, points and timeTaken.
        /// </summary>
        public void SetScores(params ScoreResponse[] scores)
        {
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            foreach (ScoreResponse s in scores)
            {
                // Null entries are skipped, so no scores or only nulls give "[]".
                if (s == null) continue;
                Dictionary<string, object> d = new Dictionary<string, object>();
                d["accountId"] = s.accountId;
                d["points"] = s.points;
                d["timeTaken"] = s.timeTaken;
                list.Add(d);
            }
            // Overwrites Scores on every call rather than adding to it.
            Scores = JsonConvert.SerializeObject(list);
        }
    }

    public class SearchGameLevelsRequest : APIRequest
    {
        public SearchGameLevelsRequest(string appKey) : base(RequestType.None)
        {
            // A null or empty key leaves AppKey as the base set it.
            if (!string.IsNullOrEmpty(appKey)) AppKey = appKey;
            OnRequestCompletion += (r) => ResponseSorter.Sort<GameLevelListResponse>(r, SignedURL, false, ValtelorAPI.PostOnSearchGameLevelsSuccess, ValtelorAPI.PostOnSearchGameLevelsInvalid, ValtelorAPI.PostOnSearchGameLevelsException);
            OnRequestError += (r) => ValtelorAPI.PostOnSearchGameLevelsFailure(r.Response);
            OnRequestFailed += (r) => ValtelorAPI.PostOnSearchGameLevelsFailure("Not connected to the internet");
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/game/level/search", API_VERSION);
            RequiresValidIdentifier = false;
            IsPost = true;
        }
    }
    #endregion

    #region missions and tournaments
    public class MissionFindRequest : APIRequest
    {
        private List<string> SuffixList = new List<string>();

        public MissionFindRequest() : base(RequestType.None)
        {
            // Success receives only getItems() of the list reply, whereas
            // SearchMissionInviteRequest passes the whole MissionListResponse.
            OnRequestCompletion += (r) => ResponseSorter.Sort<MissionListResponse>(r, SignedURL, false, (l) => ValtelorAPI.PostOnMissionFindSuccess(l.getItems()), ValtelorAPI.PostOnMissionFindInvalid, ValtelorAPI.PostOnMissionFindException);
            OnRequestError += (r) => ValtelorAPI.PostOnMissionFindFailure(r.Response);
            OnRequestFailed += (r) => ValtelorAPI.PostOnMissionFindFailure("Not connected to the internet");
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/mission/find", API_VERSION);
            RequiresValidIdentifier = false;
            IsPost = true;
        }

        [Optional, FieldData("randomize"), DefaultValue(false)]
        public bool Randomize { get; set; }

        [Optional, FieldData("limit"), DefaultValue(5)]
        public int Limit { get; set; }

        [Optional, FieldData("suffix"), IgnoreOnValues(null, EMPTY_STRING)]
        public string Suffix { get; set; }

        public void AddSuffixTypes(params GameDataSuffix[] suffixes)
        {
            AddParamsToList<GameDataSuffix>(ref SuffixList, suffixes);
        }

        public override void PrepareRequest()
        {
            // Follows the same pattern as ProfileRequest: the suffixes are joined before the base
            // prepares the request.
            Suffix = ListToString(Suffix, ref SuffixList);
            base.PrepareRequest();
        }
    }

    public class UpdateMissionInviteRequest : APIRequest
    {
        /// <summary>
        /// Chains to the two-argument constructor, which chains to the protected one, so the hooks
        /// are attached once and AccountID is assigned after them.
        /// </summary>
        public UpdateMissionInviteRequest(long missionId, long accountId, MissionInviteStatus status) : this(missionId, status)
        {
            AccountID = accountId;
        }

        public UpdateMissionInviteRequest(long missionId, MissionInviteStatus status) : this()
        {
            MissionId = missionId;
            Status = status;
            // wrapped is true, so the MissionResponse is read from the reply's item.
            OnRequestCompletion += (r) => ResponseSorter.Sort<MissionResponse>(r, SignedURL, true, ValtelorAPI.PostOnUpdateMissionInviteSuccess, ValtelorAPI.PostOnUpdateMissionInviteInvalid, ValtelorAPI.PostOnUpdateMissionInviteException);
            OnRequestError += (r) => ValtelorAPI.PostOnUpdateMissionInviteFailure(r.Response);
            OnRequestFailed += (r) => ValtelorAPI.PostOnUpdateMissionInviteFailure("Not connected to the internet");
        }

        /// <summary>
        /// Protected and attaches no hooks. MissionStatusRequest has no constructor of its own, so
        /// it is built through this one and raises none of the invite callbacks.
        /// </summary>
        protected UpdateMissionInviteRequest() : base(RequestType.None) { }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/mission/invite/update", API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }

        [Required, FieldData("missionId"), FieldRequiresValidation(0L)]
        public long MissionId { get; set; }
        [Required, FieldData("status")]
        public MissionInviteStatus Status { get; set; }
        [Optional, FieldData("gameId"), IgnoreOnValues(0L)]
        public long GameId { get; set; }
        [Optional, FieldData("packId"), IgnoreOnValues(0L)]
        public long PackId { get; set; }
        [Optional, FieldData("gameLevelId"), IgnoreOnValues(0L)]
        public long GameLevelId { get; set; }
    }

    public class SearchMissionInviteRequest : APIRequest
    {
        private List<string> StatusList = new List<string>();

        public SearchMissionInviteRequest(long accountId, params MissionInviteStatus[] statuses) : base(RequestType.None)
        {
            // Only a positive id replaces AccountID; 0 or below keeps what the base assigned. The
            // statuses are collected here and joined into Statuses only in PrepareRequest.
            if (accountId > 0) AccountID = accountId;
            AddParamsToList<MissionInviteStatus>(ref StatusList, statuses);
            OnRequestCompletion += (r) => ResponseSorter.Sort<MissionListResponse>(r, SignedURL, false, ValtelorAPI.PostOnSearchMissionInviteSuccess, ValtelorAPI.PostOnSearchMissionInviteInvalid, ValtelorAPI.PostOnSearchMissionInviteException);
            OnRequestError += (r) => ValtelorAPI.PostOnSearchMissionInviteFailure(r.Response);
            OnRequestFailed += (r) => ValtelorAPI.PostOnSearchMissionInviteFailure("Not connected to the internet");
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/mission/invite/search", API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }

        [Optional, FieldData("status"), IgnoreOnValues(null, EMPTY_STRING)]
        public string Statuses { get; set; }

        public override void PrepareRequest()
        {
            Statuses = ListToString(Statuses, ref StatusList);
            base.PrepareRequest();
        }
    }

    public class GetTournamentRequest : APIRequest
    {
        public GetTournamentRequest(long missionId, string includeScores) : base(RequestType.None)
        {
            MissionId = missionId;
            // includeScores is kept as the string given. The reply is read as a wrapped
            // MissionResponse.
            IncludeScores = includeScores;
            OnRequestCompletion += (r) => ResponseSorter.Sort<MissionResponse>(r, SignedURL, true, ValtelorAPI.PostOnGetTournamentSuccess, ValtelorAPI.PostOnGetTournamentInvalid, ValtelorAPI.PostOnGetTournamentException);
            OnRequestError += (r) => ValtelorAPI.PostOnGetTournamentFailure(r.Response);
            OnRequestFailed += (r) => ValtelorAPI.PostOnGetTournamentFailure("Not connected to the internet");
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/tournament/get", API_VERSION);
            RequiresValidIdentifier = false;
            IsPost = true;
        }

        [Required, FieldData("missionId")]
        public long MissionId { get; set; }

        [Optional, FieldData("includeScores")]
        public string IncludeScores { get; set; }
    }
    /// <summary>CreateScoreRequest as the ad and challenge code make it: empty, then filled field by field.</summary>
    public class ScoreSaveRequest : CreateScoreRequest
    {
        /// <summary>
        /// Passes the app key from APIHandler's settings and zero for the six remaining arguments;
        /// callers then fill the values through properties. APIHandler.Instance is read at
        /// construction time.
        /// </summary>
        public ScoreSaveRequest() : base(APIHandler.Instance.AppSettings.AppKey, 0, 0, 0, 0, 0, 0) { }

        /// <summary>
        /// Reads and writes LevelId, so the two names share one value.
        /// </summary>
        public long GameLevelId { get { return LevelId; } set { LevelId = value; } }
    }

    /// <summary>An invite status change whose reply is the refreshed app data (the caller reads it, no invite events).</summary>
    public class MissionStatusRequest : UpdateMissionInviteRequest
    {
        /// <summary>
        /// Inherits the mission/invite/update path and MissionId and Status; only this flag is
        /// added.
        /// </summary>
        [Optional, FieldData("returnAppResponse"), DefaultValue(true)]
        public bool ReturnAppResponse { get; set; }
    }
    #endregion
}
