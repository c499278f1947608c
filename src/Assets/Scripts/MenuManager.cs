/*
 * A single persistent MonoBehaviour that activates menu GameObjects, keeps a static dictionary of
 * shared variables, and resolves the active mission, game, pack and level lazily from ids stored
 * in that dictionary. Navigation posts messages that arrive here: ChangeMenu activates a menu at
 * once, LoadMenuScene records a menu for InitMenus to activate after the next scene load, and
 * RestoreState marks the next activation as a back step. Setting any id clears the cached mission,
 * game, pack and level objects, and each setter cascades its reset downward. It also stores login
 * data in PlayerPrefs, sends lifecycle analytics and compares major.minor version strings.
 */
using System;
using System.Text;

using UnityEngine;
using System.Collections.Generic;
using Valtelor;

[RequireComponent(typeof(MessageListener))]
public class MenuManager : MonoBehaviour
{
    private MessageListener listener;

    public ApplicationSettings AppSettings;
    public MonoBehaviour[] scriptsTypesToRemainInactive;
    /// <summary>
    /// Script types that ActivateMenu leaves disabled when it shows a menu.
    /// </summary>
    Dictionary<System.Type, byte> ScriptTypesToRemainInactive = new Dictionary<System.Type, byte>();

    private List<GameObject> Menus = new List<GameObject>();
    private MonoBehaviour lastMenu;
    private MonoBehaviour currentMenu;

    private BackStack backStack;

    public event Action onBackAction;

    /// <summary>
    /// Back state that RestoreState records for the menu being restored; a forward activation
    /// clears it.
    /// </summary>
    public BackStackObject tempBackStackObject;
    public BackStackObject tempForwardStackObject;
    private bool backPressed;

    public GUISkin menuSkin;
    public GUISkin menuConfigSkin;

    public DefaultGameLevel levelToPreview;
    public string userProfileId; // For Now
    public string userProfileEmail; // For now

    List<string> nobackups = new List<string>();
    /// <summary>
    /// Paths collect only until the next Update, which clears the list every frame.
    /// </summary>
    public void SetNoBackup(string filepath)
    {
        nobackups.Add(filepath);
    }

    public NavigationSettings navigation;

    public ProfileContainer profiles;
    public ImageCacheContainer caches;
    public TutorialContainer tutorials;

    public AssetStatus DataFetchStatus;

    private DefaultMission activeMission;
    private DefaultGame activeGame;
    private DefaultGamePack activePack;
    private DefaultGameLevel activeLevel;

    /// <summary>
    /// Gets the login status.
    /// </summary>
    /// <value>The login status.</value>
    public bool LoginStatus
    {
        get
        {
            bool result = false;
            // The flag is stored as the string form of a bool, and when the key is missing it
            // defaults to the string for false.
            string stringStatus = PlayerPrefs.GetString("LoggedIn", false.ToString());
            result = bool.Parse(stringStatus);
            return result;
        }
        set
        {
            PlayerPrefs.SetString("LoggedIn", value.ToString());
        }
    }

    /// <summary>
    /// Gets the login account identifier.
    /// </summary>
    /// <value>The login account identifier.</value>
    public int LoginAccountId
    {
        get
        {
            return PlayerPrefs.GetInt("LoggedInAccountId", 0);

        }
        set
        {
            PlayerPrefs.SetInt("LoggedInAccountId", value);
        }
    }

    /// <summary>
    /// Gets the login device I.
    /// </summary>
    /// <value>The login device I.</value>
    public string LoginDeviceID
    {
        get
        {
            return PlayerPrefs.GetString("LoggedInDeviceId", string.Empty);

        }
        set
        {
            PlayerPrefs.SetString("LoggedInDeviceId", value);
        }
    }

    /// <summary>
    /// Gets or sets the last mission update.
    /// </summary>
    /// <value>The last mission update.</value>
    public long LastMissionUpdate
    {
        get
        {
            // A zero account id counts as not logged in and yields 0 without reading PlayerPrefs.
            if (MenuManager.Instance.LoginAccountId == 0)
                return 0;

            long result = 0;
            string stringStatus = PlayerPrefs.GetString(string.Format("MissionUpdate_{0}", MenuManager.Instance.LoginAccountId), "0");
            long.TryParse(stringStatus, out result);
            return result;
        }
        set
        {
            PlayerPrefs.SetString(string.Format("MissionUpdate_{0}", MenuManager.Instance.LoginAccountId), value.ToString());
        }
    }

    /// <summary>
    /// Writes into the shared variables under the same key format used by LastMissionUpdate, not
    /// into PlayerPrefs.
    /// </summary>
    public void StoreMissionUpdateTimestamp(long timestamp)
    {
        MenuManager.Instance[string.Format("MissionUpdate_{0}", MenuManager.Instance.LoginAccountId)] = timestamp;
    }

    public void StoreMissionUpdateTimestamp()
    {
        StoreMissionUpdateTimestamp(GetTimestamp());
    }

    public void MoveStoredMissionUpdateTimestampToPlayerPrefs()
    {
    }

    /// <summary>
    /// Milliseconds since the Unix epoch in UTC, truncated to a whole number.
    /// </summary>
    public static long GetTimestamp()
    {
        DateTime currentTime = DateTime.UtcNow;
        DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        TimeSpan span = currentTime - epoch;

        return (long)span.TotalMilliseconds;
    }

    public string PersistentDataPath
    {
        get;
        private set;
    }

    private string _uid = string.Empty;
    public string UniqueDeviceID
    {
        get
        {
            // The device identifier is read once and cached for later calls.
            if (string.IsNullOrEmpty(_uid))
            {
                _uid = SystemInfo.deviceUniqueIdentifier;
            }
            return _uid;
        }
    }

    string vendorId = string.Empty;
    public string VendorId
    {
        get
        {
            return vendorId;
        }

    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="MenuManager"/> is online.
    /// </summary>
    /// <value><c>true</c> if online; otherwise, <c>false</c>.</value>
    public bool Online
    {
        get
        {
            return APIHandler.Instance.HasInternetConnection;
        }
    }

    public DefaultMission ActiveMission
    {
        // Cached until the cache is cleared. If the MissionID key is absent, the cache is dropped
        // and null is returned.
        get
        {
            lock (missionLock)
            {
                if (MenuManager.SharedVariables.ContainsKey("MissionID"))
                {
                    if (activeMission == null)
                    {
                        activeMission = MenuManager.Instance.profiles.currentProfile.getMissionByID(MenuManager.Instance.MissionId);
                    }
                }
                else
                {
                    activeMission = null;
                }
            }
            return activeMission;
        }
        // Clearing the mission also clears game, pack and level through the chained private
        // setters.
        private set
        {
            activeMission = value;

            ActiveGame = null; // Reset Game if Mission changes
        }
    }

    public DefaultGame ActiveGame
    {
        get
        {
            // Takes gameLock and then missionLock through ActiveMission, because a game resolves
            // only through the active mission.
            lock (gameLock)
            {
                if (SharedVariables.ContainsKey("GameID"))
                {
                    if (activeGame == null)
                    {
                        if (ActiveMission != null)
                        {
                            activeGame = ActiveMission.getGameById(MenuManager.Instance.GameId);
                        }
                        else
                        {

                            activeGame = null;
                        }
                    }
                }
                else
                {
                    activeGame = null;
                }
            }
            return activeGame;
        }
        private set
        {

            activeGame = value;

            // Reset Pack if Game Changes
            ActivePack = null;
        }
    }

    public DefaultGamePack ActivePack
    {
        get
        {
            lock (packLock)
            {
                if (SharedVariables.ContainsKey("PackID"))
                {

                    if (activePack == null)
                    {
                        // When the mission, challenge and game ids are all zero, the pack comes
                        // from the profile: -1 gives the saved pack, -2 gives the community pack,
                        // and any other id is searched for in the profile's packs.
                        if (MissionId == 0 && ChallengeId == 0 && GameId == 0)
                        {
                            switch (PackId)
                            {
                                case -1: activePack = profiles.currentProfile.savedPack; break;
                                case -2: activePack = profiles.currentProfile.communityPack; break;
                                default: activePack = profiles.currentProfile.packs.Find(obj => obj.packId == PackId); break;
                            }
                        }
                        else
                        {
                            // Otherwise the pack resolves through ActiveGame, which in turn
                            // resolves ActiveMission.
                            if (ActiveGame == null)
                            {
                                activePack = null;
                            }
                            else
                            {
                                activePack = ActiveGame.getPackById(PackId);
                            }
                        }
                    }
                }
            }
            return activePack;
        }
        private set
        {
            activePack = value;

            // Reset level if Pack Changes
            ActiveLevel = null;
        }
    }

    public DefaultGameLevel ActiveLevel
    {
        get
        {
            lock (levelLock)
            {
                // Reading ActivePack here also resolves the game and mission behind it.
                if (ActivePack == null)   // This preps the Active Game
                    return null;

                if (SharedVariables.ContainsKey("LevelID"))
                {
                    if (activeLevel == null)
                    {
                        activeLevel = ActivePack.getGameLevelById(LevelId);
                        // When lookup fails and LevelID is 0, a blank level is created; Awake sets
                        // -1, so no blank level exists at startup.
                        if (activeLevel == null && LevelId == 0)
                        {
                            activeLevel = new DefaultGameLevel();
                        }
                    }
                }
            }
            return activeLevel;
        }
        private set
        {
            activeLevel = value;
        }
    }

    public int MissionId
    {
        // Reads 0 when the key is missing. The setter clears all four cached objects so they are
        // resolved again from the new id.
        get { return GetVariable<int>("MissionID"); }
        set
        {
            MenuManager.Instance["MissionID"] = value;
            UpdateReset();
        }
    }

    public int ChallengeId
    {
        get { return GetVariable<int>("ChallengeID"); }
        set
        {
            MenuManager.Instance["ChallengeID"] = value;
            UpdateReset();
        }
    }


    public int GameId
    {
        get { return GetVariable<int>("GameID"); }
        set
        {
            MenuManager.Instance["GameID"] = value;
            UpdateReset();
        }
    }

    public int PackId
    {
        get { return GetVariable<int>("PackID"); }
        set
        {
            MenuManager.Instance["PackID"] = value;
            UpdateReset();

            // Only a nonzero pack id sends the pack-chosen analytic.
            if (value != 0)
            {
                ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Pack_Chosen, value);
            }
        }
    }

    public int LevelId
    {
        get { return GetVariable<int>("LevelID"); }
        set
        {
            // Only the level cache is dropped; the mission, game and pack stay cached.
            MenuManager.Instance["LevelID"] = value;

            // Since a Level is By Use ... Delete the Temp
            ActiveLevel = null;
        }
    }

    /// <summary>
    /// The order is safe: each private setter also resets the levels below it.
    /// </summary>
    public void UpdateReset()
    {
        // Clear the cache
        ActiveMission = null;
        ActiveGame = null;
        ActivePack = null;
        ActiveLevel = null;
    }

    /// <summary>
    /// Each cached object has its own lock; the getters nest them from level down to mission.
    /// </summary>
    private object missionLock = new object();
    private object gameLock = new object();
    private object packLock = new object();
    private object levelLock = new object();

    #region Singleton Data
    private static MenuManager instance = null;

    /// <summary>
    /// Set in Awake and null until then, so members that go through Instance need the first Awake
    /// to have run.
    /// </summary>
    public static MenuManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Static, so the values outlive scene loads and any MenuManager instance.
    /// </summary>
    private static Dictionary<string, object> sharedVariables = new Dictionary<string, object>();

    public static NavigationSettings Navigation
    {
        get { return Instance.navigation; }
    }

    /// <summary>
    /// Write-only indexer; reads go through GetVariable.
    /// </summary>
    public object this[string s]
    {
        set { sharedVariables[s] = value; }
    }

    public static Dictionary<string, object> SharedVariables
    {
        get { return sharedVariables; }
    }

    /// <summary>
    /// Returns default(T) when the key is missing or the stored value is not a T. For example, an
    /// int 5 read as long yields 0, because a boxed int is not a long.
    /// </summary>
    public T GetVariable<T>(string s)
    {
        T result = default(T);
        if (sharedVariables == null)
        {
            sharedVariables = new Dictionary<string, object>();
        }
        if (sharedVariables.ContainsKey(s) && (sharedVariables[s] is T))
        {
            result = (T)sharedVariables[s];
        }
        return result;
    }
    public static T GetVariableStatic<T>(string s)
    {
        T result = default(T);
        if (sharedVariables == null)
        {
            sharedVariables = new Dictionary<string, object>();
        }
        if (sharedVariables.ContainsKey(s) && (sharedVariables[s] is T))
        {
            result = (T)sharedVariables[s];
        }
        return result;
    }
    #endregion

    private void Awake()
    {
        // Any later copy, such as one placed in a reloaded scene, destroys itself and keeps the
        // persisted instance.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        // This must come before the id setters below, which write through MenuManager.Instance.
        instance = this;

        Instance.PersistentDataPath = Application.persistentDataPath;
        Synerex.PFConstants.SYNEREX_HOST = AppSettings.RelayHost;
        Synerex.PFConstants.SYNEREX_PORT = AppSettings.RelayPort;
        PFTNManager.serverAddress = AppSettings.GameServerAddress;
        PFTNManager.serverPort = AppSettings.GameServerPort;

        // Writing the ids creates their keys, so the getters that check ContainsKey find them from
        // now on.
        MissionId = 0;
        ChallengeId = 0;
        GameId = 0;
        PackId = 0;
        LevelId = -1;



        // Menus are set up before the message handlers are registered.
        InitMenus();

        backStack = new BackStack();
        backPressed = false;

        // MessageListener is guaranteed by RequireComponent; these handlers receive the messages
        // posted by NavigationSettings.
        listener = GetComponent<MessageListener>();
        listener.AddMessageAction("LoadMenuScene", LoadMenuScene);
        listener.AddMessageAction("ChangeMenu", ChangeMenu);
        listener.AddMessageAction("RestoreState", RestoreState);

        GameObject.DontDestroyOnLoad(this.gameObject);
    }

    private void Start()
    {
    }


    void OnApplicationQuit()
    {
        UpdateReset();
            ValtelorAPI.SendAnalytic(AnalyticDefinedTags.App_Quit);
    }

    void OnLevelWasLoaded(int i)
    {
        // Only the persisted instance sets up the new scene's menus; a duplicate that Awake is
        // destroying skips this step.
        if (this == MenuManager.Instance)
        {
            InitMenus();
        }

        if (Instance.caches != null)
        {
            Instance.caches.ResetAllAssets(new string[] { "Valtelor/Configuration/Images" });
        }
    }

    private void InitMenus()
    {
        // Only menus tagged Menu and active at lookup time are found; each one gets Init and is
        // then hidden.
        Menus = new List<GameObject>(GameObject.FindGameObjectsWithTag("Menu"));
        foreach (GameObject menu in Menus)
        {
            menu.SendMessage("Init", SendMessageOptions.DontRequireReceiver);

            menu.SetActive(false);
        }

        // MenuToActivate is not cleared here, so every later scene load activates it again until
        // LoadMenuScene overwrites it.
        MenuIdentifier mData = GetVariable<MenuIdentifier>("MenuToActivate");
        if (mData != null)
        {
            ActivateMenu(mData, Navigation.GetForwardState());
        }
    }

    private void Update()
    {
        // When onBackAction has any subscriber, it replaces the default back navigation.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (onBackAction != null)
            {
                onBackAction();
            }
            else
            {
                if (backStack != null)
                {
                    onBack();
                }
            }
        }


        // Entries added through SetNoBackup last only until the end of this frame.
        nobackups.Clear();
    }

    public void AddIgnoreScriptForEnable(MonoBehaviour menuType)
    {
        // Dictionary.Add throws if the same type is registered twice.
        ScriptTypesToRemainInactive.Add(menuType.GetType(), 0);
    }


    public void ActivateMenu(MenuIdentifier menuId, BackStackObject fwdState)
    {
        // The forward state is stored even when the menu type fails to resolve below.
        tempForwardStackObject = fwdState;
        if (menuId != null && !string.IsNullOrEmpty(menuId.menuName))
        {
            // menuName has to resolve as a type name; the component is then matched by the short
            // Name of that type.
            System.Type t = System.Type.GetType(menuId.menuName);
            if (t == null)
            {
                Debug.LogError("The selected menu does not exist yet!");
                return;
            }

            // A forward activation drops the old back state, and a back activation drops the
            // forward state and consumes the back flag.
            if (!backPressed)
            {
                tempBackStackObject = null;
            }
            else
            {
                tempForwardStackObject = null;
                backPressed = false;
            }

            foreach (GameObject menu in Menus)
            {
                // A GameObject without the component is hidden, and OnHide is sent only if it was
                // visible. Every match is shown, so more than one menu can become active.
                MonoBehaviour m = menu.GetComponent(t.Name) as MonoBehaviour;
                if (m == null)
                {
                    if (menu.activeSelf)
                        menu.SendMessage("OnHide", SendMessageOptions.DontRequireReceiver);

                    menu.SetActive(false);
                }
                else
                {
                    // Records the shown menu's type name for currentMenuName.
                    Instance["CurrentMenu"] = t.Name;
                    menu.SetActive(true);

                    menu.SendMessage("OnShow", SendMessageOptions.DontRequireReceiver);

                    // Allow Specific Menu Scripts to Enable if Not in Ignore List
                    MonoBehaviour[] scripts = menu.GetComponents<MonoBehaviour>();
                    // Every script except the ignored types is enabled. Startup tutorials run for
                    // any component that implements the interface, even an ignored one.
                    foreach (MonoBehaviour s in scripts)
                    {
                        if (s != null && !ScriptTypesToRemainInactive.ContainsKey(s.GetType()))
                        {
                            s.enabled = true;
                        }

                        IShowsTutorialAtStartup tut = s as IShowsTutorialAtStartup;

                        if (tut != null)
                        {
                            tut.ShowTutorial();
                        }
                    }
                }
            }
        }
    }

    public void onBack()
    {
        Navigation.NavigateBack();
    }

    public void onRestoreInstanceState(BackStackObject obj)
    {
        tempBackStackObject = obj;
    }

    public string currentMenuName()
    {
        return GetVariable<string>("CurrentMenu");
    }

    /// <summary>
    /// Matches by GameObject name and then fetches the component with that same name, so the object
    /// has to be named after its menu type.
    /// </summary>
    public MonoBehaviour GetMenu(string typename)
    {
        foreach (GameObject go in Menus)
        {
            if (go.name.Equals(typename))
            {
                MonoBehaviour obj = go.GetComponent(typename) as MonoBehaviour;

                return obj;
            }
        }
        return null;
    }

    void OnApplicationPause(bool pause)
    {
        Debug.Log(string.Format("App pause status: {0}", pause));

        // Analytics are sent only once the API handler exists.
        if (APIHandler.Instance != null)
        {
            if (pause)
            {
                ValtelorAPI.SendAnalytic(AnalyticDefinedTags.EnteredBackground);
            }
            else
            {
                ValtelorAPI.SendAnalytic(AnalyticDefinedTags.EnteredForeground);
            }
        }
    }

    void OnApplicationFocus(bool focus)
    {
        Debug.Log(string.Format("App focus status: {0}", focus));

        if (APIHandler.Instance != null)
        {
            if (focus)
            {
                ValtelorAPI.SendAnalytic(AnalyticDefinedTags.EnteredForeground);
            }
            else
            {
                ValtelorAPI.SendAnalytic(AnalyticDefinedTags.EnteredBackground);
            }
        }
    }

    /// <summary>
    /// Checks if the (major & minor)version is higher than the App version
    /// </summary>
    /// <returns><c>true</c>, if newer version was checked, <c>false</c> otherwise.</returns>
    /// <param name="version">Version.</param>
    private bool CheckHighestVersion(string version)
    {
        // Parses the first two dot-separated parts of both strings as integers and needs at least
        // two; for example, 2.3 against app version 2.1 is true and 2.1 against 2.3 is false.
        string[] separators = { "." };
        string[] numbers1 = version.Split(separators, StringSplitOptions.None);
        string[] numbers2 = Instance.AppSettings.AppVersion.Split(separators, StringSplitOptions.None);
        int major1 = int.Parse(numbers1[0]);
        int minor1 = int.Parse(numbers1[1]);

        int major2 = int.Parse(numbers2[0]);
        int minor2 = int.Parse(numbers2[1]);

        //Compare major version numbers.
        if (major1 > major2)
        {
            return true;
        }
        //Compare minor version numbers.
        if (major1 == major2 && minor1 > minor2)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Flags that the update dialog should be shown.
    /// </summary>
    private void ShowUpdateDialog()
    {
        // Only sets the ShowUpdate shared flag.
        Instance["ShowUpdate"] = true;
    }

    /// <summary>
    /// LevelId 0 makes ActiveLevel produce a blank level when the pack has no level with id 0.
    /// </summary>
    public void SetToDefaultMission()
    {
        MissionId = 0;
        ChallengeId = 0;
        GameId = 0;
        PackId = 0;
        LevelId = 0;
    }

    public static bool CompareVersions(string currentValue, string checkValue)
    {
        // An empty or null value on either side gives false.
        if (string.IsNullOrEmpty(currentValue) || string.IsNullOrEmpty(checkValue))
            return false;

        string[] separators = { "." };
        string[] numberSet1 = currentValue.Split(separators, StringSplitOptions.None);
        string[] numberSet2 = checkValue.Split(separators, StringSplitOptions.None);
        int numberSet1Major = int.Parse(numberSet1[0]);
        int numberSet1Minor = int.Parse(numberSet1[1]);
        int numberSet2Major = int.Parse(numberSet2[0]);
        int numberSet2Minor = int.Parse(numberSet2[1]);

        // True when checkValue is at or above currentValue: with current 1.4, a check of 1.4 or
        // 2.0 is true and 1.3 is false.
        if ((numberSet2Major > numberSet1Major) || (numberSet2Major == numberSet1Major && numberSet2Minor >= numberSet1Minor))
            return true;
        return false;
    }

    public static int CompareVersionsForSort(string a, string b)
    {
        // An empty a sorts first, even when b is empty too.
        if (string.IsNullOrEmpty(a))
            return -1;

        if (string.IsNullOrEmpty(b))
            return 1;


        string[] separators = { "." };
        string[] numbers1 = a.Split(separators, StringSplitOptions.None);
        string[] numbers2 = b.Split(separators, StringSplitOptions.None);
        int major1 = int.Parse(numbers1[0]);
        int minor1 = int.Parse(numbers1[1]);
        int major2 = int.Parse(numbers2[0]);
        int minor2 = int.Parse(numbers2[1]);

        // Minors compare as numbers, so 1.10 against 1.9 gives 10 - 9 = 1 and sorts after it.
        if (major1 == major2)
        {
            return minor1 - minor2;
        }

        return major1 - major2;
    }

    /// <summary>
    /// Only records the menu; InitMenus activates it after the next scene load.
    /// </summary>
    private void LoadMenuScene(MessageParams m)
    {
        MenuIdentifier menu = m.GetParameter<MenuIdentifier>("MenuIdentifier");

        Instance["MenuToActivate"] = menu;
    }

    /// <summary>
    /// The target menu is in the loaded scene, so it is activated at once with the forward state
    /// posted alongside it.
    /// </summary>
    private void ChangeMenu(MessageParams m)
    {
        MenuIdentifier menu = m.GetParameter<MenuIdentifier>("MenuIdentifier");
        BackStackObject fwdState = m.GetParameter<BackStackObject>("ForwardState");
        ActivateMenu(menu, fwdState);
    }


    /// <summary>
    /// Marks the next ActivateMenu as a back step, so it keeps this back state and drops the
    /// forward state.
    /// </summary>
    private void RestoreState(MessageParams m)
    {
        BackStackObject bSObj = m.GetParameter<BackStackObject>("BackState");
        tempBackStackObject = bSObj;
        backPressed = true;
    }
}
