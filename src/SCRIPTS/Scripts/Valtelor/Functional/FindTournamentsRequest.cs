/*
 * Sends a POST tournament search with a filter string and routes the reply to the FindTournaments
 * callbacks on ValtelorAPI. The constructor stores the app key and filter and subscribes handlers
 * to the completion, error and failure events. On completion the body must be JSON and must parse
 * into the common envelope. A valid envelope leads to the whole body being deserialized into
 * MissionSearchResponse. An invalid envelope is posted as it is.
 */
using System;

using Valtelor.Services.Responses.Games;
using Valtelor.Services.Exceptions;

using Valtelor.Services.Responses;
using Newtonsoft.Json;

namespace Valtelor 
{
    public class FindTournamentsRequest : APIRequest
	{
        public FindTournamentsRequest(string appKey, string filter) : base(RequestType.None)
        {
            OnRequestCompletion += MyOnComplete;
            OnRequestError += MyOnError;
            OnRequestFailed += MyOnFailure;
            AppKey = appKey;
            // The caller's filter replaces the property; the DefaultValue tag on Filter names
            // UPCOMING.
            Filter = filter;
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/tournament/search", APIRequest.API_VERSION);
            // This search does not demand a valid identifier.
            RequiresValidIdentifier = false;
            IsPost = true;
        }

        //Parameter
        [FieldData("filter")]
        [DefaultValue("UPCOMING")]
        [Optional]
        public string Filter { get; set; }


        private void MyOnComplete(APIRequest request)
        {
            string responseBody = request.Response;

            // Non-JSON bodies stop here. HTML pages become ValtelorHTMLException with the endpoint
            // and SignedURL attached, and anything else becomes
            // ValtelorUnknownResponseFormatException.
            if (!IsValidJson(responseBody))
            {
                if (IsHTML(responseBody))
                {
                    ValtelorHTMLException exception = new ValtelorHTMLException(responseBody) { API = request.API, Params = SignedURL };

                    ValtelorAPI.PostOnFindTournamentsException(exception);
                }
                else
                {
                    ValtelorUnknownResponseFormatException exception = new ValtelorUnknownResponseFormatException(responseBody);

                    ValtelorAPI.PostOnFindTournamentsException(exception);
                }

                return;
            }

            ValtelorResponse valtelorResponse = request.GetResponse<ValtelorResponse>();

            // A null envelope is reported as a mismatch against ValtelorResponse.
            if (valtelorResponse == null)
            {
                ValtelorAPI.PostOnFindTournamentsException(new ValtelorJsonFormatMismatchException(responseBody, typeof(ValtelorResponse)));

                return;
            }

            // The valid flag chooses between the success path and PostOnFindTournamentsInvalid,
            // which receives the envelope itself.
            if (valtelorResponse.valid)
            {
                MissionSearchResponse response = null;

                try
                {
                    // Tournament results are read as MissionSearchResponse, taken from the whole
                    // body with no wrapper.
                    response = JsonConvert.DeserializeObject<MissionSearchResponse>(responseBody);
                }
                catch (Exception e)
                {
                    // Both the raw exception and a mismatch naming MissionSearchResponse are
                    // posted. The return skips the success call.
                    ValtelorAPI.PostOnFindTournamentsException(e);
                    ValtelorAPI.PostOnFindTournamentsException(new ValtelorJsonFormatMismatchException(responseBody, typeof(MissionSearchResponse)));

                    return;
                }             

                ValtelorAPI.PostOnFindTournamentsSuccess(response);
            }
            else
            {
                ValtelorAPI.PostOnFindTournamentsInvalid(valtelorResponse);
            }
        }

        private void MyOnError(APIRequest request)
        {
            // The error case forwards the response body text as the failure message.
            ValtelorAPI.PostOnFindTournamentsFailure(request.Response);
        }

        private void MyOnFailure(APIRequest request)
        {
            // A failed connection gets a fixed offline message instead.
            ValtelorAPI.PostOnFindTournamentsFailure("Not connected to the internet");
        }
    }
}
