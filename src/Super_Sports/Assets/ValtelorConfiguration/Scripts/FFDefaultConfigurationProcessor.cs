/*
 * Builds the Defaults container from up to three sources and can save it back to disc.
 * LoadDefaultsFromAllSources runs four steps in order, each finishing before the next: the bundled
 * text asset, the saved JSON file, the server, and finally a write of the container back to disc.
 * Every source is parsed into an FFConfigDescriptorResponse, and ApplyDefaults adds its key types,
 * groups and keys into the same Defaults container. Outcomes are reported through per-source
 * success, failure, invalid and exception events rather than return values. The server step waits
 * on a flag that its API handlers set.
 */
using UnityEngine;
using System.Collections;

using Valtelor;
using Valtelor.Services.Responses;
using Newtonsoft.Json;
using System.Text;
using Valtelor.Services.Responses.Common;
using System;

public class FFDefaultConfigurationProcessor : MonoBehaviour, IDefaultConfigurationProcessor
{
    /// <summary>
    /// These three parts name the saved defaults file. IsDefaultOnDisc, ReadDefaults and
    /// WriteDefaults all use them, so they always agree on where the file is.
    /// </summary>
    const string DefaultsDirectory = "Valtelor/Configuration/Defaults";
    const string DefaultsFileName = "Defaults";
    const string DefaultsExt = "json";

    /// <summary>
    /// Set by FFDefaultConfigFactoryScript when the component is added.
    /// </summary>
    public TextAsset resourcesDefaultsFile;
    
    public event System.Action<IDefaultConfigurationProcessor> onDefaultsLoadedFromResources;
    public event System.Action<string> onDefaultsLoadedFromResourcesFailure;
    public event System.Action<string> onDefaultsLoadedFromResourcesInvalid;
    public event System.Action<Exception> onDefaultsLoadedFromResourcesException;

    public event System.Action<IDefaultConfigurationProcessor> onDefaultsLoadedFromDisc;
    public event System.Action<string> onDefaultsLoadedFromDiscFailure;
    public event System.Action<string> onDefaultsLoadedFromDiscInvalid;
    public event System.Action<Exception> onDefaultsLoadedFromDiscException;

    public event System.Action<IDefaultConfigurationProcessor> onDefaultsLoadedFromServer;
    public event System.Action<string> onDefaultsLoadedFromServerFailure;
    public event System.Action<ValtelorResponse> onDefaultsLoadedFromServerInvalid;
    public event System.Action<Exception> onDefaultsLoadedFromServerException;

    public event System.Action<IDefaultConfigurationProcessor> onDefaultsWriteSuccess;
    public event System.Action<Exception> onDefaultsWriteException;

    /// <summary>
    /// Ends the wait in LoadFromServer; each server handler sets it.
    /// </summary>
    private bool serverCallComplete = false;

    private ValtelorConfigurationContainer defaults = new ValtelorConfigurationContainer();

    #region Accessor Methods
    public bool IsDefaultOnDisc()
    {
        return ValtelorIO.AssetOnDisc(DefaultsDirectory, DefaultsFileName, DefaultsExt);
    }

    public void LoadDefaultsFromAllSources()
    {
        StartCoroutine(LoadAllDefaults());
    }

    public void LoadDefaultsFromResources()
    {
        StartCoroutine(LoadDefaults());
    }

    public void WriteDefaultsToDisc()
    {
        StartCoroutine(WriteDefaults());
    }

    public void ReadDefaultsFromDisc()
    {
        StartCoroutine(ReadDefaults());
    }

    public void GetDefaultsFromServer()
    {
        StartCoroutine(LoadFromServer());
    }

    public ConfigDescriptorResponse ConvertDefaultsToConfigDescriptorResponse(ValtelorConfigurationContainer defaults)
    {
        FFConfigDescriptorResponse CDR = (FFConfigDescriptorResponse)defaults;
        return CDR;
    }

    public ValtelorConfigurationContainer Defaults
    {
        get { return defaults; }
        set {defaults = value;}
    }
    #endregion Accessor Methods
    #region Database Populate
    /// <summary>
    /// Each yield return StartCoroutine waits for the nested coroutine to finish before the next
    /// one starts. The write runs even when earlier steps failed, saving whatever Defaults holds at
    /// that point.
    /// </summary>
    IEnumerator LoadAllDefaults()
    {
        yield return StartCoroutine(LoadDefaults());
        yield return StartCoroutine(ReadDefaults());
        yield return StartCoroutine(LoadFromServer());
        yield return StartCoroutine(WriteDefaults());
    }

    /// <summary>
    /// On success the parsed defaults are applied and the resources event fires. A null descriptor
    /// fires the failure event with the conversion's result string, and a missing asset is reported
    /// through the exception event.
    /// </summary>
    IEnumerator LoadDefaults()
    {
        if (resourcesDefaultsFile != null)
        {
            ConfigDescriptorResponse CDR = null;
            string results = ConvertResourceContents(resourcesDefaultsFile.text, out CDR);
            if (CDR != null)
            {
                ApplyDefaults(CDR);
                Extensions.SafeFire<IDefaultConfigurationProcessor>(onDefaultsLoadedFromResources, this);
            }
            else
            {
                Extensions.SafeFire<string>(onDefaultsLoadedFromResourcesFailure, results);
            }
        }
        else
        {
            string excString = string.Format("The defaults resource resulted in a null reference exception. Verify that the file exists and has been applied to the factory.");
            onDefaultsLoadedFromResourcesException(new System.NullReferenceException(excString));
        }
        yield break;
    }

    /// <summary>
    /// Converts the container back through the explicit cast, so the saved JSON holds keys only.
    /// Groups and key types are written as null and later produce the missing-groups warning when
    /// the file is read back. Save exceptions go to the write-exception event.
    /// </summary>
    IEnumerator WriteDefaults()
    {
        byte[] bytes = null;


        // The as-cast cannot yield null here, because the conversion always builds an
        // FFConfigDescriptorResponse.
        FFConfigDescriptorResponse response = ConvertDefaultsToConfigDescriptorResponse(Defaults) as FFConfigDescriptorResponse;
        string json = JsonConvert.SerializeObject(response);
        bytes = Encoding.UTF8.GetBytes(json);

        try
        {
            ValtelorIO.SaveAssetToDisc(bytes, DefaultsDirectory, DefaultsFileName, DefaultsExt, true);
        }
        catch (Exception e)
        {
            onDefaultsWriteException.Invoke(e);
        }

        yield break;
    }

    /// <summary>
    /// Starts fetching the saved file and checks its status once per frame until it leaves
    /// IN_PROGRESS. On COMPLETE the text is parsed and applied. On FAILED, meaning the file was not
    /// found, Defaults is left as it was and the failure event fires.
    /// </summary>
    IEnumerator ReadDefaults()
    {
        StringAsset asset = new StringAsset(DefaultsFileName);
        asset.fileExtension = DefaultsExt;
        ValtelorIO.FetchAsset(asset, true, DefaultsDirectory, DefaultsExt);
        while (asset.assetStatus == AssetStatus.IN_PROGRESS)
            yield return new WaitForEndOfFrame();

        switch (asset.assetStatus)
        {
            case AssetStatus.COMPLETE:
                ConfigDescriptorResponse CDR = null;
                string results = ConvertDiscContents(asset.GetString(), out CDR);
                if (CDR != null)
                {
                    ApplyDefaults(CDR);
                    Extensions.SafeFire<IDefaultConfigurationProcessor>(onDefaultsLoadedFromDisc, this);
                }
                else
                {
                    Extensions.SafeFire<string>(onDefaultsLoadedFromDiscFailure, results);
                }
                break;
            case AssetStatus.ERROR:
                Extensions.SafeFire<IDefaultConfigurationProcessor>(onDefaultsLoadedFromDisc, this);
                break;
            case AssetStatus.FAILED:
                Extensions.SafeFire<string>(onDefaultsLoadedFromDiscFailure, "Asset does not exist. It may be in another location or under a different name.");
                break;
            default:
                Debug.LogWarning("Contents for default configuration could not be loaded from saved file on disc. The defaults provided with the app will be the only values defined");
                break;
        }
    }

    /// <summary>
    /// Requests the defaults for this app's key and version, then waits until a handler sets the
    /// flag.
    /// </summary>
    IEnumerator LoadFromServer()
    {
        SetEventCallbacks();
        serverCallComplete = false;

        ValtelorAPI.GetDefaultAppConfig(APIHandler.Instance.AppSettings.AppKey, APIHandler.Instance.AppSettings.AppVersion);

        while (!serverCallComplete)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Only a successfully parsed, non-null descriptor is applied. A parse exception ends in
    /// OnException, and a null result ends in OnFailure with "Malformed Data". Both of those paths
    /// also end the wait.
    /// </summary>
    void OnSuccess(ApplicationConfigurationResponse response)
    {
        FFConfigDescriptorResponse rawResponse = null;
        try
        {
            rawResponse = JsonConvert.DeserializeObject<FFConfigDescriptorResponse>(response.configJson);
        }
        catch (Exception e)
        {
            OnException(e);
            return;
        }

        if (rawResponse == null)
        {
            OnFailure("Malformed Data");
            return;
        }

        ApplyDefaults(rawResponse);
        serverCallComplete = true;
        Extensions.SafeFire<IDefaultConfigurationProcessor>(onDefaultsLoadedFromServer, this);
    }

    /// <summary>
    /// This handler and the two after it leave Defaults untouched. Each one logs, ends the wait and
    /// fires its own event.
    /// </summary>
    void OnInvalid(ValtelorResponse sr)
    {
        Debug.LogWarning("Contacting server for defaults resulted in the following invalid message: " + sr.message);
        serverCallComplete = true;
        Extensions.SafeFire<ValtelorResponse>(onDefaultsLoadedFromServerInvalid, sr);
    }

    void OnFailure(string failure)
    {
        Debug.LogError("Contacting server for defaults resulted in the following error: " + failure);
        serverCallComplete = true;
        Extensions.SafeFire<string>(onDefaultsLoadedFromServerFailure, failure);
    }

    void OnException(Exception e)
    {
        Debug.LogWarning("Exception thrown in requesting defaults from server!");
        Debug.LogException(e);
        serverCallComplete = true;
        Extensions.SafeFire<Exception>(onDefaultsLoadedFromServerException, e);
    }

    /// <summary>
    /// Removing the handlers first keeps repeated server loads from subscribing them twice.
    /// </summary>
    void SetEventCallbacks()
    {
        RemoveEventCallbacks();

        ValtelorAPI.onGetDefaultAppConfigException += OnException;
        ValtelorAPI.onGetDefaultAppConfigFailure += OnFailure;
        ValtelorAPI.onGetDefaultAppConfigInvalid += OnInvalid;
        ValtelorAPI.onGetDefaultAppConfigSuccess += OnSuccess;
    }

    void RemoveEventCallbacks()
    {
        ValtelorAPI.onGetDefaultAppConfigException -= OnException;
        ValtelorAPI.onGetDefaultAppConfigFailure -= OnFailure;
        ValtelorAPI.onGetDefaultAppConfigInvalid -= OnInvalid;
        ValtelorAPI.onGetDefaultAppConfigSuccess -= OnSuccess;
    }

    #endregion Database Populate

    /// <summary>
    /// Expects an FFConfigDescriptorResponse, which is what every caller here passes. It applies
    /// key types, then groups, then keys, and a missing section is logged rather than stopping the
    /// rest.
    /// </summary>
    void ApplyDefaults(ConfigDescriptorResponse config)
    {
        FFConfigDescriptorResponse rawResponse = config as FFConfigDescriptorResponse;

        if (rawResponse.key_types != null)
        {
            rawResponse.key_types.SetContentTypes(Defaults);
        }

        if (rawResponse.key_groups != null)
        {
            rawResponse.key_groups.SetGroups(Defaults);
        }
        else
        {
            Debug.LogWarning("There were no groups specified in the descriptor response...");
        }

        if (rawResponse.keys != null)
        {
            rawResponse.keys.PopulateKeyIndices(Defaults);
        }
        else
        {
            Debug.LogWarning("There were no keys specified in the descriptor response...");
        }
    }

    /// <summary>
    /// Returns null on success and "Malformed Data" when deserialization yields null, and in that
    /// case also fires the invalid event. Callers test the out descriptor, not the returned string.
    /// For example, the text null gives a null descriptor, so LoadDefaults fires its failure event
    /// with "Malformed Data".
    /// </summary>
    private string ConvertResourceContents(string defaultsInResources, out ConfigDescriptorResponse response)
    {
        string results = null;
        bool success = false;
        string invalidReason = "Because we said so.";


        response = JsonConvert.DeserializeObject<FFConfigDescriptorResponse>(defaultsInResources);
        success = true && response != null;
        
        if (success)
        {
        }
        else
        {

            results = "Malformed Data";
            Extensions.SafeFire<string>(onDefaultsLoadedFromResourcesInvalid, invalidReason);
        }
        return results;
    }

    /// <summary>
    /// Unlike the resources path, this one catches parse errors. A bad file fires the disc
    /// exception event and returns "Malformed Data", after which ReadDefaults also fires its
    /// failure event.
    /// </summary>
    private string ConvertDiscContents(string defaultsOnDisc, out ConfigDescriptorResponse response)
    {
        string results = null;
        bool success = false;
        string invalidReason = "Because we said so.";

        try
        {
            response = JsonConvert.DeserializeObject<FFConfigDescriptorResponse>(defaultsOnDisc);
        }
        catch (Exception e)
        {
            // An out parameter must be assigned before returning, even on the error path.
            response = null;
            Extensions.SafeFire<Exception>(onDefaultsLoadedFromDiscException, e);
            return "Malformed Data";
        }

        success = true && response != null;
        if (!success)
        {
            results = "Malformed Data";
            // The invalid event carries the raw file text so it can be inspected.
            invalidReason = defaultsOnDisc;
            Extensions.SafeFire<string>(onDefaultsLoadedFromDiscInvalid, invalidReason);
        }

        return results;
    }



}
