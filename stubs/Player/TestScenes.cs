// The game's test scenes, started by name as the Player's argument: "FullTest", the P2P test bench (FullTestUIScript:
// rows of buttons drawn with GUILayout, tapped) beside the Synerex manager object with its scripts; "ConfigUnitTests"
// and "ConfigMasterUnitTests", the configuration unit-test factory scripts with TestLoading (and ThemeOptionsUnitTest),
// which log what they hear. Each holds the menus scene's objects too (MenuManager sets the relay address at start, the
// configuration manager talks to the backend), but not its start script, which would load the menus scene instead.
using UnityEngine;

public static class TestScenes
{
    public static void FullTest()
    {
        Menus();
        GameObject synerex = new GameObject("SynerexManager");
        synerex.AddComponent<SynerexManager>();
        synerex.AddComponent<PFMessengerScript>();
        synerex.AddComponent<InternetRouteScript>();
        synerex.AddComponent<PFNetworkScript>();
        new GameObject("FullTest").AddComponent<FullTestUIScript>();
    }

    public static void ConfigUnitTests()
    {
        Menus();
        GameObject tests = new GameObject("ConfigUnitTests");
        tests.AddComponent<UnitTestConfigurationFactoryScript>().defaultsFileResourcesLocation = "Configurations/Defaults";
        tests.AddComponent<TestLoading>();
    }

    static void Menus()
    {
        MenusScene.Build();
        Object.DestroyImmediate(GameObject.Find("MenuManager").GetComponent<MenuStart>());
    }

    public static void ConfigMasterUnitTests()
    {
        Menus();
        GameObject tests = new GameObject("ConfigUnitTests");
        tests.AddComponent<UnitTestMasterConfigurationFactoryScript>().defaultsFileResourcesLocation = "Configurations/Defaults";
        tests.AddComponent<TestLoading>();
        tests.AddComponent<ThemeOptionsUnitTest>();
    }
}
