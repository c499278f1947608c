/*
 * Sends a POST score lookup scoped by mission, game, pack and level ids, and reports the result
 * through the GetScore callbacks on ValtelorAPI. The constructor stores the app key and the four
 * ids and subscribes the three result handlers. On completion the body is checked for JSON, then
 * read as the common envelope. A valid envelope leads to the body being deserialized as a wrapper
 * whose ScoreResponse item is posted as success.
 */
using System;

using Valtelor.Services.Responses.Games;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses;
using Newtonsoft.Json;

namespace Valtelor
{
    public class GetScoreRequest : APIRequest
    {
        /// <summary>
        /// All four ids are taken in one call, with no overload; pass 0 for an id that does not
        /// apply.
        /// </summary>
        public GetScoreRequest(string appKey, long missionId, long gameId, long packId, long levelId)
            : base(RequestType.None)
        {
            OnRequestCompletion += MyOnComplete;
            OnRequestError += MyOnError;
            OnRequestFailed += MyOnFailure;
            AppKey = appKey;
            MissionId = missionId;
            GameId = gameId;
            PackId = packId;
            LevelId = levelId;
           
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/score/get", APIRequest.API_VERSION);
            // The score lookup does not demand a valid identifier.
            RequiresValidIdentifier = false;
            IsPost = true;
        }

        //Parameter
        [Optional]
        [FieldData("missionId")]
        [FieldRequiresValidation(0)]
        public long MissionId { get; set; }

        [FieldRequiresValidation(0)]
        [Optional]
        [FieldData("gameId")]
        public long GameId { get; set; }

        [Optional]
        [FieldRequiresValidation(0)]
        [FieldData("packId")]
        public long PackId { get; set; }

        [FieldData("levelId")]
        [Optional]
        [FieldRequiresValidation(0)]
        public long LevelId { get; set; }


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

                    ValtelorAPI.PostOnGetScoreException(exception);
                }
                else
                {
                    ValtelorUnknownResponseFormatException exception = new ValtelorUnknownResponseFormatException(responseBody);

                    ValtelorAPI.PostOnGetScoreException(exception);
                }

                return;
            }

            ValtelorResponse valtelorResponse = request.GetResponse<ValtelorResponse>();

            if (valtelorResponse == null)
            {
                // A null envelope is reported as a mismatch against ValtelorResponse.
                ValtelorAPI.PostOnGetScoreException(new ValtelorJsonFormatMismatchException(responseBody, typeof(ValtelorResponse)));

                return;
            }

            if (valtelorResponse.valid)
            {
                ScoreResponse response = null;

                try
                {
                    // The score arrives in the item field of
                    // WrappedValtelorResponse<ScoreResponse>.
                    WrappedValtelorResponse<ScoreResponse> scoreResponse = JsonConvert.DeserializeObject<WrappedValtelorResponse<ScoreResponse>>(responseBody);

                    // A null wrapper throws here and is caught below; a missing item passes null
                    // on to the success callback.
                    response = scoreResponse.item;
                }
                catch (Exception e)
                {
                    // Posts the raw exception, then a mismatch naming ScoreResponse, and returns
                    // so success is not posted.
                    ValtelorAPI.PostOnGetScoreException(e);
                    ValtelorAPI.PostOnGetScoreException(new ValtelorJsonFormatMismatchException(responseBody, typeof(ScoreResponse)));

                    return;
                }

                ValtelorAPI.PostOnGetScoreSuccess(response);
            }
            else
            {
                // A false valid flag sends the envelope to the invalid callback.
                ValtelorAPI.PostOnGetScoreInvalid(valtelorResponse);
            }
        }

        private void MyOnError(APIRequest request)
        {
            // The error case forwards the response body text.
            ValtelorAPI.PostOnGetScoreFailure(request.Response);
        }

        private void MyOnFailure(APIRequest request)
        {
            // A failed connection gets a fixed offline message.
            ValtelorAPI.PostOnGetScoreFailure("Not connected to the internet");
        }
    }
}
