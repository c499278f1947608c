// The scenes the game loads by name, built in code as a Unity scene file would hold them; index = registration order.
using UnityEngine;

public static class Scenes
{
    public const string First = "EntryScene";

    public static void Register()
    {
        EngineHost.RegisterScene("EntryScene", MenusScene.Build);
        EngineHost.RegisterScene("GamePlay", GameplayScene.Build);
        EngineHost.RegisterScene("ChallengeGamePlay", GameplayScene.BuildChallenge);
        EngineHost.RegisterScene("FullTest", TestScenes.FullTest);
        EngineHost.RegisterScene("ConfigUnitTests", TestScenes.ConfigUnitTests);
        EngineHost.RegisterScene("ConfigMasterUnitTests", TestScenes.ConfigMasterUnitTests);
    }
}
