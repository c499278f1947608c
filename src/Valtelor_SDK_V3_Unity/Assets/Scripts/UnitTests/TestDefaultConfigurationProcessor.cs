/*
 * A MonoBehaviour implementing IDefaultConfigurationProcessor that gathers configuration defaults
 * from a Resources TextAsset, a JSON file in a fixed disc directory, and a server request. Each
 * outcome is reported through that source's success, failure, invalid or exception event. Each
 * public entry point starts one coroutine, and LoadAllDefaults runs those coroutines in a fixed
 * order, each waiting for the previous one. The server step subscribes handlers to static
 * ValtelorAPI events and then polls the shared serverCallComplete flag each frame until one of
 * those handlers sets it.
 */
using Valtelor.Logging;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestDefaultConfigurationProcessor : MonoBehaviour, IDefaultConfigurationProcessor
{
  /// <summary>
  /// Together with DefaultsFileName and DefaultsExt, this names the disc file that IsDefaultOnDisc
  /// checks and ReadDefaults fetches.
  /// </summary>
  private const string TestDirectory = "Valtelor/Configuration/Test";
  private const string DefaultsFileName = "Defaults";
  private const string DefaultsExt = "json";

  private ValtelorConfigurationContainer defaults = new ValtelorConfigurationContainer();
  /// <summary>
  /// When true, Start runs the whole LoadAllDefaults chain; the factory scripts set this when they
  /// add the component.
  /// </summary>
  public bool loadResourcesDefaultsAtStartup = false;
  /// <summary>
  /// Path given to Resources.LoadAsync, which Unity resolves relative to a Resources folder and
  /// without the file extension.
  /// </summary>
  public string defaultsFileResourcesLocation = null;
  /// <summary>
  /// Overwritten by LoadDefaults with whatever the load returned, including null.
  /// </summary>
  public TextAsset resourcesDefaultsFile = null;
  public TextAsset discDefaultsFile = null;
  public TextAsset serverDefaultsFile = null;
  public bool autoFailResourceDefaultConversion = false;
  public bool autoFailDiscDefaultConversion = false;
  /// <summary>
  /// Cleared at the start of LoadFromServer and set by each of OnSuccess, OnInvalid, OnFailure and
  /// OnException; the LoadFromServer wait loop ends only once it is true.
  /// </summary>
  private bool serverCallComplete = false;

  public event Action<IDefaultConfigurationProcessor> onDefaultsLoadedFromResources;
  public event Action<string> onDefaultsLoadedFromResourcesFailure;
  public event Action<string> onDefaultsLoadedFromResourcesInvalid;
  public event Action<Exception> onDefaultsLoadedFromResourcesException;

  public event Action<IDefaultConfigurationProcessor> onDefaultsLoadedFromDisc;
  public event Action<string> onDefaultsLoadedFromDiscFailure;
  public event Action<string> onDefaultsLoadedFromDiscInvalid;
  public event Action<Exception> onDefaultsLoadedFromDiscException;

  /// <summary>
  /// Unlike the other sources, the server's invalid event carries the whole response, not a message
  /// string.
  /// </summary>
  public event Action<IDefaultConfigurationProcessor> onDefaultsLoadedFromServer;
  public event Action<string> onDefaultsLoadedFromServerFailure;
  public event Action<ValtelorResponse> onDefaultsLoadedFromServerInvalid;
  public event Action<Exception> onDefaultsLoadedFromServerException;

  public event Action<IDefaultConfigurationProcessor> onDefaultsWriteSuccess;
  public event Action<Exception> onDefaultsWriteException;

  /// <summary>
  /// Only checks whether the file exists; it does not read or parse it.
  /// </summary>
  public bool IsDefaultOnDisc()
  {
    return Valtelor.ValtelorIO.AssetOnDisc(TestDirectory, DefaultsFileName, DefaultsExt);
  }

  /// <summary>
  /// Returns at once; the work runs as a coroutine on this component, so Unity stops it if the
  /// GameObject is deactivated or destroyed.
  /// </summary>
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
    return null;
  }

  public ValtelorConfigurationContainer Defaults
  {
    get { return defaults; }
    set { defaults = value; }
  }

  // Use this for initialization
  void Start()
  {
    if (loadResourcesDefaultsAtStartup == true)
    {
      LoadDefaultsFromAllSources();
    }
  }

  private IEnumerator LoadAllDefaults()
  {
    // Yielding on StartCoroutine waits for the nested coroutine to finish, so the steps run
    // strictly one after another. A step that ends in failure raises its event but does not stop
    // the steps after it.
    yield return StartCoroutine(LoadDefaults());
    yield return StartCoroutine(ReadDefaults());
    yield return StartCoroutine(LoadFromServer());
    yield return StartCoroutine(WriteDefaults());
  }

  private IEnumerator LoadDefaults()
  {
    ResourceRequest request = Resources.LoadAsync<TextAsset>(defaultsFileResourcesLocation);
    yield return request;

    // The as cast gives null both when nothing was found and when the asset is not a TextAsset,
    // and both cases go to the exception branch.
    resourcesDefaultsFile = request.asset as TextAsset;
    if (resourcesDefaultsFile != null)
    {
      ConfigDescriptorResponse CDR = null;
      // The converter returns a message and sets CDR through its out parameter; a non-null CDR is
      // the only success test.
      string results = ConvertResourceContents(resourcesDefaultsFile.text, out CDR);
      if (CDR != null)
      {
        ApplyDefaults(CDR);
        onDefaultsLoadedFromResources.SafeFire(this);
      }
      else
      {
        onDefaultsLoadedFromResourcesFailure.SafeFire(results);
      }
    }
    else
    {
      // A missing asset is not thrown; a NullReferenceException is built and handed to the
      // exception event instead.
      string excString = string.Format("The resource at '{0}' resulted in a null reference exception. Verify that the file exists at the location provided and if so contact Valtelor to report an issue.", defaultsFileResourcesLocation);
      onDefaultsLoadedFromResourcesException.SafeFire(new NullReferenceException(excString));
    }
  }

  private IEnumerator WriteDefaults()
  {
    yield break;
  }

  private IEnumerator ReadDefaults()
  {
    Valtelor.StringAsset asset = new Valtelor.StringAsset(DefaultsFileName);
    asset.fileExtension = DefaultsExt;
    Valtelor.ValtelorIO.FetchAsset(asset, true, TestDirectory, DefaultsExt);

    // Polls at the end of each frame until the status leaves IN_PROGRESS; if it never does, this
    // coroutine and any LoadAllDefaults chain waiting on it never finish.
    while (asset.assetStatus == Valtelor.AssetStatus.IN_PROGRESS)
    {
      yield return new WaitForEndOfFrame();
    }

    // COMPLETE converts the text, ERROR raises the exception event, and FAILED raises the failure
    // event with a message. Any other status only logs a warning and raises no event.
    switch (asset.assetStatus)
    {
      case Valtelor.AssetStatus.COMPLETE:
        ConfigDescriptorResponse CDR = null;
        string results = ConvertDiscContents(asset.GetString(), out CDR);
        if (CDR != null)
        {
          ApplyDefaults(CDR);
          onDefaultsLoadedFromDisc.SafeFire(this);
        }
        else
        {
          onDefaultsLoadedFromDiscFailure.SafeFire(results);
        }
        break;
      case Valtelor.AssetStatus.ERROR:
        onDefaultsLoadedFromDiscException.SafeFire(new Exception("An unknown error occured.  This case is not well defined at this time."));
        break;
      case Valtelor.AssetStatus.FAILED:
        onDefaultsLoadedFromDiscFailure.SafeFire("Asset does not exist. It may be in another location or under a different name.");
        break;

      default:
        Debug.LogWarning("Contents for default configuration could not be loaded from saved file on disc. The defaults provided with the app will be the only values defined");
        break;
    }
  }


  private IEnumerator LoadFromServer()
  {
    // Subscribes before the request is sent, so a reply raised during GetDefaultAppConfig is not
    // missed.
    SetEventCallbacks();
    // Reset here so that a flag left true by an earlier call does not end this wait at once.
    serverCallComplete = false;

    Valtelor.ValtelorAPI.GetDefaultAppConfig(
      APIHandler.Instance.AppSettings.AppKey,
      APIHandler.Instance.AppSettings.AppVersion);

    // If none of the four handlers ever runs, this loop never ends.
    while (serverCallComplete == false)
    {
      yield return new WaitForEndOfFrame();
    }
    yield break;
  }



  private void OnSuccess(ApplicationConfigurationResponse response)
  {
    serverCallComplete = true;
  }

  /// <summary>
  /// Each handler sets the flag before raising its own event, so the waiting coroutine resumes on
  /// the next frame.
  /// </summary>
  private void OnInvalid(ValtelorResponse sr)
  {
    Debug.LogWarning("Contacting server for defaults resulted in the following invalid message: " + sr.message);
    serverCallComplete = true;
    onDefaultsLoadedFromServerInvalid.SafeFire(sr);
  }
  private void OnFailure(string failure)
  {
    Debug.LogError("Contacting server for defaults resulted in the following error: " + failure);
    serverCallComplete = true;
    onDefaultsLoadedFromServerFailure.SafeFire(failure);
  }
  private void OnException(Exception e)
  {
    Debug.LogWarning("Exception thrown in requesting defaults from server!");
    Debug.LogException(e);
    serverCallComplete = true;
    onDefaultsLoadedFromServerException.SafeFire(e);
  }

  private void SetEventCallbacks()
  {
    // Removing first keeps each handler attached only once across repeated calls; in C#, removing
    // a delegate that is not attached does nothing.
    RemoveEventCallbacks();

    Valtelor.ValtelorAPI.onGetDefaultAppConfigException += OnException;
    Valtelor.ValtelorAPI.onGetDefaultAppConfigFailure += OnFailure;
    Valtelor.ValtelorAPI.onGetDefaultAppConfigInvalid += OnInvalid;
    Valtelor.ValtelorAPI.onGetDefaultAppConfigSuccess += OnSuccess;

  }

  private void RemoveEventCallbacks()
  {
    Valtelor.ValtelorAPI.onGetDefaultAppConfigException -= OnException;
    Valtelor.ValtelorAPI.onGetDefaultAppConfigFailure -= OnFailure;
    Valtelor.ValtelorAPI.onGetDefaultAppConfigInvalid -= OnInvalid;
    Valtelor.ValtelorAPI.onGetDefaultAppConfigSuccess -= OnSuccess;
  }

  private void ApplyDefaults(ConfigDescriptorResponse config)
  {

  }

  /// <summary>
  /// On failure this returns "Malformed Data", leaves response null and raises the resources
  /// invalid event with the reason string.
  /// </summary>
  private string ConvertResourceContents(string defaultsInResources, out ConfigDescriptorResponse response)
  {
    string results = null;
    bool success = false;
    string reason = "Because we said so.";

    response = null;

    if (success == true)
    {
    }
    else
    {
      results = "Malformed Data";
      onDefaultsLoadedFromResourcesInvalid.SafeFire(reason);
    }

    return results;
  }

  private string ConvertDiscContents(string defaultsOnDisc, out ConfigDescriptorResponse response)
  {
    string results = null;
    bool success = false;
    string reason = "Because we said so.";

    response = null;

    if (success == true)
    {
    }
    else
    {
      results = "Malformed Data";
      // For the disc source, the raw file contents are passed as the reason of the invalid event.
      reason = defaultsOnDisc;
      onDefaultsLoadedFromDiscInvalid.SafeFire(reason);
    }

    return results;
  }

}
