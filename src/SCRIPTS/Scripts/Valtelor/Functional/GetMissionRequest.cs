/*
 * Sends a POST mission lookup for one required mission id and routes the outcome to the GetMission
 * callbacks on ValtelorAPI. The handlers are subscribed in the constructor. The completion handler
 * follows the same order as the other requests here: a JSON check, then the common envelope, then
 * the valid flag. A valid reply is unwrapped from WrappedValtelorResponse to its MissionResponse
 * item.
 */
using System;

using Valtelor.Services.Responses.Games;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses;
using Newtonsoft.Json;

namespace Valtelor
{
    public class GetMissionRequest : APIRequest
    {
        public GetMissionRequest(long missionId)
            : base(RequestType.None)
        {
            OnRequestCompletion += MyOnComplete;
            OnRequestError += MyOnError;
            OnRequestFailed += MyOnFailure;
            // The id is set in the constructor; MissionId is the only field this request declares.
            MissionId = missionId;
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/mission/get", APIRequest.API_VERSION);
            // The lookup does not demand a valid identifier.
            RequiresValidIdentifier = false;
            IsPost = true;
        }

        //Parameter
        [Required]
        [FieldData("missionId")]
        public long MissionId { get; set; }


        private void MyOnComplete(APIRequest request)
        {
            string responseBody = request.Response;

            // A non-JSON body is classified as HTML or unknown format and ends the handler.
            if (!IsValidJson(responseBody))
            {
                if (IsHTML(responseBody))
                {
                    ValtelorHTMLException exception = new ValtelorHTMLException(responseBody) { API = request.API, Params = SignedURL };

                    ValtelorAPI.PostOnGetMissionException(exception);
                }
                else
                {
                    ValtelorUnknownResponseFormatException exception = new ValtelorUnknownResponseFormatException(responseBody);

                    ValtelorAPI.PostOnGetMissionException(exception);
                }

                return;
            }

            ValtelorResponse valtelorResponse = request.GetResponse<ValtelorResponse>();

            if (valtelorResponse == null)
            {
                // The envelope failed to parse, so a mismatch against ValtelorResponse is posted.
                ValtelorAPI.PostOnGetMissionException(new ValtelorJsonFormatMismatchException(responseBody, typeof(ValtelorResponse)));

                return;
            }

            if (valtelorResponse.valid)
            {
                MissionResponse response = null;

                try
                {
                    // The typed result sits in the item field of a wrapper object.
                    WrappedValtelorResponse<MissionResponse> missionResponse = JsonConvert.DeserializeObject<WrappedValtelorResponse<MissionResponse>>(responseBody);

                    // A null wrapper throws here and is caught below; a missing item yields a null
                    // response, which is posted as success.
                    response = missionResponse.item;
                }
                catch (Exception e)
                {
                    // A parse failure posts two exceptions and returns.
                    ValtelorAPI.PostOnGetMissionException(e);
                    ValtelorAPI.PostOnGetMissionException(new ValtelorJsonFormatMismatchException(responseBody, typeof(MissionResponse)));

                    return;
                }

                ValtelorAPI.PostOnGetMissionSuccess(response);
            }
            else
            {
                // An invalid envelope goes to the invalid callback unchanged.
                ValtelorAPI.PostOnGetMissionInvalid(valtelorResponse);
            }
        }

        private void MyOnError(APIRequest request)
        {
            // The error case forwards the response body.
            ValtelorAPI.PostOnGetMissionFailure(request.Response);
        }

        private void MyOnFailure(APIRequest request)
        {
            // A failed connection gets a fixed offline message.
            ValtelorAPI.PostOnGetMissionFailure("Not connected to the internet");
        }
    }
}
