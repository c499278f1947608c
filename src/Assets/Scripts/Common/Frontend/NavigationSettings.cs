/*
 * Keeps the navigation back stack and the menu targets for the app, and turns navigation requests
 * into messages for the menu manager. Callers first stage optional back and forward parameters. A
 * NavigateTo call then runs as a coroutine on MenuManager.Instance: after the frame ends it pushes
 * back-stack snapshots, moves the forward parameters into fwdState, and posts either LoadMenuScene
 * or ChangeMenu. NavigateBack pops a snapshot and posts RestoreState immediately. It then
 * navigates forward to the popped menu without storing the current one, so going back never pushes
 * a new entry. The backPressed flag blocks a second back request until RestoreState clears it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Valtelor;

public sealed class NavigationSettings : ScriptableObject
{
    /// <summary>
    /// Parameters captured by the last forward navigation, or null if none were staged; it is
    /// replaced on every navigation.
    /// </summary>
    [NonSerialized]
    private BackStackObject fwdState = null;
    /// <summary>
    /// Re-entry guard for back navigation; beginOnBack sets it and RestoreState clears it.
    /// </summary>
    [NonSerialized]
    private bool backPressed;
    /// <summary>
    /// Staged values that are copied into every back-stack entry made by the next navigation, then
    /// cleared.
    /// </summary>
    [NonSerialized]
    private Dictionary<string, object> backParams = new Dictionary<string, object>();
    [NonSerialized]
    private Dictionary<string, object> forwardParams = new Dictionary<string, object>();

    /// <summary>
    /// The string initializers set only menuName, so each sceneName has to come from the serialized
    /// asset data; otherwise NavigateTo rejects the identifier with an error.
    /// </summary>
    public MenuIdentifier MainMenu = "SelectGameMenu";
    /// <summary>
    /// An empty menuName marks the game target, which _NavigateTo lets through its menu-name check
    /// only when it is this exact instance.
    /// </summary>
    public MenuIdentifier Game = string.Empty;
    public MenuIdentifier PackMenu = "SelectPackMenu";
    public MenuIdentifier LevelMenu = "SelectLevelMenu";
    public MenuIdentifier LevelPreview = "CoreLevelPreviewMenu";
    public MenuIdentifier CommunityMenu = "CommunityMenu";
    public MenuIdentifier CommunityUserMenu = "CommunityUserMenu";
    public MenuIdentifier MySavedLevels = "SelectUserLevelMenu";
    public MenuIdentifier MyLevelObjects = "CoreUserLevelObjectsMenu";
    public MenuIdentifier SignUpMenu = "SignUpMenu";
    public MenuIdentifier LogInMenu = "LogInMenu";
    public MenuIdentifier ProfileMenu = "ProfileMenu";
    public MenuIdentifier UserProfileMenu = "UserProfileMenu";
    public MenuIdentifier EditProfileMenu = "EditProfileMenu";
    public MenuIdentifier FriendsListMenu = "FriendsListMenu";
    public MenuIdentifier GroupsListMenu = "GroupsListMenu";
    public MenuIdentifier GroupDetailMenu = "GroupDetailMenu";
    public MenuIdentifier CreateGroupMenu = "CreateGroupMenu";
	public MenuIdentifier LevelsListMenu = "LevelsListMenu";
    public MenuIdentifier LeaderboardMenu = "LeaderboardMenu";
    public MenuIdentifier MissionMenu = "MissionMenu";
    public MenuIdentifier MissionPreviewMenu = "MissionPreviewMenu";
    public MenuIdentifier ShopMenu = "ShopMenu";
    public MenuIdentifier AppSettingsMenu = "AppSettingsMenu";
    public MenuIdentifier CommentsMenu = "CommentsMenu";
    public MenuIdentifier FriendSelectorMenu = "FriendSelectorMenu";
    public MenuIdentifier ShareMissionMenu = "ShareMissionMenu";
    public MenuIdentifier PublishMenu = "UserAudienceMenu";
    public MenuIdentifier DigitalLockerMenu = "DigitalLockerMenu";
    public MenuIdentifier BadgesMenu = "BadgesMenu";
    public MenuIdentifier ContentPreviewMenu = "ContentPreviewMenu";

    public MenuIdentifier[] CustomMenus;

    /// <summary>
    /// Falls back to MainMenu the first time a navigation stores the current menu.
    /// </summary>
    [NonSerialized]
    public MenuIdentifier CurrentMenu;

    [NonSerialized]
    private BackStack backStack = new BackStack();

    /// <summary>
    /// Number of snapshots that a plain NavigateBack can pop before beginOnBack quits the
    /// application.
    /// </summary>
    public int BackStackCount
    {
        get { return backStack.Count; }
    }

    /// <summary>
    /// A later call with the same name overwrites the earlier value. Values stay staged until the
    /// next navigation clears them.
    /// </summary>
    public void SetBackParameter(string name, object data)
    {
        backParams[name] = data;
    }
    public void SetForwardParameter(string name, object data)
    {
        forwardParams[name] = data;
    }

    /// <summary>
    /// Replaces the forward state on every navigation, so stale parameters never carry over to a
    /// later menu.
    /// </summary>
    private void CreateForwardState()
    {
        fwdState = null;
        if (forwardParams.Count > 0)
        {
            // The dictionary copy keeps the snapshot intact when forwardParams is cleared next.
            fwdState = new BackStackObject((MenuIdentifier)string.Empty, new Dictionary<string, object>(forwardParams));

            forwardParams.Clear();
        }
    }

    /// <summary>
    /// Every call during one navigation copies the same staged backParams, so each pushed menu gets
    /// identical parameters.
    /// </summary>
    private BackStackObject CreateBackState(MenuIdentifier menu)
    {
        BackStackObject bso = new BackStackObject(menu, new Dictionary<string, object>(backParams));
        backStack.add(menu.menuName, bso);
        return bso;
    }

    public BackStackObject GetForwardState()
    {
        return fwdState;
    }

    /// <summary>
    /// Runs after the snapshots are taken, so parameters staged for one navigation never reach the
    /// next one.
    /// </summary>
    private void ClearParams()
    {
        backParams.Clear();
        forwardParams.Clear();
    }

    /// <summary>
    /// Stores the current menu on the back stack and adds no intermediate path.
    /// </summary>
    public void NavigateTo(MenuIdentifier menu)
    {
        NavigateTo(menu, true);
    }

    public void NavigateTo(MenuIdentifier menu, params MenuIdentifier[] menuPath)
    {
        NavigateTo(menu, true, menuPath);
    }

    /// <summary>
    /// Returns at once; validation and stack changes happen at the end of the frame inside the
    /// coroutine, so errors are logged later. MenuManager.Instance must exist when this is called.
    /// </summary>
    public void NavigateTo(MenuIdentifier menu, bool storeCurrent, params MenuIdentifier[] menuPath)
    {
        MenuManager.Instance.StartCoroutine(_NavigateTo(menu, storeCurrent, menuPath));
    }

    public void NavigateToGame(MenuIdentifier menu, bool storeCurrent = true)
    {
        NavigateToGame(menu, storeCurrent, null);
    }

    /// <summary>
    /// Works synchronously and posts LoadGameScene immediately, with no end-of-frame wait. The menu
    /// here needs only a sceneName, because no menu-name check is made.
    /// </summary>
    public void NavigateToGame(MenuIdentifier menu, bool storeCurrent, MessageParams data, params MenuIdentifier[] menuPath)
    {
        if (menu == null)
        {
            Debug.LogError("MenuIdentifier supplied to MenuManager::NavigateTo was null");
            return;
        }
        if (string.IsNullOrEmpty(menu.sceneName))
        {
            Debug.LogError("MenuIdentifier supplied to MenuManager::NavigateTo has not defined a scene");
            return;
        }

        // Setup Navigation Stack
        foreach (MenuIdentifier mID in menuPath)
        {
            // Path entries are pushed before the current menu, so the current menu ends up on top
            // and is popped first.
            CreateBackState(mID);
        }
        if (storeCurrent)
        {
            if (CurrentMenu == null)
            {
                CurrentMenu = MainMenu;
            }

            CreateBackState(CurrentMenu);
        }

        // Forward parameters are captured only after the back snapshots, and both staging
        // dictionaries are emptied before the target becomes current.
        CreateForwardState();
        ClearParams();
        CurrentMenu = menu;

        MessageParams m = null;
        if (data == null)
        {
            m = new MessageParams("LoadGameScene");
        }
        else
        {
            // The caller's parameters are carried over, and the menu identifier is then added
            // under its own key.
            m = new MessageParams("LoadGameScene", data.GetParameters());
        }

        m["MenuIdentifier"] = menu;
        MessengerService.Instance.PostMessage(m, MessageMode.Immediate);
    }

    /// <summary>
    /// Waiting for the end of the frame lets the current frame finish before the stack changes and
    /// the message is posted.
    /// </summary>
    IEnumerator _NavigateTo(MenuIdentifier menu, bool storeCurrent, params MenuIdentifier[] menuPath)
    {
        yield return new WaitForEndOfFrame();
        if (menu == null)
        {
            Debug.LogError("MenuIdentifier supplied to MenuManager::NavigateTo was null");
            yield break;
        }
        if (string.IsNullOrEmpty(menu.sceneName))
        {
            Debug.LogError("MenuIdentifier supplied to MenuManager::NavigateTo has not defined a scene");
            yield break;
        }
        // Reference comparison: only the Game field's own instance may have an empty menuName.
        if (!(menu == Game) && string.IsNullOrEmpty(menu.menuName))
        {
            Debug.LogError("MenuIdentifier supplied to MenuManager::NavigateTo has not defined a menu");
            yield break;
        }

        // Setup Navigation Stack
        if (menuPath != null)
        {
            // The null check is needed because NavigateBackToTop passes a null path.
            foreach (MenuIdentifier mID in menuPath)
            {
                CreateBackState(mID);
            }
        }
        if (storeCurrent)
        {
            if (CurrentMenu == null)
            {
                CurrentMenu = MainMenu;
            }

            CreateBackState(CurrentMenu);
        }

        CreateForwardState();
        ClearParams();
        CurrentMenu = menu;

        MessageParams m = null;
        // Switching to a menu in another scene only records it, and MenuManager activates it after
        // that scene loads; a menu in the loaded scene is switched directly through ChangeMenu.
        if (Application.loadedLevelName != menu.sceneName)
        {
            m = new MessageParams("LoadMenuScene");
        }
        else
        {
            m = new MessageParams("ChangeMenu");
        }

        m["MenuIdentifier"] = menu;
        // fwdState can be null here when no forward parameters were staged.
        m["ForwardState"] = fwdState;

        MessengerService.Instance.PostMessage(m, MessageMode.Update);
    }

    /// <summary>
    /// Returns false when a back request is already running. When the stack is empty and
    /// exitIfAtTop is true, it quits the application and clears the guard so later presses still
    /// register.
    /// </summary>
    private bool beginOnBack(bool exitIfAtTop)
    {
        if (backPressed)
        {
            return false;
        }
        backPressed = true;
        // Start at the top
        if (backStack.Count == 0 && exitIfAtTop)
        {
            Application.Quit();
            this.backPressed = false;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Pops one entry, or falls back to a fresh MainMenu entry when pop yields null. Its state is
    /// sent before navigating, so MenuManager knows the next activation is a back step.
    /// </summary>
    public void NavigateBack()
    {
        if (!beginOnBack(true))
        {
            return;
        }
        // Jump back to last menu.
        BackStackObject bso = backStack.pop();
        if (bso == null)
        {
            // go back to main.
            bso = new BackStackObject(MainMenu);
        }

        Debug.Log("BACKSTACK - onBack to " + bso.MenuName);
        RestoreState(bso);

        // storeCurrent is false here, so the menu being left is not pushed back onto the stack.
        NavigateTo(bso.menuIdentifier, false);
    }

    /// <summary>
    /// Pops count entries and shows the last one popped; for example, count 2 with entries A, B, C
    /// (C on top) lands on B.
    /// </summary>
    public void NavigateBack(int count)
    {
        if (!beginOnBack(true))
        {
            return;
        }
        BackStackObject bso = null;
        for (int i = 0; i < count; i++)
        {
            bso = backStack.pop();
        }
        Debug.Log("BACKSTACK - onBack (Count) to " + bso.MenuName);
        this.RestoreState(bso);
        NavigateTo(bso.menuIdentifier, false);
    }

    /// <summary>
    /// Pops until an entry's menu name matches. If none matches, the whole stack is popped and the
    /// bottom entry is used.
    /// </summary>
    public void NavigateBack(MenuIdentifier menu)
    {
        if (!beginOnBack(true))
        {
            return;
        }
        BackStackObject bso = null;
        for (int i = 0, n = backStack.Count; i < n; i++)
        {
            bso = backStack.pop();
            if (bso.MenuName.Equals(menu.menuName))
            {
                break;
            }
        }
        Debug.Log("BACKSTACK - onBack (MenuIdentifierS) to " + bso.MenuName);
        this.RestoreState(bso);
        NavigateTo(bso.menuIdentifier, false);
    }

    /// <summary>
    /// Passes false so an empty stack does not quit. It navigates to whatever popAll returns and
    /// leaves the stack empty.
    /// </summary>
    public void NavigateBackToTop()
    {
        if (!beginOnBack(false))
        {
            return;
        }
        var bso = backStack.popAll();
        Debug.Log("BACKSTACK - onBack (toTop) to " + bso.MenuName);
        RestoreState(bso);
        NavigateTo(bso.menuIdentifier, false, null);

    }
    /// <summary>
    /// Posted immediately so MenuManager records the back state and sets its own back flag before
    /// the deferred NavigateTo posts ChangeMenu; the guard is then released.
    /// </summary>
    private void RestoreState(BackStackObject obj)
    {
        MessageParams m = new MessageParams("RestoreState");
        m["BackState"] = obj;
        MessengerService.Instance.PostMessage(m, MessageMode.Immediate);
        backPressed = false;
    }

    /// <summary>
    /// Pushes an entry with no staged parameters. The scene name is copied by hand because the
    /// string conversion drops it.
    /// </summary>
    public void PushToBackStack(MenuIdentifier menu)
    {
        Debug.Log("BACKSTACK - Menu Force Added: " + menu.menuName);
        BackStackObject bso = new BackStackObject((MenuIdentifier)menu.menuName);
        bso.SceneName = menu.sceneName;
        backStack.add(menu.menuName, bso);
    }

    public void ClearBackStack()
    {
        Debug.Log("BACKSTACK - Cleared!");
        backStack.clearAll();
    }

    /// <summary>
    /// The amount is clamped to the stack size: 5 with 3 entries pops 3, and 0 or a negative amount
    /// pops nothing.
    /// </summary>
    public void ClearBackStack(int amount)
    {
        int count = Mathf.Min(amount, backStack.Count);
        Debug.Log("BACKSTACK - Cleared " + count.ToString() + " items");
        for (int i = 0; i < count; i++)
        {
            backStack.pop();
        }
    }
}
