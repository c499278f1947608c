using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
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

        // What a peer does, in whichever world runs it.
        public static class Peer
        {
            public static List<string> events = new List<string>();

            class Lobby : FFQuickPlayClientDelegator
            {
                public void peerChangedType(FFQuickPlayClient c) { }
                public void startGame(FFQuickPlayClient c) { events.Add("startGame"); }
                public void updateQuickPlayerView(UserProfileData p) { events.Add("opponent " + p.pUserName); }
            }

            public static void Init(string dataPath, int relayPort, int gamePort)
            {
                FreshStart(dataPath);
                PFConstants.SYNEREX_PORT = relayPort;
                PFTNManager.serverPort = gamePort;
                events.Clear();
            }

            public static void Frame() { EngineHost.Frame(); }

            public static void Disable() { FFPFController.Instance.DisableSynerex(); EngineHost.Reset(); }

            public static void QuickPlay(string name)
            {
                UserProfileData me = UserData.sharedUser().profiles[0];
                me.profileUserName(name);
                me.isUsersDefaultProfile = true;
                FFPFController.Instance.client = new FFQuickPlayClient();
                FFQuickPlayClient client = (FFQuickPlayClient)FFPFController.Instance.client;
                client.delegator = new Lobby();
                client.init();
            }

            // After the match starts, as QuickplayLobby.StartGame does.
            public static void StartGame()
            {
                FFMessageHandler.Instance.resetMessageHandler();
                PFTNManager.AddRCCs<NetUnit>();
            }

            // the P2P test bench, driven by taps on its rows of buttons (100 px high, from the top of the screen)
            // the bench's scene: the Synerex manager object with its scripts, and the bench
            public static void Bench()
            {
                GameObject synerex = new GameObject("SynerexManager");
                synerex.AddComponent<SynerexManager>();
                synerex.AddComponent<PFMessengerScript>();
                synerex.AddComponent<InternetRouteScript>();
                synerex.AddComponent<PFNetworkScript>();
                new GameObject("bench").AddComponent<FullTestUIScript>();
                EngineHost.Frame();
            }

            public static void TapRow(int row)
            {
                EngineHost.Tap(new Vector2(10, Screen.height - (row * 100 + 50)));
                for (int i = 0; i < 3; i++) EngineHost.Frame();
            }

            public static string Switches()
            {
                return (PFNetworkScript.Instance.Initialized ? "network" : "-") + "," + (PFMessengerScript.Instance.Enabled ? "messenger" : "-") + ","
                    + (InternetRouteScript.Instance.Enabled ? "route" : "-") + "," + (PFNetworkScript.Instance.Available ? "available" : "-");
            }

            // the bench's list rows: the available peers, then the connected ones, in the order it draws them
            public static int ListRow(string peer, int fixedRows)
            {
                var available = new List<string>(PFNetworkScript.Instance.AvailablePeers());
                var connected = new List<string>(PFNetworkScript.Instance.ConnectedPeers());
                return fixedRows + (connected.Contains(peer) ? available.Count + connected.IndexOf(peer) : available.IndexOf(peer));
            }

            // the bench keeps what it heard in a private list that it only draws: read by reflection
            public static string BenchHeard()
            {
                var bench = GameObject.Find("bench").GetComponent<FullTestUIScript>();
                return string.Join(",", (List<string>)typeof(FullTestUIScript).GetField("messages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bench));
            }

            public static void BecomeAvailable() { PFNetworkScript.Instance.Available = true; }

            public static void Leave() { FFPFController.Instance.DisableSynerex(); }

            public static string Links()
            {
                return "network " + (PFNetworkScript.Instance.Initialized ? "on" : "off") + ", pftn "
                    + (PFTNManager.isConnected || PFTNServerInstance.isActive ? "linked" : "off");
            }

            public static string Id() { return PFNetworkScript.SystemIdentifier(); }

            // as TournamentLobbyActions.ConnectToSynerex does, for the signed-in account in the backend's match
            public static void Tournament(long me, long opponent, string name)
            {
                EngineHost.LoadScene(Scenes.First);
                for (int i = 0; i < 4; i++) EngineHost.Frame();
                SceneLoader.SetGamePlayToTournament();
                MenuManager.Instance.profiles.currentProfile = new Valtelor.UserProfile { accountId = me, profileInfo = new Valtelor.Services.Responses.Common.ProfileInfoResponse { display = name } };
                TournamentSingleton.Instance.CurrentSettings = new FFTournamentSettings { TournamentId = 7, MatchId = 9, OpponentId = opponent };
                FFPFController.Instance.client = new FFTournamentClient(TournamentSingleton.Instance.CurrentSettings);
                ((FFTournamentClient)FFPFController.Instance.client).init();
                ((FFTournamentClient)FFPFController.Instance.client).delegator = new Lobby();
            }

            // as the Player does it: the menus scene, then quick play through its buttons
            public static void MenusQuickPlay()
            {
                EngineHost.LoadScene(Scenes.First);
                Press("MainMenu", "OnClickPlay");
                Press("GameModeMenu", "OnClickQuickPlay");
            }

            public static void Press(string obj, string method)
            {
                for (int i = 0; i < 4; i++) EngineHost.Frame();
                GameObject.Find(obj).SendMessage(method);
            }

            public static void LoadGame() { EngineHost.LoadScene(SceneLoader.MULTIPLAYER_GAMESCENE); for (int i = 0; i < 4; i++) EngineHost.Frame(); }

            public static void Escape() { EngineHost.PressKey(KeyCode.Escape); }

            // the active menus and dialogs, and the game controller's kind
            public static string Shown()
            {
                return string.Join(",", EngineHost.SceneObjects.Where(g => g.activeInHierarchy && (g.CompareTag("Menu") || g.CompareTag("Dialog")))
                    .Select(g => g.name)) + (GameController.Instance != null ? " " + GameController.Instance.GetType().Name : "");
            }

            public static void Spawn(float x) { PFTNManager.CreateEx(90, true, null, new Vector3(x, 0, 1), Sides.PLAYER_2); }

            public static string Units()
            {
                return string.Join(",", EngineHost.SceneObjects.Select(g => g.GetComponent<NetUnit>()).Where(u => u != null)
                    .Select(u => u.name + "@" + u.transform.position.x + " owner" + u.GetComponent<PFTNObject>().ownerID + " hits" + u.hits).OrderBy(x => x));
            }

            public static void HitAll(int n)
            {
                foreach (NetUnit u in EngineHost.SceneObjects.Select(g => g.GetComponent<NetUnit>()).Where(u => u != null).ToList())
                    u.GetComponent<PFTNObject>().Send(7, PFTNet.Target.Others, n);
            }

            public static void Say(string text) { FFMessageHandler.Instance.sendMessage(text); }

            public static string Heard()
            {
                var h = FFMessageHandler.Instance;
                var got = new List<string>();
                while (h.getMessageCount() > 0) got.Add(h.getMessage());
                return string.Join(",", got);
            }

            public static string State()
            {
                return string.Join(",", events) + (FFPFController.isHost ? " host" : " client") + " pftn" + PFTNManager.playerID;
            }
        }

        // A unit made by a remote creation call, hit by a remote function call.
        public class NetUnit : MonoBehaviour
        {
            public int hits;

            [PFTNet.RCC(90)]
            static GameObject Make(GameObject prefab, Vector3 position, Sides side)
            {
                GameObject go = new GameObject("unit-" + side);
                go.transform.position = position;
                go.AddComponent<PFTNObject>();
                go.AddComponent<NetUnit>();
                return go;
            }

            [PFTNet.RFC(7)]
            void Hit(int n) { hits += n; }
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
            PFConstants.SYNEREX_PORT = 5081;   // the game's own ports
            PFTNManager.serverPort = 15834;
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

        // Runs frames in both worlds until done() holds; fails after 10 s of real time.
        void Until(Func<bool> done, string what)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out waiting until " + what);
                Step();
            }
        }

        void Step()
        {
            EngineHost.Frame();
            if (other != null) other.Run("Frame");
            Thread.Sleep(1);
        }

        // The game messages the other peer heard, gathered until there are n.
        string HeardBy(World b, int n)
        {
            var got = new List<string>();
            Until(() => { string h = (string)b.Run("Heard"); if (h.Length > 0) got.AddRange(h.Split(',')); return got.Count >= n; }, n + " messages heard");
            return string.Join(",", got);
        }

        // Both peers choose quick play, find each other through the relay, elect a host, exchange the match settings
        // and connect their PFTNet links (host = player 1).
        World Match()
        {
            World b = Other();
            Peer.QuickPlay("Ann");
            b.Run("QuickPlay", "Bob");
            Until(() => Peer.events.Contains("startGame") && ((string)b.Run("State")).Contains("startGame")
                && PFTNManager.playerID != 0 && !((string)b.Run("State")).EndsWith("pftn0"), "both peers start the match, linked");
            Peer.StartGame();
            b.Run("StartGame");
            return b;
        }

        [Fact]
        public void InAMultiplayerMatchPausingOnOnePausesTheOtherAndLeavingShowsTheDisconnectDialog()
        {
            World b = Other();
            Peer.MenusQuickPlay();
            b.Run("MenusQuickPlay");
            Until(() => Peer.Shown().Contains("LoadingMenu") && ((string)b.Run("Shown")).Contains("LoadingMenu"), "both show the loading menu");
            Peer.Press("LoadingMenu", "OnClickStartGame");
            b.Run("Press", "LoadingMenu", "OnClickStartGame");
            Until(() => Peer.Shown().EndsWith("MPGameController") && ((string)b.Run("Shown")).EndsWith("MPGameController"), "both load the multiplayer game");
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
            Peer.MenusQuickPlay();
            Both(29);
            Assert.Contains("QuickplayLobbyMenu", Peer.Shown());
            Until(() => Peer.Shown().Contains("LoadingMenu"), "the AI match loads");
            Assert.Contains("LoadingMenu", Peer.Shown());
            Assert.True(SceneLoader.IsGamePlaySinglePlayer());
            Assert.Equal("network off, pftn off", Peer.Links());
            Assert.NotEqual("Random Opponent", PlayerPrefs.GetString("2_USER_NAME"));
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

        // A relay frame split over two reads is held until its rest arrives; the display name is UTF-8 counted in bytes.
        [Fact]
        public void TheRouteWaitsForTheRestOfASplitFrame()
        {
            var fake = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            fake.Start();
            PFConstants.SYNEREX_PORT = ((System.Net.IPEndPoint)fake.LocalEndpoint).Port;
            PFNetworkScript.Instance.StartNetwork();
            using (var peer = fake.AcceptSocket())
            {
                var frame = new List<byte> { 1, 0, 0, 1 };
                foreach (string text in new[] { "zoë_1", "Zoë 東京" }) { byte[] b = System.Text.Encoding.UTF8.GetBytes(text); frame.Add((byte)b.Length); frame.AddRange(b); }
                frame.Add(1);
                peer.Send(frame.Take(9).ToArray());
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
            string a = Peer.State(), bs = (string)b.Run("State");
            Assert.StartsWith("opponent Bob,startGame", a);
            Assert.StartsWith("opponent Ann,startGame", bs);
            Assert.Equal(new[] { "client pftn2", "host pftn1" }, new[] { a.Substring(a.LastIndexOf(' ', a.Length - 7) + 1), bs.Substring(bs.LastIndexOf(' ', bs.Length - 7) + 1) }.OrderBy(x => x));
            bool aHosts = a.EndsWith("host pftn1");
            Assert.Equal(aHosts ? "Ann" : "Bob", PlayerPrefs.GetString("1_USER_NAME"));
            Assert.Equal(aHosts ? "Bob" : "Ann", PlayerPrefs.GetString("2_USER_NAME"));
        }

        [Fact]
        public void UnitsCreatedOnOnePeerAppearOnTheOtherAndRemoteCallsReachThem()
        {
            World b = Match();
            Peer.Spawn(3);
            b.Run("Spawn", 5f);
            Until(() => Peer.Units().Split(',').Length == 2 && ((string)b.Run("Units")).Split(',').Length == 2, "both units on both peers");
            string owners = PFTNManager.playerID == 1 ? "owner1,owner2" : "owner2,owner1";
            string expected = "unit-PLAYER_2@3 " + owners.Split(',')[0] + " hits0,unit-PLAYER_2@5 " + owners.Split(',')[1] + " hits0";
            Assert.Equal(expected, Peer.Units());
            Assert.Equal(expected, (string)b.Run("Units"));
            b.Run("HitAll", 2);
            Until(() => Peer.Units().Contains("hits2"), "the hits arrive");
            Assert.Equal(expected.Replace("hits0", "hits2"), Peer.Units());
            Assert.Equal(expected, (string)b.Run("Units"));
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

        // The relay drops one peer's link: its route connects again by itself (unavailable, as it was in the match);
        // the other peer, asked to reconnect as the retry dialog does, waits for it to show up available (nothing in
        // the code makes it so: done by hand here), connects to it again within the window, and messages flow again.
        [Fact]
        public void APeerWhoseLinkDropsComesBackAndTheMatchResumes()
        {
            World b = Match();
            string bId = (string)b.Run("Id");
            relay.Cut(bId);
            Until(() => PFNetworkScript.Instance.PeerForID(bId).State == PFPeerState.kPFPeerStateDisconnected, "the link is seen down");
            Assert.Equal(PFPeerState.kPFPeerStateDisconnected, PFNetworkScript.Instance.PeerForID(bId).State);
            MessengerService.Instance.PostMessage(FFReConnectionMgr.BEGIN_RECONNECTION);
            Until(() => FFReConnectionMgr.Instance.isPeerDisconnected, "the reconnection begins");
            b.Run("BecomeAvailable");
            Until(() => PFNetworkScript.Instance.PeerForID(bId).State == PFPeerState.kPFPeerStateConnected, "the peer connects again");
            Assert.Equal(PFPeerState.kPFPeerStateConnected, PFNetworkScript.Instance.PeerForID(bId).State);
            Assert.False(FFReConnectionMgr.Instance.isPeerDisconnected);
            Peer.Say("0/again");
            Assert.Equal("0/again", HeardBy(b, 1));
        }

        // Two accounts of one tournament match find each other in the match's own relay session; the one with the
        // higher account id hosts and each side names the other as its opponent.
        [Fact]
        public void TournamentPeersOfOneMatchFindEachOther()
        {
            World b = Other();
            Peer.Tournament(501, 502, "Ann");
            b.Run("Tournament", 502L, 501L, "Bob");
            Until(() => Peer.events.Contains("startGame") && ((string)b.Run("State")).Contains("startGame"), "both start the tournament match");
            Assert.StartsWith("opponent Bob,startGame", Peer.State());
            Assert.StartsWith("opponent Ann,startGame", (string)b.Run("State"));
            Assert.EndsWith("_kFFTournamentPlayer", Peer.Id());
            Assert.Equal("com.synerex.fingerfootball.7.9", PFNetwork.SharedNetwork().SessionID);
            Assert.Equal("Bob", PlayerPrefs.GetString("1_USER_NAME"));
            Assert.Equal("502", PlayerPrefs.GetString("1_USER_ID"));
            Assert.Equal("501", PlayerPrefs.GetString("2_USER_ID"));
            Until(() => PFTNManager.playerID != 0 && !((string)b.Run("State")).EndsWith("pftn0"), "both linked");
            Peer.LoadGame();
            Assert.EndsWith("MPGameController", Peer.Shown());
        }

        // An AI tournament match (the lobby shut the network first) gets the AI controller.
        [Fact]
        public void ATournamentMatchWithoutAGameLinkIsPlayedAgainstTheAI()
        {
            SceneLoader.SetGamePlayToHumanVsAITournament();
            Peer.LoadGame();
            Assert.EndsWith("AIGameController", Peer.Shown());
        }

        // A client of a session drops the connected peers that are not its host (here its own link); when the host
        // goes, it takes it out of the session and moves to the host-transition state (the state stack is private:
        // read by reflection, nothing else shows it).
        [Fact]
        public void TheClientStateKeepsOnlyTheHostAndMovesOnWhenTheHostGoes()
        {
            World b = Match();
            string host = (string)b.Run("Id");
            PFSessionManager sm = PFSessionManager.Shared();
            sm.Session = new PFSession("game") { HostID = host };
            sm.Session.AddPlayer(PFNetworkScript.Instance.PeerForID(host));
            Assert.Equal(2, PFNetworkScript.Instance.ConnectedPeersCount);
            sm.SwitchState(NetworkState.State<ClientState>());
            Assert.Equal(PFSessionRole.RoleClient, sm.Role);
            Assert.Equal(new[] { host }, PFNetwork.SharedNetwork().ConnectedPeers());
            b.Run("Leave");
            Until(() => !sm.Session.HasPlayer(host), "the host leaves the session");
            Assert.False(sm.Session.HasPlayer(host));
            var stack = (System.Collections.IList)typeof(PFSessionManager).GetField("stateStack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sm);
            Assert.IsType<HostTransitionState>(stack[stack.Count - 1]);
        }

        // The P2P test bench, tapped on both peers: start the network, switch the messenger and the route off and on,
        // become available, connect to the other peer (its row in the available list), pick it in the connected list
        // and tap it again to send it "Hello,World!".
        [Fact]
        public void TheTestBenchConnectsTwoPeersAndSaysHello()
        {
            World b = Other();
            Peer.Bench();
            b.Run("Bench");
            foreach (int row in new[] { 0, 1, 1, 2, 2, 3 }) { Peer.TapRow(row); b.Run("TapRow", row); }
            Assert.Equal("network,messenger,route,available", Peer.Switches());
            Assert.Equal("network,messenger,route,available", (string)b.Run("Switches"));
            string bId = (string)b.Run("Id");
            Until(() => PFNetworkScript.Instance.AvailablePeers().Contains(bId), "the other peer is available");
            Peer.TapRow(Peer.ListRow(bId, 4));
            Until(() => PFNetworkScript.Instance.ConnectedPeers().Contains(bId), "the other peer connects");
            Peer.TapRow(Peer.ListRow(bId, 5));
            Peer.TapRow(Peer.ListRow(bId, 6));
            Until(() => ((string)b.Run("BenchHeard")).Length > 0, "the other bench hears");
            Assert.Equal(Peer.Id() + " says: Hello,World!", (string)b.Run("BenchHeard"));
        }
    }
}
