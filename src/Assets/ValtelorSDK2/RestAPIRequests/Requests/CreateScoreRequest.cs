// --------------------
// CreateScoreRequest.cs
//	-- CreateScoreRequest object
//	
// Description:
//  CreateScoreRequest is a request configuration object
//	used to create a score object on the Valtelor server
//
// Access:
//	Application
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
	/// Posts a score to the score creation endpoint without needing a valid identifier. Points are
	/// required, while the mission, game, pack and level ids are optional. Results go through
	/// ValtelorAPI's PostOnCreateScore methods.
	/// </summary>
	public class CreateScoreRequest : APIRequest
	{
		/// <summary>
		/// Wires the three handlers, then stores every argument. The int points and time widen to
		/// long, and appKey goes into the inherited AppKey.
		/// </summary>
		public CreateScoreRequest(string appKey, long missionId, long gameId, long packId, long levelId, int points, int timeTaken) : base(RequestType.None)
		{
			OnRequestCompletion += MyOnComplete;
			OnRequestError 		+= MyOnError;
			OnRequestFailed 	+= MyOnFailure;
			

			AppKey = appKey;
			MissionId = missionId;
			GameId = gameId;
			PackId = packId;
			LevelId = levelId;
			Points = points;
			TimeTaken = timeTaken;
		}

		public override void Initialize ()
		{
			base.Initialize ();

			API = String.Format ("/api/{0}/score/create", API_VERSION);

			RequiresValidIdentifier = false;

			IsPost = true;
		}

		/// <summary>
		/// Each id is tagged to be ignored at 0L, so a caller can pass 0 for any id that does not
		/// apply.
		/// </summary>
		[Optional]
		[FieldData("missionId")]
		[IgnoreOnValues(0L)]
		public long MissionId
		{
			get;
			set;
		}

		[Optional]
		[FieldData("gameId")]
		[IgnoreOnValues(0L)]
		public long GameId
		{
			get;
			set;
		}

		[Optional]
		[FieldData("packId")]
		[IgnoreOnValues(0L)]
		public long PackId
		{
			get;
			set;
		}

		[Optional]
		[FieldData("gameLevelId")]
		[IgnoreOnValues(0L)]
		public long LevelId
		{
			get;
			set;
		}

		/// <summary>
		/// Required, with a default tag of 0L, so a score of zero is still a supplied value.
		/// </summary>
		[Required]
		[FieldData("points")]
		[DefaultValue(0L)]
		public long Points
		{
			get;
			set;
		}

		/// <summary>
		/// Tied to Points by name through the secondary validation tag, with 0L in both of its
		/// value lists.
		/// </summary>
		[Optional]
		[FieldData("timeTaken")]
		[RequiresSecondarValidation("Points", new object[] { 0L }, new object[] { 0L })]
		public long TimeTaken
		{
			get;
			set;
		}

		/// <summary>
		/// Runs the same decision chain as the other request handlers. Non-JSON text becomes an
		/// HTML or unknown-format exception, an unparseable envelope becomes a mismatch, a valid
		/// response has its ScoreResponse item posted as success, and an invalid one goes to
		/// PostOnCreateScoreInvalid.
		/// </summary>
		private void MyOnComplete( APIRequest request )
		{
			string response = request.Response;

			if (!APIRequest.IsValidJson( response ))
			{
				if ( IsHTML( response ))
				{
					ValtelorAPI.PostOnCreateScoreException( new ValtelorHTMLException( response ) { API = request.API, Params = SignedURL } );
				}
				else
				{
					ValtelorUnknownResponseFormatException exception = new ValtelorUnknownResponseFormatException( response );

					ValtelorAPI.PostOnCreateScoreException( exception );
				}

				return;
			}

			// The envelope is parsed only for its valid flag; the ScoreResponse is read from the
			// raw text below.
			ValtelorResponse createScoreResponse = request.GetResponse<ValtelorResponse>();

			if (createScoreResponse == null)
			{
				ValtelorAPI.PostOnCreateScoreException(new ValtelorJsonFormatMismatchException(response, typeof(ValtelorResponse)));
				return;
			}

			if (createScoreResponse.valid)
			{
 				ScoreResponse score = null;
				
				// A throwing parse posts the caught exception, then a mismatch naming
				// ScoreResponse, and returns without posting success.
				try
				{
					WrappedValtelorResponse<ScoreResponse> wrappedResponse = JsonConvert.DeserializeObject<WrappedValtelorResponse<ScoreResponse>>(response);
					score = wrappedResponse.item;
				}
				catch (Exception e)
				{

					ValtelorAPI.PostOnCreateScoreException(e);
					
					ValtelorAPI.PostOnCreateScoreException(new ValtelorJsonFormatMismatchException(response, typeof(ScoreResponse)));
					return;
				}

				ValtelorAPI.PostOnCreateScoreSuccess( score );
			}
			else
			{
				ValtelorAPI.PostOnCreateScoreInvalid( createScoreResponse );
			}
		}

		private void MyOnError( APIRequest request )
		{
			// Error forwards the server response text; failure sends a fixed message instead.
			ValtelorAPI.PostOnCreateScoreFailure( request.Response );
		}
		private void MyOnFailure( APIRequest request )
		{
			ValtelorAPI.PostOnCreateScoreFailure( "Not connected to the internet" );
		}
	}
}
