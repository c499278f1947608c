// The menus scene's configuration objects (part of "EntryScene", called from MenusScene.Build): the factory scripts
// that set up ValtelorConfigurationManager when it is made (settings asset, defaults TextAsset, a material to
// re-skin), the global-config loader, and the atlas prefabs MascotAtlasHelper loads from Resources.
using UnityEngine;

public static class ConfigObjects
{
    public static void Add()
    {
        GameObject go = new GameObject("ValtelorConfiguration");
        go.SetActive(false); // serialized fields are in place before Awake, as in a loaded scene
        FFMasterConfigurationFactoryScript master = go.AddComponent<FFMasterConfigurationFactoryScript>();
        master.settings = Resources.Load<ValtelorConfigurationSettings>("Configurations/ValtelorConfigurationSettings");
        FFMaterialUpdater.MaterialConfig menuMaterial = new FFMaterialUpdater.MaterialConfig();
        menuMaterial.key = "atlas_main_menu";
        menuMaterial.localResourceLocation = "Configurations/Images/Atlases/MainMenuTexture";
        menuMaterial.material = new Material(Shader.Find("Unlit/Transparent Colored")) { name = "MainMenuMaterial" };
        master.materials = new[] { menuMaterial };
        go.AddComponent<FFDefaultConfigFactoryScript>().DefaultsResource = Resources.Load<TextAsset>("Configurations/Defaults");
        go.AddComponent<FFBrandConfigFactoryScript>();
        go.AddComponent<BGLoadGlobalConfigs>().runFetchAtStartup = true;
        go.SetActive(true);

        foreach (string atlas in new[] { "ConfigMascotAtlas", "ConfigMascotBannerAtlas", "DefaultMascotAtlas", "DefaultMascotBannerAtlas" })
        {
            GameObject prefab = EngineHost.MakeAsset(new GameObject(atlas));
            prefab.AddComponent<UIAtlas>();
            EngineHost.RegisterResource(atlas, prefab);
        }
    }
}
