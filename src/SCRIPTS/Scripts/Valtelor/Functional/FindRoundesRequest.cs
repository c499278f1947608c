/*
 * Sends a POST tournament round search and reports the outcome through the FindRounds callbacks on
 * ValtelorAPI. The constructor subscribes three handlers to the base request events. The
 * completion handler checks that the body is JSON and reads the common envelope. If the envelope
 * is valid, it deserializes the whole body as a RoundSearchResponse. Transport errors and failed
 * connections both go to the failure callback.
 */
using System;

using Valtelor.Services.Responses.Games;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses;
using Newtonsoft.Json;

namespace Valtelor 
{
    public class FindRoundsRequest : APIRequest
	{
        

		/// <summary>
		/// Stores the app key; this class declares no search fields of its own.
		/// </summary>
		public FindRoundsRequest(string appKey) : base(RequestType.None)
		{
			OnRequestCompletion += MyOnComplete;
			OnRequestError += MyOnError;
			OnRequestFailed += MyOnFailure;
            AppKey = appKey;
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/tournament/round/search", APIRequest.API_VERSION);
            // This search does not demand a valid identifier.
            RequiresValidIdentifier = false;
            IsPost = true;
        }

 
		
		private void MyOnComplete(APIRequest request)
		{
			string responseBody = request.Response;
			
			// A non-JSON body is split into an HTML case, which records the endpoint and signed
			// URL, and an unknown-format case. Either case ends the handler.
			if (!IsValidJson(responseBody))
			{
				if (IsHTML(responseBody))
				{
					ValtelorHTMLException exception = new ValtelorHTMLException(responseBody) { API = request.API, Params = SignedURL };
					
					ValtelorAPI.PostOnFindRoundsException(exception);
				}
				else
				{
					ValtelorUnknownResponseFormatException exception = new ValtelorUnknownResponseFormatException(responseBody);
					
					ValtelorAPI.PostOnFindRoundsException(exception);
				}
				
				return;
			}
			
			ValtelorResponse valtelorResponse = request.GetResponse<ValtelorResponse>();
			
			// A null envelope means the JSON did not match ValtelorResponse.
			if (valtelorResponse == null)
			{
				ValtelorAPI.PostOnFindRoundsException(new ValtelorJsonFormatMismatchException(responseBody, typeof(ValtelorResponse)));
				
				return;
			}
			
			if (valtelorResponse.valid)
			{
				RoundSearchResponse response = null;
				
				try
				{
					// The whole body is read as RoundSearchResponse, not through a wrapper with an
					// item field.
					response = JsonConvert.DeserializeObject<RoundSearchResponse>(responseBody);
				}
				catch (Exception e)
				{
					// A parse failure posts the raw exception and then a format-mismatch
					// exception. The handler then returns, so no success is posted.
					ValtelorAPI.PostOnFindRoundsException(e);
					ValtelorAPI.PostOnFindRoundsException(new ValtelorJsonFormatMismatchException(responseBody, typeof(RoundSearchResponse)));
					
					return;
				}

				ValtelorAPI.PostOnFindRoundsSuccess(response);
			}
			else
			{
				ValtelorAPI.PostOnFindRoundsInvalid(valtelorResponse);
			}
		}
		
		private void MyOnError(APIRequest request)
		{
			ValtelorAPI.PostOnFindRoundsFailure(request.Response);
		}
		
		private void MyOnFailure(APIRequest request)
		{
			// The failure event reports a fixed offline message instead of the response body.
			ValtelorAPI.PostOnFindRoundsFailure("Not connected to the internet");
		}
	}
}
