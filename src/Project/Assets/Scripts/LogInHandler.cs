/*
 * Each log-in path builds its request, attaches the shared handlers through Send and then hands
 * the request to ValtelorAPI. On completion the reply either raises an alert or reaches LoggedIn,
 * which updates MenuManager, PlayerPrefs and the profile store before opening the main menu. Every
 * outcome reports an analytic named from the kind given to Send plus a suffix. Skip leads to the
 * same main menu with the guest profile.
 */
using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;

/// <summary>
/// Log in, sign up or skip as guest from the profile screen. A valid reply makes the account the logged-in one
/// (MenuManager.LoginStatus / LoginAccountId), stores its profile and goes back to the menu the user came from.
/// </summary>
public class LogInHandler : MonoBehaviour
{
	public void onLogInClicked(string email, string password)
	{
		LoginRequestEncoded request = new LoginRequestEncoded();
		request.Email = email;
		request.Password = password;
		// Handlers are attached before ValtelorAPI gets the request, so its begin, end, completion
		// and error events are all seen.
		Send(request, email, password, "Login");
		ValtelorAPI.Login(request);
	}

	public void OnCreateAccountClicked(string name, string email, string password)
	{
		SignupFullNameRequestEncoded request = new SignupFullNameRequestEncoded();
		request.Name = name;
		request.Email = email;
		request.Password = password;
		Send(request, email, password, "Signup");
		ValtelorAPI.Signup(request);
	}

	public void OnSkipClicked()
	{
		// Guest mode: login is off, the account id is 0 and the guest profile becomes current.
		MenuManager.Instance.LoginStatus = false;
		MenuManager.Instance.LoginAccountId = 0;
		UserProfile guest;
		MenuManager.Instance.profiles.LoadGuestProfile(out guest);
		MenuManager.Instance.profiles.currentProfile = guest;
		ValtelorAPI.SendAnalytic("Login_Skipped");
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MainMenu);
	}

	// Facebook session first, then the backend log-in with its access token.
	public void onLogInWFacebookClicked()
	{
		FacebookContainer.Instance.performFacebookLogIn(() =>
		{
			LoginWFacebookRequest request = new LoginWFacebookRequest();
			request.FBToken = FacebookContainer.Instance.AccessToken;
			// Facebook has no email or password, so empty strings are passed and LoggedIn stores
			// an empty email.
			Send(request, string.Empty, string.Empty, "Login_Facebook");
			ValtelorAPI.LoginWFacebook(request);
		}, (error) =>
		{
			ValtelorAPI.SendAnalytic("Login_Facebook_Failed");
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.LoginFailed.FB.Title"], error.message);
		});
	}

	// The backend has no Twitter log-in (no request for it): only a failed Twitter session is answered.
	public void onLogInWTwitterClicked()
	{
		TwitterContainer.Instance.LogInFailure = (error) =>
		{
			ValtelorAPI.SendAnalytic("Login_Twitter_Failed");
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.LoginFailed.Twitter.Title"], error);
		};
		TwitterContainer.Instance.Login();
	}

	private void Send(APIRequest request, string email, string password, string kind)
	{
		// The request object goes to both ShowLoading and HideLoading, which pairs each loading
		// indicator with its request.
		request.OnRequestBegin += (obj) => { DialogManager.Instance.ShowLoading(obj); };
		request.OnRequestEnd += (obj) => { DialogManager.Instance.HideLoading(obj); };
		request.OnRequestCompletion += (obj) =>
		{
			ProfileResponse response = obj.GetResponse<ProfileResponse>();
			// For kind "Login" the analytics are Login_Failed_Exception, Login_Failed_Invalid or
			// Login_Success.
			if (response == null)
			{
				ValtelorAPI.SendAnalytic(kind + "_Failed_Exception");
				DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Message"], (System.Action)null);
			}
			else if (!response.valid || response.profileInfo == null)
			{
				ValtelorAPI.SendAnalytic(kind + "_Failed_Invalid");
				DialogManager.Instance.ShowAlert(response.getMessage(), (System.Action)null);
			}
			else
			{
				LoggedIn(response, email, password);
				ValtelorAPI.SendAnalytic(kind + "_Success", response.profileInfo.accountId);
			}
		};
		request.OnRequestError += (obj) =>
		{
			ValtelorAPI.SendAnalytic(kind + "_Failed_Error");
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"], (System.Action)null);
		};
	}

	private void LoggedIn(ProfileResponse response, string email, string password)
	{
		// accountId is cast to int for MenuManager and the profile key.
		int accountId = (int)response.profileInfo.accountId;
		MenuManager.Instance.LoginAccountId = accountId;
		MenuManager.Instance.LoginStatus = true;
		PlayerPrefs.SetString("ValtelorLoginEmail", email);
		// Only the email is kept; any stored password is removed.
		PlayerPrefs.DeleteKey("ValtelorLoginPassword");
		PlayerPrefs.SetString("name", response.profileInfo.getDisplay());

		MenuManager.Instance.profiles.UpdateProfile(new UserProfile(accountId, response), true);
		// The current profile is read back from the store by the id as a string, after
		// UpdateProfile has added or replaced it.
		MenuManager.Instance.profiles.currentProfile = MenuManager.Instance.profiles.getProfile(accountId.ToString());

		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MainMenu);
	}
}
