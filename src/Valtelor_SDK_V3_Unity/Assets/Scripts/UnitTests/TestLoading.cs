/*
 * A test component that finds the TestDefaultConfigurationProcessor on the
 * ValtelorConfigurationManager singleton in Start. It attaches a logging handler to each of the
 * twelve load outcome events for resources, disc and server, and to the write exception event.
 * Success handlers log a fixed line. Failure and invalid handlers log the reason, and exception
 * handlers log the exception.
 */
using UnityEngine;

public class TestLoading : MonoBehaviour
{
  private TestDefaultConfigurationProcessor TDCP;

	// Use this for initialization
	void Start ()
  {
    // GetComponent gives null when the manager has no such component, and then no handler is
    // attached.
    TDCP = SingletonScript<ValtelorConfigurationManager>.Instance.GetComponent<TestDefaultConfigurationProcessor>();
    if (TDCP != null)
    {
      TDCP.onDefaultsLoadedFromResources += OnDefaultsLoadedResourcesSuccess;
      TDCP.onDefaultsLoadedFromResourcesException += OnDefaultsLoadedResourcesException;
      TDCP.onDefaultsLoadedFromResourcesFailure += OnDefaultsLoadedResourcesFailed;
      TDCP.onDefaultsLoadedFromResourcesInvalid += OnDefaultsLoadedResourcesInvalid;

      TDCP.onDefaultsLoadedFromDisc += OnDefaultsLoadedDiscSuccess;
      TDCP.onDefaultsLoadedFromDiscException += OnDefaultsLoadedDiscException;
      TDCP.onDefaultsLoadedFromDiscFailure += OnDefaultsLoadedDiscFailed;
      TDCP.onDefaultsLoadedFromDiscInvalid += OnDefaultsLoadedDiscInvalid;

      TDCP.onDefaultsLoadedFromServer += OnDefaultsLoadedServerSuccess;
      TDCP.onDefaultsLoadedFromServerException += OnDefaultsLoadedServerException;
      TDCP.onDefaultsLoadedFromServerFailure += OnDefaultsLoadedServerFailed;
      TDCP.onDefaultsLoadedFromServerInvalid += OnDefaultsLoadedServerInvalid;

      // No reference to this lambda is kept, so it cannot be detached later.
      TDCP.onDefaultsWriteException += (exception) =>
        {
          Debug.LogException(exception);
        };
    }
  }

  private void OnDefaultsLoadedResourcesSuccess(IDefaultConfigurationProcessor owner)
  {
    Debug.Log("Defaults successfully loaded from resources");
  }
  private void OnDefaultsLoadedResourcesFailed(string reason)
  {
    Debug.Log(reason);
  }
  private void OnDefaultsLoadedResourcesInvalid(string reason)
  {
    Debug.Log(reason);
  }
  private void OnDefaultsLoadedResourcesException(System.Exception ex)
  {
    Debug.LogException(ex);
  }


  private void OnDefaultsLoadedDiscSuccess(IDefaultConfigurationProcessor owner)
  {
    Debug.Log("Defaults successfully loaded from Disc");
  }
  private void OnDefaultsLoadedDiscFailed(string reason)
  {
    Debug.Log(reason);
  }
  private void OnDefaultsLoadedDiscInvalid(string reason)
  {
    Debug.Log(reason);
  }
  private void OnDefaultsLoadedDiscException(System.Exception ex)
  {
    Debug.LogException(ex);
  }


  private void OnDefaultsLoadedServerSuccess(IDefaultConfigurationProcessor owner)
  {
    Debug.Log("Defaults successfully loaded from Server");
  }
  private void OnDefaultsLoadedServerFailed(string reason)
  {
    Debug.Log(reason);
  }
  private void OnDefaultsLoadedServerInvalid(Valtelor.Services.Responses.ValtelorResponse reason)
  {
    // The invalid response is an object, so only its message field is logged.
    Debug.Log("Hey! Something was invalid... : " + reason.message);
  }
  private void OnDefaultsLoadedServerException(System.Exception ex)
  {
    Debug.LogException(ex);
  }
}
