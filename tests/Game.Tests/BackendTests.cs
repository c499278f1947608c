using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using StandIn.Server;
using UnityEngine;
using Valtelor;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Games;
using Xunit;

namespace Game.Tests
{
    // The Valtelor jobs through APIHandler / ValtelorAPI / LogInHandler against the backend stand-in, started here
    // on a free port with a signing secret (so every request's signature is checked).
    public class BackendTests : TestHost
    {
        const string Secret = "quarter1quarter2quarter3quarter4";
        readonly Store store = new Store();
        readonly Backend backend;
        readonly ApplicationSettings settings;
        readonly List<MessageParams> posted = new List<MessageParams>();

        public BackendTests()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            backend = new Backend(store, port, Secret);
            backend.Start();
            settings = Resources.Load<ApplicationSettings>("Settings/ApplicationSettings");
            settings.HostMachine = "http://127.0.0.1:" + port;
        }

        public override void Dispose()
        {
            backend.Stop();
            base.Dispose();
        }

        // The objects the menus scene holds for the API: MenuManager, LocationContainer, APIHandler (with the four
        // quarters of the signing key), DialogManager, LogInHandler.
        GameObject Managers()
        {
            var go = new GameObject("Managers");
            go.SetActive(false);
            MenuManager menu = go.AddComponent<MenuManager>();
            menu.AppSettings = settings;
            menu.profiles = ScriptableObject.CreateInstance<ProfileContainer>();
            menu.navigation = Resources.Load<NavigationSettings>("Settings/NavigationSettings");
            go.AddComponent<LocationContainer>();
            APIHandler api = go.AddComponent<APIHandler>();
            api.AppSettings = settings;
            api.Valtelor1 = ScriptableObject.CreateInstance<ValtelorYek1>(); api.Valtelor1.Valtelor1 = Secret.Substring(0, 8);
            api.Valtelor2 = ScriptableObject.CreateInstance<ValtelorYek2>(); api.Valtelor2.Valtelor2 = Secret.Substring(8, 8);
            api.Valtelor3 = ScriptableObject.CreateInstance<ValtelorYek3>(); api.Valtelor3.Valtelor3 = Secret.Substring(16, 8);
            api.Valtelor4 = ScriptableObject.CreateInstance<ValtelorYek4>(); api.Valtelor4.Valtelor4 = Secret.Substring(24, 8);
            go.AddComponent<DialogManager>();
            go.AddComponent<LogInHandler>();
            go.SetActive(true);
            return go;
        }

        // Records the messages of these names posted on the bus (alerts arrive as "CreateDialog").
        void Record(params string[] names)
        {
            MessageListener listener = new GameObject("recorder").AddComponent<MessageListener>();
            UnityEngine.Object.DontDestroyOnLoad(listener.gameObject);   // logging in navigates to the main menu
            foreach (string n in names) listener.AddMessageAction(n, m => posted.Add(m));
        }

        // Runs frames until the condition holds (WWW is real HTTP: waits in real time, 10 s at most).
        static void Until(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out");
                EngineHost.Frame();
                Thread.Sleep(2);
            }
        }

        LogInHandler LogIn { get { return GameObject.Find("Managers").GetComponent<LogInHandler>(); } }

        JObject Account(string email, string password, int tickets)
        {
            lock (store.Lock)
                return store.Put("accounts", new JObject { ["name"] = "Bea", ["email"] = email, ["password"] = password, ["ticketsAvailable"] = tickets });
        }

        List<JObject> Server(string collection)
        {
            lock (store.Lock) return store.Get(collection).Select(o => (JObject)o.DeepClone()).ToList();
        }

        List<string> Alerts { get { return posted.Where(m => m.message == "CreateDialog" && m.HasParameter("Title")).Select(m => (string)m["Message"]).ToList(); } }

        [Fact]
        public void SignUpCreatesTheAccountAndLogsItIn()
        {
            Managers();
            LogIn.OnCreateAccountClicked("Ann", "ann+1@example.com", "p&ss word");
            Until(() => MenuManager.Instance.LoginStatus);
            JObject account = Server("accounts").Single();
            Assert.Equal("ann+1@example.com", (string)account["email"]);
            Assert.Equal("p&ss word", (string)account["password"]);
            Assert.Equal((int)account["accountId"], MenuManager.Instance.LoginAccountId);
            Assert.Equal("Ann", MenuManager.Instance.profiles.currentProfile.profileInfo.getDisplay());
        }

        [Fact]
        public void LogInTakesTheAccountsTickets()
        {
            Managers();
            JObject account = Account("bea@example.com", "pw", 7);
            LogIn.onLogInClicked("bea@example.com", "pw");
            Until(() => MenuManager.Instance.LoginStatus);
            Assert.Equal((int)account["accountId"], MenuManager.Instance.LoginAccountId);
            Assert.Equal(7, MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable);
        }

        [Fact]
        public void WrongPasswordShowsTheServersMessageAndEmptyEmailIsRefusedBeforeSending()
        {
            Managers();
            Record("CreateDialog", LogInHandler.LOGIN_INVALID);
            Account("bea@example.com", "pw", 7);
            LogIn.onLogInClicked("bea@example.com", "wrong");
            Until(() => Alerts.Count == 1);
            Assert.Equal("Wrong e-mail or password", Alerts[0]);
            Assert.Contains(posted, m => m.message == LogInHandler.LOGIN_INVALID);

            LogIn.onLogInClicked("", "pw");
            Until(() => Alerts.Count == 2);
            Assert.Contains("FIELD_VALIDATION_VALUE", Alerts[1]);
            Assert.Contains("Email", Alerts[1]);
            Assert.False(MenuManager.Instance.LoginStatus);
            Assert.Equal(0, MenuManager.Instance.LoginAccountId);
        }

        [Fact]
        public void SkipAsGuestLeavesTheAccountAndTellsTheServer()
        {
            Managers();
            MenuManager.Instance.LoginStatus = true;
            MenuManager.Instance.LoginAccountId = 3;
            LogIn.OnSkipClicked();
            Assert.False(MenuManager.Instance.LoginStatus);
            Assert.Equal(0, MenuManager.Instance.LoginAccountId);
            Until(() => Server("analytics").Any(a => (string)a["tag"] == "Login_Skipped"));
        }

        [Fact]
        public void LogOutEndsTheServerSessionAndWithoutAnAccountStillFinishes()
        {
            GameObject managers = Managers();
            Record(LogoutHandler.LOGOUT_BEGIN, LogoutHandler.LOGOUT_SUCCESS, LogoutHandler.LOGOUT_DONE);
            Account("bea@example.com", "pw", 7);
            LogIn.onLogInClicked("bea@example.com", "pw");
            Until(() => MenuManager.Instance.LoginStatus);
            LogoutHandler logout = managers.AddComponent<LogoutHandler>();
            logout.Logout();
            Until(() => posted.Any(m => m.message == LogoutHandler.LOGOUT_DONE));
            Assert.Equal(new[] { LogoutHandler.LOGOUT_BEGIN, LogoutHandler.LOGOUT_SUCCESS, LogoutHandler.LOGOUT_DONE }, posted.Select(m => m.message));
            Assert.False((bool)Server("accounts").Single()["loggedIn"]);
            Assert.Equal(0, MenuManager.Instance.LoginAccountId);

            posted.Clear();
            logout.Logout();
            Until(() => posted.Any(m => m.message == LogoutHandler.LOGOUT_DONE));
        }

        [Fact]
        public void ProfileEditRenamesTheAccount()
        {
            Managers();
            JObject account = Account("bea@example.com", "pw", 7);
            MenuManager.Instance.LoginAccountId = (int)account["accountId"];
            bool done = false;
            var request = new ProfileEditRequest();
            request.AccountID = MenuManager.Instance.LoginAccountId;
            request.Name = "Beatrix";
            request.OnRequestCompletion += r => done = r.GetResponse<ValtelorResponse>().valid;
            ValtelorAPI.ProfileEdit(request);
            Until(() => done);
            Assert.Equal("Beatrix", (string)Server("accounts").Single()["name"]);
        }

        [Fact]
        public void PushToggleOnFailsWithoutGcmAndOffDeactivatesTheToken()
        {
            GameObject managers = Managers();
            managers.AddComponent<EtceteraContainer>();
            Record(NotificationHandler.NOTIFICATION_UPDATE_COMPLETE);
            NotificationHandler push = new GameObject("push").AddComponent<NotificationHandler>();
            Frames(1);
            push.toggleNotifications(true);
            Until(() => posted.Count == 1);
            Assert.False(posted[0].GetParameter<bool>("success"));
            Assert.False(NotificationHandler.PushNotificationsEnabled);

            push.toggleNotifications(false);
            Until(() => posted.Count == 2);
            Assert.True(posted[1].GetParameter<bool>("success"));
            JObject token = Server("pushTokens").Single();
            Assert.False((bool)token["isActive"]);
            Assert.Equal("GCM", (string)token["pushType"]);
        }

        [Fact]
        public void AnalyticsReachTheServerAndOfflineOnesAreSavedToDisc()
        {
            Managers();
            ValtelorAPI.SendAnalytic("Main_Menu_Viewed");
            Until(() => Server("analytics").Count == 1);
            JObject a = Server("analytics")[0];
            Assert.Equal("Main_Menu_Viewed", (string)a["tag"]);
            Assert.Equal(MenuManager.Instance.UniqueDeviceID, (string)a["deviceId"]);
            Assert.Equal(settings.AppName, (string)a["appName"]);

            APIHandler.Instance.DebugOffline = true;
            ValtelorAPI.SendAnalytic(AnalyticDefinedTags.App_Quit);
            Frames(3);
            string saved = System.IO.Directory.GetFiles(EngineHost.DataPath, "*App_Quit*", System.IO.SearchOption.AllDirectories).Single();
            Assert.Contains("<Tag>App_Quit</Tag>", System.IO.File.ReadAllText(saved));
            Assert.Single(Server("analytics"));
        }

        [Fact]
        public void SyncParsesTheAppDataIntoTheProfile()
        {
            Managers();
            Record(UpdaterService.SYNC_COMPLETE, "Valtelor Profile Updated");
            JObject account = Account("bea@example.com", "pw", 2);
            LogIn.onLogInClicked("bea@example.com", "pw");
            Until(() => MenuManager.Instance.LoginStatus);
            posted.Clear();
            lock (store.Lock)
            {
                store.Put("accounts", new JObject { ["accountId"] = account["accountId"], ["ticketsAvailable"] = 9 });
                store.Put("missions", JObject.Parse("{title:'Weekly',games:[{sequenceType:'LINEAR',packs:[{levels:[{title:'L1',owner:{accountId:1,display:'Bea'}}]}]}]}"));
            }
            UpdaterService.Instance.StartSync(true);
            Until(() => posted.Any(m => m.message == UpdaterService.SYNC_COMPLETE));
            Assert.Contains(posted, m => m.message == "Valtelor Profile Updated");
            UserProfile profile = MenuManager.Instance.profiles.currentProfile;
            Assert.Equal(9, profile.appInfo.ticketsAvailable);
            Assert.Equal("Weekly", profile.missions.Single().title);
        }

        [Fact]
        public void RepliesAreSortedIntoValidInvalidHtmlAndUnknown()
        {
            Managers();
            lock (store.Lock)
            {
                store.Put("missions", JObject.Parse("{missionId:5,title:'Weekly'}"));
                store.Put("assets", JObject.Parse("{path:'/assets/down.html',text:'<html><body>down</body></html>'}"));
                store.Put("assets", JObject.Parse("{path:'/assets/ok.txt',text:'OK'}"));
            }
            var got = new List<object>();
            Action<MissionResponse> ok = r => got.Add(r);
            Action<ValtelorResponse> invalid = r => got.Add(r);
            Action<Exception> exception = e => got.Add(e);
            ValtelorAPI.onGetMissionSuccess += ok; ValtelorAPI.onGetMissionInvalid += invalid; ValtelorAPI.onGetMissionException += exception;
            try
            {
                Func<long, string, object> get = (id, url) =>
                {
                    var request = new GetMissionRequest(id);
                    if (url != null) request.URL = settings.HostMachine + url;
                    got.Clear();
                    ValtelorAPI.GetMission(request);
                    Until(() => got.Count > 0);
                    return got[0];
                };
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
            Managers();
            var request = new LoginRequest();
            request.Email = "bea@example.com";
            APIRequest refused = null;
            request.OnRequestInvalid += r => refused = r;
            ValtelorAPI.Login(request);
            Until(() => refused != null);
            Assert.Equal(InvalidType.REQUIRED_VALUE_NULL, refused.InvalidCode);
            Assert.Contains("Password", refused.InvalidMessage);
        }
    }
}
