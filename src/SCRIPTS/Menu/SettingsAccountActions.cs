/*
 * Runs the account settings page. It mirrors the current push-notification and location settings
 * into paired on/off toggles, applies toggle changes, and drives logout. Logout is split across
 * messages: Logout starts the handler, the "Done" message starts FinishLogout, and that coroutine
 * waits until the success message sets logoutComplete. Only then does it clear the back stack and
 * open the profile menu. Failure messages instead show a dialog whose dismissal stops the waiting
 * coroutine, so the user stays on this page.
 */
using UnityEngine;


using Valtelor;

using System;
using System.Collections;


[RequireComponent(typeof(NotificationHandler))]
[RequireComponent(typeof(MessageListener))]
[RequireComponent(typeof(LogoutHandler))]
public class SettingsAccountActions : MonoBehaviour {
	public UIToggle notificationEnabled;
	public UIToggle notificationDisabled;
	public UIToggle locationEnabled;
	public UIToggle locationDisabled;
	
	private NotificationHandler notificationHandler;
	private MessageListener messageListener;
	private LogoutHandler logoutHandler;
	
	/// <summary>
	/// Shared by LogoutSuccess, FinishLogout and Logout; it must be false when a new logout begins,
	/// otherwise FinishLogout would leave its loop on its first check.
	/// </summary>
	private bool logoutComplete = false;
	
	public void Awake()
	{
		notificationHandler = GetComponent<NotificationHandler>();
		messageListener = GetComponent<MessageListener>();
		logoutHandler = GetComponent<LogoutHandler>();

	}
	
	/// <summary>
	/// Each setting has two toggles, and only the one matching the current state is switched on
	/// here.
	/// </summary>
	private void OnShow()
	{
        	logoutComplete = false; 

		if(NotificationHandler.PushNotificationsEnabled)
		{
			notificationEnabled.value = true;
		}
		else
		{
			notificationDisabled.value = true;
		}
		
		if(LocationContainer.Instance.LocationsEnabled)
		{
			locationEnabled.value = true;
		}
		else
		{
			locationDisabled.value = true;
		}
	}

/// <summary>
/// Stops FinishLogout if the page is disabled mid-logout, so a hidden page does not navigate.
/// </summary>
private void OnDisable()
	{
		StopAllCoroutines();
	}
	
	/// <summary>
	/// Handlers are registered once, here, and this class never removes them.
	/// </summary>
	public void Start () {
		messageListener.AddMessageAction("NotificationUpdateComplete", NotificationUpdateComplete);

		messageListener.AddMessageAction("Valtelor Logout Begin", LogoutStarted);
        messageListener.AddMessageAction("Valtelor Logout Done", LogoutComplete);
        messageListener.AddMessageAction("Valtelor Logout Successful", LogoutSuccess);
        messageListener.AddMessageAction("Valtelor Logout Invalid", LogoutInvalid);
        messageListener.AddMessageAction("Valtelor Logout Error", LogoutError);
        messageListener.AddMessageAction("Valtelor Logout Failure", LogoutFailed);
        messageListener.AddMessageAction("Valtelor Logout Exception", LogoutException);
	}

    /// <summary>
    /// Shared handler for both notification toggles; it routes by whether the toggle that fired is
    /// now on.
    /// </summary>
    public void ToggleNotifications() {
        
        if (UIToggle.current.value) {
            toggleNotificationEnabled();
        } else {
            toggleNotificationDisabled();
        }
    }
	
	public void toggleNotificationEnabled()
	{
        if (UIToggle.current.value) {
            Debug.Log("toggleNotificationEnabled");
            //only setup if the setting does not already exist
            if (NotificationHandler.PushNotificationsEnabled == false)
            {
                notificationHandler.toggleNotifications(true);
            }
	   }
	}
	
	public void toggleNotificationDisabled()
	{
        // Passes when the Disabled toggle is switched on (true == true), or when any other toggle
        // is switched off (false == false), as happens when ToggleNotifications sees Enabled
        // turned off. It fails when Disabled itself is switched off.
        if (UIToggle.current.value == (UIToggle.current == notificationDisabled)) {
            Debug.Log("toggleNotificationDisabled");
            //only setup if the setting does exist
            if(NotificationHandler.PushNotificationsEnabled == true)
            {
                notificationHandler.toggleNotifications(false);
            }
	   }
	}

    public void ToggleLocations() {

        if (UIToggle.current.value) {
            toggleLocationEnabled();
        } else {
            toggleLocationDisabled();
        }
    }
	
	/// <summary>
	/// Takes effect at once: it sets the flag and broadcasts StartService to the location object
	/// without requiring a receiver.
	/// </summary>
	public void toggleLocationEnabled()
	{
        if (UIToggle.current.value) {
            Debug.Log("toggleLocationEnabled");
            if (LocationContainer.Instance.LocationsEnabled == false)
            {
                LocationContainer.Instance.LocationsEnabled = true;
                LocationContainer.Instance.BroadcastMessage("StartService", SendMessageOptions.DontRequireReceiver);
            }
        }
	}
	
	public void toggleLocationDisabled()
	{
        // Same test as in toggleNotificationDisabled, here keyed on the Disabled location toggle.
        if (UIToggle.current.value == (UIToggle.current == locationDisabled)) {
            Debug.Log("toggleLocationDisabled");
            if (LocationContainer.Instance.LocationsEnabled == true)
            {
                LocationContainer.Instance.LocationsEnabled = false;
                LocationContainer.Instance.BroadcastMessage("StopService", SendMessageOptions.DontRequireReceiver);
            }
        }
	}
	
	public void OnClickBack()
	{
	}
	
	/// <summary>
	/// On failure, rolls both the static flag and the toggles back to their state before the
	/// attempt; the toggle that is currently on shows which change was attempted. Success needs no
	/// action.
	/// </summary>
	private void NotificationUpdateComplete(MessageParams mp)
	{
		bool success = mp.GetParameter<bool>("success");
		if(success == false)
		{
			if(notificationEnabled.value)
			{
				DialogManager.Instance.ShowTimedDialog(2f, "Could not enable notifcations");
				NotificationHandler.PushNotificationsEnabled = false;
				notificationEnabled.value = false;
				notificationDisabled.value = true;
			}
			else
			{
				DialogManager.Instance.ShowTimedDialog(2f, "Could not disable notifcations");
				NotificationHandler.PushNotificationsEnabled = true;
				notificationEnabled.value = true;
				notificationDisabled.value = false;
			}
		}
	}

    /// <summary>
    /// Clears the flag and stops any FinishLogout left from an earlier attempt before starting a
    /// new logout.
    /// </summary>
    public void Logout()
    {
        logoutComplete = false;
        StopCoroutine("FinishLogout");
        logoutHandler.Logout();
    }

    private void LogoutStarted(MessageParams msg)
    {
        DialogManager.Instance.ShowLoading(LocalizationManager.Instance["API.Load.Logout"]);
    }

    private void LogoutComplete(MessageParams msg)
    {
        StartCoroutine("FinishLogout");
    }

    /// <summary>
    /// Polls once per frame. If the success message arrived before "Done", the flag is already true
    /// and navigation happens at once, without yielding.
    /// </summary>
    IEnumerator FinishLogout()
    {
        while (!logoutComplete)
        {
            yield return new WaitForEndOfFrame();
        }

        MenuManager.Navigation.ClearBackStack();
        MenuManager.Navigation.NavigateTo(MenuManager.Navigation.ProfileMenu);
        logoutComplete = false;
    }
    
    /// <summary>
    /// Passed as the dismiss callback of the failure dialogs; stopping FinishLogout leaves
    /// logoutComplete false, so no navigation follows.
    /// </summary>
    private void SetLogoutComplete()
    {
        StopCoroutine("FinishLogout");
    }

    private void LogoutSuccess(MessageParams msg)
    {
        DialogManager.Instance.HideLoading();
        logoutComplete = true;
    }

    private void LogoutInvalid(MessageParams msg)
    {
        DialogManager.Instance.HideLoading();
        DialogManager.Instance.ShowAlert(msg.GetParameter<Valtelor.Services.Responses.ValtelorResponse>("Response").getMessage(), SetLogoutComplete);
        Synerex.Log.e(msg.GetParameter<Valtelor.Services.Responses.ValtelorResponse>("Response").getMessage());
    }

    private void LogoutError(MessageParams msg)
    {
        DialogManager.Instance.HideLoading();
        DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.LogoutError.Message"], SetLogoutComplete);
        Synerex.Log.e(msg.GetParameter<string>("Valtelor Logout Error"));
    }

    private void LogoutException(MessageParams msg)
    {
        DialogManager.Instance.HideLoading();
        DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.LogoutError.Message"], SetLogoutComplete);
        Synerex.Log.e(msg.GetParameter<string>("Response"), msg.GetParameter<Exception>("Exception"));
    }

    /// <summary>
    /// Unlike the other failure paths, this one shows a dialog that closes after 2 seconds and logs
    /// nothing.
    /// </summary>
    private void LogoutFailed(MessageParams msg)
    {
        DialogManager.Instance.HideLoading();
        DialogManager.Instance.ShowTimedDialog(2f, msg.GetParameter<string>("Failure Message"), SetLogoutComplete);
    }
}
