/*
 * Logs the player out: when an account is logged in it sends a logout API request and turns the
 * request's callbacks into messenger broadcasts for begin, success, invalid, error, failure,
 * exception and done. With no logged-in account it skips the server and only resets local state.
 * Both the no-account path and a valid logout run the same local reset. That reset clears
 * MenuManager's login fields, installs a fallback profile and renames the first local profile to a
 * random guest name. ForceFailType lets a tester force which outcome a completed request reports.
 */
using System;
using Prime31;
using Valtelor;
using Valtelor.Services.Responses;
using UnityEngine;
using Extensions = global::Extensions;
using PlayerPrefs = UnityEngine.PlayerPrefs;
using GUI = UnityEngine.GUI;
using GUIContent = UnityEngine.GUIContent;

public class LogoutHandler : MonoBehaviour 
{
	#region LOGOUT RESULTS
	/// <summary>
	/// Broadcast by SendDoneMessage from the request's end callback, after the begin message.
	/// </summary>
	public const string LOGOUT_DONE = "Valtelor Logout Done";

	public const string LOGOUT_BEGIN = "Valtelor Logout Begin";

	public const string LOGOUT_SUCCESS = "Valtelor Logout Successful";

	public const string LOGOUT_FAILURE = "Valtelor Logout Failure";
	/// <summary>
	/// Key in the LOGOUT_FAILURE params that holds the localized no-internet text.
	/// </summary>
	public const string LOGOUT_FAILURE_MESSAGE = "Failure Message";

	/// <summary>
	/// Any errors strictly dealing with HttpResponses (non-credentialing errors)
	/// </summary>
	public const string LOGOUT_ERROR = "Valtelor Logout Error";
	/// <summary>
	/// Used as the params key for the raw response text in the LOGOUT_ERROR message; it has the
	/// same string value as LOGOUT_ERROR itself.
	/// </summary>
	public const string LOGOUT_ERROR_MESSAGE = "Valtelor Logout Error";

	public const string LOGOUT_INVALID = "Valtelor Logout Invalid";

	/// <summary>
	/// Response: Valtelor.Services.Responses.ValtelorResponse
	/// </summary>
	public const string LOGOUT_INVALID_RESPONSE = "Response";

	/// <summary>
	/// Logout Exception when the Response specified is not parsable to Valtelor.Services.Responses.ValtelorResponse
	/// </summary>
	public const string LOGOUT_EXCEPTION = "Valtelor Logout Exception";

	/// <summary>
	/// Exception
	/// </summary>
	public const string LOGOUT_EXCEPTION_EX = "Exception";

	/// <summary>
	/// Returned HttpResponse
	/// </summary>
	public const string LOGOUT_EXCEPTION_RESPONSE = "Response";
	#endregion

	#region Debugger
	/// <summary>
	/// Each non-NONE value makes OnLogOutSuccess report that outcome whatever the server returned;
	/// NONE uses the real parsed response.
	/// </summary>
	public enum FORCE_TYPE
	{
		NONE = 0,
		INVALID = 1,
		ERROR = 2,
		FAILURE = 3,
		EXCEPTION = 4,
		SUCCESS = 5
	}

	/// <summary>
	/// Read only in OnLogOutSuccess, so it has no effect when the request never completes or when
	/// no account is logged in.
	/// </summary>
	public FORCE_TYPE ForceFailType = FORCE_TYPE.NONE;
	#endregion

	#region COROUTINE INITIALIZATION
	public void Logout ()
	{
		// An account id of 0 means nobody is logged in; that branch resets local state without
		// posting any logout message.
		if (MenuManager.Instance.LoginAccountId != 0) 
		{
			LogoutRequest logout = new LogoutRequest ();
			// Handlers are attached to a fresh request object on each call, so repeated logouts do
			// not stack handlers.
			logout.OnRequestBegin += OnLogoutBegin;
			logout.OnRequestEnd += OnLogoutEnd;
			logout.OnRequestError += OnLogoutError;
			logout.OnRequestFailed += OnLogoutFailed;
			logout.OnRequestCompletion += OnLogOutSuccess;
	
			APIHandler.Instance.MakeAPIRequest(logout);
		} 
		else 
		{
			logout();
		}
	}
#endregion

#region ON VALTELOR COMPLETE
	/// <summary>
	/// Sends the Logout begin message.
	/// </summary>
	/// <param name="obj">Object.</param>
	private void OnLogoutBegin (APIRequest obj)
	{
		LOGOUT_BEGIN.PostMessageImmediately ();
	}

	
	/// <summary>
	/// Called when logout process is complete, all results are posted at this point
	/// </summary>
	/// <param name="obj">Object.</param>
	private void OnLogoutEnd (APIRequest obj)
	{
		SendDoneMessage ();
	}

	/// <summary>
	/// Request completion only means a reply arrived; whether the logout succeeded is decided here
	/// from the parsed response's valid flag, or by ForceFailType.
	/// </summary>
	private void OnLogOutSuccess(APIRequest obj)
	{
		var response = obj.GetResponse<ValtelorResponse> ();
		switch (ForceFailType)
		{
			case FORCE_TYPE.INVALID:
				ShowLogoutInvalid (response);
				break;
			case FORCE_TYPE.ERROR:
				// Forced error and failure reuse the real handlers, so they also send those
				// handlers' analytics events.
				OnLogoutError (obj);
				break;
			case FORCE_TYPE.FAILURE:
				OnLogoutFailed (obj);
				break;
			case FORCE_TYPE.EXCEPTION:
				ShowLogoutException (obj.Response);
				break;
			case FORCE_TYPE.SUCCESS:
				ShowLogoutValid ();
				break;
			default:
				// A null parse result is treated as an unparseable reply and reported with the raw
				// response text.
				if (response.IsNotNull()) 
				{
					if (response.valid) 
					{
						ShowLogoutValid ();
					} 
					else 
					{
						ShowLogoutInvalid (response);
					}
				} 
				else 
				{
					ShowLogoutException (obj.Response);
				}
				break;
		}


	}
	

	private void OnLogoutFailed (APIRequest obj)
	{
		// The account id is still set here, because only the valid path clears it.
		ValtelorAPI.SendAnalytic ("Logout_Failed_NoInternet",(long)MenuManager.Instance.LoginAccountId);

		var messageParams = new MessageParams (LOGOUT_FAILURE);
		messageParams [LogoutHandler.LOGOUT_FAILURE_MESSAGE] = LocalizationManager.Instance ["Dialog.Alert.NoInternet.Message"];
		MessengerService.Instance.PostMessage (messageParams);
	}

	private void OnLogoutError (APIRequest obj)
	{
		ValtelorAPI.SendAnalytic ("Logout_Failed_BadFormat",(long)MenuManager.Instance.LoginAccountId);

		var messageParams = new MessageParams (LOGOUT_ERROR);
		messageParams [LogoutHandler.LOGOUT_ERROR_MESSAGE] = obj.Response;
		MessengerService.Instance.PostMessage (messageParams);
	}
#endregion


#region ACTION METHODS
	/// <summary>
	/// This is the only server outcome that clears the local session; the invalid, error, failure
	/// and exception paths leave the account logged in.
	/// </summary>
	private void ShowLogoutValid ()
	{
		ValtelorAPI.SendAnalytic (AnalyticDefinedTags.Logged_Out);

		MessengerService.Instance.PostMessage (LogoutHandler.LOGOUT_SUCCESS);
		logout();
	}

	/// <summary>
	/// Processing Invalid logon message for User
	/// </summary>
	/// <param name="response">Response.</param>
	private void ShowLogoutInvalid (ValtelorResponse response)
	{
		ValtelorAPI.SendAnalytic ("Logout_Failed_Invali",(long)MenuManager.Instance.LoginAccountId);

		var messageParams = new MessageParams (LogoutHandler.LOGOUT_INVALID);
		messageParams [LogoutHandler.LOGOUT_INVALID_RESPONSE] = response;
		MessengerService.Instance.PostMessage (messageParams);
	}

	/// <summary>
	/// Sends the logout exception.
	/// </summary>
	/// <param name="responseText">Response text.</param>
	private void ShowLogoutException (string responseText)
	{
		ValtelorAPI.SendAnalytic ("Logout_Failed_Exception",(long)MenuManager.Instance.LoginAccountId);

		// The exception is never thrown; it only travels to listeners inside the message params.
		var error = new InvalidCastException ("Response from Valtelor::Logout could not be parsed into a Valtelor.Services.Responses.ValtelorResponse");
		var messageParams = new MessageParams (LogoutHandler.LOGOUT_EXCEPTION);
		messageParams [LogoutHandler.LOGOUT_EXCEPTION_EX] = error;
		messageParams [LogoutHandler.LOGOUT_EXCEPTION_RESPONSE] = responseText;
		MessengerService.Instance.PostMessage (messageParams);
	}
#endregion
	
#region Handle Stuffz
	/// <summary>
	/// Logout the current account token.
	/// </summary>
	private void logout ()
	{
		TwitterCombo.logout ();
		PlayerPrefs.DeleteKey ("GCM_QUESTION");
		// The id is zeroed before the load below, so LoadProfileFromDisk is asked for account 0;
		// if that fails it falls back to the guest profile, then to an empty new profile.
		MenuManager.Instance.LoginStatus = false;
		MenuManager.Instance.LoginAccountId = 0;

		UserProfile profile;
		if (!MenuManager.Instance.profiles.LoadProfileFromDisk (MenuManager.Instance.LoginAccountId, out profile)) 
		{
			if (!MenuManager.Instance.profiles.LoadGuestProfile (out profile)) 
			{
				profile = new UserProfile ();
			}
		}
		
		MenuManager.Instance.profiles.currentProfile = profile;


		clearUserHandle();
	}

	/// <summary>
	/// Clears up user name and records on local device.
	/// </summary>
	private void clearUserHandle()
	{
		// Renames stored profile slot 0 and saves it; rand.Next() is non-negative, so the suffix
		// is 0 to 9999, e.g. 123456789 gives "Guest-6789".
		PlayerPrefs.SetString("name",null);
		UserProfileData data = UserData.sharedUser().profiles[0];
		var rand = new System.Random();
		data.pUserName = "Guest-" + rand.Next()%10000;
		UserData.sharedUser().setActiveProfile(0);
		UserData.sharedUser().saveProfiles();
	}
	
	private void SendDoneMessage ()
	{
		LogoutHandler.LOGOUT_DONE.PostMessage ();
	}
#endregion
}
