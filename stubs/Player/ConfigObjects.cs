// The menus scene's configuration objects (part of "EntryScene", called from MenusScene.Build): the factory scripts
// that set up ValtelorConfigurationManager when it is made (settings asset, defaults TextAsset, a material to
// re-skin), the global-config loader, and the atlas prefabs MascotAtlasHelper loads from Resources; and the profile
// editor's league/mascot tabs (toggles), list item prefabs and field containers.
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

    public static void ProfileEditor(EditProfileActions profile)
    {
        UIToggle leagueTab = profile.leagueTab.gameObject.AddComponent<UIToggle>();
        UIToggle mascotTab = profile.mascotTab.gameObject.AddComponent<UIToggle>();
        leagueTab.group = mascotTab.group = 20;
        leagueTab.onChange.Add(new EventDelegate(profile, "OnChangeLeagueTab"));
        mascotTab.onChange.Add(new EventDelegate(profile, "OnChangeMascotTab"));
        profile.leagueListItemPrefab = ListItem("LeagueItem", "league", "leagueHighlight");
        profile.mascotListItemPrefab = ListItem("MascotItem", "mascot", "highlight");
        profile.nameContainer = Widget<Transform>(profile.gameObject, "nameContainer").gameObject;
        profile.emailContainer = Widget<Transform>(profile.gameObject, "emailContainer").gameObject;
        profile.passwordContainer = Widget<Transform>(profile.gameObject, "passwordContainer").gameObject;
    }

    // A list item prefab: UIToggle + SetupPlayerToggle with its label and the two named picture widgets.
    static GameObject ListItem(string name, string picture, string highlight)
    {
        GameObject prefab = EngineHost.MakeAsset(new GameObject(name));
        prefab.AddComponent<UIToggle>().group = 21;   // one choice at a time, as a radio list
        SetupPlayerToggle item = prefab.AddComponent<SetupPlayerToggle>();
        item.label = Widget<UILabel>(prefab, "label");
        foreach (string field in new[] { picture, highlight })
        {
            System.Reflection.FieldInfo f = typeof(SetupPlayerToggle).GetField(field);
            f.SetValue(item, Widget(prefab, field, f.FieldType));
        }
        return prefab;
    }

    static T Widget<T>(GameObject parent, string name) where T : Component { return (T)Widget(parent, name, typeof(T)); }

    static Component Widget(GameObject parent, string name, System.Type type)
    {
        GameObject go = new GameObject(name);
        // Assigning parent keeps the world position and scale, not zero and one locally as in a
        // scene file.
        go.transform.parent = parent.transform;
        return type == typeof(Transform) ? go.transform : go.AddComponent(type);
    }
}
