/*
 * Sends a POST asking the tournament substitute endpoint for a replacement player in one
 * tournament, round and match. The constructor only subscribes the completion, error and failure
 * handlers, so the caller sets the ids. A valid reply is deserialized as a wrapper around
 * AccountShortResponse, and the wrapper itself is posted as success.
 */
using System;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Core;
using Newtonsoft.Json;

namespace Valtelor
{
    public class GetSubstitutePlayerRequest : APIRequest
    {
        public GetSubstitutePlayerRequest()
            : base(RequestType.None)
        {
            OnRequestCompletion += MyOnComplete;
            OnRequestError += MyOnError;
            OnRequestFailed += MyOnFailure;
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/tournament/substitute", APIRequest.API_VERSION);
            RequiresValidIdentifier = false;
            IsPost = true;
        }

        //Parameter
        [FieldData("missionId")]
        [Required]
        public long TournamentId { get; set; }

        [Required]
        [FieldData("packId")]
        public long RoundId { get; set; }

        [Required]
        [FieldData("gameLevelId")]
        public long MatchId { get; set; }

        /// <summary>
        /// GameId is optional and tagged to be ignored on 0L.
        /// </summary>
        [FieldData("gameId")]
        [IgnoreOnValues(0L)]
        [Optional]
        public long GameId { get; set; }

        private void MyOnComplete(APIRequest request)
        {
            string responseBody = request.Response;

            // A non-JSON body is classified as HTML or unknown format and ends the handler.
            if (!IsValidJson(responseBody))
            {
                if (IsHTML(responseBody))
                {
                    ValtelorHTMLException exception = new ValtelorHTMLException(responseBody) { API = request.API, Params = SignedURL };

                    ValtelorAPI.PostOnGetSubstitutePlayerException(exception);
                }
                else
                {
                    ValtelorUnknownResponseFormatException exception = new ValtelorUnknownResponseFormatException(responseBody);

                    ValtelorAPI.PostOnGetSubstitutePlayerException(exception);
                }

                return;
            }

            ValtelorResponse valtelorResponse = request.GetResponse<ValtelorResponse>();

            if (valtelorResponse == null)
            {
                // A null envelope is reported as a mismatch against ValtelorResponse.
                ValtelorAPI.PostOnGetSubstitutePlayerException(new ValtelorJsonFormatMismatchException(responseBody, typeof(ValtelorResponse)));

                return;
            }

            if (valtelorResponse.valid)
            {
                WrappedValtelorResponse<Services.Responses.Common.AccountShortResponse> response = null;

                try
                {
                    // Unlike the mission and score requests, the whole wrapper is kept, not its
                    // item.
                    response = JsonConvert.DeserializeObject<WrappedValtelorResponse<Valtelor.Services.Responses.Common.AccountShortResponse>>(responseBody);
                }
                catch (Exception e)
                {
                    // A parse failure posts the raw exception and a mismatch naming the wrapper
                    // type, then returns.
                    ValtelorAPI.PostOnGetSubstitutePlayerException(e);
                    ValtelorAPI.PostOnGetSubstitutePlayerException(new ValtelorJsonFormatMismatchException(responseBody, typeof(WrappedValtelorResponse<Services.Responses.Common.AccountShortResponse>)));

                    return;
                }

                // The wrapper goes to the success callback as it is; a null result from
                // DeserializeObject would pass through here without being caught.
                ValtelorAPI.PostOnGetSubstitutePlayerSuccess(response);
            }
            else
            {
                // An invalid envelope goes to the invalid callback unchanged.
                ValtelorAPI.PostOnGetSubstitutePlayerInvalid(valtelorResponse);
            }
        }

        private void MyOnError(APIRequest request)
        {
            // The error case forwards the response body.
            ValtelorAPI.PostOnGetSubstitutePlayerFailure(request.Response);
        }

        private void MyOnFailure(APIRequest request)
        {
            // A failed connection gets a fixed offline message.
            ValtelorAPI.PostOnGetSubstitutePlayerFailure("Not connected to the internet");
        }
    }
}
