/*
 * Sends a POST mission-invite lookup for one mission id and reports the result through the
 * GetMissionInvite callbacks on ValtelorAPI. The constructor wires the completion, error and
 * failure handlers and stores the id and the includeScores text. Completion requires a JSON body
 * that reads into the common envelope. A valid envelope is then deserialized as a wrapper around
 * MissionResponse, and only its item is posted as success.
 */
using System;

using Valtelor.Services.Responses.Games;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses;
using Newtonsoft.Json;

namespace Valtelor
{
    public class GetMissionInviteRequest : APIRequest
    {
        public GetMissionInviteRequest(long missionId, string includeScores)
            : base(RequestType.None)
        {
            OnRequestCompletion += MyOnComplete;
            OnRequestError += MyOnError;
            OnRequestFailed += MyOnFailure;
            MissionId = missionId;
            // IncludeScores is a string, passed on as given; it is optional and has no
            // DefaultValue tag.
            IncludeScores = includeScores;
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/mission/invite/get", APIRequest.API_VERSION);
            // The lookup does not demand a valid identifier.
            RequiresValidIdentifier = false;
            IsPost = true;
        }

        //Parameter
        [FieldData("missionId")]
        [Required]
        public long MissionId { get; set; }

        [Optional]
        [FieldData("includeScores")]
        public string IncludeScores { get; set; }


        private void MyOnComplete(APIRequest request)
        {
            string responseBody = request.Response;

            // Non-JSON bodies are reported as an HTML exception with the endpoint and signed URL,
            // or as an unknown-format exception, and the handler ends.
            if (!IsValidJson(responseBody))
            {
                if (IsHTML(responseBody))
                {
                    ValtelorHTMLException exception = new ValtelorHTMLException(responseBody) { API = request.API, Params = SignedURL };

                    ValtelorAPI.PostOnGetMissionInviteException(exception);
                }
                else
                {
                    ValtelorUnknownResponseFormatException exception = new ValtelorUnknownResponseFormatException(responseBody);

                    ValtelorAPI.PostOnGetMissionInviteException(exception);
                }

                return;
            }

            ValtelorResponse valtelorResponse = request.GetResponse<ValtelorResponse>();

            if (valtelorResponse == null)
            {
                // A null envelope is reported as a mismatch against ValtelorResponse.
                ValtelorAPI.PostOnGetMissionInviteException(new ValtelorJsonFormatMismatchException(responseBody, typeof(ValtelorResponse)));

                return;
            }

            if (valtelorResponse.valid)
            {
                MissionResponse response = null;

                try
                {
                    // The body is read as WrappedValtelorResponse<MissionResponse>, and only its
                    // item is kept.
                    WrappedValtelorResponse<MissionResponse> missionResponse = JsonConvert.DeserializeObject<WrappedValtelorResponse<MissionResponse>>(responseBody);

                    // If DeserializeObject returns null, this dereference throws and the catch
                    // below handles it. An absent item leaves response null, and it is still
                    // posted as success.
                    response = missionResponse.item;
                }
                catch (Exception e)
                {
                    // Posts the raw exception, then a mismatch naming MissionResponse, and returns
                    // before the success call.
                    ValtelorAPI.PostOnGetMissionInviteException(e);
                    ValtelorAPI.PostOnGetMissionInviteException(new ValtelorJsonFormatMismatchException(responseBody, typeof(MissionResponse)));

                    return;
                }

                ValtelorAPI.PostOnGetMissionInviteSuccess(response);
            }
            else
            {
                // A false valid flag posts the envelope to the invalid callback.
                ValtelorAPI.PostOnGetMissionInviteInvalid(valtelorResponse);
            }
        }

        private void MyOnError(APIRequest request)
        {
            // The error case forwards the response body text.
            ValtelorAPI.PostOnGetMissionInviteFailure(request.Response);
        }

        private void MyOnFailure(APIRequest request)
        {
            // A failed connection gets a fixed offline message.
            ValtelorAPI.PostOnGetMissionInviteFailure("Not connected to the internet");
        }
    }
}
