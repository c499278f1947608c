// The menus scene ("EntryScene"): the root objects and the values a Unity scene file would hold.
// Menu objects (tag "Menu") are named after their menu: MainMenu, GameModeMenu, SettingsMenu, SettingsGameMenu,
// SettingsAccountMenu, ProfileMenu (EditProfileActions), ProfilesMenu, HowToMenu, LoadingMenu, PlayerStatsMenu,
// MultipleDeviceMenu, MultiplayerLobbyMenu, LeaderboardMenu, MissionMenu, MissionPreviewMenu, TournamentLobbyMenu,
// TournamentListMenu, TournamentDetailMenu, TournamentRoundMenu, QuickplayLobbyMenu, UserLevelObjectsMenu, LevelPreviewMenu.
// The widgets a script's fields link are blank NGUI widgets on children named after the field.
using System;
using System.Reflection;
using UnityEngine;

public static class MenusScene
{
    public static void Build()
    {
        ApplicationSettings app = Resources.Load<ApplicationSettings>("Settings/ApplicationSettings");

        new GameObject("MessengerService").AddComponent<MessengerService>();

        GameObject mm = new GameObject("MenuManager");
        mm.SetActive(false); // serialized fields are in place before Awake, as in a loaded scene
        MenuManager menus = mm.AddComponent<MenuManager>();
        menus.navigation = Resources.Load<NavigationSettings>("Settings/NavigationSettings");
        menus.AppSettings = app;
        menus.tutorials = Resources.Load<TutorialContainer>("Settings/TutorialContainer");
        menus.profiles = ScriptableObject.CreateInstance<ProfileContainer>();
        menus.caches = ScriptableObject.CreateInstance<ImageCacheContainer>();
        menus.scriptsTypesToRemainInactive = new MonoBehaviour[0];
        mm.AddComponent<MenuStart>();

        GameObject dm = new GameObject("DialogManager");
        dm.SetActive(false);
        DialogManager dialogs = dm.AddComponent<DialogManager>();
        dialogs.dialogSkin = Resources.Load<GUISkin>("Skins/DialogSkin");
        dialogs.alertDialogPrefab = BasicDialog("AlertDialog", false);
        dialogs.confirmDialogPrefab = BasicDialog("ConfirmDialog", true);
        dialogs.loadingDialogPrefab = Dialog<LoadingDialogActions>("LoadingDialog");
        dialogs.timedDialogPrefab = Dialog<TimedDialogActions>("TimedDialog");
        dialogs.tutorialDialogPrefab = Dialog<TutorialDialogActions>("TutorialDialog");
        ImguiDialog<ChoiceDialog>(dm).dividerTexture = new Texture2D(1, 1);
        MultibuttonDialog multi = ImguiDialog<MultibuttonDialog>(dm);
        multi.viewer = new ScrollViewer();
        multi.viewer.scrollARRect = new ARRect { rect = new Rect(0, 0, 460, 220) }; multi.viewer.scrollViewARRect = new ARRect { rect = new Rect(0, 0, 440, 400) };
        multi.buttonNames = new System.Collections.Generic.List<string>();

        GameObject api = new GameObject("APIHandler");
        api.SetActive(false);
        APIHandler handler = api.AddComponent<APIHandler>();
        handler.AppSettings = app;
        // the request-signing key parts (blank: the server stand-in checks signatures only when started with --secret)
        handler.Valtelor1 = ScriptableObject.CreateInstance<ValtelorYek1>();
        handler.Valtelor2 = ScriptableObject.CreateInstance<ValtelorYek2>();
        handler.Valtelor3 = ScriptableObject.CreateInstance<ValtelorYek3>();
        handler.Valtelor4 = ScriptableObject.CreateInstance<ValtelorYek4>();

        GameObject ads = new GameObject("ValtelorAdManager");
        ads.SetActive(false);
        ads.AddComponent<ValtelorAdManager>();

        new GameObject("LocationContainer").AddComponent<LocationContainer>();
        GameObject etcetera = new GameObject("EtceteraContainer");
        etcetera.AddComponent<EtceteraContainer>();
        etcetera.AddComponent<GCMManager>();

        GameObject root = new GameObject("UI Root");
        root.SetActive(false);
        root.AddComponent<DialogsActions>();

        Menu<MainMenuActions>(root, "MainMenu").gameObject.AddComponent<MessageListener>();
        GameObject resume = new GameObject("ResumeButton");   // enabled while a game is saved (BG_LEVEL_SETTINGS)
        resume.transform.parent = root.transform.Find("MainMenu");
        resume.AddComponent<UIButton>();
        resume.AddComponent<ResumeSavedGameButtonScript>();
        Menu<GameModeActions>(root, "GameModeMenu");
        Menu<SettingsActions>(root, "SettingsMenu");
        SettingsGameActions game = Menu<SettingsGameActions>(root, "SettingsGameMenu");
        GameObject music = new GameObject("MenuMusic");
        music.AddComponent<AudioSource>().clip = Resources.Load<AudioClip>("Configurations/Audio/MenuMusic");
        music.AddComponent<MessageListener>();
        music.AddComponent<AudioController>();
        music.AddComponent<MenuMusicRemote>();   // bgSoundURL blank: the music is the source's own clip
        game.musicObjects = new[] { music };
        On(game.musicSlider, game, "OnChangeMusic");
        Toggles(game, 1, "plays05:OnClick5", "plays10:OnClick10", "plays15:OnClick15", "plays20:OnClick20");
        Toggles(game, 2, "playsOffense:OnClickOffense", "playsDefense:OnClickDefense");
        Toggles(game, 3, "tutorialsEnabled:EnableTutorials", "tutorialsDisabled:DisableTutorials");
        SettingsAccountActions account = Menu<SettingsAccountActions>(root, "SettingsAccountMenu");
        Toggles(account, 4, "notificationEnabled:toggleNotificationEnabled", "notificationDisabled:toggleNotificationDisabled");
        Toggles(account, 5, "locationEnabled:toggleLocationEnabled", "locationDisabled:toggleLocationDisabled");
        ConfigObjects.ProfileEditor(Menu<EditProfileActions>(root, "ProfileMenu"));
        ProfilesActions profiles = Menu<ProfilesActions>(root, "ProfilesMenu", "profiles");
        profiles.dialogPrefab = dialogs.confirmDialogPrefab;
        profiles.profiles = Toggles(profiles, 6, "Profile1:OnClickProfile1", "Profile2:OnClickProfile2",
            "Profile3:OnClickProfile3", "Profile4:OnClickProfile4");
        foreach (UIToggle t in profiles.profiles) Widget<UILabel>(t, "Name");
        HowToActions howTo = Menu<HowToActions>(root, "HowToMenu", "videoPlayer");
        howTo.videoPlayer = Child(howTo, "videoPlayer").AddComponent<PlayVideo>();
        howTo.names = new[] { "Overview.mp4", "Kickoffs.mp4", "Dice.mp4", "Field.mp4", "RunsPasses.mp4" };
        LoadingActions loading = Menu<LoadingActions>(root, "LoadingMenu", "gameOver");
        loading.gameOver = Child(loading, "gameOver").AddComponent<PlayVideo>().GetComponent<UITexture>();
        loading.gameObject.AddComponent<SceneLoader>();
        GameObject tip = Child(loading, "QuickTipButton");   // a random quick tip while the player waits
        tip.AddComponent<UIButton>();
        tip.AddComponent<QuickTipTutorial>().tutorialIds = new[] { 1, 2, 3, 4 };
        Menu<PlayerStatsActions>(root, "PlayerStatsMenu");
        MultipleDeviceActions device = Menu<MultipleDeviceActions>(root, "MultipleDeviceMenu");
        Toggles(device, 7, "QuickGame:OnClickQuickGame", "HostGame:OnClickHostGame", "JoinGame:OnClickJoinGame");
        Menu<MultiplayerLobbyActions>(root, "MultiplayerLobbyMenu");
        Menu<LeaderboardActions>(root, "LeaderboardMenu");
        Menu<MissionListActions>(root, "MissionMenu");
        Menu<MissionDetailActions>(root, "MissionPreviewMenu");
        Menu<TournamentLobbyActions>(root, "TournamentLobbyMenu");
        Menu<TournamentListActions>(root, "TournamentListMenu");
        Menu<TournamentDetailActions>(root, "TournamentDetailMenu");
        Menu<TournamentRoundActions>(root, "TournamentRoundMenu");
        Menu<QuickplayLobby>(root, "QuickplayLobbyMenu");
        Menu<UserLevelObjectsMenu>(root, "UserLevelObjectsMenu");
        Menu<LevelPreviewMenu>(root, "LevelPreviewMenu");
        CompetitionScene.Build(root);

        ConfigObjects.Add();
        NetObjects.Menus();
        AdObjects.Add(ads, menus, dm, root.transform.Find("MainMenu").gameObject);
        StoreObjects.Add(root);

        // the scene's objects come up together: the menus are there when MenuManager.Awake looks for them
        root.SetActive(true);
        api.SetActive(true);
        ads.SetActive(true);
        mm.SetActive(true);
        dm.SetActive(true);
    }

    // A menu screen under the UI root, tagged "Menu", its widget fields linked (but those named in `own`).
    static T Menu<T>(GameObject root, string name, params string[] own) where T : MonoBehaviour
    {
        GameObject go = new GameObject(name);
        go.tag = "Menu";
        go.transform.parent = root.transform;
        T script = go.AddComponent<T>();
        Tabs(script);
        Link(script, own);
        return script;
    }

    // A prefab dialog (tag "Dialog") carrying T, its widget fields linked.
    public static GameObject Dialog<T>(string name, params string[] own) where T : MonoBehaviour
    {
        GameObject go = EngineHost.MakeAsset(new GameObject(name));
        go.tag = "Dialog";
        Link(go.AddComponent<T>(), own);
        return go;
    }

    // Alert (one button) or confirm (two) dialog: BasicDialogActions.
    public static GameObject BasicDialog(string name, bool cancel)
    {
        return cancel ? Dialog<BasicDialogActions>(name) : Dialog<BasicDialogActions>(name, "cancelLabel", "cancelButton");
    }

    public static GameObject ChoiceDialog() { return Dialog<ChoiceDialogActions>("ChoiceDialog"); }
    public static GameObject InfoDialog() { return Dialog<InfoDialogActions>("InfoDialog"); }

    // An IMGUI dialog (IDialogRenderer) under the DialogManager, tagged "Dialog". Its layout on the 800x480 grid:
    // the overlay fills the screen, the dialog box sits in the middle, its parts one row each down the box.
    static T ImguiDialog<T>(GameObject parent) where T : MonoBehaviour
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.tag = "Dialog";
        go.transform.parent = parent.transform;
        T d = go.AddComponent<T>();
        int row = 0;
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (f.FieldType != typeof(ARRect)) continue;
            ARRect r = new ARRect();
            if (f.Name.StartsWith("overlay")) r.rect = new Rect(0, 0, 800, 480);
            else if (f.Name.StartsWith("dialog")) r.rect = new Rect(0, 0, 500, 320);
            else { r.rect = new Rect(0, 0, 400, 40); r.screenPosition = new Vector2(0.5f, 0.1f + 0.1f * row++); }
            f.SetValue(d, r);
        }
        return d;
    }

    // Every public NGUI widget field of the script gets a blank widget on a child named after the field, a GameObject
    // field (not a prefab) a blank child; widget and object arrays start empty.
    static void Link(MonoBehaviour script, params string[] own)
    {
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;
            if (f.GetValue(script) != null || Array.IndexOf(own, f.Name) >= 0) continue;
            if (t.IsArray && (t.GetElementType() == typeof(GameObject) || typeof(Component).IsAssignableFrom(t.GetElementType())))
                f.SetValue(script, Array.CreateInstance(t.GetElementType(), 0));
            else if (typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(UILabel).Assembly && t != typeof(UIAtlas))
                f.SetValue(script, Child(script, f.Name).AddComponent(t));
            else if (t == typeof(GameObject) && !f.Name.EndsWith("Prefab"))
                f.SetValue(script, Child(script, f.Name));
        }
    }

    // Each "...Tab" widget is a toggle of the menu's tab group running OnChange<Tab>; a "...Toggle" field of the same
    // name links that toggle.
    static void Tabs(MonoBehaviour script)
    {
        int group = 100 + script.GetType().Name.GetHashCode() % 1000;
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (f.FieldType != typeof(UIWidget) || !f.Name.EndsWith("Tab")) continue;
            UIWidget tab = Widget<UIWidget>(script, f.Name);
            f.SetValue(script, tab);
            UIToggle toggle = tab.gameObject.AddComponent<UIToggle>();
            toggle.group = group;
            string method = "OnChange" + char.ToUpper(f.Name[0]) + f.Name.Substring(1);
            if (script.GetType().GetMethod(method) != null) On(toggle, script, method);
            FieldInfo linked = script.GetType().GetField(f.Name.Substring(0, f.Name.Length - 3) + "Toggle");
            if (linked != null && linked.FieldType == typeof(UIToggle)) linked.SetValue(script, toggle);
        }
    }

    static GameObject Child(Component parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    static T Widget<T>(Component parent, string name) where T : Component { return Child(parent, name).AddComponent<T>(); }

    // Toggles of one group ("field:method"), each running that method of the script on change; linked to the field of that name.
    static UIToggle[] Toggles(MonoBehaviour script, int group, params string[] specs)
    {
        UIToggle[] all = new UIToggle[specs.Length];
        for (int i = 0; i < specs.Length; i++)
        {
            string[] s = specs[i].Split(':');
            FieldInfo f = script.GetType().GetField(s[0]);
            UIToggle t = f != null ? (UIToggle)f.GetValue(script) : null;
            if (t == null) t = Widget<UIToggle>(script, s[0]);
            if (f != null) f.SetValue(script, t);
            t.group = group;
            On(t, script, s[1]);
            all[i] = t;
        }
        return all;
    }

    static void On(Component control, MonoBehaviour script, string method)
    {
        EventDelegate d = new EventDelegate(script, method);
        UIToggle toggle = control as UIToggle;
        if (toggle != null) toggle.onChange.Add(d);
        UISlider slider = control as UISlider;
        if (slider != null) slider.onChange.Add(d);
    }
}
