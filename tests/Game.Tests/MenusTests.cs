/*
 * Drives the menus scene through its buttons and the Escape key, then checks which objects tagged
 * "Menu" are active and what PlayerPrefs hold. The constructor loads Scenes.First and runs four
 * frames before every test. Press and Escape each run a few frames after acting, so the menu
 * change is in place before the next assertion. Restart starts a new run on the same PlayerPrefs
 * folder, which lets tests check settings that should persist. Two tests open menus directly by
 * their CustomMenus index instead of through buttons.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The menu jobs through the Player's menus scene ("EntryScene"): MenuStart, MenuManager, NavigationSettings, the menu scripts.
    public class MenusTests : TestHost
    {
        public MenusTests()
        {
            EngineHost.LoadScene(Scenes.First);
            Frames(4);
        }

        /// <summary>
        /// Returns the names of active "Menu"-tagged objects in SceneObjects order. The tests
        /// compare it with one-element arrays, so they also assert that exactly one menu is shown.
        /// </summary>
        static string[] ActiveMenus()
        {
            return EngineHost.SceneObjects.Where(g => g.activeInHierarchy && g.CompareTag("Menu")).Select(g => g.name).ToArray();
        }

        /// <summary>
        /// GameObject.Find skips inactive objects, so the named menu must be showing. Otherwise
        /// Find returns null and SendMessage throws. The three frames let the resulting menu switch
        /// take effect.
        /// </summary>
        static void Press(string menu, string method, object arg = null)
        {
            GameObject.Find(menu).SendMessage(method, arg);
            Frames(3);
        }

        static void Escape()
        {
            EngineHost.PressKey(KeyCode.Escape);
            Frames(4);
        }

        [Fact]
        public void StartsOnTheMainMenu()
        {
            Assert.Equal(new[] { "MainMenu" }, ActiveMenus());
            Assert.Equal("MainMenuActions", MenuManager.Instance.currentMenuName());
            // The back stack starts empty. BackOnAnEmptyStackQuits relies on this, because Escape
            // on the main menu then has nothing to pop.
            Assert.Equal(0, MenuManager.Navigation.BackStackCount);
        }

        [Fact]
        public void SettingsThenEscapeBackToTheMainMenu()
        {
            Press("MainMenu", "OnClickSettings");
            Assert.Equal(new[] { "SettingsMenu" }, ActiveMenus());
            Press("SettingsMenu", "OnClickGame");
            Assert.Equal(new[] { "SettingsGameMenu" }, ActiveMenus());
            // Each Escape pops one level, mirroring the two forward presses. The stack count ends
            // back at zero.
            Escape();
            Assert.Equal(new[] { "SettingsMenu" }, ActiveMenus());
            Escape();
            Assert.Equal(new[] { "MainMenu" }, ActiveMenus());
            Assert.Equal(0, MenuManager.Navigation.BackStackCount);
        }

        static void Restart()
        {
            EngineHost.Reset(); // a new run of the Player on the same PlayerPrefs folder
            // Scenes are registered again after the reset, before Scenes.First is loaded into the
            // new run.
            Scenes.Register();
            EngineHost.LoadScene(Scenes.First);
            Frames(4);
        }

        [Fact]
        public void MusicVolumeAndPlayCallAreKeptAcrossARestart()
        {
            Press("MainMenu", "OnClickSettings");
            Press("SettingsMenu", "OnClickGame");
            // The slider and toggle values are set directly rather than through input. OnClickBack
            // below then leaves the menu, before the restart reads the values back.
            GameObject.Find("musicSlider").GetComponent<UISlider>().value = 0.8f;
            GameObject.Find("playsDefense").GetComponent<UIToggle>().value = true;
            Press("SettingsGameMenu", "OnClickBack");

            Restart();
            Press("MainMenu", "OnClickSettings");
            Press("SettingsMenu", "OnClickGame");
            // Exact float equality expects 0.8f to come back from PlayerPrefs unchanged.
            Assert.Equal(0.8f, GameObject.Find("musicSlider").GetComponent<UISlider>().value);
            Assert.True(GameObject.Find("playsDefense").GetComponent<UIToggle>().value);
            Press("SettingsGameMenu", "OnClickBack");   // a second visit saves the play call it shows
            // Turning playsDefense on shows up, after the second visit's Back, as the string
            // "Defense" under PLAY_CALL.
            Assert.Equal("Defense", PlayerPrefs.GetString("PLAY_CALL"));
        }

        [Fact]
        public void TheLoadingScreensQuickTipShowsARandomTipUnlessTutorialsAreOff()
        {
            Press("MainMenu", "OnClickPlay");
            Press("GameModeMenu", "OnClickSinglePlayer");
            Press("QuickTipButton", "ShowRandomQuickTip");
            string[] tips = MenuManager.Instance.tutorials.tutorials.Select(t => t.name).ToArray();
            // The dialog's title must be the name of one of the tutorials, so any random pick
            // passes.
            Assert.Contains(GameObject.Find("TutorialDialog(Clone)/titleLabel").GetComponent<UILabel>().text, tips);
            Press("TutorialDialog(Clone)", "OnClickOk");

            // Two Escapes step back out of the two menus opened above, so MainMenu is active again
            // for the next Press.
            Escape();
            Escape();
            Press("MainMenu", "OnClickSettings");
            Press("SettingsMenu", "OnClickGame");
            GameObject.Find("tutorialsDisabled").GetComponent<UIToggle>().value = true;
            Escape();
            Escape();
            Press("MainMenu", "OnClickPlay");
            Press("GameModeMenu", "OnClickSinglePlayer");
            Press("QuickTipButton", "ShowRandomQuickTip");
            // With tutorialsDisabled on, ShowRandomQuickTip creates no dialog, and Find returns
            // null.
            Assert.Null(GameObject.Find("TutorialDialog(Clone)"));
        }

        // Next on the league tab picks the second league, on the mascot tab its second mascot; Skip keeps them.
        [Fact]
        public void TheProfileEditorsNextPicksALeagueAndAMascotKeptAfterARestart()
        {
            Press("MainMenu", "OnClickProfile");
            Press("ProfileMenu", "OnClickNext");
            // Turning the tab toggle on switches the grid's contents. The two frames let the grid
            // refill before the next press.
            GameObject.Find("mascotTab").GetComponent<UIToggle>().value = true;
            Frames(2);
            Press("ProfileMenu", "OnClickNext");
            Press("ProfileMenu", "OnClickSkip");

            Restart();
            Press("MainMenu", "OnClickProfile");
            UIGrid grid = GameObject.Find("ProfileMenu/grid").GetComponent<UIGrid>();
            // Assert.Single also checks that only one toggle is on. Index "1" is the second league
            // counting from zero.
            Assert.Equal("1", Assert.Single(grid.GetChildList(), t => t.GetComponent<UIToggle>().value).GetComponent<SetupPlayerToggle>()._leagueIndex);
            GameObject.Find("mascotTab").GetComponent<UIToggle>().value = true;
            Frames(2);
            Assert.Equal("mascot02", Assert.Single(grid.GetChildList(), t => t.GetComponent<UIToggle>().value).GetComponent<SetupPlayerToggle>().mascot.spriteName);
        }

        [Fact]
        public void SinglePlayerGoesThroughTheLoadingScreenToTheGamePlayScene()
        {
            Press("MainMenu", "OnClickPlay");
            Assert.Equal(new[] { "GameModeMenu" }, ActiveMenus());
            Press("GameModeMenu", "OnClickSinglePlayer");
            Assert.Equal(new[] { "LoadingMenu" }, ActiveMenus());
            // Choosing single player writes the mode string before the loading menu starts
            // anything.
            Assert.Equal("SINGLE_PLAYER", PlayerPrefs.GetString(SceneLoader.GAME_TYPE_MODE));
            Press("LoadingMenu", "OnClickStartGame");
            Assert.Equal("GamePlay", Application.loadedLevelName);
            Assert.NotNull(MenuManager.Instance); // kept across the load
        }

        [Fact]
        public void ProfileSlotsShowTheLocalProfilesAndDeleteAsksFirst()
        {
            UserData user = UserData.sharedUser();
            user.profiles[1].pUserName = "Bob";
            // Profile slot 1 is made active before the profiles menu opens, so the menu must
            // select that slot, not slot 0.
            user.setActiveProfile(1);
            MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[18]);
            Frames(3);
            Assert.Equal(new[] { "ProfilesMenu" }, ActiveMenus());
            ProfilesActions profiles = GameObject.Find("ProfilesMenu").GetComponent<ProfilesActions>();
            Assert.Equal(1, profiles.activeProfileIndex);
            Assert.True(profiles.profiles[1].value);

            profiles.profiles[2].value = true; // the third slot pressed
            // Turning slot 2 on moves activeProfileIndex to 2 and turns slot 1 off. Only one slot
            // stays on.
            Assert.Equal(2, profiles.activeProfileIndex);
            Assert.False(profiles.profiles[1].value);

            Press("ProfilesMenu", "OnClickDelete");
            // Delete only opens a confirmation dialog. The menu stays usable, and Stats is pressed
            // next.
            Assert.NotNull(GameObject.Find("ConfirmDialog(Clone)"));
            Press("ProfilesMenu", "OnClickStats");
            Assert.Equal(new[] { "PlayerStatsMenu" }, ActiveMenus());
            Assert.Equal("14", GameObject.Find("gamesPlayedValue").GetComponent<UILabel>().text);
        }

        [Fact]
        public void MultipleDeviceSetUpHostsThroughTheMultiplayerLobby()
        {
            MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[19]);
            Frames(3);
            Assert.Equal(new[] { "MultipleDeviceMenu" }, ActiveMenus());
            GameObject.Find("HostGame").GetComponent<UIToggle>().value = true;
            // Turning the HostGame toggle on writes HOST under the key "MultiplyerFindMode" at
            // once, before OK is pressed.
            Assert.Equal("HOST", PlayerPrefs.GetString("MultiplyerFindMode"));
            Press("MultipleDeviceMenu", "OnClickOk");
            Assert.Equal(new[] { "MultiplayerLobbyMenu" }, ActiveMenus());
            Assert.Equal("MULTIPLAYER", PlayerPrefs.GetString(SceneLoader.GAME_TYPE_MODE));
        }

        [Fact]
        public void BackOnAnEmptyStackQuits()
        {
            // On the main menu with an empty back stack, Escape asks the engine to quit instead of
            // navigating.
            Escape();
            Assert.True(EngineHost.QuitRequested);
        }
    }
}
