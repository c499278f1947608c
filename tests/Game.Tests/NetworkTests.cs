using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.RegularExpressions;
using System.Threading;
using Synerex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // PFNetwork, the routes and the engine are process-wide singletons, so a second peer runs in a second copy of the
    // game: the game, engine, plug-in, Player and test assemblies loaded again in their own AssemblyLoadContext (own
    // statics, own engine world, own PlayerPrefs folder and so its own device id). The test drives it through the
    // static methods of Peer, run in that world by name. Both worlds talk over loopback to one in-process relay.
    public class NetworkTests : TestHost
    {
        sealed class World : AssemblyLoadContext
        {
            static readonly string[] own = { "UnityEngine", "Plugins", "Assembly-CSharp", "Player", "Game.Tests" };
            readonly string dir = Path.GetDirectoryName(typeof(World).Assembly.Location);
            readonly Type peer;

            public World(string dataPath, int relayPort, int gamePort) : base(true)
            {
                peer = LoadFromAssemblyName(new AssemblyName("Game.Tests")).GetType(typeof(Peer).FullName);
                Run("Init", dataPath, relayPort, gamePort);
            }

            protected override Assembly Load(AssemblyName name)
            {
                return own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(dir, name.Name + ".dll")) : null;
            }

            public object Run(string method, params object[] args)
            {
                try { return peer.GetMethod(method).Invoke(null, args); }
                catch (TargetInvocationException e) { throw e.InnerException; }
            }
        }

        // What a peer does, in whichever world runs it: the Player's scenes, driven through their menus and buttons.
        public static class Peer
        {
            // a fresh program start whose settings (the built copy's ApplicationSettings) name this relay and game port
            public static void Init(string dataPath, int relayPort, int gamePort)
            {
                FreshStart(dataPath);
                ApplicationSettings app = Resources.Load<ApplicationSettings>("Settings/ApplicationSettings");
                app.RelayPort = relayPort;
                app.GameServerPort = gamePort;
            }

            public static void Frame() { EngineHost.Frame(); }

            public static void Disable() { FFPFController.Instance.DisableSynerex(); EngineHost.Reset(); }

            // the menus scene under this player's name, then quick play through its buttons
            public static void MenusQuickPlay(string name)
            {
                EngineHost.LoadScene(Scenes.First);
                UserProfileData me = UserData.sharedUser().profiles[0];
                me.profileUserName(name);
                me.isUsersDefaultProfile = true;
                Press("MainMenu", "OnClickPlay");
                Press("GameModeMenu", "OnClickQuickPlay");
            }

            // the game settings menu: that many plays per quarter, kept on the way back
            public static void PlaysPerQuarter(int plays)
            {
                EngineHost.LoadScene(Scenes.First);
                Press("MainMenu", "OnClickSettings");
                Press("SettingsMenu", "OnClickGame");
                for (int i = 0; i < 4; i++) EngineHost.Frame();
                GameObject.Find("plays" + plays).GetComponent<UIToggle>().value = true;
                Press("SettingsGameMenu", "OnClickBack");
            }

            public static void Press(string obj, string method)
            {
                for (int i = 0; i < 4; i++) EngineHost.Frame();
                GameObject.Find(obj).SendMessage(method);
            }

            public static void Load(string scene) { EngineHost.LoadScene(scene); for (int i = 0; i < 4; i++) EngineHost.Frame(); }

            public static void Escape() { EngineHost.PressKey(KeyCode.Escape); }

            // the active menus and dialogs, and the game controller's kind
            public static string Shown()
            {
                return string.Join(",", EngineHost.SceneObjects.Where(g => g.activeInHierarchy && (g.CompareTag("Menu") || g.CompareTag("Dialog")))
                    .Select(g => g.name)) + (GameController.Instance != null ? " " + GameController.Instance.GetType().Name : "");
            }

            public static string Away() { return EngineHost.SceneObjects.First(g => g.name == "QuickplayLobbyMenu").GetComponent<QuickplayLobby>().awayLabel.text; }

            // a spawn button of the HUD, as UnitsTests press them
            public static void Spawn() { GameObject.Find("HUD/SpawnScout").SendMessage("SpawnScout"); }

            // the walking units on this peer, per side
            public static string Units()
            {
                return string.Join(",", UnityEngine.Object.FindObjectsOfType<UnitInfo>().Where(u => u.MovementSpeed > 0)
                    .Select(u => u.MyTeam.teamSide.ToString()).OrderBy(x => x));
            }

            public static void Say(string text) { FFMessageHandler.Instance.sendMessage(text); }

            public static string Heard()
            {
                var h = FFMessageHandler.Instance;
                var got = new List<string>();
                while (h.getMessageCount() > 0) got.Add(h.getMessage());
                return string.Join(",", got);
            }

            public static string State() { return (FFPFController.isHost ? "host" : "client") + " pftn" + PFTNManager.playerID; }

            // the peer's state as this peer's network sees it
            public static string Link(string peer) { return PFNetworkScript.Instance.PeerForID(peer).State.ToString(); }

            // the P2P test bench's rows as drawn (GUILayout); a tap on the first row that starts so
            public static string Rows() { return string.Join("|", EngineHost.GuiRows); }

            public static void TapRow(string start)
            {
                string row = EngineHost.GuiRows.Last(r => r.StartsWith(start));
                string[] at = row.Substring(row.LastIndexOf(" tap ") + 5).Split(' ');
                EngineHost.Tap(new Vector2(float.Parse(at[0]), float.Parse(at[1])));
                for (int i = 0; i < 3; i++) EngineHost.Frame();
            }

            public static void Leave() { FFPFController.Instance.DisableSynerex(); }

            public static string Links()
            {
                return "network " + (PFNetworkScript.Instance.Initialized ? "on" : "off") + ", pftn "
                    + (PFTNManager.isConnected || PFTNServerInstance.isActive ? "linked" : "off");
            }

            public static string Id() { return PFNetworkScript.SystemIdentifier(); }

            // the signed-in account picks its match of a tournament's round (the round row's settings, as the backend
            // gives them) and the lobby connects when the match's time comes
            public static void Tournament(long me, long opponent, string name)
            {
                EngineHost.LoadScene(Scenes.First);
                for (int i = 0; i < 4; i++) EngineHost.Frame();
                SceneLoader.SetGamePlayToTournament();   // as the game mode menu's tournament button does
                MenuManager.Instance.profiles.currentProfile = new Valtelor.UserProfile { accountId = me, profileInfo = new Valtelor.Services.Responses.Common.ProfileInfoResponse { display = name } };
                SingletonScript<TournamentSingleton>.Instance.CurrentSettings = new FFTournamentSettings { TournamentId = 7, MatchId = 9, OpponentId = opponent,
                    OpponentType = "USER", OpponentName = "?", MatchStart = DateTime.Now, tournamentTitle = "Open", roundTitle = "Round 1", matchTitle = "Match 1" };
                MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[(int)GamePlayManager.CustomMenuKeys.Lobby], false);
            }

            public static string TournamentAway() { return EngineHost.SceneObjects.First(g => g.name == "TournamentLobbyMenu").GetComponent<TournamentLobbyActions>().awayLabel.text; }
        }

        readonly StandIn.Server.Relay relay = new StandIn.Server.Relay(0);
        readonly int gamePort = FreePort();
        World other;

        public NetworkTests()
        {
            relay.Start();
            Peer.Init(EngineHost.DataPath, relay.Port, gamePort);
        }

        public override void Dispose()
        {
            Peer.Frame();
            FFPFController.Instance.DisableSynerex();
            if (other != null) { other.Run("Frame"); other.Run("Disable"); other.Unload(); }
            relay.Stop();
            base.Dispose();
        }

        static int FreePort()
        {
            var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        World Other()
        {
            return other = new World(EngineHost.DataPath + "-b", relay.Port, gamePort);
        }

        // Runs frames in both worlds, with a little real time for the relay, for that much game time.
        void Both(float seconds)
        {
            for (float t = 0; t < seconds; t += EngineHost.FrameStep) Step();
        }

        // Runs frames in both worlds until done() holds; fails after 30 s of real time (a generous bound: a loaded
        // machine runs fewer frames in that time, and nothing here waits on the clock but the relay's round trips).
        void Until(Func<bool> done, string what)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < 30, "timed out waiting until " + what);
                Step();
            }
        }

        void Step()
        {
            EngineHost.Frame();
            if (other != null) other.Run("Frame");
            Thread.Sleep(1);
        }

        // Ann chooses quick play, then the other player half a second later: lobbies started in the same frame retry in
        // the same frames, where each refuses the other's connect while its own to it is pending, again each second.
        void QuickPlay(World b, string name)
        {
            Peer.MenusQuickPlay("Ann");
            for (int i = 0; i < 10; i++) { Peer.Frame(); Thread.Sleep(1); }
            b.Run("MenusQuickPlay", name);
        }

        // The game messages the other peer heard, gathered until there are n.
        string HeardBy(World b, int n)
        {
            var got = new List<string>();
            Until(() => { string h = (string)b.Run("Heard"); if (h.Length > 0) got.AddRange(h.Split(',')); return got.Count >= n; }, n + " messages heard");
            return string.Join(",", got);
        }

        // Both players choose quick play in the menus; the lobbies find each other through the relay, elect a host,
        // exchange the match settings, connect their PFTNet links (host = player 1) and go on to the loading menu;
        // with game, both start the multiplayer match there.
        World Match(bool game = false)
        {
            World b = Other();
            QuickPlay(b, "Zoë");   // a name beyond ASCII (PortableDataWriter sends its UTF-8 byte count)
            Until(() => Peer.Shown().Contains("LoadingMenu") && ((string)b.Run("Shown")).Contains("LoadingMenu")
                && PFTNManager.playerID != 0 && !((string)b.Run("State")).EndsWith("pftn0"), "both lobbies start the match, linked");
            if (!game) return b;
            Peer.Press("LoadingMenu", "OnClickStartGame");
            b.Run("Press", "LoadingMenu", "OnClickStartGame");
            Until(() => Peer.Shown().EndsWith("MPGameController") && ((string)b.Run("Shown")).EndsWith("MPGameController"), "both load the multiplayer game");
            return b;
        }

        [Fact]
        public void InAMultiplayerMatchPausingOnOnePausesTheOtherAndLeavingShowsTheDisconnectDialog()
        {
            World b = Match(true);
            Both(3);
            Assert.DoesNotContain("PauseDialog", (string)b.Run("Shown"));
            Peer.Escape();
            Until(() => ((string)b.Run("Shown")).Contains("PauseDialog"), "the other peer pauses");
            Assert.Contains("PauseDialog", Peer.Shown());
            Assert.Contains("PauseDialog", (string)b.Run("Shown"));
            Assert.DoesNotContain("Disconnect", (string)b.Run("Shown"));
            Assert.Equal("network on, pftn linked", Peer.Links());
            Peer.Leave();
            Assert.Equal("network off, pftn off", Peer.Links());
            Until(() => ((string)b.Run("Shown")).Contains("Disconnect"), "the other peer shows the disconnect");
            Assert.Contains("Disconnect", (string)b.Run("Shown"));
        }

        [Fact]
        public void AlonePlayerFallsBackToTheAIAfterThirtySeconds()
        {
            Peer.MenusQuickPlay("Ann");
            Both(29);
            Assert.Contains("QuickplayLobbyMenu", Peer.Shown());
            Until(() => Peer.Shown().Contains("LoadingMenu"), "the AI match loads");
            Assert.Contains("LoadingMenu", Peer.Shown());
            Assert.True(SceneLoader.IsGamePlaySinglePlayer());
            Assert.Equal("network off, pftn off", Peer.Links());
            Assert.NotEqual("Random Opponent", PlayerPrefs.GetString("2_USER_NAME"));
        }

        // Players who play a different number of plays per quarter connect and exchange their settings: whoever hears
        // the other's first refuses it once, disconnects it and remembers it, so a second try is refused at once and no
        // connect/refuse cycle follows; both go on alone to the AI after the lobby's 30 s, with nothing thrown on the
        // way (the 15 s resync has no opponent to resync with).
        [Fact]
        public void PlayersWithOtherPlaysPerQuarterRefuseEachOtherOnceAndBothFallBackToTheAI()
        {
            World b = Other();
            int connects = 0;
            relay.Loses = payload => { if (PFPortableData.PortableDataWithData(payload).NextInt() == (int)PayloadType.kPTConnect) Interlocked.Increment(ref connects); return false; };
            Peer.PlaysPerQuarter(10);
            var log = new System.IO.StringWriter();
            System.IO.TextWriter console = Console.Out;
            Console.SetOut(log);
            try
            {
                QuickPlay(b, "Bob");
                Until(() => Peer.Shown().Contains("LoadingMenu") && ((string)b.Run("Shown")).Contains("LoadingMenu"), "both go on to the AI");
            }
            finally { Console.SetOut(console); }
            Assert.True(SceneLoader.IsGamePlaySinglePlayer());
            Assert.InRange(Regex.Matches(log.ToString(), "Settings do not match with peer").Count, 1, 2);   // the first to hear
            Assert.InRange(connects, 3, 6);   // each to itself, one or both to the other, a refused try again from one or both
            Assert.DoesNotContain("Exception", log.ToString());
        }

        // Every kind of item, non-ASCII text (in values and map keys) and the smallest tag that holds each int.
        [Fact]
        public void PortableDataRoundTripsEveryItemKindWithNonAsciiText()
        {
            var map = new Dictionary<string, object> { { "clé", "Zoë 東京" }, { "n", -40000 } };
            PFPortableData data = PFPortableData.PortableDataWithArray(new object[] { 200, -5, 60000, 70000, 1.5f, 2.25, "ü€", new byte[] { 1, 2 }, new object[] { "ß", 3 }, map });
            byte[] bytes = data.GetBytes();
            PFPortableData back = PFPortableData.PortableDataWithData(bytes);
            Assert.Equal(new object[] { (byte)200, (sbyte)-5, (ushort)60000, (uint)70000, 1.5f, 2.25, "ü€", new byte[] { 1, 2 }, new object[] { "ß", (byte)3 } }, back.Items.Cast<object>().Take(9).ToArray());
            Assert.Equal(new Dictionary<string, object> { { "clé", "Zoë 東京" }, { "n", -40000 } }, (Dictionary<string, object>)back.ItemAtIndex(9));
            Assert.Equal(200, back.NextInt());
            Assert.Equal(-5, back.NextInt());
        }

        // A relay frame split over reads (in its header, in a name) is held until its rest arrives; the display name is
        // UTF-8 counted in bytes.
        [Fact]
        public void TheRouteWaitsForTheRestOfASplitFrame()
        {
            var fake = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            fake.Start();
            Resources.Load<ApplicationSettings>("Settings/ApplicationSettings").RelayPort = ((System.Net.IPEndPoint)fake.LocalEndpoint).Port;
            Peer.Load(Scenes.First);
            PFNetworkScript.Instance.StartNetwork();
            using (var peer = fake.AcceptSocket())
            {
                var frame = new List<byte> { 1, 0, 0, 1 };
                foreach (string text in new[] { "zoë_1", "Zoë 東京" }) { byte[] b = System.Text.Encoding.UTF8.GetBytes(text); frame.Add((byte)b.Length); frame.AddRange(b); }
                frame.Add(1);
                peer.Send(frame.Take(2).ToArray());   // split inside the header's peer count
                Both(0.5f);
                peer.Send(frame.Skip(2).Take(7).ToArray());   // and inside a name
                Both(0.5f);
                Assert.DoesNotContain("zoë_1", PFNetworkScript.Instance.AvailablePeers());
                peer.Send(frame.Skip(9).ToArray());
                Until(() => PFNetworkScript.Instance.AvailablePeers().Contains("zoë_1"), "the peer is read");
                Assert.Contains("zoë_1", PFNetworkScript.Instance.AvailablePeers());
                Assert.Equal("Zoë 東京", PFNetworkScript.Instance.PeerForID("zoë_1").DisplayName);
            }
            fake.Stop();
        }

        public class Heard { public List<string> got = new List<string>(); void said(PFPortableData d, string peer) { got.Add(peer + ":" + d.StringAtIndex(0)); } }

        // The queue hands messages on in their sender's count order: an early one waits for the gap, a repeat is dropped.
        [Fact]
        public void TheQueueDeliversInOrderAndDropsRepeats()
        {
            var heard = new Heard();
            FFPFController.Instance.addMessageListener(heard);
            PFMessengerScript.Instance.Enabled = true;
            foreach (int n in new[] { 2, 1, 1, 3 })
            {
                PFPortableData msg = PFPortableData.PortableDataWithArray(new object[] { 0, new Dictionary<string, object> { { "RECEIVED_MESSAGE", 0 }, { "SENT_MESSAGE", n } }, "said", "m" + n });
                PFPortableData wire = PFPortableData.PortableDataWithArray(new object[] { "RECEIVED_MESSAGE", msg.GetBytes() });
                PFNetwork.SharedNetwork().routeReceivedData(null, "x", wire.GetBytes());
                if (n == 2) Assert.Empty(heard.got);
            }
            Assert.Equal(new[] { "x:m1", "x:m2", "x:m3" }, heard.got);
        }

        [Fact]
        public void QuickPlayTwoPeersFindEachOtherElectOneHostAndStart()
        {
            World b = Match();
            Assert.Equal("Zoë", Peer.Away());
            Assert.Equal("Ann", (string)b.Run("Away"));
            string a = Peer.State(), bs = (string)b.Run("State");
            Assert.Equal(new[] { "client pftn2", "host pftn1" }, new[] { a, bs }.OrderBy(x => x));
            bool aHosts = a == "host pftn1";
            Assert.Equal(aHosts ? "Ann" : "Zoë", PlayerPrefs.GetString("1_USER_NAME"));
            Assert.Equal(aHosts ? "Zoë" : "Ann", PlayerPrefs.GetString("2_USER_NAME"));
        }

        // A spawn button pressed on either peer makes its unit there and, through the game link, on the other.
        [Fact]
        public void UnitsSpawnedOnOnePeerAppearOnTheOther()
        {
            World b = Match(true);
            Peer.Spawn();
            Until(() => Peer.Units().Length > 0 && (string)b.Run("Units") == Peer.Units(), "the unit is on both peers");
            string one = Peer.Units();
            b.Run("Spawn");
            Until(() => (string)b.Run("Units") != one && (string)b.Run("Units") == Peer.Units(), "the other's unit is on both peers");
            Assert.Equal(Peer.Units(), (string)b.Run("Units"));
        }

        [Fact]
        public void GameMessagesGoThroughTheQueueToTheOtherPeerInOrder()
        {
            World b = Match();
            Peer.Say("0/pause");
            Peer.Say("0/quit/ü");
            Assert.Equal("0/pause,0/quit/ü", HeardBy(b, 2));
        }

        // A message the link lost leaves a gap in the sender's counts: the receiver asks for the lost ones and the
        // sender queues them again, so all arrive in order (well before the 15 s resync would ask).
        [Fact]
        public void AMessageLostOnTheWayIsAskedForAgainAndArrivesInOrder()
        {
            World b = Match();
            byte[] two = System.Text.Encoding.UTF8.GetBytes("0/two");
            int lost = 0;
            relay.Loses = payload => Enumerable.Range(0, payload.Length - two.Length + 1).Any(i => payload.Skip(i).Take(two.Length).SequenceEqual(two)) && Interlocked.Increment(ref lost) == 1;
            float start = Time.time;
            foreach (string m in new[] { "0/one", "0/two", "0/three" }) Peer.Say(m);
            Assert.Equal("0/one,0/two,0/three", HeardBy(b, 3));
            Assert.True(Time.time - start < 15f);
            Assert.Equal(2, lost);
        }

        // The relay drops one peer's link during the match. The other is told and shows the lost-connection dialogs;
        // the dropped one finds its connections gone when its route connects again and shows them too; each makes
        // itself available again, sees the other appear, reconnects within the window, and messages flow again.
        // Then the host stops: the client's reconnection fails, and the alert's Continue ends its match.
        [Fact]
        public void APeerWhoseLinkDropsComesBackAndTheMatchResumesAndWhenTheHostStopsContinueEndsTheMatch()
        {
            World b = Match(true);
            string aId = Peer.Id(), bId = (string)b.Run("Id");
            relay.Cut(bId);
            Until(() => Peer.Shown().Contains("LostConnectionDialog") && ((string)b.Run("Shown")).Contains("LostConnectionDialog"), "both show the lost connection");
            Until(() => Peer.Link(bId) == "kPFPeerStateConnected" && (string)b.Run("Link", aId) == "kPFPeerStateConnected", "both connect again");
            Assert.False(FFReConnectionMgr.Instance.isPeerDisconnected);
            Assert.Contains("Disconnect", Peer.Shown());
            Peer.Say("0/again");
            Assert.Equal("0/again", HeardBy(b, 1));

            bool aHosts = Peer.State().StartsWith("host");
            if (aHosts) Peer.Disable(); else b.Run("Disable");
            Func<string> client = () => aHosts ? (string)b.Run("Shown") : Peer.Shown();
            Until(() => client().Contains("RetryConnectionAlert"), "the client's reconnection fails");
            if (aHosts) b.Run("Press", "RetryConnectionAlert", "OnClickOk"); else Peer.Press("RetryConnectionAlert", "OnClickOk");
            Until(() => client().Contains("MainMenu"), "the client leaves the match to the main menu");
        }

        // Two accounts of one tournament match find each other in the match's own relay session; the one with the
        // higher account id hosts and each side names the other as its opponent.
        [Fact]
        public void TournamentPeersOfOneMatchFindEachOther()
        {
            World b = Other();
            Peer.Tournament(501, 502, "Ann");
            b.Run("Tournament", 502L, 501L, "Bob");
            Until(() => Peer.TournamentAway() == "Bob" && (string)b.Run("TournamentAway") == "Ann", "each lobby shows the other");
            Assert.EndsWith("_kFFTournamentPlayer", Peer.Id());
            Assert.Equal("com.synerex.fingerfootball.7.9", PFNetwork.SharedNetwork().SessionID);
            Assert.Equal("Bob", PlayerPrefs.GetString("1_USER_NAME"));
            Assert.Equal("502", PlayerPrefs.GetString("1_USER_ID"));
            Assert.Equal("501", PlayerPrefs.GetString("2_USER_ID"));
            Until(() => PFTNManager.playerID != 0 && !((string)b.Run("State")).EndsWith("pftn0"), "both linked");
            Until(() => Peer.Shown().Contains("LoadingMenu"), "the lobby starts the match");
            Peer.Load(SceneLoader.MULTIPLAYER_GAMESCENE);   // what the loading menu loads (it waits on the backend first)
            Assert.EndsWith("MPGameController", Peer.Shown());
        }

        // An AI tournament match (the lobby shut the network first) gets the AI controller.
        [Fact]
        public void ATournamentMatchWithoutAGameLinkIsPlayedAgainstTheAI()
        {
            SceneLoader.SetGamePlayToHumanVsAITournament();
            EngineHost.LoadScene(SceneLoader.MULTIPLAYER_GAMESCENE);
            Frames(4);
            Assert.EndsWith("AIGameController", Peer.Shown());
        }

        // With no relay to reach, the bench's route stays off: its row offers to switch it on again.
        [Fact]
        public void TheTestBenchRouteStaysOffWhileTheRelayIsUnreachable()
        {
            Resources.Load<ApplicationSettings>("Settings/ApplicationSettings").RelayPort = FreePort();
            Peer.Load("FullTest");
            Peer.TapRow("[Start Network]");
            Assert.Contains("[Enable Internet Route]", Peer.Rows());
        }

        // The P2P test bench (the Player's "FullTest" scene), tapped on both peers: start the network, switch the
        // messenger and the route off and on, become available, connect to the other peer (its row in the available
        // list), pick it in the connected list and tap it again to send it "Hello,World!".
        [Fact]
        public void TheTestBenchConnectsTwoPeersAndSaysHello()
        {
            World b = Other();
            Peer.Load("FullTest");
            b.Run("Load", "FullTest");
            foreach (string row in new[] { "[Start Network]", "[Disable Messenger]", "[Enable Messenger]", "[Disable Internet Route]", "[Enable Internet Route]", "[Become Available]" })
            {
                Peer.TapRow(row);
                b.Run("TapRow", row);
            }
            Assert.Equal("[Stop Network],[Disable Messenger],[Disable Internet Route],[Become Unavailable]", string.Join(",", Peer.Rows().Split('|').Take(4).Select(r => r.Substring(0, r.IndexOf(']') + 1))));
            string bId = (string)b.Run("Id");
            Until(() => Peer.Rows().Contains("[" + bId + "]"), "the other peer is listed available");
            Peer.TapRow("[" + bId + "]");
            Until(() => Peer.Rows().Contains("[Disconnect All]"), "the other peer connects");
            Peer.TapRow("[" + bId + "]");   // its row in the connected list (the last one)
            Assert.Contains("[Disconnect Peer]", Peer.Rows());
            Peer.TapRow("[" + bId + "]");
            Until(() => ((string)b.Run("Rows")).Contains(Peer.Id() + " says: Hello,World!"), "the other bench hears");
        }
    }
}
