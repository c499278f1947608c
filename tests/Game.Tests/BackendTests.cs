/*
 * Drives the menus scene through its own UI scripts against an in-process backend, then checks
 * both the client's state and what the server side stored. Each test loads the first scene with
 * Start, acts by finding objects by name and sending them the button handlers' messages or setting
 * input values, and then polls with Until until the asynchronous reply shows on screen or in the
 * store. Server records are seeded and read under store.Lock, and reads are deep-cloned. Bus
 * messages are captured by Record into posted, which Alerts narrows to titled dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Valtelor;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Games;
using Xunit;

namespace Game.Tests
{
    // The Valtelor jobs through the Player's menus scene (APIHandler, MenuManager, the menu scripts, LogInHandler) against
    // the backend stand-in, started here on a free port. It checks every signature, with the key the scene holds (blank).
    public class BackendTests : BackendHost
    {
        /// <summary>
        /// Loaded in the constructor; the tests compare its AppName with stored analytics and
        /// prefix its HostMachine to request paths.
        /// </summary>
        readonly ApplicationSettings settings;
        /// <summary>
        /// Every message the recorder hears, in arrival order; tests index it by position, so
        /// Record must be called before the action whose messages are counted.
        /// </summary>
        readonly List<MessageParams> posted = new List<MessageParams>();

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own settings reference
        /// and an empty posted list.
        /// </summary>
        public BackendTests() : base("") { settings = Resources.Load<ApplicationSettings>("Settings/ApplicationSettings"); }

        void Start()
        {
            // Loads the first scene and gives it four frames to initialise before any button is
            // pressed.
            EngineHost.LoadScene(Scenes.First);
            Frames(4);
        }

        // Records the messages of these names posted on the bus (alerts arrive as "CreateDialog").
        void Record(params string[] names)
        {
            // The recorder is an ordinary scene object with a MessageListener, created on demand
            // by the tests that need it.
            MessageListener listener = new GameObject("recorder").AddComponent<MessageListener>();
            // Keeps the recorder alive across scene loads, so messages posted after a load are
            // still captured.
            UnityEngine.Object.DontDestroyOnLoad(listener.gameObject);
            // Every name shares one action, so all recorded messages land in the same list in the
            // order they were posted.
            foreach (string n in names) listener.AddMessageAction(n, m => posted.Add(m));
        }

        /// <summary>
        /// GameObject.Find only returns active objects, so the named menu must be showing when this
        /// is called.
        /// </summary>
        static void Press(string obj, string method)
        {
            // SendMessage calls the method on every component of that object that defines it.
            GameObject.Find(obj).SendMessage(method);
            // Two frames let the handler's immediate effects, such as menu switches, take place
            // before the test looks.
            Frames(2);
        }

        /// <summary>
        /// Sets the input's value directly rather than simulating key presses; the field must be
        /// active to be found.
        /// </summary>
        static void Type(string field, string text) { GameObject.Find(field).GetComponent<UIInput>().value = text; }

        /// <summary>
        /// Names of active objects tagged "Menu"; tests compare this with a single name to mean
        /// that menu alone is showing.
        /// </summary>
        static string[] ActiveMenus() { return EngineHost.SceneObjects.Where(g => g.activeInHierarchy && g.CompareTag("Menu")).Select(g => g.name).ToArray(); }

        /// <summary>
        /// The label's text, so comparisons are against strings such as "7".
        /// </summary>
        static string Tickets { get { return GameObject.Find("ticketValue").GetComponent<UILabel>().text; } }

        // From the main menu: Profile, Login (or Create with a name), e-mail, password, Save.
        static void LogInFromTheProfileMenu(string email, string password, string name = null)
        {
            // With a name the Create path is taken and the name field is filled; without one the
            // Login path skips it.
            Press("MainMenu", "OnClickProfile");
            Press("ProfileMenu", name == null ? "OnClickLogin" : "OnClickCreate");
            if (name != null) Type("nameField", name);
            Type("emailField", email);
            Type("passwordField", password);
            Press("ProfileMenu", "OnClickSave");
        }

        // The account screen's log-out button (its target is SettingsAccountActions; a SendMessage would reach LogoutHandler too).
        static void LogOut() { GameObject.Find("SettingsAccountMenu").GetComponent<SettingsAccountActions>().Logout(); }

        /// <summary>
        /// Every account seeded here is named "Bea"; the returned record carries the accountId the
        /// store assigned, which tests compare with the client's.
        /// </summary>
        JObject Account(string email, string password, int tickets)
        {
            lock (store.Lock)
                return store.Put("accounts", new JObject { ["name"] = "Bea", ["email"] = email, ["password"] = password, ["ticketsAvailable"] = tickets });
        }

        List<JObject> Server(string collection)
        {
            // Copies each record while holding the lock, so the list can be read after release
            // without reflecting later writes.
            lock (store.Lock) return store.Get(collection).Select(o => (JObject)o.DeepClone()).ToList();
        }

        /// <summary>
        /// Only CreateDialog messages that carry a Title count as alerts; the value returned for
        /// each is its Message text.
        /// </summary>
        List<string> Alerts { get { return posted.Where(m => m.message == "CreateDialog" && m.HasParameter("Title")).Select(m => (string)m["Message"]).ToList(); } }

        [Fact]
        public void SignUpCreatesTheAccountAndLogsItIn()
        {
            Start();
            LogInFromTheProfileMenu("ann+1@example.com", "p&ss word", "Ann");
            // Login is asynchronous, so the test waits on the manager's flag before looking at
            // prefs or the store.
            Until(() => MenuManager.Instance.LoginStatus);
            // The password must not be kept in PlayerPrefs after sign-up.
            Assert.False(PlayerPrefs.HasKey("ValtelorLoginPassword"));
            JObject account = Server("accounts").Single();
            Assert.Equal("Ann", (string)account["name"]);
            Assert.Equal("ann+1@example.com", (string)account["email"]);
            Assert.Equal("p&ss word", (string)account["password"]);
            // The client's account id must be the one the server assigned to the new record.
            Assert.Equal((int)account["accountId"], MenuManager.Instance.LoginAccountId);
            Until(() => ActiveMenus().SequenceEqual(new[] { "MainMenu" }));
        }

        [Fact]
        public void LogInShowsTheAccountsTicketsOnTheMainMenu()
        {
            Start();
            JObject account = Account("bea@example.com", "pw", 7);
            // Before login the main menu shows zero tickets.
            Assert.Equal("0", Tickets);
            LogInFromTheProfileMenu("bea@example.com", "pw");
            // Both conditions are polled together because the label updates after the menu switch.
            Until(() => ActiveMenus().SequenceEqual(new[] { "MainMenu" }) && Tickets == "7");
            Assert.Equal((int)account["accountId"], MenuManager.Instance.LoginAccountId);
        }

        [Fact]
        public void WrongPasswordShowsTheServersMessageAndEmptyEmailIsRefusedBeforeSending()
        {
            Start();
            Record("CreateDialog");
            Account("bea@example.com", "pw", 7);
            LogInFromTheProfileMenu("bea@example.com", "wrong");
            // Only the first alert is awaited, then two more frames let the loading dialog finish
            // hiding.
            Until(() => Alerts.Count == 1);
            Frames(2);
            // the loading dialog's hide leaves the alert, which shows the server's message
            Assert.Equal("Wrong e-mail or password", GameObject.Find("AlertDialog(Clone)").GetComponent<BasicDialogActions>().messageLabel.text);

            // Second half: an empty e-mail must fail validation on the client, giving a second
            // alert that names the field and the validation code.
            Type("emailField", "");
            Type("passwordField", "pw");
            Press("ProfileMenu", "OnClickSave");
            Until(() => Alerts.Count == 2);
            Assert.Contains("FIELD_VALIDATION_VALUE", Alerts[1]);
            Assert.Contains("Email", Alerts[1]);
            // No request was sent, so the client stays logged out on the profile menu.
            Assert.False(MenuManager.Instance.LoginStatus);
            Assert.Equal(new[] { "ProfileMenu" }, ActiveMenus());
        }

        [Fact]
        public void SkipAsGuestLeavesTheAccountAndTellsTheServer()
        {
            // Prefs seeded before the scene loads make the client start as if account 3 were
            // logged in.
            PlayerPrefs.SetString("LoggedIn", "True");
            PlayerPrefs.SetInt("LoggedInAccountId", 3);
            Start();
            Press("MainMenu", "OnClickProfile");
            Press("ProfileMenu", "OnClickSkip");
            // Asserted right after the press, without polling: skipping clears the login on the
            // client at once, while the analytics record reaches the server later.
            Assert.False(MenuManager.Instance.LoginStatus);
            Assert.Equal(0, MenuManager.Instance.LoginAccountId);
            Assert.Equal(new[] { "MainMenu" }, ActiveMenus());
            Until(() => Server("analytics").Any(a => (string)a["tag"] == "Login_Skipped"));
        }

        [Fact]
        public void LogOutEndsTheServerSession()
        {
            Start();
            // Recording only the three logout messages, before login, lets posted be compared
            // exactly with their expected order.
            Record(LogoutHandler.LOGOUT_BEGIN, LogoutHandler.LOGOUT_SUCCESS, LogoutHandler.LOGOUT_DONE);
            Account("bea@example.com", "pw", 7);
            LogInFromTheProfileMenu("bea@example.com", "pw");
            Until(() => ActiveMenus().SequenceEqual(new[] { "MainMenu" }));
            Press("MainMenu", "OnClickSettings");
            Press("SettingsMenu", "OnClickAccount");
            LogOut();
            Until(() => ActiveMenus().SequenceEqual(new[] { "ProfileMenu" }));
            Assert.Equal(new[] { LogoutHandler.LOGOUT_BEGIN, LogoutHandler.LOGOUT_SUCCESS, LogoutHandler.LOGOUT_DONE }, posted.Select(m => m.message));
            // The server-side account's loggedIn flag is cleared by the logout.
            Assert.False((bool)Server("accounts").Single()["loggedIn"]);
            Assert.Equal(0, MenuManager.Instance.LoginAccountId);
        }

        [Fact]
        public void ProfileEditRenamesTheAccount()
        {
            Start();
            Account("bea@example.com", "pw", 7);
            LogInFromTheProfileMenu("bea@example.com", "pw");
            Until(() => ActiveMenus().SequenceEqual(new[] { "MainMenu" }));
            Press("MainMenu", "OnClickProfile");
            Type("nameField", "Beatrix");
            Press("ProfileMenu", "OnClickSave");
            // The rename reaches the store asynchronously, so the stored name is polled.
            Until(() => (string)Server("accounts").Single()["name"] == "Beatrix");
            Until(() => ActiveMenus().SequenceEqual(new[] { "MainMenu" }));
        }

        [Fact]
        public void PushToggleOnFailsWithoutGcmAndOffDeactivatesTheToken()
        {
            Start();
            Record(NotificationHandler.NOTIFICATION_UPDATE_COMPLETE);
            Press("MainMenu", "OnClickSettings");
            Press("SettingsMenu", "OnClickAccount");
            // Setting the toggle's value is what drives the account screen's push handler in this
            // test.
            GameObject.Find("notificationEnabled").GetComponent<UIToggle>().value = true;
            Until(() => posted.Count == 1);
            // The first update reports failure and leaves push disabled, with the Disabled toggle
            // selected.
            Assert.False(posted[0].GetParameter<bool>("success"));
            Assert.False(NotificationHandler.PushNotificationsEnabled);
            Assert.True(GameObject.Find("notificationDisabled").GetComponent<UIToggle>().value);

            NotificationHandler.PushNotificationsEnabled = true;   // a device that had push on
            // Turning Enabled on and then Disabled makes the off change a real change from on.
            GameObject.Find("notificationEnabled").GetComponent<UIToggle>().value = true;
            GameObject.Find("notificationDisabled").GetComponent<UIToggle>().value = true;
            Until(() => posted.Count == 2);
            Assert.True(posted[1].GetParameter<bool>("success"));
            Assert.False(NotificationHandler.PushNotificationsEnabled);
            // Exactly one token record is stored, inactive and of type GCM.
            JObject token = Server("pushTokens").Single();
            Assert.False((bool)token["isActive"]);
            Assert.Equal("GCM", (string)token["pushType"]);
        }

        [Fact]
        public void ScreensSendAnalyticsAndOfflineOnesAreSavedToDisc()
        {
            Start();
            // Showing the main menu sends an analytics record, polled for because it arrives after
            // the scene starts.
            Until(() => Server("analytics").Any(x => (string)x["tag"] == "Main_Menu_Viewed"));
            JObject a = Server("analytics").First(x => (string)x["tag"] == "Main_Menu_Viewed");
            Assert.Equal(MenuManager.Instance.UniqueDeviceID, (string)a["deviceId"]);
            Assert.Equal(settings.AppName, (string)a["appName"]);

            // In offline mode the Settings_Viewed record is written under the data path instead of
            // being posted.
            APIHandler.Instance.DebugOffline = true;
            int before = Server("analytics").Count;
            Press("MainMenu", "OnClickSettings");
            // Single also asserts that exactly one such file was written.
            string saved = System.IO.Directory.GetFiles(EngineHost.DataPath, "*Settings_Viewed*", System.IO.SearchOption.AllDirectories).Single();
            Assert.Contains("<Tag>Settings_Viewed</Tag>", System.IO.File.ReadAllText(saved));
            // The server's analytics count is unchanged by the offline screen view.
            Assert.Equal(before, Server("analytics").Count);
        }

        [Fact]
        public void SyncAtMainMenuShowParsesTheAppDataIntoTheProfile()
        {
            Start();
            JObject account = Account("bea@example.com", "pw", 9);
            LogInFromTheProfileMenu("bea@example.com", "pw");
            Until(() => ActiveMenus().SequenceEqual(new[] { "MainMenu" }) && Tickets == "9");
            // Waits out the sync started by login so the one checked below is a fresh sync.
            Until(() => !UpdaterService.Instance.Syncing);
            lock (store.Lock)
            {
                // Writes to the logged-in account's id with a new ticket count, and adds a mission
                // for the sync to bring in.
                store.Put("accounts", new JObject { ["accountId"] = account["accountId"], ["ticketsAvailable"] = 11 });
                store.Put("missions", JObject.Parse("{title:'Weekly',games:[{sequenceType:'LINEAR',packs:[{levels:[{title:'L1',owner:{accountId:1,display:'Bea'}}]}]}]}"));
            }
            Record(UpdaterService.SYNC_COMPLETE);
            // Opening Settings and leaving with Escape shows the main menu again, which is where
            // the sync is expected to run.
            Press("MainMenu", "OnClickSettings");
            EngineHost.PressKey(KeyCode.Escape);
            Until(() => posted.Any(m => m.message == UpdaterService.SYNC_COMPLETE));
            Until(() => ActiveMenus().SequenceEqual(new[] { "MainMenu" }) && Tickets == "11");
            // The synced mission's title ends up in the current profile.
            Assert.Equal("Weekly", MenuManager.Instance.profiles.currentProfile.missions.Single().title);
        }

        [Fact]
        public void RepliesAreSortedIntoValidInvalidHtmlAndUnknown()
        {
            Start();
            lock (store.Lock)
            {
                store.Put("missions", JObject.Parse("{missionId:5,title:'Weekly'}"));
                store.Put("assets", JObject.Parse("{path:'/assets/down.html',text:'<html><body>down</body></html>'}"));
                store.Put("assets", JObject.Parse("{path:'/assets/ok.txt',text:'OK'}"));
            }
            // Whichever of the three callbacks fires adds its argument here; the events are
            // static, so they are removed in finally.
            var got = new List<object>();
            Action<MissionResponse> ok = r => got.Add(r);
            Action<ValtelorResponse> invalid = r => got.Add(r);
            Action<Exception> exception = e => got.Add(e);
            ValtelorAPI.onGetMissionSuccess += ok; ValtelorAPI.onGetMissionInvalid += invalid; ValtelorAPI.onGetMissionException += exception;
            try
            {
                // Builds a request for the id, optionally pointing its URL at a served asset,
                // clears got, sends it and waits for the first callback.
                Func<long, string, object> get = (id, url) =>
                {
                    var request = new GetMissionRequest(id);
                    if (url != null) request.URL = settings.HostMachine + url;
                    got.Clear();
                    ValtelorAPI.GetMission(request);
                    Until(() => got.Count > 0);
                    return got[0];
                };
                // Four replies: a found mission, a not-found message, an HTML page and plain text
                // each reach a different callback or exception type.
                Assert.Equal("Weekly", ((MissionResponse)get(5, null)).title);
                Assert.Equal("Mission 6 not found", ((ValtelorResponse)get(6, null)).getMessage());
                Assert.IsType<ValtelorHTMLException>(get(5, "/assets/down.html"));
                Assert.IsType<ValtelorUnknownResponseFormatException>(get(5, "/assets/ok.txt"));
            }
            finally
            {
                ValtelorAPI.onGetMissionSuccess -= ok; ValtelorAPI.onGetMissionInvalid -= invalid; ValtelorAPI.onGetMissionException -= exception;
            }
        }

        [Fact]
        public void ARequestMissingARequiredFieldIsNotSent()
        {
            Start();
            // Only the e-mail is set, so the request must be refused before sending.
            var request = new LoginRequest();
            request.Email = "bea@example.com";
            APIRequest refused = null;
            request.OnRequestInvalid += r => refused = r;
            ValtelorAPI.Login(request);
            Until(() => refused != null);
            // The refusal names the missing Password field with the null-value code.
            Assert.Equal(InvalidType.REQUIRED_VALUE_NULL, refused.InvalidCode);
            Assert.Contains("Password", refused.InvalidMessage);
        }
    }
}
