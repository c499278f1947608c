// --------------------
// CreateMissionInviteRequest.cs
//	-- CreateMissionInviteRequest object
//	
// Description:
//  CreateMissionInviteRequest is a request configuration object
//	used to create a mission invite
// Access:
//	Anyone
// --------------------

using System;

using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses.Games;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses;

using P31.Utility;

using Newtonsoft.Json;

namespace Valtelor
{
	/// <summary>
	/// Posts a mission id to the mission invite endpoint without needing a valid identifier. Every
	/// outcome is reported through ValtelorAPI's PostOnCreateMissionInvite methods: success,
	/// invalid, failure or exception.
	/// </summary>
	public class CreateMissionInviteRequest : APIRequest
	{
		/// <summary>
		/// Handlers are attached per instance in the constructor, so each request reports its own
		/// result through ValtelorAPI.
		/// </summary>
		public CreateMissionInviteRequest(long missionId) : base(RequestType.None)
		{
			OnRequestCompletion += MyOnComplete;
			OnRequestError 		+= MyOnError;
			OnRequestFailed 	+= MyOnFailure;


			MissionId = missionId;
		}

		public override void Initialize ()
		{
			base.Initialize ();

			API = String.Format ("/api/{0}/mission/invite/create", API_VERSION);

			RequiresValidIdentifier = false;

			IsPost = true;
		}

		[Required]
		[FieldData("missionId")]
		[FieldRequiresValidation(0)]
		public long MissionId
		{
			get;
			set;
		}

		[Optional]
		[FieldData("includeGameData")]
		[DefaultValue(false)]
		public bool IncludeGameData
		{
			get;
			set;
		}


		/// <summary>
		/// Moves through the checks in order. Non-JSON text becomes an HTML exception carrying the
		/// API and signed URL, or else an unknown-format exception. JSON that does not parse as
		/// ValtelorResponse becomes a mismatch exception. A valid response is parsed again for its
		/// item and posted as success. An invalid one is passed to the invalid callback.
		/// </summary>
		private void MyOnComplete( APIRequest request )
		{
			string response = request.Response;

			if (!APIRequest.IsValidJson( response ))
			{
				if ( IsHTML( response ))
				{
					ValtelorAPI.PostOnCreateMissionInviteException( new ValtelorHTMLException( response ) { API = request.API, Params = SignedURL } );
				}
				else
				{
					ValtelorUnknownResponseFormatException exception = new ValtelorUnknownResponseFormatException( response );

					ValtelorAPI.PostOnCreateMissionInviteException( exception );
				}

				return;
			}

			// This first parse reads only the common envelope to check the valid flag; the typed
			// item is deserialized from the raw text further down.
			ValtelorResponse createMissionInviteResponse = request.GetResponse<ValtelorResponse>();

			if (createMissionInviteResponse == null)
			{
				ValtelorAPI.PostOnCreateMissionInviteException(new ValtelorJsonFormatMismatchException(response, typeof(ValtelorResponse)));
				return;
			}

			if (createMissionInviteResponse.valid)
			{
				MissionResponse missionInvite = null;
				
				// If the wrapped parse throws, the caught exception is posted, then a mismatch
				// exception naming MissionResponse, and no success is posted.
				try
				{
					WrappedValtelorResponse<MissionResponse> wrappedResponse = JsonConvert.DeserializeObject<WrappedValtelorResponse<MissionResponse>>(response);
					missionInvite = wrappedResponse.item;
				}
				catch (Exception e)
				{

					ValtelorAPI.PostOnCreateMissionInviteException(e);
					
					ValtelorAPI.PostOnCreateMissionInviteException(new ValtelorJsonFormatMismatchException(response, typeof(MissionResponse)));
					return;
				}
				

				ValtelorAPI.PostOnCreateMissionInviteSuccess( missionInvite );
			}
			else
			{
				ValtelorAPI.PostOnCreateMissionInviteInvalid( createMissionInviteResponse );
			}
		}

		private void MyOnError( APIRequest request )
		{
			// On a request error the server's response text is forwarded; a failed request instead
			// posts a fixed message.
			ValtelorAPI.PostOnCreateMissionInviteFailure( request.Response );
		}
		private void MyOnFailure( APIRequest request )
		{
			ValtelorAPI.PostOnCreateMissionInviteFailure( "Not connected to the internet" );
		}
	}
}
