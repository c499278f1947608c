/*
 * Fetches three TCP settings from a remote global-config service and applies them to every
 * PFTNet.TcpProtocol: maximum buffer size, send buffer count and send buffer delay.
 * GlobalConfigRoutine fires all three requests at once, then yields a frame at a time until each
 * request's finished flag has been set by its error, failure or completion callback. Start
 * registers that routine as an UpdaterService update task, runs it directly as a coroutine, or
 * both, depending on the two flags. The finished flags are static, so every instance shares them.
 */
using System.Collections;

using UnityEngine;

public class BGLoadGlobalConfigs : MonoBehaviour
{
  public const string LOAD_GLOBAL_CONFIGS = "LOAD_GLOBAL_CONFIGS";
  public bool runFetchAtStartup;
  /// <summary>
  /// Private, and nothing in this class writes it, so Start always registers the update task.
  /// </summary>
  bool runFetchAsUpdateTask = true;

  private void Start()
  {
    if (runFetchAsUpdateTask)
    {
      AddUpdateTasks();
    }

    if (runFetchAtStartup)
    {
      StartCoroutine(GlobalConfigRoutine());
    }
  }

  /// <summary>
  /// Static like the other two finished flags, so GlobalConfigFetchComplete reports on the most
  /// recent requests made by any instance.
  /// </summary>
  static bool maxFinished = false;
  public void RequestMaxBufferCount()
  {
    // Cleared before sending so a waiting GlobalConfigRoutine can't see the result of an earlier
    // run.
    maxFinished = false;
    var gcr = new Valtelor.GlobalConfigRequest();
    gcr.GlobalConfigId = 47L;

    // The error and failure handlers only log and mark the request finished, leaving the
    // protocol's current value unchanged; the completion handler is the only path that changes a
    // setting.
    gcr.OnRequestError += delegate(Valtelor.APIRequest obj)
    {
      this.LogError("(LoadGlobalConfigs): syncing TcpProtocol:MaxBufferSize, id of {0}, ended with an ERROR:\n{1}", gcr.GlobalConfigId.ToString(), obj.Response);
      maxFinished = true;
    };

    gcr.OnRequestFailed += delegate(Valtelor.APIRequest obj)
    {
      this.LogError("(LoadGlobalConfigs): syncing TcpProtocol:MaxBufferSize, id of {0}, FAILED.", gcr.GlobalConfigId.ToString());
      maxFinished = true;
    };

    gcr.OnRequestCompletion += delegate(Valtelor.APIRequest obj)
    {
      var response = gcr.GetResponse<Valtelor.Services.Responses.Common.WrappedValtelorResponse<Valtelor.Services.Responses.Common.GlobalConfigResponse>>();
      this.LogTag(BGLoadGlobalConfigs.LOAD_GLOBAL_CONFIGS, "(LoadGlobalConfigs): syncing TcpProtocol:MaxBufferSize, id of {0}, ended in SUCCESS.", gcr.GlobalConfigId.ToString());
      // A missing item or setting still marks the request finished but skips the setter.
      if (response.item != null)
      {
        if (response.item.setting != null)
        {
          int result = 200;
          // TryParse writes 0 on failure, so the fallback has to be assigned again: "512" applies
          // 512, while "abc" applies 200.
          if (!int.TryParse(response.item.setting, out result)) result = 200;
          PFTNet.TcpProtocol.SetMaxBufferSizeForAll(result);
        }
      }
      maxFinished = true;
    };

    Valtelor.ValtelorAPI.GlobalConfigRequest(gcr);
  }

  static bool countFinished;
  public void RequestSendBufferCount()
  {
    countFinished = false;
    var gcr = new Valtelor.GlobalConfigRequest();
    gcr.GlobalConfigId = 48L;

    gcr.OnRequestError += delegate(Valtelor.APIRequest obj)
    {
      this.LogError("(LoadGlobalConfigs): syncing TcpProtocol:SendBufferCount, id of {0}, ended with an ERROR:\n{1}", gcr.GlobalConfigId.ToString(), obj.Response);
      countFinished = true;
    };

    gcr.OnRequestFailed += delegate(Valtelor.APIRequest obj)
    {
      this.LogError("(LoadGlobalConfigs): syncing TcpProtocol:SendBufferCount, id of {0}, FAILED.", gcr.GlobalConfigId.ToString());
      countFinished = true;
    };

    gcr.OnRequestCompletion += delegate(Valtelor.APIRequest obj)
    {
      var response = gcr.GetResponse<Valtelor.Services.Responses.Common.WrappedValtelorResponse<Valtelor.Services.Responses.Common.GlobalConfigResponse>>();
      this.LogTag(BGLoadGlobalConfigs.LOAD_GLOBAL_CONFIGS, "(LoadGlobalConfigs): syncing TcpProtocol:SendBufferCount, id of {0}, ended in SUCCESS.", gcr.GlobalConfigId.ToString());
      if (response.item != null)
      {
        if (response.item.setting != null)
        {
          int result = 200;
          if (!int.TryParse(response.item.setting, out result)) result = 200;
          PFTNet.TcpProtocol.SetSendBufferCountForAll(result);
        }
      }
      countFinished = true;
    };

    Valtelor.ValtelorAPI.GlobalConfigRequest(gcr);
  }

  static bool delayFinished;
  public void RequestSendBufferDelay()
  {
    delayFinished = false;
    var gcr = new Valtelor.GlobalConfigRequest();
    gcr.GlobalConfigId = 49L;

    gcr.OnRequestError += delegate(Valtelor.APIRequest obj)
    {
      this.LogError("(LoadGlobalConfigs): syncing TcpProtocol:SendBufferDelay, id of {0}, ended with an ERROR:\n{1}", gcr.GlobalConfigId.ToString(), obj.Response);
      delayFinished = true;
    };

    gcr.OnRequestFailed += delegate(Valtelor.APIRequest obj)
    {
      this.LogError("(LoadGlobalConfigs): syncing TcpProtocol:SendBufferDelay, id of {0}, FAILED.", gcr.GlobalConfigId.ToString());
      delayFinished = true;
    };

    gcr.OnRequestCompletion += delegate(Valtelor.APIRequest obj)
    {
      var response = gcr.GetResponse<Valtelor.Services.Responses.Common.WrappedValtelorResponse<Valtelor.Services.Responses.Common.GlobalConfigResponse>>();
      this.LogTag(BGLoadGlobalConfigs.LOAD_GLOBAL_CONFIGS, "(LoadGlobalConfigs): syncing TcpProtocol:SendBufferDelay, id of {0}, ended in SUCCESS.", gcr.GlobalConfigId.ToString());
      if (response.item != null)
      {
        if (response.item.setting != null)
        {
          // Parsed as a float, unlike the two integer settings; an unparsable value again falls
          // back to 200.
          float result = 200f;
          if (!float.TryParse(response.item.setting, out result)) result = 200f;
          PFTNet.TcpProtocol.SetSendBufferDelayForAll(result);
        }
      }
      delayFinished = true;
    };

    Valtelor.ValtelorAPI.GlobalConfigRequest(gcr);
  }

  public bool GlobalConfigFetchComplete()
  {
    // True only once all three callbacks have fired for the latest requests; all three flags start
    // false, so this is false before any fetch.
    return maxFinished && countFinished && delayFinished;
  }

  public IEnumerator GlobalConfigRoutine()
  {
    RequestMaxBufferCount();
    RequestSendBufferCount();
    RequestSendBufferDelay();

    // Polls once per frame; the loop ends only after every request has reported back through one
    // of its three callbacks.
    while (!GlobalConfigFetchComplete())
    {
      yield return null;
    }
  }

  private void AddUpdateTasks()
  {
    // Hands UpdaterService a task wrapping GlobalConfigRoutine, the same routine Start can run as
    // a coroutine.
    UpdaterService.Instance.AddUpdateTasks(new UpdaterService.UpdateTask[] { new UpdaterService.UpdateTask(GlobalConfigRoutine) });
  }
}
