using System;
using UnityEngine;

/// <summary>
/// Configures the configuration manager when the factory creates it, then starts the first load and
/// material sync.
/// </summary>
public class FFMasterConfigurationFactoryScript : MonoBehaviour, IFactoryScript
{
    public ValtelorConfigurationSettings settings;
    public FFMaterialUpdater.MaterialConfig[] materials;

    public void Register()
    {
        // ModifyCreation runs on the created GameObject, so settings and handlers are in place
        // before Init is called from SyncCoroutine.
        ValtelorManagementFactory.RegisterCreateMethod<ValtelorConfigurationManager>(ModifyCreation);
    }

    // At the scene's start: make the configuration manager (the factories' create methods run) and sync the
    // materials, which loads the configuration (FFMaterialUpdater.SyncCoroutine calls Init).
    private void Start()
    {
        FFMaterialUpdater updater = SingletonScript<ValtelorConfigurationManager>.Instance.GetComponent<FFMaterialUpdater>();
        // Passing null means no callback is supplied for the end of the sync.
        updater.StartCoroutine(updater.SyncCoroutine(null));
    }

    public void ModifyCreation(GameObject go)
    {
        ValtelorConfigurationManager manager = go.GetComponent<ValtelorConfigurationManager>();
        manager.UpdateOnStartup = settings.UpdateOnStartup;
        manager.UpdateIntervalSeconds = settings.UpdateIntervalSeconds;
        manager.LowerAppVersionBrandSupport = settings.LowerAppVersionBrandSupport;
        manager.MinAppVersionSupported = settings.MinAppVersionSupported;
        manager.UseBrandServerConfiguration = settings.UseBrandServerConfiguration;
        manager.UseDefaultResourcesConfiguration = settings.UseDefaultResourcesConfiguration;
        manager.UseDefaultDiscConfiguration = settings.UseDefaultDiscConfiguration;
        manager.UseDefaultServerConfiguration = settings.UseDefaultServerConfiguration;

        // Handlers are attached at creation so the outcome of the first load is logged.
        manager.onMasterConfigurationLoaded += m_onMasterConfigurationLoaded;
        manager.onMasterConfigurationLoadedException += m_onMasterConfigurationLoadedException;
        manager.onMasterConfigurationLoadedFailure += m_onMasterConfigurationLoadedFailure;
        manager.onMasterConfigurationLoadedInvalid += m_onMasterConfigurationLoadedInvalid;

        SetKeyContentTypes(manager);
        MapURLs(manager);

        // Added to the manager's own GameObject because Start looks it up there with GetComponent.
        FFMaterialUpdater updater = go.AddComponent<FFMaterialUpdater>();
        updater.addMaterialsConfigs(materials);
    }

    /// <summary>
    /// Invalid data logs a warning and failure logs an error. Exceptions go through LogException
    /// and keep their stack trace.
    /// </summary>
    private void m_onMasterConfigurationLoadedInvalid(string obj)
    {
        Debug.LogWarning(obj);
    }

    private void m_onMasterConfigurationLoadedFailure(string obj)
    {
        Debug.LogError(obj);
    }

    private void m_onMasterConfigurationLoadedException(Exception obj)
    {
        Debug.LogException(obj);
    }

    private void m_onMasterConfigurationLoaded(IMasterConfigurationProcessor obj)
    {
        ValtelorConfigurationManager manager = obj as ValtelorConfigurationManager;
        // Logs the selected index and option for every key once a load succeeds.
        var keys = manager.GetKeys();
        foreach (var key in keys)
        {
            var index = manager.GetSelectedIndexForKey(key);
            var options = manager.GetSelectedConfigOptionForKey(key);

            Debug.Log("Key: " + key + " Index: " + index + " Content: " + options.ToString(),this);
        }
    }

    private void SetKeyContentTypes(ValtelorConfigurationManager m)
    {
        // Keys must match the ones the server publishes. The second argument is the content type
        // the manager assigns to that key.
        m.SetContentTypeForKey("atlas_main_menu", "image");
		m.SetContentTypeForKey("atlas_mascot", "image");
		m.SetContentTypeForKey("league_active", "boolean");
		m.SetContentTypeForKey("league_name", "string");
		m.SetContentTypeForKey("league_description", "string");
		m.SetContentTypeForKey("league_logo", "image");
		m.SetContentTypeForKey("league_mascot_count", "long");
		m.SetContentTypeForKey("atlas_mascot_banner", "image");
		m.SetContentTypeForKey("sound_bg_challenge", "audio");
		m.SetContentTypeForKey("sound_bg_game", "audio");
		m.SetContentTypeForKey("sound_bg_menu", "audio");
		m.SetContentTypeForKey("sound_bg_tournament", "audio");
		m.SetContentTypeForKey("sound_button_click", "audio");
		m.SetContentTypeForKey("sound_announcer_goal", "audio");
    }

    /// <summary>
    /// Defines a map between URLs and local resources.
    /// 
    /// Because image configurations that are published by the server will be an Internet (or CDN) URL,
    /// and local resources should not be referenced by an Internet URL, we need a way to associate
    /// those two key pieces of data.  By mapping the Internet URL to a Unity Resource URL,
    /// we can fetch the proper local resource if the image cannot be loaded from the server.
    /// </summary>
    public void MapURLs(ValtelorConfigurationManager m)
    {
        m.MapLiveURLToResourceURL("http://com.valtelor.stage.s3.amazonaws.com/media/2015/03/02/4914739.png","resources://Configurations/Images/Atlases/MainMenuTexture");
        m.MapLiveURLToResourceURL("http://com.valtelor.stage.s3.amazonaws.com/media/2015/03/02/4914737.png","resources://Configurations/Images/LeagueLogos/LeagueLogo01");
        m.MapLiveURLToResourceURL("http://com.valtelor.stage.s3.amazonaws.com/media/2015/03/11/4914794.png","resources://Configurations/Images/Atlases/DefaultMascotTexture");
        m.MapLiveURLToResourceURL("http://com.valtelor.stage.s3.amazonaws.com/media/2015/03/11/4914795.png","resources://Configurations/Images/Atlases/DefaultMascotBannerTexture");
    }
}
