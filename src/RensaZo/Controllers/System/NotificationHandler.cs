/*
 * Turns push notifications on and off by registering or deactivating a GCM token with the Valtelor
 * API. Each outcome is reported by posting NotificationUpdateComplete with a success flag.
 * Requests arrive as messages routed through the MessageListener, or through toggleNotifications
 * and performAskToEnableNotifications. Enabling waits for the GCM registration event to supply a
 * token; disabling sends an empty inactive token. Completed requests persist the enabled flag and
 * the PUSH_QUESTION key in PlayerPrefs, which decides whether the user is asked again.
 */
using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses;

[RequireComponent(typeof(MessageListener))]
public class NotificationHandler : MonoBehaviour {
	#region Constants
	const string PUSH_NOTIFICATION_ENABLED = "ValtelorPushNotificationsEnabled";
	public const string NOTIFICATION_UPDATE_COMPLETE = "NotificationUpdateComplete";
	#endregion

	#region Private Fields
	MessageListener messageListener;
	/// <summary>
	/// Holds the text of the last exception thrown while reading a register or disable response.
	/// </summary>
	string DEBUG_A_PNS = null;
	#endregion
	
	
	#region Public Properties
	/// <summary>
	/// Value stored to locally store push notification preference.
	/// </summary>
	public static bool PushNotificationsEnabled {
		get
		{
			// Stored as an int, 1 for on and 0 for off; an absent key reads as 0, so notifications
			// count as off until a registration completes.
			return 1 == PlayerPrefs.GetInt(PUSH_NOTIFICATION_ENABLED, 0);
		}
		set
		{
			PlayerPrefs.SetInt(PUSH_NOTIFICATION_ENABLED, (value == true ? 1 : 0));
		}
	}

	#endregion

	#region MonoBehaviour
	void Start()
	{
		messageListener = GetComponent<MessageListener>();
		
		messageListener.AddMessageAction("SetProgression", setProgression);
		// These two message names are the ones performAskToEnableNotifications hands to its
		// confirm dialog as the yes and no answers.
		messageListener.AddMessageAction("enableGCMSelected", enableGCMSelected);
		messageListener.AddMessageAction("disableGCMSelected", disableGCMSelected);
		
		messageListener.AddMessageAction("enableApnsSelected", enableApnsSelected);
		messageListener.AddMessageAction("disableApnsSelected", disableApnsSelected);
	}
	#endregion
	
	#region Public API

	/// <summary>
	/// Indicates whether or not the notification settings can be selected by the user
	/// </summary>
	/// <returns><c>true</c>, if the notification toggle should be shown, <c>false</c> otherwise.</returns>
	public bool showToggleNotifications()
	{
		bool showToggle = false;
		
		showToggle = true;
		
		return showToggle;
	}
	

	public void toggleNotifications(bool enable)
	{
			if(enable)
			{
				// enableGCMSelected and disableGCMSelected never read their MessageParams
				// argument, so passing null is accepted here.
				enableGCMSelected(null);
			}
			else
			{
				disableGCMSelected(null);
			}
	}
	
	public void performAskToEnableNotifications()
	{
		bool alreadyAsked = false;

		// Asks only while PUSH_QUESTION is absent. Both success handlers write that key (1 or 0),
		// so after either one this method posts a successful completion at once instead of showing
		// the dialog.
		if(!PlayerPrefs.HasKey("PUSH_QUESTION"))
		{
				string message = NOTIFICATION_UPDATE_COMPLETE;
				string failure = NOTIFICATION_UPDATE_COMPLETE;

				alreadyAsked = true;
				message = "enableGCMSelected";
				failure = "disableGCMSelected";
				
				// only ask if we have not been asked yet
				if (alreadyAsked)
				{
					// Yes posts enableGCMSelected and No posts disableGCMSelected, both handled by
					// actions registered in Start; completion is posted later by the request
					// handlers.
					DialogManager.Instance.ShowConfirm(LocalizationManager.Instance["Dialog.Choice.EnablePushNotification.Message"], LocalizationManager.Instance["Dialog.Choice.Positive.Yes"], message, LocalizationManager.Instance["Dialog.Choice.Negative.No"], failure);
				}
		}
		
		if(!alreadyAsked)
		{
			NotificationUpdateComplete(true);
		}
	}
	#endregion
	
	#region Private Methods
	void setProgression(MessageParams message)
	{
		// Replaces the loading dialog's text with the message's Text parameter.
		DialogManager.Instance.UpdateLoading(message.GetParameter<string>("Text"));
	}
	#endregion
	
	#region Push Notifications

	#region Enable
	public void EnableNotificationFailed(string failure)
	{
		Debug.LogError("Notifications failed: " + failure);
		Debug.LogError("Notifications will not be received for this user");
		Synerex.Log.e("Notifications failed: {0}", failure);
		Synerex.Log.i("Notifications will not be received for this user");
		NotificationUpdateComplete(false);
	}

	private void enableGCMSelected(MessageParams message)
	{
		// Routes the EtceteraContainer callback to EnableNotificationFailed, then subscribes
		// performRegisterToken to the registration event before starting registration, so the
		// token reaches performRegisterToken when GCM delivers it.
		EtceteraContainer.Instance.DisablePushNotificationSuccess = EnableNotificationFailed;
		GoogleCloudMessagingManager.registrationSucceededEvent += performRegisterToken;
		GCMManager.Instance.register();
	}
	#endregion

	#region Disable
	private void disableGCMSelected(MessageParams message)
	{
		// Disabling needs no token from GCM and goes straight to the API call.
		performDisableToken();
	}
	#endregion

	#region A_PNS
	private void enableApnsSelected(MessageParams message)
	{
		Debug.Log("Attempting to enable APNS...");
	}

	private void disableApnsSelected(MessageParams message)
	{
	}
	#endregion

	#region Analytics
	private void AnalyticNotificationsEnabled()
	{
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.GCM_Android_Enabled);
	}

	private void AnalyticNotificationsDisabled()
	{
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.GCM_Android_Disabled);
	}
	#endregion

	#region Push Calls
	/// <summary>
	/// Performs the register token call.
	/// </summary>
	/// <param name="tokenForPush">The GCM token</param>
	private void performRegisterToken(string tokenForPush)
	{
		AnalyticNotificationsEnabled();

		RegisterNotificationTokenRequest request = new RegisterNotificationTokenRequest();
		request.Token = tokenForPush;					
		request.IsActive = true;
		request.PushType = "GCM";
		// On this enable path no OnRequestEnd handler is attached, so each outcome handler,
		// registerTokenSuccess included, hides the loading dialog itself.
		request.OnRequestBegin += (APIRequest obj) => DialogManager.Instance.ShowLoading(obj);
		request.OnRequestCompletion += registerTokenSuccess;
		request.OnRequestError += (APIRequest obj) => 
		{
			NotificationUpdateComplete(false);
			DialogManager.Instance.HideLoading(obj);
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
		};
		request.OnRequestFailed += (APIRequest obj) => 
		{
			NotificationUpdateComplete(false);
			DialogManager.Instance.HideLoading(obj);
			DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.NoInternet"]);
		};
		request.OnRequestInvalid += (APIRequest obj) => 
		{
			NotificationUpdateComplete(false);
			DialogManager.Instance.HideLoading(obj);
			DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"]);
		};
		
		string enableGCM = null;
		enableGCM = LocalizationManager.Instance["API.Load.GCM.Refresh"];
		request.ExternalData = new APILoadingData(true, true, false, enableGCM);
		
		ValtelorAPI.RegisterNotificationToken(request);
	}

	private void registerTokenSuccess(APIRequest request)
	{
		DialogManager.Instance.HideLoading(request);
		// Settings are saved and success is posted before the response is read, so listeners hear
		// success even when reading the response throws.
		PushNotificationsEnabled = true;
		PlayerPrefs.SetInt("PUSH_QUESTION", 1);
		
		NotificationUpdateComplete(true);
		
		ValtelorResponse response = null;
		
		try
		{
			// A throw here is kept in DEBUG_A_PNS and leaves response null, which skips the timed
			// dialog below.
			response = request.GetResponse<ValtelorResponse>();
		}
		catch (System.Exception e)
		{
			DEBUG_A_PNS = e.ToString();
		}
		
		if(response != null)
		{
			if(response.message.Length > 0)
			{
				Debug.Log(response.message.ToString());
			}
			
			string successMessage = null;
			// The response's valid flag picks the message, shown for two seconds: the
			// refresh-success text when true, the GCM issue text otherwise.
			if (response.valid)
			{
				successMessage = LocalizationManager.Instance["Dialog.Timed.RefreshPushToken.Successful"];
			}
			else
			{
				successMessage = LocalizationManager.Instance["Dialog.Timed.Issue.GCM"];
			}
			
			DialogManager.Instance.ShowTimedDialog(2f, successMessage);
		}
	}
	
	private void performDisableToken()
	{
		AnalyticNotificationsDisabled();

		RegisterNotificationTokenRequest request = new RegisterNotificationTokenRequest();
		// Sends an empty token with IsActive false, the opposite of the enable request, which
		// sends a real token with IsActive true.
		request.Token = string.Empty;
		request.IsActive = false;
		request.PushType = "GCM";
		request.OnRequestBegin += obj => DialogManager.Instance.ShowLoading(obj);
		// Here OnRequestEnd hides the loading dialog, so unlike the enable path the outcome
		// handlers below do not hide it.
		request.OnRequestEnd += obj => DialogManager.Instance.HideLoading(obj);
		request.OnRequestCompletion += disableTokenSuccess;
		
		request.OnRequestError += obj => 
		{					
			NotificationUpdateComplete(false);
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"]);
		};
		request.OnRequestFailed += (APIRequest obj) => 
		{
			NotificationUpdateComplete(false);
			DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.NoInternet"], delegate 
			                                       {});	
		};
		request.OnRequestInvalid += (APIRequest obj) => 
		{
			NotificationUpdateComplete(false);
			DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], delegate 
			                                       {});	
		};
		string disableGCM = null;
		disableGCM = LocalizationManager.Instance["API.Load.GCM.Disable"];
		request.ExternalData = new APILoadingData(true, true, false, disableGCM);
		
		ValtelorAPI.RegisterNotificationToken(request);
	}
	
	public void disableTokenSuccess(APIRequest request)
	{
		PushNotificationsEnabled = false;
		// Writing 0 still creates PUSH_QUESTION, so performAskToEnableNotifications will not ask
		// again after a disable either.
		PlayerPrefs.SetInt("PUSH_QUESTION", 0);
		
		NotificationUpdateComplete(true);
		
		ValtelorResponse response = null;
		
		try
		{
			response = request.GetResponse<ValtelorResponse>();
		}
		catch (System.Exception e)
		{
			DEBUG_A_PNS = e.ToString();
		}
		
		if(response != null)
		{
			if(response.message.Length > 0)
			{
				Debug.Log(response.message.ToString());
			}
			string successMessage = null;
			// Same response handling as registerTokenSuccess, with the disable-success text for a
			// valid reply.
			if (response.valid)
			{
				successMessage = LocalizationManager.Instance["Dialog.Timed.APNSDisable.Successful"];
			}
			else
			{
				successMessage = LocalizationManager.Instance["Dialog.Timed.Issue.GCM"];
			}
			DialogManager.Instance.ShowTimedDialog(2f, successMessage);
		}
		
	}
	#endregion
	#endregion

	private void NotificationUpdateComplete(bool success)
	{
		// Listeners read the outcome from the success parameter of this message.
		MessageParams mp = new MessageParams(NOTIFICATION_UPDATE_COMPLETE);
		mp["success"] = success;
		MessengerService.Instance.PostMessage(mp);
	}
}
