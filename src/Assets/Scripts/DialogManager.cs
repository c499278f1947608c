/*
 * Keeps one DialogManager alive across scene loads and tracks dialog renderers found on objects
 * tagged "Dialog", keyed by each component's type name. Each frame it draws the active renderers
 * in OnGUI and recomputes DialogActive in Update. Alert, confirm, loading and timed dialogs are
 * requested by posting "CreateDialog" or "DestroyDialog" messages through MessengerService with a
 * prefab and parameters. Choice, multibutton, winner and generic dialogs are fetched from the
 * table and configured directly. Scene changes go through BeginLoad, which shows the loading
 * dialog, starts an async load and lets the LoadWait coroutine hide it again; the "LoadMenuScene"
 * and "LoadGameScene" messages route into the same path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// DialogManager (singleton) controls user feedback window-based dialogs 
/// and integrates into MenuManager to drive gameplay.
/// </summary>
[RequireComponent (typeof (MessageListener))]
public class DialogManager : MonoBehaviour
{
	/// <summary>
	/// Update overwrites this every frame with whether any table renderer reports active, so a
	/// value set from outside lasts at most until the next Update.
	/// </summary>
	public bool DialogActive {
		get;
		set;
	}

	/// <summary>
	/// Counted on each read rather than cached; with three renderers of which two report active,
	/// this returns 2.
	/// </summary>
	public int ActiveDialogCount {
		get {
			int active = 0;
			foreach (IDialogRenderer renderer in dialogTable.Values)
			{
				if (renderer.isActive())
				{
					active++;
				}
			}
			return active;
		}
	}
	//**************************************
	// Singleton Instances Initialization
	//**************************************
	private static DialogManager instance = null;
	/// <summary>
	/// gets a reference to this singleton object.
	/// </summary>
	/// <value>
	/// instance of the objet.
	/// </value>
	public static DialogManager Instance {
		// Null until the first DialogManager runs Awake; later duplicates never replace it.
		get { return instance; }
	}

	/// <summary>
	/// Taken from the required MessageListener component; Awake registers the two scene-loading
	/// actions on it.
	/// </summary>
	private MessageListener listener;
	
	/// <summary>
	/// Holds the operation started by BeginLoad; LoadWait polls it until it reports done.
	/// </summary>
	AsyncOperation sync;

	//**************************************
	// Style References
	//**************************************
	/// <summary>
	/// The GUI skin to draw dialogs.
	/// </summary>
	public GUISkin dialogSkin;
	/// <summary>
	/// The GUI skin to draw dialog configuration objects.
	/// </summary>
	public GUISkin dialogConfigSkin;

	//**************************************
	// Prefab References
	//**************************************
	public GameObject alertDialogPrefab;
	public GameObject confirmDialogPrefab;
	public GameObject loadingDialogPrefab;
	public GameObject timedDialogPrefab;
	public GameObject tutorialDialogPrefab;
	
	/// <summary>
	/// Keyed by the concrete type name of each renderer component, so the generic lookups use
	/// typeof(T).Name. If two tagged objects carry the same component type, the later one found
	/// overwrites the earlier.
	/// </summary>
	private Dictionary<string, IDialogRenderer> dialogTable;

	public bool freezeGame = false;

	public int memoryThreshold = 768;


	//*****************************
	// Winner Dialog
	//*****************************
	/// <summary>
	/// The name of the Winner Dialog.
	/// </summary>
	public string WinnerDialog = "WinnerDialog";

	
	/// <summary>
	/// A second manager destroys its own GameObject and returns before DontDestroyOnLoad. Only the
	/// first one builds the table, registers the listener actions and persists.
	/// </summary>
	void Awake()
	{		
		//Singleton Implementation
		if(instance != null && instance != this)
		{
			Destroy(gameObject);
			return; 
		}
		else
		{
			instance = this;
			initDialogs();
			listener = GetComponent<MessageListener>();
			listener.AddMessageAction("LoadMenuScene", LoadMenuScene);
			listener.AddMessageAction("LoadGameScene", LoadGameScene);
		}
		
		DontDestroyOnLoad(this.gameObject);
	}

	void Start()
	{
		
	}

	/// <summary>
	/// Runs after each scene load. The Instance check keeps a duplicate that is pending destruction
	/// from rebuilding the table, and the rebuild picks up the renderers that belong to the new
	/// scene.
	/// </summary>
	void OnLevelWasLoaded(int i)
	{
		if (this == DialogManager.Instance)
		{
			initDialogs();
		}
	}

	private void initDialogs()
	{
		// A new dictionary replaces the old one, so entries from the previous scene do not carry
		// over.
		dialogTable = new Dictionary<string, IDialogRenderer>();

		// FindGameObjectsWithTag returns only active objects, so a tagged dialog that is inactive
		// at this moment is not registered.
		List<GameObject> dialogs = new List<GameObject>(GameObject.FindGameObjectsWithTag("Dialog"));
		foreach (GameObject dialog in dialogs)
		{
			MonoBehaviour[] behaviours = dialog.GetComponents<MonoBehaviour>();
			
			foreach (MonoBehaviour m in behaviours)
			{
				// GetComponents can yield null entries for components whose script is missing, so
				// those are skipped before the type test.
				if(m != null)
				{
					if (m is IDialogRenderer)
					{
						IDialogRenderer d = m as IDialogRenderer;
						
						dialogTable[d.GetType().Name] = d;
						
					}
				}
			}
		}
	}

	void OnGUI()
	{
		if (dialogTable == null)
			return;
		// Enumerating a copy keeps the loop valid if a renderer's Draw leads to dialogTable being
		// changed or rebuilt.
		foreach (IDialogRenderer renderer in new List<IDialogRenderer>(dialogTable.Values))
		{
			if (renderer.isActive())
				renderer.Draw();
		}
	}

	void Update()
	{
		// Builds the table lazily when no rebuild has happened yet, so the loop below always has a
		// dictionary.
		if (dialogTable == null) 
		{
			initDialogs();
		}

		DialogActive = false;

		foreach(IDialogRenderer renderer in dialogTable.Values)
		{
			if (renderer.isActive()) 
			{ 
				DialogActive = true;
			}
		}
	}

	public void  ShowAlert(string message)
	{
		// Fills in the localized default title and defers to the two-string overload.
		ShowAlert(LocalizationManager.Instance["Dialog.Alert.Default.Title"], message);
	}

	// every caller passes (title, message)
	public void ShowAlert(string title, string message)
	{
		MessageParams m = new MessageParams("CreateDialog");
		m["Prefab"] 		= alertDialogPrefab;
		m["Message"] 		= message;
		m["Title"] 			= title;
		// The confirm reaction here is a message name; the delegate overload below sets
		// ConfirmAction instead.
		m["ConfirmMessage"] = "alertDialogConfirmed";
		MessengerService.Instance.PostMessage(m);
	}
	
	public void ShowConfirm(string message)
	{
		// Uses "confirmDialogConfirmed" as the confirm message name and leaves both labels and the
		// cancel message null.
		ShowConfirm(message, "confirmDialogConfirmed");
	}

	public void ShowConfirm(string message, string onConfirm)
	{
		ShowConfirm(message, null, onConfirm, null, null);
	}

	public void ShowConfirm(string message, string confirmLabel, string onConfirm, string cancelLabel, string onCancel) 
	{
		MessageParams m = new MessageParams("CreateDialog");
		m["Prefab"] 		= confirmDialogPrefab;
		m["Message"] 		= message;
		m["ConfirmLabel"]   = confirmLabel;
		m["CancelLabel"]    = cancelLabel;
		m["ConfirmMessage"] = onConfirm;
		m["CancelMessage"] = onCancel;
		MessengerService.Instance.PostMessage(m);
	}

	public void ShowLoading()
	{
		// Both the parameterless and one-argument forms end here with "loadingComplete" as the
		// close message.
		string loading = LocalizationManager.Instance["Dialog.Loading.DefaultMessage"];
		ShowLoading(loading, "loadingComplete");
	}

	public void ShowLoading(string message)
	{
		ShowLoading(message, "loadingComplete");
	}

	public void ShowLoading(string message, string onComplete)
	{
		MessageParams m = new MessageParams("CreateDialog");
		m["Prefab"] 		= loadingDialogPrefab;
		m["Message"] 		= message;
		m["OnCloseMessage"] = onComplete;		
		// Posted with MessageMode.Immediate, while HideLoading posts with MessageMode.LateUpdate.
		MessengerService.Instance.PostMessage(m, MessageMode.Immediate);	
	}
	
	public void UpdateLoading(string message)
	{
		// Carries no prefab, only the new text for the loading dialog.
		MessageParams m = new MessageParams("UpdateLoadingMessage");
		m["Message"] = message;
		MessengerService.Instance.PostMessage(m);
	}

	public void HideLoading(Valtelor.APIRequest request)
	{
		HideLoading ();
	}

	public void HideLoading()
	{
		MessageParams m = new MessageParams("DestroyDialog");
		// The dialog to destroy is identified by the same prefab reference that ShowLoading used
		// to create it.
		m["Prefab"] = loadingDialogPrefab;
		MessengerService.Instance.PostMessage(m, MessageMode.LateUpdate);
	}
	
	public void ShowTimedDialog(float duration, string message)
	{
		ShowTimedDialog(duration, message, "timedDialogComplete");
	}

	public void ShowTimedDialog(float duration, string message, string onComplete)
	{
		MessageParams m 	= new MessageParams("CreateDialog");
		m["Prefab"] 		= timedDialogPrefab;
		m["Message"] 		= message;
		m["Duration"] 		= duration;
		m["ConfirmMessage"] = onComplete;
		MessengerService.Instance.PostMessage(m);
	}

	public void ShowLoadLevel(string levelname) 
	{
		ShowLoadLevel(levelname, null, null);
	}

	public void ShowLoadLevel(string levelname,  System.Action onBeginLoad)
	{
		ShowLoadLevel(levelname, null, onBeginLoad);
	}

	public void ShowLoadLevel(string levelname, string scene)
	{
		ShowLoadLevel(levelname, scene, null);
	}

	public void ShowLoadLevel(string levelname, string scene, System.Action onBeginLoad)
	{
		// The callback runs before the loading dialog is shown and before the scene load starts.
		if (onBeginLoad != null) {
			onBeginLoad();
		}
		BeginLoad(levelname, scene);
	}

	public void BeginLoad(string level, string scene)
	{
		this.ShowLoading(LocalizationManager.Instance["Dialog.LoadLevel.Title"]);
		// Only null falls back to AppSettings.GameScene; an empty string is passed on to
		// LoadLevelAsync unchanged.
		if (scene == null) {
			scene = MenuManager.Instance.AppSettings.GameScene;
		}
		sync = Application.LoadLevelAsync(scene);
		// Started by name, so it can also be stopped by name with StopCoroutine("LoadWait").
		StartCoroutine("LoadWait");
	}
	
	/// <summary>
	/// Checks the load once per frame and hides the loading dialog when progress goes strictly
	/// above 0.9. For example, progress 0.95 triggers the hide. If the load finishes before such a
	/// frame is seen, the hide happens after the loop, and the hidden flag keeps it to a single
	/// hide request.
	/// </summary>
	IEnumerator LoadWait() {
		
		bool hidden = false;
		while (!sync.isDone) {
			if (sync.progress > 0.9f && !hidden) {
				HideLoading();
				hidden = true;
			}
			yield return new WaitForEndOfFrame();
		}
		if (!hidden) {
			HideLoading();
		}
	}

	/// <summary>
	/// Shows the alert.
	/// </summary>
	/// <param name='message'>
	/// Message to display.
	/// </param>
	/// <param name='onConfirm'>
	/// On confirm delegate. Called when the player acknowledges the dialog.
	/// </param>
	public void ShowAlert(string message, System.Action onConfirm)
	{
		ShowAlert(LocalizationManager.Instance["Dialog.Alert.Default.Title"], message, onConfirm);
	}

	/// <summary>
	/// Shows the alert.
	/// </summary>
	/// <param name="title">
	/// Title.
	/// </param>
	/// <param name="message">
	/// Message.
	/// </param>
	/// <param name="onConfirm">
	/// On confirm delegate. Called when the player acknowledges the dialog.
	/// </param>
	public void ShowAlert(string title, string message, System.Action onConfirm)
	{
		MessageParams m = new MessageParams("CreateDialog");
		m["Prefab"] 		= alertDialogPrefab;
		m["Message"] 		= message;
		m["Title"] 			= title;
		// Passes the delegate under ConfirmAction rather than a confirm message name.
		m["ConfirmAction"] = onConfirm;
		MessengerService.Instance.PostMessage(m);
	}

	/// <summary>
	/// Shows the choice.
	/// </summary>
	/// <param name="title">
	/// Title.
	/// </param>
	/// <param name="message">
	/// Message.
	/// </param>
	/// <param name="stackedButtons">
	/// If <c>true</c>,  stack the buttons vertically.
	/// </param>
	/// <param name="leftButtonTitle">
	/// Left Button title.
	/// </param>
	/// <param name="leftButtonAction">
	/// Left button action.
	/// </param>
	/// <param name="rightButtonTitle">
	/// Right Button title.
	/// </param>
	/// <param name="rightButtonAction">
	/// Right Button action.
	/// </param>
	public void ShowChoice(string  title, 
	                       string  message, 
	                       bool    stackedButtons, 
			               bool    displayCancelX,					                       
	                       string  leftButtonTitle,

	                       System.Action leftButtonAction, 
	                       string  rightButtonTitle,
	                       System.Action rightButtonAction)
	{
		// Configured directly on the table's instance rather than through a message, at depth
		// -200.
		ChoiceDialog choice         = GetDialog<ChoiceDialog>();
		choice.setDepth(-200);
		choice.setTitle(title);
		choice.setMessage(message);
		choice.setActive(true);
		
		choice.setStackButtons(stackedButtons);
		choice.setDisplayCancelX(displayCancelX);
		choice.setButton1(leftButtonTitle);
		choice.setButton2(rightButtonTitle);
		
		// Handlers are added with +=, so handlers attached by earlier calls stay attached
		// alongside the new ones.
		choice.onLeftPressed += leftButtonAction;
		choice.onRightPressed += rightButtonAction;
	}


	/// <summary>
	/// Shows the multibutton dialog.
	/// </summary>
	/// <param name="title">
	/// Title.
	/// </param>
	/// <param name="buttons">
	/// Button titles.
	/// </param>
	/// <param name="actions">
	/// Actions.
	/// </param>
	public void ShowMultibuttonDialog(string title, 
			                          bool   displayCancelX, 
			                          List<string> buttons, 
			                          params System.Action[] actions   )
	{
		// Converts the list to an array and hands off to the array overload.
		ShowMultibuttonDialog(title, displayCancelX, buttons.ToArray(), actions);
	}

	public void ShowMultibuttonDialog(string title, 
	                                  bool   displayCancelX, 
	                                  string[] buttons, 
	                                  params System.Action[] actions)
	{
		MultibuttonDialog dialog = GetDialog<MultibuttonDialog>();
		dialog.setDepth(-200);
		dialog.setTitle(title);
		dialog.setDisplayCancelX(displayCancelX);
		dialog.setButtonNames(buttons);
		dialog.setButtonActions(actions);
		dialog.setActive(true);
	}
	
	public void ShowLoading(bool overlaid, bool showIndicator, bool tilebarEnabled, string message)
	{
		ShowLoading(message);
	}

	public void ShowLoading(Valtelor.APIRequest request)
	{
		// Falls back to the localized default text when the request carries no APILoadingData.
		APILoadingData data = request.GetExternalData<APILoadingData>();
		string message = LocalizationManager.Instance["Dialog.Loading.DefaultMessage"];
		if (data != null)
		{
			message = data.LoadingMessage;
		}
		ShowLoading(message);
	}
	
	public void ShowTimedDialog(float duration, string message, System.Action onCompleteDelegate)
	{
		MessageParams m 	= new MessageParams("CreateDialog");
		m["Prefab"] 		= timedDialogPrefab;
		m["Message"] 		= message;
		m["Duration"] 		= duration;
		// The completion reaction is a delegate under "OnCompleteDelegate", not a ConfirmMessage
		// name as in the string overload.
		m["OnCompleteDelegate"] = onCompleteDelegate;
		MessengerService.Instance.PostMessage(m);
	}

	public void ShowWinnerDialog(bool showInstantReplay)
	{
		// Logs an error and returns when the configured winner dialog name is null or empty.
		if (string.IsNullOrEmpty(WinnerDialog))
		{
			Debug.LogError("DialogManager: Winner Dialog string is not set!");
			return;
		}

		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("showInstantReplay", showInstantReplay);
		
		// WinnerDialog must equal the type name of a registered renderer; otherwise GetDialog
		// returns an ErrorDialog, whose showDialog does nothing.
		IDialogRenderer d = GetDialog(WinnerDialog);
		d.showDialog(data);
	}

	public void ShowWinnerDialog(bool showInstantReplay, 
			                     System.Action onMainMenu, 
			                     System.Action onPlayAgain, 
			                     System.Action onNextLevel, 
			                     System.Action onCommentRate,
			                     System.Action onInstantReplay)
	{
		if (string.IsNullOrEmpty(WinnerDialog))
		{
			Debug.LogError("DialogManager: Winner Dialog string is not set!");
			return;
		}
		
		// Every key is present even when its delegate is null, so the dialog receives all six
		// entries.
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("showInstantReplay", showInstantReplay);
		data.Add("onMainMenu", onMainMenu);
		data.Add("onPlayAgain", onPlayAgain);
		data.Add("onNextLevel", onNextLevel);
		data.Add("onCommentRate", onCommentRate);
		data.Add("onInstantReplay", onInstantReplay);
		
		IDialogRenderer d = GetDialog(WinnerDialog);
		d.showDialog(data);
	}

	public void ShowDialog<DialogType>(int depth) where DialogType : IDialogRenderer
	{
		// The dialog is made active before its depth is set.
		IDialogRenderer dialog = GetDialog(typeof(DialogType).Name);
		dialog.setActive (true);
		dialog.setDepth (depth);
	}
	
	public void HideDialog<DialogType>() where DialogType : IDialogRenderer
	{
		IDialogRenderer dialog = GetDialog(typeof(DialogType).Name);
		dialog.setActive (false);
	}

	public void HideDialog(string activeDialog)
	{
		IDialogRenderer dialog = GetDialog(activeDialog);
		dialog.setActive (false);
	}

	public DialogType GetDialog<DialogType>() where DialogType : IDialogRenderer
	{
		// When the name is missing, the fallback ErrorDialog is returned, and casting it to a
		// concrete dialog type throws InvalidCastException.
		return (DialogType)GetDialog (typeof(DialogType).Name);
	}

	public IDialogRenderer GetDialog(string activeDialog)
	{
		// A missing name is logged and answered with a fresh ErrorDialog, so callers that only
		// call interface methods keep running.
		if (!dialogTable.ContainsKey(activeDialog)) 
		{
			Debug.LogError (activeDialog + " does not exist in the dialog table!");
			return new ErrorDialog();
		}

		IDialogRenderer renderer = dialogTable [ activeDialog ];

		return renderer;
	}

	private void LoadMenuScene(MessageParams m)
	{
		MenuIdentifier ms = m.GetParameter<MenuIdentifier>("MenuIdentifier");

		// Passes the identifier's sceneName on; a null sceneName means BeginLoad loads
		// AppSettings.GameScene.
		ShowLoadLevel(string.Empty, ms.sceneName);

	}


	private void LoadGameScene(MessageParams m)
	{
		ShowLoadLevel("Loading mission...", m.GetParameter<MenuIdentifier>("MenuIdentifier").sceneName);
	}

	/// <summary>
	/// Polls for the active level's files under PersistentDataPath, waiting one second between
	/// checks. maxWait starts at 20 and each failed check subtracts 1, so after 20 failures the
	/// loop exits as a failure. A null ActiveLevel also ends in failure, as does a level with no
	/// objects when object data is required.
	/// </summary>
	private IEnumerator CheckLevelIsOnDisk(MessageParams m)
	{
		bool running = true;
		bool exit = false;
		float maxWait = 20f;
		float delay = 1.0f;

		do 
		{
			if (maxWait <= 0f)
			{
				exit = true;
				break;
			}

			DefaultGameLevel level = MenuManager.Instance.ActiveLevel;
			bool levelOK = true;
			bool objectsOk = true;

			if (level == null)
			{
				exit = true;
				break;
			}

			// A gameLevelId of 0 skips the level file check, leaving levelOK true.
			if (MenuManager.Instance.AppSettings.GamePlayRequiresLevelData && level.gameLevelId != 0)
			{
				string levelPath = string.Format ("{0}/{1}/{2}", 
				                                 MenuManager.Instance.PersistentDataPath, 
				                                 "GameLevels",
				                                 level.gameLevelId);
				levelOK = System.IO.File.Exists(levelPath);
			}
			
			if (MenuManager.Instance.AppSettings.GamePlayRequiresObjectData)
			{
				if (level.GameObjects.Count > 0)
				{
					foreach (DefaultGameLevelObject go in level.GameObjects)
					{
						string goPath = string.Format("{0}/{1}/{2}",
						                              MenuManager.Instance.PersistentDataPath,
						                              "GameObjects",
						                              go.gameObjectId);
						// The &= means a single missing object file fails the whole check.
						objectsOk &= System.IO.File.Exists(goPath);
					}
				}
				else
				{
					Debug.Log(string.Format("Level #{0} has no DefaultGameLevelObjects and Gameplay requires object data",level.GameLevelId));
					exit = true;
					break;
				}
			}

			if (levelOK && objectsOk)
			{
				running = false;
			}
			else
			{
				maxWait -= delay;
				yield return new WaitForSeconds(delay);
			}
		} while(running);

		// On success the level loads by its LevelName and scene; on failure an alert offers a
		// return to the top of the navigation. Either way the loading dialog is hidden afterwards.
		if (!exit)
		{
			string levelName = m.GetParameter<string>("LevelName");
			MenuIdentifier mId = m.GetParameter<MenuIdentifier>("MenuIdentifier");
			ShowLoadLevel (levelName, mId.sceneName);
		}
		else
		{
			ShowAlert(LocalizationManager.Instance["Dialog.LoadLevel.LoadGame.Error"],
			          ()=>{MenuManager.Navigation.NavigateBackToTop();}
			          );
		}

		HideLoading();
	}

	/// <summary>
	/// Fallback answer for names missing from the table: it reports inactive, so OnGUI never draws
	/// it and Update never counts it. Its setters and Draw only log, its id is -1 and its depth
	/// int.MaxValue.
	/// </summary>
	public class ErrorDialog: IDialogRenderer
	{
		#region IDialogRenderer implementation

		public int getDialogId ()
		{
			return -1;
		}

		public bool isActive ()
		{
			return false;
		}

		public void setActive (bool active)
		{
			Debug.Log("You are accessing a default dialog in response to an error!");
		}

		public int getDepth ()
		{
			return int.MaxValue;
		}

		public void setDepth (int depth)
		{
			Debug.Log("You are accessing a default dialog in response to an error!");
		}

		public void Draw ()
		{
			Debug.Log("You are accessing a default dialog in response to an error!");
		}
		public void showDialog (Dictionary<string, object> data)
		{
		}
		
		#endregion
	}
}
