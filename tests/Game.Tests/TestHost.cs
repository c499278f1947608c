using System;
using System.IO;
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
            FreshStart(Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
        }

        // A fresh program start in this world, its PlayerPrefs in dataPath.
        protected static void FreshStart(string dataPath)
        {
            EngineHost.DataPath = dataPath;
            Directory.CreateDirectory(dataPath);
            EngineHost.Reset();
            // no test reaches the shipped HostMachine: a backend test aims it at its own server, the rest are refused
            ApplicationSettings app = Resources.Load<ApplicationSettings>("Settings/ApplicationSettings");
            app.HostMachine = "http://127.0.0.1:1";
            EngineHost.RegisterResource("Settings/ApplicationSettings", app);
            // the game's statics outlive the engine reset: give each test a fresh program start
            MenuManager.SharedVariables.Clear();
            BGUtilities.levelSettings = null;
            ChangeTower.towerTypes = null;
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
}
