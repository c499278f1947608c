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
                EngineHost.DataPath = dataPath;
                Directory.CreateDirectory(dataPath);
                EngineHost.Reset();
                Scenes.Register();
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

            public static void Leave() { FFPFController.Instance.DisableSynerex(); }

            public static string Links()
            {
                return "network " + (PFNetworkScript.Instance.Initialized ? "on" : "off") + ", pftn "
                    + (PFTNManager.isConnected || PFTNServerInstance.isActive ? "linked" : "off");
            }

            public static string Id() { return PFNetworkScript.SystemIdentifier(); }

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

        // Runs frames in both worlds, with a little real time for the relay, until done() or the game time runs out.
        void Both(float seconds, Func<bool> done = null)
        {
            for (float t = 0; t < seconds && (done == null || !done()); t += EngineHost.FrameStep)
            {
                EngineHost.Frame();
                if (other != null) other.Run("Frame");
                Thread.Sleep(1);
            }
        }

        // Both peers choose quick play, find each other through the relay, elect a host, exchange the match settings
        // and connect their PFTNet links (host = player 1).
        World Match()
        {
            World b = Other();
            Peer.QuickPlay("Ann");
            b.Run("QuickPlay", "Bob");
            Both(20, () => Peer.events.Contains("startGame") && ((string)b.Run("State")).Contains("startGame")
                && PFTNManager.playerID != 0 && !((string)b.Run("State")).EndsWith("pftn0"));
            Peer.StartGame();
            b.Run("StartGame");
            return b;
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
            Both(5, () => Peer.Units().Split(',').Length == 2 && ((string)b.Run("Units")).Split(',').Length == 2);
            string owners = PFTNManager.playerID == 1 ? "owner1,owner2" : "owner2,owner1";
            string expected = "unit-PLAYER_2@3 " + owners.Split(',')[0] + " hits0,unit-PLAYER_2@5 " + owners.Split(',')[1] + " hits0";
            Assert.Equal(expected, Peer.Units());
            Assert.Equal(expected, (string)b.Run("Units"));
            b.Run("HitAll", 2);
            Both(5, () => Peer.Units().Contains("hits2"));
            Assert.Equal(expected.Replace("hits0", "hits2"), Peer.Units());
            Assert.Equal(expected, (string)b.Run("Units"));
        }

        [Fact]
        public void GameMessagesGoThroughTheQueueToTheOtherPeerInOrder()
        {
            World b = Match();
            Peer.Say("0/pause");
            Peer.Say("0/quit/ü");
            Both(5);
            Assert.Equal("0/pause,0/quit/ü", (string)b.Run("Heard"));
        }

        [Fact]
        public void LeavingMultiplayerShutsTheLinksAndTheOtherPeerSeesTheDisconnect()
        {
            World b = Match();
            var seen = new List<string>();
            GameObject go = new GameObject("listener");
            go.AddComponent<MessageListener>().AddMessageAction(FFPFController.PLAYER_DISCONNECTED, m => seen.Add(m.GetParameter<string>(FFPFController.PEER_ID)));
            string bId = (string)b.Run("Id");
            Assert.Equal("network on, pftn linked", (string)b.Run("Links"));
            b.Run("Leave");
            Assert.Equal("network off, pftn off", (string)b.Run("Links"));
            Both(15, () => seen.Count > 0);
            Assert.Equal(new[] { bId }, seen);
        }
    }
}
