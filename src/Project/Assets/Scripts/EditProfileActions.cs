/*
 * Drives a profile screen that creates an account from a name, email and password, logs in an
 * existing account, or edits a logged-in account's name, while the player picks a league and a
 * mascot from one shared grid. Awake reads the stored league and mascot and fills the grid with
 * leagues. The two tab handlers rebuild that same grid with either leagues or the current league's
 * mascots, and each rebuild selects and recenters the stored choice after the grid repositions.
 * Toggle changes write back into the league and mascot fields, and every save path stores them and
 * the name through SaveProfileInfo before calling the LogInHandler or sending a profile edit
 * request.
 */
using UnityEngine;
using Synerex;
using Valtelor;
using Valtelor.Services.Responses;

/// <summary>
/// Every account action fetches this LogInHandler with GetComponent, so it has to sit on the same
/// object.
/// </summary>
[RequireComponent(typeof(LogInHandler))]
public class EditProfileActions : MonoBehaviour, IMenuVisibilty
{
	/// <summary>
	/// Fallbacks used by Awake when PlayerPrefs has no saved league index or mascot name.
	/// </summary>
	public string defaultLeagueIndex = "0";
	public string defaultMascotName = "mascot01";

	public UIInput nameField;
	public UIInput emailField;
	public UIInput passwordField;

	public UIWidget buttonWidget;
	public UIWidget formWidget;
	public UIGrid grid;
	public UIButton saveButton;

	public UIWidget leagueTab;
	public UIWidget mascotTab;

	public GameObject mascotListItemPrefab;
	public GameObject leagueListItemPrefab;

	public GameObject nameContainer;
	public GameObject emailContainer;
	public GameObject passwordContainer;

	private UserData userData;
	private UserProfileData activeUser;

	/// <summary>
	/// league holds a league index string and mascot holds a sprite name; OnChangeLogo updates them
	/// and SaveProfileInfo persists them.
	/// </summary>
	private string league;
	private string mascot;

	/// <summary>
	/// Set to false by OnClickCreate and to true by OnClickLogin; when no account is logged in, it
	/// decides which LogInHandler call OnClickSave makes.
	/// </summary>
	private bool loginMode = false;

	/// <summary>
	/// The selected tab gets this depth and the other tab gets one less, so the selected tab draws
	/// on top.
	/// </summary>
	private int selectDepth = 1;

	/// <summary>
	/// Back is followed only once an account id is set, so while the id is 0 the back action leaves
	/// the player on this screen.
	/// </summary>
	void PreventUnloggedInBack()
	{
	    if (MenuManager.Instance.LoginAccountId != 0)
	    {
	        MenuManager.Navigation.NavigateBack();
	    }
	}

	public void Awake()
	{
		GameController.SetActiveRecursively(formWidget.gameObject, false);
		GameController.SetActiveRecursively(buttonWidget.gameObject, false);

		// league is read before UpdateLeagueList because the reposition callback selects the grid
		// entry that matches it.
		league = PlayerPrefs.GetString("leagueIndex", defaultLeagueIndex);
		mascot = PlayerPrefs.GetString("teamLogo", defaultMascotName);
		UpdateLeagueList();
	}

	public void OnGUI()
	{

	}

	public void OnShow()
	{
		// Removing before adding keeps a single subscription even if OnShow runs several times
		// without OnHide.
		MenuManager.Instance.onBackAction -= PreventUnloggedInBack;
		MenuManager.Instance.onBackAction += PreventUnloggedInBack;

		// fill in name not login
		if (!MenuManager.Instance.LoginStatus)
		{
		    // When not logged in, the fields are cleared and only the choice buttons show; the
		    // form stays hidden until Create or Login is pressed.
		    ValtelorAPI.SendAnalytic("Profile_Create_Viewed");

			nameField.value = string.Empty;
			emailField.value = string.Empty;
			emailField.enabled = true;
			
			GameController.SetActiveRecursively(formWidget.gameObject, false);
			GameController.SetActiveRecursively(buttonWidget.gameObject, true);
		}
		else
	    {
		    // When logged in, the fields are filled from stored values and email is locked, since
		    // the edit request sends only the name.
		    nameField.value = PlayerPrefs.GetString("name");
		    emailField.value = PlayerPrefs.GetString("ValtelorLoginEmail", string.Empty);
		    passwordField.value = PlayerPrefs.GetString("ValtelorLoginPassword", string.Empty);
		    emailField.enabled = false;

			GameController.SetActiveRecursively(formWidget.gameObject, true);
			GameController.SetActiveRecursively(buttonWidget.gameObject, false);
		}

	    // OnShow shows only the name row; OnClickCreate and OnClickLogin change which rows are
	    // visible.
	    nameContainer.SetActive(true);
	    emailContainer.SetActive(false);
	    passwordContainer.SetActive(false);
	}

	public void OnHide()
	{
		MenuManager.Instance.onBackAction -= PreventUnloggedInBack;
	}

	public void OnChangeLogo()
	{
		// Finds the first item whose toggle is on and stops there. Items with a mascot set the
		// mascot sprite name, and all other items are treated as leagues and set the league index.
		foreach (Transform item in grid.GetChildList())
		{
			UIToggle toggle = item.GetComponent<UIToggle>();

			if (toggle.value)
			{
				SetupPlayerToggle option = item.GetComponent<SetupPlayerToggle>();

				if (option.mascot != null)
				{
					mascot = option.mascot.spriteName;
					Debug.Log("OnChangeLogo: " + mascot);
				}
				else
				{
					league = option._leagueIndex;
					Debug.Log("OnChangeLogo: " + league);
				}

				break;
			}
		}
	}

	public void OnClickCreate()
	{
		Debug.Log("OnClickCreate");

		
		loginMode = false;

		// show form
		GameController.SetActiveRecursively(buttonWidget.gameObject, false);
		GameController.SetActiveRecursively(formWidget.gameObject, true);

		nameContainer.SetActive(true);
		emailContainer.SetActive(true);
		passwordContainer.SetActive(true);
	}

	public void OnClickLogin()
	{
		Debug.Log("OnClickLogin");

		// show form
		loginMode = true;

		GameController.SetActiveRecursively(buttonWidget.gameObject, false);
		GameController.SetActiveRecursively(formWidget.gameObject, true);

		nameContainer.SetActive(false);
		emailContainer.SetActive(true);
		passwordContainer.SetActive(true);
	}

	public void OnClickPrevious()
	{
		// The current position is the league's index in the active list when the league tab is on,
		// otherwise the mascot's index within the current league.
		int i = 0;

		if (leagueTab.GetComponent<UIToggle>().value)
		{
			i = SingletonScript<MascotAtlasHelper>.Instance.activeLeagueIndicies.IndexOf(league) - 1;
		}
		else
		{
			i = SingletonScript<MascotAtlasHelper>.Instance.GetMascotIndexByName(league, mascot) - 1;
		}

		// Wraps backward: from index 0, i becomes -1 and is replaced by the last child, for
		// example 4 with five children.
		if (i < 0)
		{
			i = grid.GetChildList().Count - 1;
		}

		Transform t = grid.GetChild(i);
		// Turning this item's toggle on selects it; OnChangeLogo, hooked to each item's onChange,
		// reads the selection from the toggles.
		t.GetComponent<UIToggle>().value = true;

		System.Collections.IEnumerator enumlator = Recenter(t, false);

		StartCoroutine(enumlator);
	}

	public void OnClickNext()
	{
		int i = 0;

		if (leagueTab.GetComponent<UIToggle>().value)
		{
			i = SingletonScript<MascotAtlasHelper>.Instance.activeLeagueIndicies.IndexOf(league) + 1;
		}
		else
		{
			i = SingletonScript<MascotAtlasHelper>.Instance.GetMascotIndexByName(league, mascot) + 1;
		}

		int j = grid.GetChildList().Count;

		// Wraps forward: with five children and the current index 4, i is 5, which is not below 5,
		// so it resets to 0.
		if (i >= j)
		{
			i = 0;
		}

		Transform t = grid.GetChild(i);
		t.GetComponent<UIToggle>().value = true;

		System.Collections.IEnumerator enumlator = Recenter(t, false);

		StartCoroutine(enumlator);
	}

	public void OnClickCancel()
	{
		Debug.Log("OnClickCancel");

		// show
		if (MenuManager.Instance.LoginAccountId <= 0)
		{
			GameController.SetActiveRecursively(buttonWidget.gameObject, true);
			GameController.SetActiveRecursively(formWidget.gameObject, false);
		}
		else
		{
			MenuManager.Instance.navigation.NavigateBack();
		}
	}

	public void OnClickSave()
	{
		Debug.Log("OnClickSave");
		Debug.Log("Name: " + nameField.value);
		Debug.Log("Email: " + emailField.value);
		Debug.Log("Logo: " + mascot);
		// PlayerPrefs and the cached profile are written before any network call, so they keep the
		// choice even if the request fails.
		SaveProfileInfo();

		if( MenuManager.Instance.LoginAccountId <= 0 )
		{
				if( loginMode )
				{
					Log.i("Attempting to Login");
					GetComponent<LogInHandler>().onLogInClicked(emailField.value, passwordField.value);
				}
				else
				{
					Log.i("Attempting to Create a new profile");
					GetComponent<LogInHandler>().OnCreateAccountClicked(nameField.value, emailField.value, passwordField.value);
				}
		}
		else
		{
		    // For a logged-in account only the id and name are sent; league and mascot are kept
		    // locally.
		    ProfileEditRequest request = new ProfileEditRequest();

		    request.AccountID = MenuManager.Instance.LoginAccountId;
		    request.Name = nameField.value;

			request.OnRequestBegin += delegate(APIRequest obj) {
				// The loading dialog opens on begin and closes on end, whatever the outcome of the
				// request.
				DialogManager.Instance.ShowLoading("Saving Profile");
			};

		    request.OnRequestEnd += DialogManager.Instance.HideLoading;

		    request.OnRequestInvalid += delegate(APIRequest obj)
		    {
		    	// The server's message is read from the captured request object and shown as an
		    	// alert.
		    	ValtelorResponse response = request.GetResponse<ValtelorResponse>();

				DialogManager.Instance.ShowAlert(response.getMessage());
			};

		    request.OnRequestCompletion += delegate(APIRequest obj)
		    {
				// On success the screen navigates back; transport errors show the localized
				// server-unavailable alert instead.
				MenuManager.Instance.navigation.NavigateBack();
			};

		    request.OnRequestError += delegate(APIRequest obj)
		    {
				DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
			};

		    ValtelorAPI.ProfileEdit(request);
		}
	}

	public void OnClickSkip()
	{
		Debug.Log("OnClickSkip");

		System.Random rand = new System.Random();
		// rand.Next() is never negative, so the suffix runs from 0 to 9999; for example 123456
		// gives "Guest-3456".
		nameField.value = "Guest-" + rand.Next() % 10000;

		Debug.Log("Name: " + nameField.value);
		Debug.Log("Email: " + emailField.value);
		Debug.Log("Logo: " + mascot);
		SaveProfileInfo();

		GetComponent<LogInHandler>().OnSkipClicked();
	}

	public void OnClickFB()
	{
		// The social log-in paths also save the local choices first.
		SaveProfileInfo();
		GetComponent<LogInHandler>().onLogInWFacebookClicked();
	}

	public void OnClickTwitter()
	{
		SaveProfileInfo();
		GetComponent<LogInHandler>().onLogInWTwitterClicked();
	}

	public void OnChangeLeagueTab()
	{
		// UIToggle.current is the toggle raising the event; acting only when it turns on keeps the
		// other tab's switch-off from rebuilding the grid.
		if (UIToggle.current.value)
		{
			Debug.Log("OnChangeLeagueTab");
			leagueTab.depth = selectDepth;
			mascotTab.depth = selectDepth - 1;
			UpdateLeagueList();
		}
	}

	public void OnChangeMascotTab()
	{
		if (UIToggle.current.value)
		{
			Debug.Log("OnChangeMascotTab");
			leagueTab.depth = selectDepth - 1;
			mascotTab.depth = selectDepth;
			UpdateMascotList();
		}
	}

	void SaveProfileInfo()
	{
		Log.i("Storing username and team logo");

		// These keys are the ones Awake reads back and GameModeActions copies into the match
		// slots.
		PlayerPrefs.SetString("leagueIndex", league);
		PlayerPrefs.SetString("teamLogo", mascot);
		PlayerPrefs.SetString("name", nameField.value);

		Log.i("Getting cached FF profile");

		// Writes always go to cached profile 0, which is then made active and saved.
		UserProfileData user = UserData.sharedUser().profiles[0];

		Log.i("Storing username and team logo in cached profile");

		user.pUserName = nameField.value;
		user.pTeamLeague = league;
		user.pTeamLogo = mascot;

		Log.i ("Setting the cached profile as the user's active profile");

		UserData.sharedUser().setActiveProfile(0);

		Log.i("Saving cached profile...");

		UserData.sharedUser().saveProfiles();

		Log.i("Cached profile saved");
	}

	/// <summary>
	/// Waits one frame end so the grid layout is applied before centering; longWait adds 19 more,
	/// 20 frame ends in all, after a full rebuild.
	/// </summary>
	System.Collections.IEnumerator Recenter(Transform item, bool longWait)
	{
		yield return new WaitForEndOfFrame();

		if (longWait)
		{
			for (int i = 0; i < 19; ++i)
			{
				//UI adjustment (2) - static game at start up, require to adjust table view position every time given data
				yield return new WaitForEndOfFrame();
			}
		}

		UICenterOnChild center = grid.GetComponent<UICenterOnChild>();

		// Centering happens only when a UICenterOnChild is present on the grid and enabled.
		if (center != null && center.enabled)
		{
			center.CenterOn(item);
		}
	}

	void UpdateLeagueList()
	{
		// Every existing item is removed before the new set is added, so the child order matches
		// the source list order.
		while (grid.transform.childCount > 0)
		{
			NGUITools.Destroy(grid.transform.GetChild(0).gameObject);
		}

		foreach (string leagueIndex in SingletonScript<MascotAtlasHelper>.Instance.activeLeagueIndicies)
		{
			AddLeagueToList(leagueIndex);
		}

		// The callback is set before Reposition so the stored choice is selected once layout is
		// done.
		grid.onReposition = OnRepositionLeague;

		grid.Reposition();
	}

	void OnRepositionLeague()
	{
		// Child order matches activeLeagueIndicies because UpdateLeagueList adds the items in that
		// order.
		int index = SingletonScript<MascotAtlasHelper>.Instance.activeLeagueIndicies.IndexOf(league);

		Transform t = grid.GetChild(index);

		if (t != null)
		{
			t.GetComponent<UIToggle>().value = true;

			System.Collections.IEnumerator enumlator = Recenter(t, true);

			StartCoroutine(enumlator);
		}
	}

	void UpdateMascotList()
	{
		while (grid.transform.childCount > 0)
		{
			NGUITools.Destroy(grid.transform.GetChild(0).gameObject);
		}

		foreach (string name in SingletonScript<MascotAtlasHelper>.Instance.GetNames(league))
		{
			AddMascotToList(league, name);
		}

		grid.onReposition = OnRepositionMascot;

		grid.Reposition();
	}

	void OnRepositionMascot()
	{
		int index = SingletonScript<MascotAtlasHelper>.Instance.GetMascotIndexByName(league, mascot);
		
		Transform t = grid.GetChild(index);

		if (t != null)
		{
			t.GetComponent<UIToggle>().value = true;

			System.Collections.IEnumerator enumlator = Recenter(t, true);

			StartCoroutine(enumlator);
		}
	}

	GameObject AddLeagueToList(string leagueIndex)
	{
		// Each new item is parented to the grid with unit scale and zero local position, set up as
		// a league, and hooked to OnChangeLogo.
		GameObject go = Instantiate(leagueListItemPrefab) as GameObject;

		grid.AddChild(go.transform);

		go.transform.parent = 	grid.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;

		SetupPlayerToggle toggle = go.GetComponent<SetupPlayerToggle>();
		toggle.SetupLeague(leagueIndex);

		UIToggle uiToggle = go.GetComponent<UIToggle>();
		// The handler is bound by its method name as a string, so renaming OnChangeLogo silently
		// breaks selection tracking.
		uiToggle.onChange.Add(new EventDelegate(this, "OnChangeLogo"));

		GameController.SetActiveRecursively(go.gameObject, true);

		return go;
	}

	GameObject AddMascotToList(string leagueIndex, string spriteName)
	{
		GameObject go = Instantiate(mascotListItemPrefab) as GameObject;

		grid.AddChild(go.transform);

		go.transform.parent = 	grid.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;

		SetupPlayerToggle toggle = go.GetComponent<SetupPlayerToggle>();
		// Mascot items carry their league as well as their sprite name.
		toggle.SetupMascot(leagueIndex, spriteName);

		UIToggle uiToggle = go.GetComponent<UIToggle>();
		uiToggle.onChange.Add(new EventDelegate(this, "OnChangeLogo"));

		GameController.SetActiveRecursively(go.gameObject, true);

		return go;
	}
}
