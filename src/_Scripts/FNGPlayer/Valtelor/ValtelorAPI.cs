/*
 * Wraps the Valtelor web service calls for the game behind one static class. Each call builds a
 * request object, or takes one from the caller, and passes it to
 * APIHandler.Instance.MakeAPIRequest. Results come back through internal PostOn... methods that
 * relay them to public static events, split into success, invalid, failure and exception.
 * Analytics take their own route: a request made while the game scene is loaded, or one whose send
 * fails, is written to disk as XML instead of being sent. The nested TicketAPI class carries its
 * own request types, whose completion handlers parse the reply, raise the ticket events and send
 * an analytic for each outcome.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using P31RestKit;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;
using UnityEngine;

namespace Valtelor
{
    /// <summary>
    /// Static class, so it keeps no per-instance state. Callers subscribe to its static events
    /// before sending a request, since a result raised before subscription has no listener.
    /// </summary>
    public static class ValtelorAPI
    {
        #region unhandled failure events
        private static Action<APIRequest> onAnalyticUnhandledFailure = null;
        private static Action<APIRequest> onAppDataUnhandledFailure = null;
        private static Action<APIRequest> onApnsTokenServiceUnhandledFailure = null;
        private static Action<APIRequest> onAppConfigUnhandledFailure = null;
        private static Action<APIRequest> onLoginServiceUnhandledFailure = null;
        #endregion

        #region analytics
        /// <summary>
        /// Sends a predefined tag with no custom id. long.MinValue is the "no id" value that every
        /// short overload passes down to the full string overload.
        /// </summary>
        public static void SendAnalytic(AnalyticDefinedTags tag)
        {
            SendAnalytic(tag, long.MinValue);
        }

        /// <summary>
        /// The enum tag is sent by its name. For example, a member named Level_Start is sent as the
        /// string "Level_Start".
        /// </summary>
        public static void SendAnalytic(AnalyticDefinedTags tag, long customId)
        {
            SendAnalytic(tag.ToString(), customId);
        }

        /// <summary>
        /// Takes a nullable timestamp rather than a custom id. A call with a plain long argument,
        /// such as SendAnalytic(tag, 5L), binds to the long customId overload because that is an
        /// exact match. So a caller must pass a long? to reach this one.
        /// </summary>
        public static void SendAnalytic(AnalyticDefinedTags tag, long? timestamp)
        {
            SendAnalytic(tag.ToString(), long.MinValue, timestamp);
        }

        /// <summary>
        /// Sends an already built analytic request straight to the handler, with no offline saving
        /// and no game-scene check. The second argument is false here, as it is for AppData, while
        /// most other calls use the one-argument form.
        /// </summary>
        public static void SendAnalytic(AnalyticRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj, false);
        }

        /// <summary>
        /// Tag only: resolves through (tag, long.MinValue) to (tag, long.MinValue, null, null).
        /// </summary>
        public static void SendAnalytic(string tag)
        {
            SendAnalytic(tag, long.MinValue);
        }

        /// <summary>
        /// Attaches an error message and keeps the custom id at long.MinValue and the timestamp at
        /// null.
        /// </summary>
        public static void SendAnalytic(string tag, string error)
        {
            SendAnalytic(tag, long.MinValue, null, error);
        }

        public static void SendAnalytic(string tag, long customId)
        {
            SendAnalytic(tag, customId, null, null);
        }

        public static void SendAnalytic(string tag, long customId, long? timestamp)
        {
            SendAnalytic(tag, customId, timestamp, null);
        }

        /// <summary>
        /// The one place where a custom analytic request is built and its handlers are wired up.
        /// Every string and enum overload ends up here, except the one that takes a prebuilt
        /// AnalyticRequest.
        /// </summary>
        public static void SendAnalytic(string tag, long customId, long? timestamp, string error)
        {
            // A new request per call, so the handlers attached below belong to this request alone
            // and are not shared.
            var r = new CustomeAnalyticRequest();
            r.Tag = tag;
            r.CustomID = customId;
            // ClientTime is overwritten only when a timestamp is supplied. With null it keeps
            // whatever value the request object already has, and that value is later used to name
            // the offline file.
            if (timestamp.HasValue == true)
            {
                r.ClientTime = timestamp.Value;
            }
            r.ErrorMessage = error;
            // Logged only. A bypassed analytic is neither retried nor saved to disk.
            r.OnRequestBypassed += (APIRequest obj) =>
            {
                Debug.Log("Bypassed Analytic: " + ((AnalyticRequest)obj).Tag);
            };
            // InvalidCode and InvalidMessage are read from the request itself, so this log shows
            // what the request reported rather than a server reply.
            r.OnRequestInvalid += (APIRequest obj) =>
            {
                Debug.Log(string.Format("Invalid Data! Code: {0}\n{1}", obj.InvalidCode, obj.InvalidMessage));
            };
            // The server answered. If this request had been replayed from a saved file, that file
            // is deleted first, whatever the reply says, so the same analytic is not sent again on
            // a later replay.
            r.OnRequestCompletion += (APIRequest obj) =>
            {
                if(string.IsNullOrEmpty(obj.OfflineFile) == false)
                    System.IO.File.Delete(obj.OfflineFile);

                // A null result means the body did not parse as a ValtelorResponse. A parsed reply
                // with valid set to false is only logged, together with the server message, and is
                // not saved for retry.
                var response = obj.GetResponse<ValtelorResponse>();
                
                if (response != null)
                {
                    if (response.valid == true)
                    {
                        Debug.Log("Received confirmation for analytic " + ((CustomeAnalyticRequest)obj).Tag.ToString());
                    }
                    else
                    {
                        Debug.Log("Received failure for analytic " + ((CustomeAnalyticRequest)obj).Tag.ToString() + response.message);
                    }
                }
                else
                {
                    Debug.LogError("Format of analytic response could not be detected!");			
                }
            };
            r.OnRequestError += (APIRequest obj) =>
            {
            };
            // Only the Failed outcome saves the analytic to disk for a later send. The Error
            // handler above does nothing, so an analytic whose request errors is dropped.
            r.OnRequestFailed += (APIRequest obj) =>
            {
                SaveAnalyticToDisc((CustomeAnalyticRequest)obj);
            };
            // r is statically a CustomeAnalyticRequest, so C# picks the overload that takes that
            // exact type, with its game-scene check, over the AnalyticRequest overload.
            SendAnalytic(r);
        }

        /// <summary>
        /// Entry point for custom analytics. It decides between sending now and writing to disk at
        /// once.
        /// </summary>
        public static void SendAnalytic(CustomeAnalyticRequest obj)
        {
            // When the loaded level is the configured game scene, no network call is made during
            // play. The analytic goes straight to disk instead.
            if (Application.loadedLevelName == MenuManager.Instance.AppSettings.GameScene)
            {
                // Initialize is called by hand here because this branch never reaches
                // MakeAPIRequest. The request's fields are therefore filled in before it is
                // serialized.
                obj.Initialize();
                SaveAnalyticToDisc(obj);
                return;
            }

            // Outside the game scene the request is sent now. If that send fails, the
            // OnRequestFailed handler from the full overload saves it to disk.
            APIHandler.Instance.MakeAPIRequest(obj, false);
        }
        
        /// <summary>
        /// Serializes a custom analytic to XML and writes it as a file so it can be sent later. It
        /// is used both for sends deferred by the game scene and for sends that failed.
        /// </summary>
        static void SaveAnalyticToDisc(CustomeAnalyticRequest obj)
        {
            // Saves only requests that allow offline saving and do not already come from a file. A
            // replayed request has OfflineFile set, so a second failure does not write a duplicate
            // copy.
            if (obj.SaveOffline == true && string.IsNullOrEmpty(obj.OfflineFile))
            {
                // Makes sure the Analytics folder under the persistent data path exists. The file
                // itself is written to the request's OfflineFolder in the next steps.
                var savingPath = string.Format("{0}/Analytics", MenuManager.Instance.PersistentDataPath);
                if (System.IO.Directory.Exists(savingPath) == false)
                {
                    System.IO.Directory.CreateDirectory(savingPath);
                }

                string xmlSerialized = string.Empty;
                // XmlSerializer works on the runtime object, so every field of the request that
                // XML serialization can handle ends up in the file. If serialization throws, the
                // message, stack trace and inner exception are logged and execution goes on.
                try
                {
                    var _serializer = new System.Xml.Serialization.XmlSerializer(typeof(CustomeAnalyticRequest));
                    using (var stringWriter = new System.IO.StringWriter())
                    {
                        _serializer.Serialize(stringWriter, obj);
                        xmlSerialized = stringWriter.ToString();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                    Debug.LogError(e.StackTrace);
                    Debug.LogError(e.InnerException);
                }

                CustomeAnalyticRequest ana = obj;
                
				// The file name is the client time and the tag joined by an underscore. For
				// example, ClientTime 12345 with tag "Tickets_Redeemed_Success" gives
				// "12345_Tickets_Redeemed_Success". Two analytics with the same time and tag
				// therefore share one name.
				var sas = new StringAsset(ana.ClientTime.ToString() + "_" + ana.Tag);
                sas.fileExtension = "xml";
                sas.SetString(xmlSerialized);
                // The extension is passed again together with the true flag. Those arguments
                // decide how StringAsset writes the file into OfflineFolder.
                sas.SaveToDisc(obj.OfflineFolder, sas.fileExtension, true);

				// This only controls the log line. The file is saved either way.
				if (APIHandler.Instance.LogApiCalls == true)
					Debug.Log(string.Format("{0} analytic sent to batch!", ana.Tag));
            }
        }

        #endregion

        /// <summary>
        /// Sent with the default one-argument MakeAPIRequest form. It has no events in this class,
        /// so callers read the outcome from handlers on the request object they pass in.
        /// </summary>
        public static void FindLevels(FindLevelRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        #region game service
        /// <summary>
        /// Search for game levels that have been assigned to a developer.
        /// </summary>
        /// <param name="appKey">The target application GUID to search. Not passing the appKey will use the application
        /// key, if available, as defined in the App Properties file.</param>
        public static void SearchGameLevels(string appKey)
        {
            // appKey goes unchanged into the request constructor. Results come back through the
            // onSearchGameLevels... events below.
            SearchGameLevelsRequest request = new SearchGameLevelsRequest(appKey);
            SearchGameLevels(request);
        }
        /// <summary>
        /// Search for game levels that have been assigned to a developer.
        /// </summary>
        /// <param name="request">Request parameters to send to the service.</param>
        public static void SearchGameLevels(SearchGameLevelsRequest request)
        {
            APIHandler.Instance.MakeAPIRequest(request);
        }
        /// <summary>
        /// These four internal relays map the four possible outcomes onto the four events. Being
        /// internal, they can be called only from inside this assembly, so outside code can
        /// subscribe to the events but not raise them.
        /// </summary>
        internal static void PostOnSearchGameLevelsSuccess(GameLevelListResponse json)
        {
            onSearchGameLevelsSuccess.SafeFire(json);
        }
        internal static void PostOnSearchGameLevelsInvalid(ValtelorResponse response)
        {
            onSearchGameLevelsInvalid.SafeFire(response);
        }
        internal static void PostOnSearchGameLevelsFailure(string error)
        {
            onSearchGameLevelsFailure.SafeFire(error);
        }
        internal static void PostOnSearchGameLevelsException(Exception e)
        {
            onSearchGameLevelsException.SafeFire(e);
        }
        /// <summary>
        /// Success carries the parsed level list. Invalid carries the base response of a reply that
        /// was understood but rejected. Failure carries a message string. Exception carries the
        /// thrown or constructed exception.
        /// </summary>
        public static event Action<GameLevelListResponse> onSearchGameLevelsSuccess;
        public static event Action<ValtelorResponse> onSearchGameLevelsInvalid;
        public static event Action<string> onSearchGameLevelsFailure;
        public static event Action<Exception> onSearchGameLevelsException;
        #endregion

        /// <summary>
        /// Like the other pass-through calls, it adds no events here. Outcomes reach the caller
        /// only through the request object.
        /// </summary>
        public static void LeaderboardUpdate(LeaderboardRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        #region mission service
        /// <summary>
        /// Find a list of active brand missions by game data suffix or tag
        /// </summary>
        /// <param name="count">Number of missions to find</param>
        /// <param name="suffixes">suffixes of game data for missions to find</param>
        public static void FindMissions(int count, params GameDataSuffix[] suffixes)
        {
            // Builds a non-random query. With count 5 and two suffixes, Limit becomes 5 and both
            // suffix types are added to the request's filter.
            MissionFindRequest request = new MissionFindRequest();
            // Randomize is set to false explicitly, so this overload always asks for a fixed
            // order. Callers who want random results must build a MissionFindRequest themselves.
            request.Randomize = false;
            request.AddSuffixTypes(suffixes);
            request.Limit = count;

            FindMissions(request);
        }

        /// <summary>
        /// Find a list of game missions
        /// </summary>
        /// <param name="request">Request containing query parameters for missions to find</param>
        public static void FindMissions(MissionFindRequest request)
        {
            APIHandler.Instance.MakeAPIRequest(request);
        }
        /// <summary>
        /// Success hands over the whole List&lt;MissionResponse&gt; as received, with no copy and
        /// no filtering here.
        /// </summary>
        internal static void PostOnMissionFindSuccess(List<MissionResponse> json)
        {
            onMissionFindSuccess.SafeFire(json);
        }
        internal static void PostOnMissionFindInvalid(ValtelorResponse response)
        {
            onMissionFindInvalid.SafeFire(response);
        }
        internal static void PostOnMissionFindFailure(string error)
        {
            onMissionFindFailure.SafeFire(error);
        }
        internal static void PostOnMissionFindException(Exception e)
        {
            onMissionFindException.SafeFire(e);
        }
        public static event Action<List<MissionResponse>> onMissionFindSuccess;
        public static event Action<ValtelorResponse> onMissionFindInvalid;
        public static event Action<string> onMissionFindFailure;
        public static event Action<Exception> onMissionFindException;
        /// <summary>
        /// Retrieves mission data from Valtelor
        /// </summary>
        /// <param name="missionId">Id of the mission to retrieve</param>
        public static void GetMission(long missionId)
        {
            // A convenience overload that wraps the id and sends through the request overload
            // below. Results come back through the onGetMission... events.
            GetMissionRequest request = new GetMissionRequest(missionId);
            GetMission(request);
        }
        /// <summary>
        /// Retrieves mission data from Valtelor
        /// </summary>
        /// <param name="request">Request parameters</param>
        public static void GetMission(GetMissionRequest request)
        {
            APIHandler.Instance.MakeAPIRequest(request);
        }
        internal static void PostOnGetMissionSuccess(MissionResponse json)
        {
            onGetMissionSuccess.SafeFire(json);
        }
        internal static void PostOnGetMissionInvalid(ValtelorResponse response)
        {
            onGetMissionInvalid.SafeFire(response);
        }
        internal static void PostOnGetMissionFailure(string error)
        {
            onGetMissionFailure.SafeFire(error);
        }
        internal static void PostOnGetMissionException(Exception e)
        {
            onGetMissionException.SafeFire(e);
        }
        public static event Action<MissionResponse> onGetMissionSuccess;
        public static event Action<ValtelorResponse> onGetMissionInvalid;
        public static event Action<string> onGetMissionFailure;
        public static event Action<Exception> onGetMissionException;
        #endregion

        #region mission invite service
        /// <summary>
        /// Creates a mission invite for the account
        /// </summary>
        /// <param name="missionId">Id of mission invite to create</param>
        public static void CreateMissionInvite(long missionId)
        {
            // The invite is created with only the mission id. Any other settings must go through
            // the request overload.
            CreateMissionInviteRequest request = new CreateMissionInviteRequest(missionId);
            CreateMissionInvite(request);
        }
        /// <summary>
        /// Creates a mission invite for the account
        /// </summary>
        /// <param name="request">Request parameters</param>
        public static void CreateMissionInvite(CreateMissionInviteRequest request)
        {
            APIHandler.Instance.MakeAPIRequest(request);
        }
        internal static void PostOnCreateMissionInviteSuccess(MissionResponse json)
        {
            onCreateMissionInviteSuccess.SafeFire(json);
        }
        internal static void PostOnCreateMissionInviteInvalid(ValtelorResponse response)
        {
            onCreateMissionInviteInvalid.SafeFire(response);
        }
        internal static void PostOnCreateMissionInviteFailure(string error)
        {
            onCreateMissionInviteFailure.SafeFire(error);
        }
        internal static void PostOnCreateMissionInviteException(Exception e)
        {
            onCreateMissionInviteException.SafeFire(e);
        }
        public static event Action<MissionResponse> onCreateMissionInviteSuccess;
        public static event Action<ValtelorResponse> onCreateMissionInviteInvalid;
        public static event Action<string> onCreateMissionInviteFailure;
        public static event Action<Exception> onCreateMissionInviteException;
        /// <summary>
        /// Updates another account's invite on the given mission to the given status.
        /// </summary>
        public static void UpdateMissionInvite(long missionId, long accountId, MissionInviteStatus status)
        {
            UpdateMissionInviteRequest request = new UpdateMissionInviteRequest(missionId, accountId, status);
            UpdateMissionInvite(request);
        }
        /// <summary>
        /// The same as above without an account id. The request constructor decides whose invite is
        /// updated.
        /// </summary>
        public static void UpdateMissionInvite(long missionId, MissionInviteStatus status)
        {
            UpdateMissionInviteRequest request = new UpdateMissionInviteRequest(missionId, status);
            UpdateMissionInvite(request);
        }

        /// <summary>
        /// Invites a player to a subscribed game selected by a brand challenge.  This automatically subscribes 
        /// the player to the designated game and/or utilizes their existing subscription to that game.
        /// </summary>
        /// <param name="missionId">Mission Id to send invitation to</param>
        /// <param name="gameId">game id</param>
        /// <param name="packId">game pack id</param>
        /// <param name="levelId">game level id</param>
        /// <param name="status">invite status</param>
        public static void UpdateMissionInvite(long missionId, long gameId, long packId, long levelId, MissionInviteStatus status)
        {
            // The object initializer runs after the constructor, so GameId, PackId and GameLevelId
            // are set on top of the mission and status values. Zero ids are passed through as they
            // are.
            var inviteParams = new UpdateMissionInviteRequest(missionId, status)
            {
                GameId = gameId,
                PackId = packId,
                GameLevelId = levelId,
            };

            UpdateMissionInvite(inviteParams);
        }
        public static void UpdateMissionInvite(UpdateMissionInviteRequest request)
        {
            APIHandler.Instance.MakeAPIRequest(request);
        }
        internal static void PostOnUpdateMissionInviteSuccess(MissionResponse json)
        {
            onUpdateMissionInviteSuccess.SafeFire(json);
        }
        internal static void PostOnUpdateMissionInviteInvalid(ValtelorResponse response)
        {
            onUpdateMissionInviteInvalid.SafeFire(response);
        }
        internal static void PostOnUpdateMissionInviteFailure(string error)
        {
            onUpdateMissionInviteFailure.SafeFire(error);
        }
        internal static void PostOnUpdateMissionInviteException(Exception e)
        {
            onUpdateMissionInviteException.SafeFire(e);
        }
        public static event Action<MissionResponse> onUpdateMissionInviteSuccess;
        public static event Action<ValtelorResponse> onUpdateMissionInviteInvalid;
        public static event Action<string> onUpdateMissionInviteFailure;
        public static event Action<Exception> onUpdateMissionInviteException;
        /// <summary>
        /// includeScores is forwarded as a string, unchanged, into the request.
        /// </summary>
        public static void GetMissionInvite(long missionId, string includeScores)
        {
            GetMissionInviteRequest request = new GetMissionInviteRequest(missionId, includeScores);
            GetMissionInvite(request);
        }
        public static void GetMissionInvite(GetMissionInviteRequest request)
        {
            APIHandler.Instance.MakeAPIRequest(request);
        }
        internal static void PostOnGetMissionInviteSuccess(MissionResponse json)
        {
            onGetMissionInviteSuccess.SafeFire(json);
        }
        internal static void PostOnGetMissionInviteInvalid(ValtelorResponse response)
        {
            onGetMissionInviteInvalid.SafeFire(response);
        }
        internal static void PostOnGetMissionInviteFailure(string error)
        {
            onGetMissionInviteFailure.SafeFire(error);
        }
        internal static void PostOnGetMissionInviteException(Exception e)
        {
            onGetMissionInviteException.SafeFire(e);
        }
        public static event Action<MissionResponse> onGetMissionInviteSuccess;
        public static event Action<ValtelorResponse> onGetMissionInviteInvalid;
        public static event Action<string> onGetMissionInviteFailure;
        public static event Action<Exception> onGetMissionInviteException;
        /// <summary>
        /// statuses is a params array, so calling with no statuses passes an empty array to the
        /// request, not null.
        /// </summary>
        public static void SearchMissionInvite(long accountId, params MissionInviteStatus[] statuses)
        {
            SearchMissionInviteRequest request = new SearchMissionInviteRequest(accountId, statuses);
            SearchMissionInvite(request);
        }
        public static void SearchMissionInvite(SearchMissionInviteRequest request)
        {
            APIHandler.Instance.MakeAPIRequest(request);
        }
        internal static void PostOnSearchMissionInviteSuccess(MissionListResponse json)
        {
            onSearchMissionInviteSuccess.SafeFire(json);
        }
        internal static void PostOnSearchMissionInviteInvalid(ValtelorResponse response)
        {
            onSearchMissionInviteInvalid.SafeFire(response);
        }
        internal static void PostOnSearchMissionInviteFailure(string error)
        {
            onSearchMissionInviteFailure.SafeFire(error);
        }
        internal static void PostOnSearchMissionInviteException(Exception e)
        {
            onSearchMissionInviteException.SafeFire(e);
        }
        public static event Action<MissionListResponse> onSearchMissionInviteSuccess;
        public static event Action<ValtelorResponse> onSearchMissionInviteInvalid;
        public static event Action<string> onSearchMissionInviteFailure;
        public static event Action<Exception> onSearchMissionInviteException;
        #endregion

        #region image service

        /// <summary>
        /// The image, app data and account calls below only forward the caller's request. They have
        /// no events here, and completion is read from the request object.
        /// </summary>
        public static void PublishMediaImage(PublishMediaImageRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        #endregion

        #region general service

        /// <summary>
        /// Like analytics, app data is sent with false as the second argument, unlike the account
        /// calls that follow.
        /// </summary>
        public static void AppData(AppDataRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj, false);
        }

        #endregion

        #region account service

        /// <summary>
        /// There are separate overloads for the plain and the encoded login request types. Overload
        /// resolution picks one by the static type the caller passes.
        /// </summary>
        public static void Login(LoginRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void Login(LoginRequestEncoded obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void GetUserProfile(ProfileRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void LoginWFacebook(LoginWFacebookRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void Signup(SignupFullNameRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }
        public static void Signup(SignupFullNameRequestEncoded obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void GetFBToken(GetFBTokenRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void GetGroupsList(GetGroupsRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void RegisterApnsToken(RegisterApnsTokenRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void RegisterNotificationToken(RegisterNotificationTokenRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void SearchUsers(SearchUsersRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void ConnectionGet(ConnectionGetRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void RequestFriend(RequestFriendRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void RejectFriend(RejectFriendRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void RemoveFriend(RemoveFriendRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void AcceptFriend(AcceptFriendRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void BlockAccount(BlockAccountRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void ConnectionAdd(ConnectionAddRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

		public static void FlagObject(FlagObjectRequest obj)
		{
			APIHandler.Instance.MakeAPIRequest(obj);
		}

        public static void DeleteFlag(DeleteFlagRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void ProfileEdit(ProfileEditRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void GroupAdd(GroupAddRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void Invite(InviteGameRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        public static void GlobalConfigRequest(GlobalConfigRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        #endregion

        #region score service
        /// <summary>
        /// Wraps five identifiers into a GetScoreRequest. The results arrive through the
        /// onGetScore... events.
        /// </summary>
        public static void GetScore(string appKey, long missionId, long gameId, long packId, long levelId)
        {
            GetScoreRequest request = new GetScoreRequest(appKey, missionId, gameId, packId, levelId);
            GetScore(request);
        }
        public static void GetScore(GetScoreRequest request)
        {
            APIHandler.Instance.MakeAPIRequest(request);
        }
        internal static void PostOnGetScoreSuccess(ScoreResponse json)
        {
            onGetScoreSuccess.SafeFire(json);
        }
        internal static void PostOnGetScoreInvalid(ValtelorResponse response)
        {
            onGetScoreInvalid.SafeFire(response);
        }
        internal static void PostOnGetScoreFailure(string error)
        {
            onGetScoreFailure.SafeFire(error);
        }
        internal static void PostOnGetScoreException(Exception e)
        {
            onGetScoreException.SafeFire(e);
        }
        public static event Action<ScoreResponse> onGetScoreSuccess;
        public static event Action<ValtelorResponse> onGetScoreInvalid;
        public static event Action<string> onGetScoreFailure;
        public static event Action<Exception> onGetScoreException;
        /// <summary>
        /// Builds a score without an account id, so the request's own default account is used.
        /// </summary>
        public static void CreateScore(string appKey, long missionId, long gameId, long packId, long levelId, int points, int timeTaken)
        {
            CreateScoreRequest request = new CreateScoreRequest(appKey, missionId, gameId, packId, levelId, points, timeTaken);
            CreateScore(request);
        }

        /// <summary>
        /// Creates score to send to server.
        /// </summary>
        /// <param name="appKey">App key of the service to create score</param>
        /// <param name="accountId">Account Id of the player (Guest player is used if not provided)</param>        
        /// <param name="missionId">Id of the mission score is for (Used to aggregate scores by game type)</param>
        /// <param name="gameId">Id of the game the score is for (Used to distinguish game scores and levels)</param>
        /// <param name="packId">Id of the game pack the score is for (Used to distinguish game scores and levels)</param>
        /// <param name="levelId">Id of the level score is for (Used to distinguish game scores and levels)</param>
        /// <param name="points">Amount of points to assign to the score</param>
        /// <param name="timeTaken">Amount of time taken to earn score in seconds</param>
        public static void CreateScore(string appKey, long accountId, long missionId, long gameId, long packId, long levelId, int points, int timeTaken)
        {
            // AccountID is set in the initializer after the constructor has run, so it replaces
            // whatever the constructor assigned.
            CreateScoreRequest request = new CreateScoreRequest(appKey, missionId, gameId, packId, levelId, points, timeTaken)
            {
                AccountID = accountId
            };
            CreateScore(request);
        }
        public static void CreateScore(CreateScoreRequest request)
        {
            APIHandler.Instance.MakeAPIRequest(request);
        }
        internal static void PostOnCreateScoreSuccess(ScoreResponse json)
        {
            onCreateScoreSuccess.SafeFire(json);
        }
        internal static void PostOnCreateScoreInvalid(ValtelorResponse response)
        {
            onCreateScoreInvalid.SafeFire(response);
        }
        internal static void PostOnCreateScoreFailure(string error)
        {
            onCreateScoreFailure.SafeFire(error);
        }
        internal static void PostOnCreateScoreException(Exception e)
        {
            onCreateScoreException.SafeFire(e);
        }
        public static event Action<ScoreResponse> onCreateScoreSuccess;
        public static event Action<ValtelorResponse> onCreateScoreInvalid;
        public static event Action<string> onCreateScoreFailure;
        public static event Action<Exception> onCreateScoreException;
        #endregion

        #region app configuration settings service (for brand advertisements)
        /// <summary>
        /// Returns the default/global app configuration settings used for brand advertisements.
        /// The configVersion is used for failsafe purposes to return an existing configuration setting
        /// that is known to load local assets. If specified the failsafe configuration will be used
        /// in the event that something in the custom configuration does not load properly.
        /// </summary>
        /// <param name="configVersion">Version of configuration to provide back as failsafe</param>
        public static void GetDefaultAppConfig(string appKey, string configVersion)
        {
            // Sends the app key and a fallback version string. Results arrive through the
            // onGetDefaultAppConfig... events.
            AppConfigGetByVersion request = new AppConfigGetByVersion(appKey, configVersion);
            GetDefaultAppConfig(request);
        }
        /// <summary>
        /// Returns the default/global app configuration settings used for brand advertisements.
        /// The configVersion is used for failsafe purposes to return an existing configuration setting
        /// that is known to load local assets. If specified the failsafe configuration will be used
        /// in the event that something in the custom configuration does not load properly.
        /// </summary>
        /// <param name="request">Parameters for the service request</param>
        public static void GetDefaultAppConfig(AppConfigGetByVersion request)
        {
            APIHandler.Instance.MakeAPIRequest(request);
        }
        internal static void PostOnGetDefaultAppConfigSuccess(ApplicationConfigurationResponse json)
        {
            onGetDefaultAppConfigSuccess.SafeFire(json);
        }
        internal static void PostOnGetDefaultAppConfigInvalid(ValtelorResponse response)
        {
            onGetDefaultAppConfigInvalid.SafeFire(response);
        }
        internal static void PostOnGetDefaultAppConfigFailure(string error)
        {
            onGetDefaultAppConfigFailure.SafeFire(error);
        }
        internal static void PostOnGetDefaultAppConfigException(Exception e)
        {
            onGetDefaultAppConfigException.SafeFire(e);
        }
        public static event Action<ApplicationConfigurationResponse> onGetDefaultAppConfigSuccess;
        public static event Action<ValtelorResponse> onGetDefaultAppConfigInvalid;
        public static event Action<string> onGetDefaultAppConfigFailure;
        public static event Action<Exception> onGetDefaultAppConfigException;
        /// <summary>
        /// The creative type narrows which brand ads are looked up for the app key.
        /// </summary>
        public static void GetBrandsAppConfig(string appKey, CreativeType type)
        {
            AdsFindRequest request = new AdsFindRequest(appKey, type);
            GetBrandsAppConfig(request);
        }
        public static void GetBrandsAppConfig(AdsFindRequest request)
        {
            APIHandler.Instance.MakeAPIRequest(request);
        }
        /// <summary>
        /// Success here carries an array of MissionResponse, not a list as in FindMissions.
        /// </summary>
        internal static void PostOnGetBrandsAppConfigSuccess(MissionResponse[] json)
        {
            onGetBrandsAppConfigSuccess.SafeFire(json);
        }
        internal static void PostOnGetBrandsAppConfigInvalid(ValtelorResponse response)
        {
            onGetBrandsAppConfigInvalid.SafeFire(response);
        }
        internal static void PostOnGetBrandsAppConfigFailure(string error)
        {
            onGetBrandsAppConfigFailure.SafeFire(error);
        }
        internal static void PostOnGetBrandsAppConfigException(Exception e)
        {
            onGetBrandsAppConfigException.SafeFire(e);
        }
        public static event Action<MissionResponse[]> onGetBrandsAppConfigSuccess;
        public static event Action<ValtelorResponse> onGetBrandsAppConfigInvalid;
        public static event Action<string> onGetBrandsAppConfigFailure;
        public static event Action<Exception> onGetBrandsAppConfigException;
        #endregion

        #region tickets
        /// <summary>
        /// A single pass-through for ticket updates. Redemption goes through the nested TicketAPI
        /// class instead, which has its own events.
        /// </summary>
        public static void UpdateTickets(TicketUpdateRequest obj)
        {
            APIHandler.Instance.MakeAPIRequest(obj);
        }

        /// <summary>
        /// Groups ticket redemption with its own request types and events. Its PostOn methods are
        /// private, and they can still be called from RedeemTicketRequest because nested types may
        /// reach the private members of the types that contain them.
        /// </summary>
        public class TicketAPI
        {
            /// <summary>
            /// Default redemption: purchase type VALTELOR, object type TICKETS, and no object id.
            /// </summary>
            public static void RedeemTickets(string purchaseCode)
            {
                RedeemTickets(purchaseCode, PurchaseType.VALTELOR, TicketObjectType.TICKETS, null);
            }
            /// <summary>
            /// Builds a redeem request. ActionType is always REDEEMED here, even though the base
            /// property's default attribute names PURCHASED.
            /// </summary>
            public static void RedeemTickets(string purchaseCode, PurchaseType purchaseType, TicketObjectType objectType, long? objectId)
            {
                RedeemTicketRequest request = new RedeemTicketRequest();
                request.ActionType = TicketActionType.REDEEMED;
                // With a null objectId, ObjectId keeps its default of 0.
                if (objectId.HasValue)
                {
                    request.ObjectId = objectId.Value;
                }
                request.ObjectType = objectType;
                request.PurchaseCode = purchaseCode;
                // The enum is stored by its name, so PurchaseType.VALTELOR becomes the string
                // "VALTELOR".
                request.PurchaseType = purchaseType.ToString();
                // A profile response is requested because the success path below parses the reply
                // body as a ProfileResponse.
                request.ReturnProfileResponse = true;
                RedeemTickets(request);
            }
            private static void RedeemTickets(RedeemTicketRequest request)
            {
                APIHandler.Instance.MakeAPIRequest(request);
            }
            /// <summary>
            /// Each of these four relays raises its event first and then sends an analytic with a
            /// fixed tag. That analytic goes through the full SendAnalytic overload with no custom
            /// id.
            /// </summary>
            private static void PostOnRedeemTicketsSuccess(ProfileResponse response)
            {
                onRedeemTicketSuccess.SafeFire(response);
                ValtelorAPI.SendAnalytic("Tickets_Redeemed_Success");
            }
            private static void PostOnRedeemTicketsInvalid(ValtelorResponse response)
            {
                onRedeemTicketInvalid.SafeFire(response);
                ValtelorAPI.SendAnalytic("Tickets_Redeemed_Invalid");
            }
            private static void PostOnRedeemTicketsFailure(string response)
            {
                onRedeemTicketFailure.SafeFire(response);
                ValtelorAPI.SendAnalytic("Tickets_Redeemed_Failure");
            }
            private static void PostOnRedeemTicketsException(Exception response)
            {
                onRedeemTicketException.SafeFire(response);
                ValtelorAPI.SendAnalytic("Tickets_Redeemed_Exception");
            }

            public static event Action<ProfileResponse> onRedeemTicketSuccess;
            public static event Action<ValtelorResponse> onRedeemTicketInvalid;
            public static event Action<string> onRedeemTicketFailure;
            public static event Action<Exception> onRedeemTicketException;

            #region requests
            /// <summary>
            /// Base ticket api request that contains all common fields associated with saving tickets
            /// for user to server.
            /// </summary>
            public abstract class TicketRequest : APIRequest
            {
                /// <summary>
                /// Purchase types collected by AddPurchaseTypes. They are folded into the
                /// PurchaseType string when the request is prepared.
                /// </summary>
                private List<string> PurchaseTypeList = new List<string>();

                public TicketRequest() : base(RequestType.None) { }

                /// <summary>
                /// base.Initialize runs first so that the endpoint, POST flag, identifier rule and
                /// app version set here override anything the base class sets.
                /// </summary>
                public override void Initialize()
                {
                    base.Initialize();
                    // The endpoint path comes from API_VERSION. For example, a version of "v1"
                    // gives "/api/v1/ticket/save".
                    API = string.Format("/api/{0}/ticket/save", API_VERSION);
                    RequiresValidIdentifier = false;
                    IsPost = true;
                    // AppVersion is read from MenuManager's settings at initialize time, so
                    // MenuManager.Instance must exist by then.
                    AppVersion = MenuManager.Instance.AppSettings.AppVersion;
                }

                [FieldData("actionType")]
                [DefaultValue(TicketActionType.PURCHASED), Required]
                public TicketActionType ActionType { get; set; }

                [FieldData("ticketObjectType")]
                [Required, DefaultValue(TicketObjectType.TICKETS)]
                public TicketObjectType ObjectType { get; set; }

                [FieldData("objectId")]
                [Required, IgnoreOnValues(0L), DefaultValue(0L)]
                public long ObjectId { get; set; }

                [FieldData("purchaseCode")]
                [Optional, IgnoreOnValues(null, ""), DefaultValue(null)]
                public string PurchaseCode { get; set; }

                [FieldData("receiptToken")]
                [Optional, IgnoreOnValues(null, ""), DefaultValue(null)]
                public string ReceiptToken { get; set; }

                [FieldData("receiptData")]
                [Optional, IgnoreOnValues(null, ""), DefaultValue(null)]
                public string ReceiptData { get; set; }

                [FieldData("purchaseProvider")]
                [Optional, IgnoreOnValues(null, ""), DefaultValue(null)]
                public string PurchaseProvider { get; set; }

                [FieldData("purchaseType")]
                [Optional, DefaultValue("VALTELOR")]
                public string PurchaseType { get; set; }

                [FieldData("returnProfileResponse")]
                [Optional, DefaultValue(true)]
                public bool ReturnProfileResponse { get; set; }

                [FieldData("includeProfileResponse")]
                [Optional, DefaultValue(false)]
                public bool IncludeProfileResponse { get; set; }

                [FieldData("appVersion")]
                [Optional, IgnoreOnValues(null, ""), DefaultValue(null)]
                public string AppVersion { get; set; }

                /// <summary>
                /// Adds types to the private list. Nothing is sent until PrepareRequest folds them
                /// into PurchaseType.
                /// </summary>
                public void AddPurchaseTypes(params PurchaseType[] types)
                {
                    this.AddParamsToList<PurchaseType>(ref PurchaseTypeList, types);
                }

                public override void PrepareRequest()
                {
                    // The current PurchaseType and the collected list are combined before
                    // base.PrepareRequest runs, so the base step works with the final value.
                    PurchaseType = ListToString(PurchaseType, ref PurchaseTypeList);
                    base.PrepareRequest();
                }
            }
            /// <summary>
            /// This type subscribes its own handlers in its constructor. Callers of RedeemTickets
            /// therefore learn the result only through the TicketAPI events.
            /// </summary>
            protected class RedeemTicketRequest : TicketRequest
            {
                public RedeemTicketRequest()
                {
                    OnRequestCompletion += this.MyOnComplete;
                    OnRequestError += this.MyOnError;
                    OnRequestFailed += this.MyOnFailure;
                }

                /// <summary>
                /// Sorts a completed reply into one outcome. A non-JSON body, or one that does not
                /// fit ValtelorResponse, becomes an exception. valid true becomes success with a
                /// ProfileResponse, and valid false becomes invalid.
                /// </summary>
                void MyOnComplete(APIRequest request)
                {
                    string response = request.Response;
                    // The body is checked before any parsing, so an HTML error page or other text
                    // is reported as an exception instead of reaching GetResponse.
                    if (IsValidJson(response) == false)
                    {
                        if(IsHTML(response))
                        {
                            // The HTML exception carries the API path and SignedURL, so
                            // subscribers can see which call produced the page.
                            ValtelorAPI.TicketAPI.PostOnRedeemTicketsException(new ValtelorHTMLException(response) { API = request.API, Params = SignedURL });
                        }
                        else
                        {
                            var unknownResponse = new ValtelorUnknownResponseFormatException(response);
                            ValtelorAPI.TicketAPI.PostOnRedeemTicketsException(unknownResponse);
                        }
                        // Return here so a non-JSON body never reaches the parsing steps below.
                        return;
                    }

                    var basicResponse = request.GetResponse<ValtelorResponse>();
                    // A null result means the JSON did not fit ValtelorResponse. It is reported as
                    // a format mismatch naming that type.
                    if (basicResponse == null)
                    {
                        ValtelorAPI.TicketAPI.PostOnRedeemTicketsException(new ValtelorJsonFormatMismatchException(response, typeof(ValtelorResponse)));
                        return;
                    }

                    // The basic response is used only to read valid. On success the same body is
                    // parsed a second time into the fuller ProfileResponse.
                    if (basicResponse.valid == true)
                    {
                        ProfileResponse profileResponse = null;
                        try
                        {
                            profileResponse = JsonConvert.DeserializeObject<ProfileResponse>(response);
                        }
                        catch (Exception e)
                        {
                            // Both the original exception and a mismatch exception are posted.
                            // Subscribers to onRedeemTicketException see two calls, and two
                            // exception analytics are sent.
                            ValtelorAPI.TicketAPI.PostOnRedeemTicketsException(e);
                            ValtelorAPI.TicketAPI.PostOnRedeemTicketsException(new ValtelorJsonFormatMismatchException(response, typeof(ProfileResponse)));
                            return;
                        }
                        ValtelorAPI.TicketAPI.PostOnRedeemTicketsSuccess(profileResponse);
                    }
                    else
                    {
                        ValtelorAPI.TicketAPI.PostOnRedeemTicketsInvalid(basicResponse);
                    }
                }
                /// <summary>
                /// On the Error outcome, the raw response text is passed as the failure message.
                /// </summary>
                void MyOnError(APIRequest request)
                {
                    ValtelorAPI.TicketAPI.PostOnRedeemTicketsFailure(request.Response);
                }
                /// <summary>
                /// On the Failed outcome, the message is always the fixed "Not connected to the
                /// internet" text, whatever the cause was.
                /// </summary>
                void MyOnFailure(APIRequest request)
                {
                    ValtelorAPI.TicketAPI.PostOnRedeemTicketsFailure("Not connected to the internet");
                }

            }
            #endregion
        }
        #endregion

        #region tournament service
        /// <summary>
        /// The filter string goes unchanged into the request. Results arrive through the
        /// onFindTournaments... events as a MissionSearchResponse.
        /// </summary>
        public static void FindTournaments(string appKey, string filter)
        {
            FindTournamentsRequest request = new FindTournamentsRequest(appKey, filter);
            FindTournaments(request);
        }
        public static void FindTournaments(FindTournamentsRequest request)
        {
            APIHandler.Instance.MakeAPIRequest(request);
        }
        internal static void PostOnFindTournamentsSuccess(MissionSearchResponse json)
        {
            onFindTournamentsSuccess.SafeFire(json);
        }
        internal static void PostOnFindTournamentsInvalid(ValtelorResponse response)
        {
            onFindTournamentsInvalid.SafeFire(response);
        }
        internal static void PostOnFindTournamentsFailure(string error)
        {
            onFindTournamentsFailure.SafeFire(error);
        }
        internal static void PostOnFindTournamentsException(Exception e)
        {
            onFindTournamentsException.SafeFire(e);
        }
        public static event Action<MissionSearchResponse> onFindTournamentsSuccess;
        public static event Action<ValtelorResponse> onFindTournamentsInvalid;
        public static event Action<string> onFindTournamentsFailure;
        public static event Action<Exception> onFindTournamentsException;

        /// <summary>
        /// Retrieves tournament data from Valtelor
        /// </summary>
        public static void GetTournament(long missionId)
        {
            // With no includeScores argument, string.Empty is passed on to the two-argument
            // overload.
            GetTournament(missionId, string.Empty);
        }
        public static void GetTournament(long missionId, string includeScores)
        {
            GetTournamentRequest request = new GetTournamentRequest(missionId, includeScores);
            GetTournament(request);
        }
        public static void GetTournament(GetTournamentRequest request)
        {
            APIHandler.Instance.MakeAPIRequest(request);
        }
        internal static void PostOnGetTournamentSuccess(MissionResponse json)
        {
            onGetTournamentSuccess.SafeFire(json);
        }
        internal static void PostOnGetTournamentInvalid(ValtelorResponse response)
        {
            onGetTournamentInvalid.SafeFire(response);
        }
        internal static void PostOnGetTournamentFailure(string error)
        {
            onGetTournamentFailure.SafeFire(error);
        }
        internal static void PostOnGetTournamentException(Exception e)
        {
            onGetTournamentException.SafeFire(e);
        }
        public static event Action<MissionResponse> onGetTournamentSuccess;
        public static event Action<ValtelorResponse> onGetTournamentInvalid;
        public static event Action<string> onGetTournamentFailure;
        public static event Action<Exception> onGetTournamentException;

        /// <summary>
        /// Searches rounds by app key only. Results arrive through the onFindRounds... events.
        /// </summary>
        public static void FindRounds(string appKey)
        {
            FindRoundsRequest request = new FindRoundsRequest(appKey);
            FindRounds(request);
        }
        public static void FindRounds(FindRoundsRequest request)
        {
            APIHandler.Instance.MakeAPIRequest(request);
        }
        internal static void PostOnFindRoundsSuccess(RoundSearchResponse json)
        {
            onFindRoundsSuccess.SafeFire(json);
        }
        internal static void PostOnFindRoundsInvalid(ValtelorResponse response)
        {
            onFindRoundsInvalid.SafeFire(response);
        }
        internal static void PostOnFindRoundsFailure(string error)
        {
            onFindRoundsFailure.SafeFire(error);
        }
        internal static void PostOnFindRoundsException(Exception e)
        {
            onFindRoundsException.SafeFire(e);
        }
        public static event Action<RoundSearchResponse> onFindRoundsSuccess;
        public static event Action<ValtelorResponse> onFindRoundsInvalid;
        public static event Action<string> onFindRoundsFailure;
        public static event Action<Exception> onFindRoundsException;

        /// <summary>
        /// Copies the tournament, game, round and match ids from settings. settings must not be
        /// null, since each id is read from it.
        /// </summary>
        public static void GetSubstitutePlayer(BaseTournamentSettings settings)
        {
            GetSubstitutePlayerRequest request = new GetSubstitutePlayerRequest
            {
                TournamentId = settings.TournamentId,
                GameId = settings.GameId,
                RoundId = settings.RoundId,
                MatchId = settings.MatchId
            };
            GetSubstitutePlayer(request);
        }
        public static void GetSubstitutePlayer(GetSubstitutePlayerRequest request)
        {
            APIHandler.Instance.MakeAPIRequest(request);
        }
        /// <summary>
        /// Success delivers the player wrapped in WrappedValtelorResponse, so subscribers unwrap it
        /// themselves.
        /// </summary>
        internal static void PostOnGetSubstitutePlayerSuccess(WrappedValtelorResponse<AccountShortResponse> json)
        {
            onGetSubstitutePlayerSuccess.SafeFire(json);
        }
        internal static void PostOnGetSubstitutePlayerInvalid(ValtelorResponse response)
        {
            onGetSubstitutePlayerInvalid.SafeFire(response);
        }
        internal static void PostOnGetSubstitutePlayerFailure(string error)
        {
            onGetSubstitutePlayerFailure.SafeFire(error);
        }
        internal static void PostOnGetSubstitutePlayerException(Exception e)
        {
            onGetSubstitutePlayerException.SafeFire(e);
        }
        public static event Action<WrappedValtelorResponse<AccountShortResponse>> onGetSubstitutePlayerSuccess;
        public static event Action<ValtelorResponse> onGetSubstitutePlayerInvalid;
        public static event Action<string> onGetSubstitutePlayerFailure;
        public static event Action<Exception> onGetSubstitutePlayerException;

        /// <summary>
        /// Uses the same four ids as GetSubstitutePlayer. scores is a params array, so a call with
        /// no scores passes an empty array to SetScores.
        /// </summary>
        public static void SendTournamentScore(BaseTournamentSettings settings, params ScoreResponse[] scores)
        {
            TournamentScoreRequest request = new TournamentScoreRequest();
            request.TournamentId = settings.TournamentId;
            request.GameId = settings.GameId;
            request.RoundId = settings.RoundId;
            request.MatchId = settings.MatchId;
            request.SetScores(scores);

            SendTournamentScore(request);
        }
        public static void SendTournamentScore(TournamentScoreRequest request)
        {
            APIHandler.Instance.MakeAPIRequest(request);
        }
        /// <summary>
        /// Success here carries only the base ValtelorResponse, the same type that the invalid
        /// event uses.
        /// </summary>
        internal static void PostOnSendTournamentScoreSuccess(ValtelorResponse json)
        {
            onSendTournamentScoreSuccess.SafeFire(json);
        }
        internal static void PostOnSendTournamentScoreInvalid(ValtelorResponse response)
        {
            onSendTournamentScoreInvalid.SafeFire(response);
        }
        internal static void PostOnSendTournamentScoreFailure(string error)
        {
            onSendTournamentScoreFailure.SafeFire(error);
        }
        internal static void PostOnSendTournamentScoreException(Exception e)
        {
            onSendTournamentScoreException.SafeFire(e);
        }
        public static event Action<ValtelorResponse> onSendTournamentScoreSuccess;
        public static event Action<ValtelorResponse> onSendTournamentScoreInvalid;
        public static event Action<string> onSendTournamentScoreFailure;
        public static event Action<Exception> onSendTournamentScoreException;
        #endregion
    }
}
