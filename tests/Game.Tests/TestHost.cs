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
            EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(EngineHost.DataPath);
            EngineHost.Reset();
            // the game's statics outlive the engine reset: give each test a fresh program start
            MenuManager.SharedVariables.Clear();
            BGUtilities.levelSettings = null;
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
