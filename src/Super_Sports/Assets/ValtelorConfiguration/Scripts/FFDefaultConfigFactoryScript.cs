/*
 * Adds an FFDefaultConfigurationProcessor to each newly created ValtelorConfigurationManager
 * object, passes it the DefaultsResource text asset, and registers it with the manager.
 */
using UnityEngine;

public class FFDefaultConfigFactoryScript : MonoBehaviour, IFactoryScript
{
    public TextAsset DefaultsResource;

    public void Register()
    {
        ValtelorManagementFactory.RegisterCreateMethod<ValtelorConfigurationManager>(ModifyCreation);
    }

    public void ModifyCreation(GameObject go)
    {
        FFDefaultConfigurationProcessor ffDefaultProcessor = go.AddComponent<FFDefaultConfigurationProcessor>();
        // If DefaultsResource is null here, loading from resources takes its missing-asset
        // exception path.
        ffDefaultProcessor.resourcesDefaultsFile = DefaultsResource;
        SingletonScript<ValtelorConfigurationManager>.Instance.RegisterDefaultConfigurationProcessor(ffDefaultProcessor);
    }
}
