using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using StandIn.Server;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Each test starts the engine stand-in afresh, with the Player's scenes and its own PlayerPrefs folder.
    public abstract class TestHost : IDisposable
    {
        protected TestHost()
        {
            // A new folder per test ("N" gives 32 hex digits, no hyphens), so PlayerPrefs never
            // carry over between tests.
            FreshStart(Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
        }

        // A fresh program start in this world, its PlayerPrefs in dataPath.
        protected static void FreshStart(string dataPath)
        {
            // The path and its folder are set before the reset that starts the engine over.
            EngineHost.DataPath = dataPath;
            Directory.CreateDirectory(dataPath);
            EngineHost.Reset();
            // no test reaches the shipped HostMachine or relay: a backend or network test aims them at its own server,
            // the rest are refused
            ApplicationSettings app = Resources.Load<ApplicationSettings>("Settings/ApplicationSettings");
            // BackendHost sets HostMachine again after this, once its server has a port.
            app.HostMachine = "http://127.0.0.1:1";
            app.RelayPort = 1;
            EngineHost.RegisterResource("Settings/ApplicationSettings", app);
            // the game's statics outlive the engine reset: give each test a fresh program start
            MenuManager.SharedVariables.Clear();
            BGUtilities.levelSettings = null;
            ChangeTower.towerTypes = null;
            // Every static non-public field of GoogleIABManager is nulled, not only its events.
            foreach (var handlers in typeof(GoogleIABManager).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
                handlers.SetValue(null, null);   // the store's events: no handlers of an earlier test's store object
            UnityEngine.Random.seed = 1;   // the AI's choices repeat from run to run
            Scenes.Register();
        }

        protected static void Frames(int n)
        {
            for (int i = 0; i < n; i++) EngineHost.Frame();
        }

        public virtual void Dispose()
        {
            EngineHost.Reset();
        }
    }

    // A test against the backend stand-in, started in-process on a free port, with the scenes' HostMachine aimed at it.
    public abstract class BackendHost : TestHost
    {
        protected readonly Store store = new Store();
        protected readonly Backend backend;
        protected readonly string Host;

        protected BackendHost(string secret = null)
        {
            // Port 0 lets the system pick a free port. The listener is stopped only to free that
            // port for the backend.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            backend = new Backend(store, port, secret);
            backend.Start();
            Host = "http://127.0.0.1:" + port;
            // Runs after TestHost's constructor, so this replaces the refused address it set.
            Resources.Load<ApplicationSettings>("Settings/ApplicationSettings").HostMachine = Host;
        }

        public override void Dispose()
        {
            // The engine is reset before the backend stops.
            base.Dispose();
            backend.Stop();
        }

        // Runs frames (in real time: WWW is real HTTP) until the condition holds; fails after 10 s.
        protected static void Until(Func<bool> done, string what = "the condition holds")
        {
            var clock = Stopwatch.StartNew();
            // A condition already true returns at once, with no frame run. The timeout is checked
            // before each further frame.
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out waiting until " + what);
                EngineHost.Frame();
                // A short sleep, so real HTTP replies can arrive between frames.
                Thread.Sleep(2);
            }
        }
    }
}
