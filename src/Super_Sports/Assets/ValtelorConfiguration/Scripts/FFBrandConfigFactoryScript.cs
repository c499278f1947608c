/*
 * Adds an FFBrandConfigurationProcessor to each newly created ValtelorConfigurationManager object
 * and registers it with that manager's singleton.
 */
using UnityEngine;

public class FFBrandConfigFactoryScript : MonoBehaviour, IFactoryScript{
    public void Register(){
        ValtelorManagementFactory.RegisterCreateMethod<ValtelorConfigurationManager>(ModifyCreation);
    }

    public void ModifyCreation(GameObject go){
        FFBrandConfigurationProcessor ffBrandsProcessor = go.AddComponent<FFBrandConfigurationProcessor>();
        SingletonScript<ValtelorConfigurationManager>.Instance.RegisterBrandConfigurationProcessor(ffBrandsProcessor);
    }
}
