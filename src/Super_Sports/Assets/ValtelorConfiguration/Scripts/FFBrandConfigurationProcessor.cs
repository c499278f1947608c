/*
 * Fetches brand configuration from the Valtelor service and merges it into the Brands container.
 * GetBrandsFromServer starts a coroutine that subscribes to the ValtelorAPI brand-config events,
 * sends the request, and then waits frame by frame until a handler sets serverCallComplete.
 * OnSuccess filters creatives by app version, deserializes each creative's action JSON into a
 * descriptor, and ApplyBrands pushes those keys into Brands. The invalid, failure and exception
 * handlers log the outcome and forward it through matching events. Every handler sets the flag, so
 * the coroutine ends whichever way the request resolves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Valtelor;
using Valtelor.Services.Responses;
using System;
using Newtonsoft.Json;
using Valtelor.Services.Responses.Games;

public class FFBrandConfigurationProcessor : MonoBehaviour, IBrandConfigurationProcessor
{
    /// <summary>
    /// Shared by the waiting coroutine and the API handlers. It is reset at the start of each load,
    /// and the wait ends only when some handler sets it.
    /// </summary>
    private bool serverCallComplete = false;

    public event System.Action<IBrandConfigurationProcessor> onBrandsLoadedFromServer;
    public event System.Action<string> onBrandsLoadedFromServerFailure;
    public event System.Action<ValtelorResponse> onBrandsLoadedFromServerInvalid;
    public event System.Action<Exception> onBrandsLoadedFromServerException;

    public event System.Action<IBrandConfigurationProcessor> onBrandsWriteSuccess;
    public event System.Action<Exception> onBrandsWriteException;

    /// <summary>
    /// The target of ApplyBrands. Replacing it through the Brands setter sends later loads into the
    /// new container.
    /// </summary>
    ValtelorConfigurationContainer brands = new ValtelorConfigurationContainer();

    public void GetBrandsFromServer()
    {
        StartCoroutine(LoadFromServer());
    }
  

    /// <summary>
    /// Uses the explicit cast, so only keys are carried over and groups and key types come back
    /// null.
    /// </summary>
    public ConfigDescriptorResponse ConvertBrandsToConfigDescriptorResponse(ValtelorConfigurationContainer Brands)
    {
        FFConfigDescriptorResponse CDR = (FFConfigDescriptorResponse)Brands;
        return CDR;
    }

    public ValtelorConfigurationContainer Brands
    {
        get {return brands;}
        set {brands = value;}
    }

    IEnumerator LoadFromServer()
    {
        // Subscribes before the request is sent so no reply is missed.
        SetEventCallbacks();
        serverCallComplete = false;

        ValtelorAPI.GetBrandsAppConfig(APIHandler.Instance.AppSettings.AppKey, CreativeType.CONFIG);

        // Polls once per frame, at the end of the frame.
        while (!serverCallComplete)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// A null response array skips the loop entirely, yet still counts as success: an empty list is
    /// applied and the success event fires.
    /// </summary>
    void OnSuccess(MissionResponse[] response)
    {
        List<FFConfigDescriptorResponse> rawResponses = new List<FFConfigDescriptorResponse>();

        //MissionResponse contains a creative response.
        //CreativeResponses contains our JSON string as the action.
        if (response != null)
        {
            foreach (MissionResponse mr in response)
            {
                foreach (CreativeResponse cr in mr.creatives)
                {
                    //Creative needs to match the app's version - or if brand support is set to lower, 
                    //the creative's version is checked against the minimum supported app version
                    if (!SingletonScript<ValtelorConfigurationManager>.Instance.LowerAppVersionBrandSupport && !MenuManager.Instance.AppSettings.AppVersion.Equals(cr.appVersion))
                    {
                        // With lower-version support off, the creative must name exactly the app's
                        // version string. For example, "2.0" and "2.0.0" do not match, so that
                        // creative is skipped.
                        continue;
                    }

                    // This check applies in both modes. It is passed when no minimum version is
                    // configured, and otherwise only when CompareVersions(minimum, creative
                    // version) returns true.
                    if (string.IsNullOrEmpty(SingletonScript<ValtelorConfigurationManager>.Instance.MinAppVersionSupported) || MenuManager.CompareVersions(SingletonScript<ValtelorConfigurationManager>.Instance.MinAppVersionSupported, cr.appVersion))
                    {
                        // Creatives with an empty action carry no descriptor and are skipped
                        // silently.
                        if (!string.IsNullOrEmpty(cr.action))
                        {
                            FFConfigDescriptorResponse CDR = null;
                            try
                            {
                                CDR = JsonConvert.DeserializeObject<FFConfigDescriptorResponse>(cr.action);
                            }
                            catch (Exception e)
                            {
                                // One action that fails to parse abandons the whole batch. Nothing
                                // from this response is applied, the success event does not fire,
                                // and OnException ends the wait instead.
                                OnException(e);
                                return;
                            }
                            // Deserializing the JSON text null yields a null descriptor, which is
                            // dropped.
                            if (CDR != null)
                                rawResponses.Add(CDR);
                        }
                    }
                }
            }
        }
        // Descriptors are applied in creative order, each adding options into the same Brands
        // container.
        ApplyBrands(rawResponses);

        // The flag is set only after Brands has been updated, so anything waiting on the coroutine
        // sees the applied values.
        serverCallComplete = true;
        Extensions.SafeFire<IBrandConfigurationProcessor>(onBrandsLoadedFromServer, this);
    }    

    /// <summary>
    /// This handler and the two after it leave Brands untouched. Each one logs, ends the wait and
    /// fires its own event.
    /// </summary>
    void OnInvalid(ValtelorResponse sr)
    {
        Debug.LogWarning("Contacting server for brands resulted in the following invalid message: " + sr.message);
        serverCallComplete = true;
        Extensions.SafeFire<ValtelorResponse>(onBrandsLoadedFromServerInvalid, sr);
    }

    void OnFailure(string failure)
    {
        Debug.LogError("Contacting server for brands resulted in the following error: " + failure);
        serverCallComplete = true;
        Extensions.SafeFire<string>(onBrandsLoadedFromServerFailure, failure);
    }

    void OnException(Exception e)
    {
        Debug.LogWarning("Exception thrown in requesting brands from server!");
        Debug.LogException(e);
        serverCallComplete = true;
        Extensions.SafeFire<Exception>(onBrandsLoadedFromServerException, e);
    }

    /// <summary>
    /// Removing the handlers first keeps repeated loads from subscribing them twice; removing a
    /// handler that was never added does nothing.
    /// </summary>
    void SetEventCallbacks()
    {
        RemoveEventCallbacks();

        ValtelorAPI.onGetBrandsAppConfigException += OnException;
        ValtelorAPI.onGetBrandsAppConfigFailure += OnFailure;
        ValtelorAPI.onGetBrandsAppConfigInvalid += OnInvalid;
        ValtelorAPI.onGetBrandsAppConfigSuccess += OnSuccess;
    }

    void RemoveEventCallbacks()
    {
        ValtelorAPI.onGetBrandsAppConfigException -= OnException;
        ValtelorAPI.onGetBrandsAppConfigFailure -= OnFailure;
        ValtelorAPI.onGetBrandsAppConfigInvalid -= OnInvalid;
        ValtelorAPI.onGetBrandsAppConfigSuccess -= OnSuccess;
    }

    /// <summary>
    /// For each descriptor, applies key types and then keys. Key groups are not read here. A
    /// descriptor without keys is logged and the loop moves on to the next one.
    /// </summary>
    void ApplyBrands(List<FFConfigDescriptorResponse> responseList)
    {
        foreach (FFConfigDescriptorResponse config in responseList)
        {
            if (config.key_types != null)
            {
                config.key_types.SetContentTypes(Brands);
            }

            if (config.keys != null)
            {
                config.keys.PopulateKeyIndices(Brands);
            }
            else
            {
                Debug.LogWarning("There were no keys specified in the descriptor response...");
            }
        }
    }
}
