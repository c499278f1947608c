// The menu-side types: the messages a menu receives, and the indexes into NavigationSettings.CustomMenus
// (the numbers match the order of CustomMenus in Resources/Settings/NavigationSettings.json).

/// <summary>A menu screen: MenuManager sends it OnShow/OnHide (by SendMessage) when it is activated/hidden.</summary>
public interface IMenuVisibilty
{
    void OnShow();
    void OnHide();
}

/// <summary>A menu script that shows its tutorial when MenuManager activates its menu.</summary>
public interface IShowsTutorialAtStartup
{
    void ShowTutorial();
}

/// <summary>Indexes into NavigationSettings.CustomMenus.</summary>
public enum MenuIndex
{
    SignInSocial = 8,
    MultiplayerLobby = 9,
    PlayerStats = 13,
    NativePerfectFifteen = 16
}

public static class GamePlayManager
{
    /// <summary>Indexes into NavigationSettings.CustomMenus.</summary>
    public enum CustomMenuKeys
    {
        Sound = 0,
        Game = 1,
        Account = 3,
        Lobby = 4,
        GameMenu = 6
    }
}

/// <summary>Profile data kept in a BackStackObject's state.</summary>
public class ProfileInfoData
{
}
