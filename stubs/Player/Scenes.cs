// The scenes the game loads by name, built in code (one method per scene); index = registration order.
using UnityEngine;

static class Scenes
{
    public static void Register()
    {
        EngineHost.RegisterScene("Start", Start);
    }

    static void Start() { }
}
