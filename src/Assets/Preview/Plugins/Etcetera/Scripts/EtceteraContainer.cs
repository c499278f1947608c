/*
 * Connects native plugin callbacks for photo picking, push registration and media playback to game
 * code through a singleton that persists across scenes. Start subscribes private handlers to the
 * plugin's static Android events. The public methods store one-shot caller callbacks and then open
 * the native UI; each handler invokes its stored callback and then clears it. The push handlers
 * also update the app settings, the notification flag and the stored device token. loadLevel
 * requests one level from the server and, on success, opens the level preview with the first level
 * found in the community pack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Synerex;
using Valtelor;
using Valtelor.Services.Responses.Games;
using Newtonsoft.Json;


/// <summary>
/// This class provides handlers for the native events that the Etcetera plugin might emit
/// </summary>
public class EtceteraContainer : MonoBehaviour {

	/// <summary>
	/// PlayerPrefs key for the device token, written when registration succeeds and deleted when it
	/// fails.
	/// </summary>
	public static string PUSH_TOKEN = "Push_Token";


	#region Singleton

	private static EtceteraContainer instance;
	public static EtceteraContainer Instance {
		get { return instance; }
	}


	/// <summary>
	/// The first instance claims the singleton and survives scene loads; any later copy destroys
	/// its whole GameObject and returns before touching any state.
	/// </summary>
	void Awake() 
	{
		if(instance != null && instance != this) 
		{
			Destroy(this.gameObject);
			return;
		}
		
		instance = this;

		this.ClearNotificationBadge();
		
		DontDestroyOnLoad(this.gameObject);
	}

	/* This clears the notification badge whenever the app gets focus so that the game doesn't have to worry about it */
	public bool ClearNotificationBadgeOnAppFocus = true;
	/// <summary>
	/// Unity calls this with true when the app regains focus; the public flag lets the inspector
	/// turn off badge clearing.
	/// </summary>
	public void OnApplicationFocus(bool focus) {
		if(focus && this.ClearNotificationBadgeOnAppFocus) {
			this.ClearNotificationBadge();
		}
	}

	#endregion


	#region Android Events

	/// <summary>
	/// The album and camera choosers share one cancel handler and one success handler, so results
	/// from both reach the same stored callbacks.
	/// </summary>
	void Start() {
		EtceteraAndroidManager.albumChooserCancelledEvent += onGetPhotoCancelled;
		EtceteraAndroidManager.photoChooserCancelledEvent += onGetPhotoCancelled;
		EtceteraAndroidManager.albumChooserSucceededEvent += onGetPhotoSuccessAndroid;
		EtceteraAndroidManager.photoChooserSucceededEvent += onGetPhotoSuccessAndroid;
		GoogleCloudMessagingManager.registrationSucceededEvent += onEnabledPushNotifications;
		GoogleCloudMessagingManager.registrationFailedEvent += onDisablePushNotifications;
	}
	
	#endregion


	#region Event Handlers - Internal State
	
	private event Action getPhotoCancelled;
	public Action GetPhotoCancelled {
		// Assigning null to either photo setter clears both photo callbacks at once; any other
		// value replaces only its own callback, so a new assignment overwrites the old one rather
		// than adding to it.
		set { if(value == null) { this.setPhotoActionsToNull(); } else { this.getPhotoCancelled = value; } }
	}
	
	private event Action<string, Texture2D> getPhotoSuccess;
	public Action<string, Texture2D> GetPhotoSuccess {
		set { if(value == null) { this.setPhotoActionsToNull(); } else { this.getPhotoSuccess = value; } }
	}
	
	private event Action<string> enablePushNotificationSuccess;
	public Action<string> EnablePushNotificationSuccess {
		// The push setters follow the same rule: null clears both push callbacks and logs a
		// warning.
		set { if(value == null) { this.setPushActionsToNull(); } else { this.enablePushNotificationSuccess = value; } }
	}
	
	private event Action<string> disablePushNotificationSuccess;
	public Action<string> DisablePushNotificationSuccess {
		set { if(value == null) { this.setPushActionsToNull(); } else { this.disablePushNotificationSuccess = value; } }
	}
	
	private event Action<string> alertButtonClicked;
	public Action<string> AlertButtonClicked {
		set { this.alertButtonClicked = value; }
	}
	
	#endregion

	
	#region Setters

	private void setPhotoActionsToNull() {
		this.getPhotoCancelled = null;
		this.getPhotoSuccess = null;
	}
	
	private void setPushActionsToNull() {
		Debug.LogWarning("Setting Push Notifications Actions in EtceteraContainer to null");
		this.enablePushNotificationSuccess = null;
		this.disablePushNotificationSuccess = null;
	}

	#endregion

	private bool shouldntBeHere() {
		return false;
	}


	/// <summary>
	/// Builds a request for a single level id; AppDataSuccess handles completion, and
	/// DialogManager's HideLoading is attached to the request's end event.
	/// </summary>
	public void loadLevel(int levelId) {
		AppDataRequest request = new AppDataRequest();
		request.OnRequestCompletion += this.AppDataSuccess;
		request.AddGameLevelIds(new int[] { levelId });
		
		request.OnRequestEnd += DialogManager.Instance.HideLoading;
		
		APIHandler.Instance.MakeAPIRequest(request);
	}
	
	void AppDataSuccess(APIRequest request) {
		AppResponse response = request.GetResponse<AppResponse>();
		if(response != null && response.valid == true) {
			// The community pack is emptied before parsing, so GetLevel sees only the levels
			// present after this response is parsed.
			MenuManager.Instance.profiles.currentProfile.communityPack.Levels.Clear();
			
			AppDataHelper appDataHelper = new AppDataHelper();
			appDataHelper.MarkPacksForDeletionEnabled = true;
			
			MissionResponse mission = appDataHelper.ParseAppResponse(response);
			appDataHelper.Clear();
			
			if(mission != null) {
				MenuManager.Instance.levelToPreview = this.GetLevel(mission);
				
				if(MenuManager.Instance.levelToPreview != null) {
					// The back stack is cleared before navigating, and MainMenu is passed as the
					// final argument to NavigateTo.
					MenuManager.Navigation.ClearBackStack();
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.LevelPreview, false, MenuManager.Navigation.MainMenu);
				}
			}
		} else {
			// A null or invalid response shows the localized no-connection alert and leaves both
			// the community pack and navigation unchanged.
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"]);
		}
	}
	
	/// <summary>
	/// Ignores the mission and returns the first level from a copy of the current community pack,
	/// or null when the pack is empty; the caller skips navigation on null.
	/// </summary>
	private DefaultGameLevel GetLevel(MissionResponse mission) {
		List<DefaultGameLevel> levels = new List<DefaultGameLevel>(MenuManager.Instance.profiles.currentProfile.communityPack.Levels);
		
		if(levels.Count > 0) {
			return levels[0];
		}
		
		return null;
	}
	
	#region Util methods - public

	public void ClearNotificationBadge() {
	}

	#endregion


	#region Event Handlers - iOS CALLED METHODS

	/// <summary>
	/// Runs the cancel callback once and then clears it through the setter, which also drops any
	/// pending success callback, so one prompt fires at most one of them.
	/// </summary>
	void onGetPhotoCancelled() {
		if(this.getPhotoCancelled != null) {
			this.getPhotoCancelled();
		}
		this.GetPhotoCancelled = null;
	}
	
	
	// This is the iOS handler for success. It doesn't have a texture! If you need the texture for this etc Manager make sure and call LoadPictureFromPath
	void onGetPhotoSuccessIOS(string imagePath) {
		if(this.getPhotoSuccess != null) {
			this.getPhotoSuccess(imagePath, null);
		}
		this.GetPhotoSuccess = null;
	}

	/// <summary>
	/// Android passes only a path, so the callback receives a null texture; clearing through the
	/// setter also drops the cancel callback.
	/// </summary>
	void onGetPhotoSuccessAndroid(string imagePath) {
		if(this.getPhotoSuccess != null) {
			this.getPhotoSuccess(imagePath, null);
		}
		this.GetPhotoSuccess = null;
	}

	/// <summary>
	/// Only this variant delivers a texture; the same one-shot clearing applies.
	/// </summary>
	void onGetPhotoSuccessWp8(string imagePath, Texture2D tex) {
		if(this.getPhotoSuccess != null) {
			this.getPhotoSuccess(imagePath, tex);
		}
		this.GetPhotoSuccess = null;
	}

	/// <summary>
	/// Invokes the stored callback and clears it directly; unlike the photo handlers, this touches
	/// no other callback.
	/// </summary>
	void onAlertButtonClicked(string buttonTitle) {
		if(this.alertButtonClicked != null) {
			this.alertButtonClicked(buttonTitle);
		}
		this.alertButtonClicked = null;
	}

	/// <summary>
	/// Logs each subscribed listener's target type and method, then invokes all of them with the
	/// token; the field is cleared afterwards, so listeners must register again for the next
	/// registration.
	/// </summary>
	void onEnabledPushNotifications(string deviceToken) {
		Debug.Log("Received APNS token");
		
		// ok, it should be a valid token now, we can set it into our app settings
		MenuManager.Instance.AppSettings.EnablePushNotifications = true;
		NotificationHandler.PushNotificationsEnabled = true;

		// we can store the token in the PlayerPrefs to be recalled on platform login as well for Valtelor services
		PlayerPrefs.SetString(PUSH_TOKEN, deviceToken);

		if(this.enablePushNotificationSuccess != null) {
			foreach(Delegate del in this.enablePushNotificationSuccess.GetInvocationList()) {
				Debug.Log(string.Format("Notifying listener for APNS enabling\n{0}::{1}", del.Target.GetType().Name, del.Method.Name));
			}
			
			this.enablePushNotificationSuccess(deviceToken);
		} else {
			Debug.Log("There were no listeners registered for enabling APNS");
		}
		
		this.enablePushNotificationSuccess = null;
		Debug.Log("Finished enabling push notifications natively");
	}

	/// <summary>
	/// Mirrors the success path: turns push off in both places, removes any stored token, invokes
	/// the listener with the error and then clears it.
	/// </summary>
	void onDisablePushNotifications(string error) {
		Log.d("Notification error received: {0}", error);

		// remove from our settings since we didn't get a valid token back
		Log.i("Disabling Notifications");
		MenuManager.Instance.AppSettings.EnablePushNotifications = false;
		NotificationHandler.PushNotificationsEnabled = false;
		
		Log.i("Removing Push Token from PlayerPrefs");
		if(PlayerPrefs.HasKey(PUSH_TOKEN)) {
			PlayerPrefs.DeleteKey(PUSH_TOKEN);
		}

		if(this.disablePushNotificationSuccess != null) {
			Log.d("Delegate registered for disablePushNotificationSuccess: {0}::{1}", disablePushNotificationSuccess.Target.GetType().Name, disablePushNotificationSuccess.Method.Name);
			this.disablePushNotificationSuccess(error);
		} else {
			Debug.Log("There were no listeners registered for disabling APNS");
		}
		Log.i("Nulling out disablePushNotificationSuccess");
		
		this.disablePushNotificationSuccess = null;
	}

	/// <summary>
	/// Json.NET fills these fields by matching JSON keys to field names; only alert is read below.
	/// </summary>
	private struct APNSPayloadResponse {
		public string type;
		public string id;
		public string alert;
		public string name;
		public string parentType;
		public string parentId;
		public int badge;
	}

	/// <summary>
	/// Appends every key and value pair to the message; an aps entry with a non-empty alert
	/// replaces what has been built so far, and any later entries append to that alert.
	/// </summary>
	void onAPNSNotificationReceived(System.Collections.IDictionary notification) {
		string title = "Battlegrounds Notification";
		string message = string.Empty;
		
		Debug.Log("Apple Push Notification Received. With Values...");
		foreach(DictionaryEntry entry in notification) {
			message += "Key: " + entry.Key.ToString () + " Value: " + entry.Value.ToString ();
			
			Debug.Log("Key: " + entry.Key.ToString() + " Value: " + entry.Value.ToString());
			
			if(entry.Key.ToString().Equals("aps")) {
				APNSPayloadResponse body = JsonConvert.DeserializeObject<APNSPayloadResponse>(entry.Value.ToString());
				
				if(body.alert != null && body.alert != string.Empty) {
					message = body.alert;
				}
			}
		}
	}

	#endregion

	
	#region Util methods - public

	/// <summary>
	/// Null arguments leave any previously stored callback in place, because the setters are called
	/// only for non-null values; the result arrives through the album chooser events wired in
	/// Start.
	/// </summary>
	public void GetPhotoFromDevice(int desiredWidth, int desiredHeight, float scaledToSize, string name, Action<string, Texture2D> onSuccess, Action onFailure) {
		if(this.shouldntBeHere()) {
			return;
		}
		
		if(onSuccess != null) {
			this.GetPhotoSuccess = onSuccess;
		}
		
		if(onFailure != null) {
			this.GetPhotoCancelled = onFailure;
		}
		
		EtceteraAndroid.promptForPictureFromAlbum(name);
	}


	private IEnumerator WP8ImageCoroutine(byte[] photoData) {
		yield return null;
		Texture2D tex = new Texture2D(0, 0);
		tex.LoadImage(photoData);
		
		this.onGetPhotoSuccessWp8(string.Empty, tex);
	}


	/// <summary>
	/// Registers callbacks the same way as GetPhotoFromDevice but opens the camera; results come
	/// back through the photo chooser events.
	/// </summary>
	public void GetPhotoFromCamera(int desiredWidth, int desiredHeight, float scaledToSize, string name, Action<string, Texture2D> onSuccess, Action onFailure) {
		if(this.shouldntBeHere()) {
			return;
		}
		
		if(onSuccess != null) {
			this.GetPhotoSuccess = onSuccess;
		}
		
		if(onFailure != null) {
			this.GetPhotoCancelled = onFailure;
		}
		
		EtceteraAndroid.promptToTakePhoto(name);
	}


	public void SavePhotoToDevice(string pathToPhoto, string title) {
		if(this.shouldntBeHere()) {
			return;
		}
		
		EtceteraAndroid.saveImageToGallery(pathToPhoto, title);
	}


	public void PlayMovie(string movieURL, bool showControls, bool supportLandscape, bool supportPotrait, EtceteraAndroid.ScalingMode scaleMode, bool closeOnTouch) {
		// URLs that contain either host string open in the web view; all other URLs go to the
		// native player, with 0 passed as its second argument.
		if(movieURL.Contains("youtube.com") || movieURL.Contains("youtu.be")) {
			EtceteraAndroid.showWebView(movieURL);
		} else {
			EtceteraAndroid.playMovie(movieURL, 0, showControls, scaleMode, closeOnTouch);
		}
	}


	public void SendEmail(string toAddress, string subject, string text, bool isHTML) {
		EtceteraAndroid.showEmailComposer(toAddress, subject, text, isHTML);
	}


	public void ShowWebPage(string url, string title, bool showControls) {
		EtceteraAndroid.showWebView(url);
	}

	#endregion
	
}
