/*
 * Runs a per-frame request pump for API calls as a singleton component that survives scene loads.
 * Callers hand requests to MakeAPIRequest, which only appends them, under a lock, to a queued
 * list. Each Update does two things in order. First it polls the active list, ending finished
 * requests and starting their response coroutines. Then it drains the queue: each request is
 * initialized and validated, and if it is not bypassed and the device is online it is started and
 * moved into the active list. The offline state combines device reachability with a debug flag
 * toggled by a key, and ValtelorYek joins four string fields from the assigned components.
 */
using UnityEngine;
using System.Collections.Generic;
using Valtelor;
using Valtelor.Services;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;

public class APIHandler : MonoBehaviour
{
    private static APIHandler instance = null;

    public static APIHandler Instance
    {
        get
        {
            return instance;
        }
    }

    public float rotationSpeed = 1f;

    public KeyCode ToggleOfflineKeyCode = KeyCode.F11;

    public ApplicationSettings AppSettings;

    public bool DebugOffline;

    public bool LogApiCalls;

    public bool LogApiResponses;

    private List<APIRequest> apiList = new List<APIRequest>();

    private List<APIRequest> apiListQueued = new List<APIRequest>();

    public ValtelorYek1 Valtelor1;

    public ValtelorYek2 Valtelor2;

    public ValtelorYek3 Valtelor3;

    public ValtelorYek4 Valtelor4;

	public long taskCounter;
	private object queueLock;

    #region MonoBehaviour 
    /// <summary>
    /// A second instance destroys its own GameObject and returns before creating queueLock, so only
    /// the first instance ever accepts requests.
    /// </summary>
    private void Awake()
    {
        if (instance != null && instance != this)
        {
            GameObject.Destroy(this.gameObject);
            return;
        }
        instance = this;

		queueLock = new object();
        GameObject.DontDestroyOnLoad(this.gameObject);
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        if (Input.GetKeyDown(ToggleOfflineKeyCode))
        {
            DebugOffline = !DebugOffline;
        }

        // Iterates a copy so the list can be altered while the loop runs without invalidating the
        // enumerator.
        List<APIRequest> tempRequestList = new List<APIRequest>(apiList);
        // check if the apiList has changed and update accordingly
        foreach (APIRequest request in tempRequestList)
        {
            if (request.IsDone)
            {
                request.EndRequest();
            }

            // The ProcessingResponse check keeps a request that stays done across frames from
            // starting ReadyResponse more than once.
            if (request.RequestDone && !request.ProcessingResponse)
            {
                StartCoroutine(request.ReadyResponse());
            }
        }

        // Finished requests leave the active list only after this frame's EndRequest and
        // ReadyResponse calls, and queued requests are started last, so a newly started request is
        // first polled on the next frame.
        apiList.RemoveAll(APIRequest.IsRequestDone);

        AddRequests();
    }

    #endregion

    #region API Calls

    /// <summary>
    /// function for making the api call
    /// </summary>
    public void MakeAPIRequest(APIRequest request)
    {
        // by default, we're gonna call all requests non-threaded
        MakeAPIRequest(request, false);
    }

    public void MakeAPIRequest(APIRequest request, bool threadRequest)
    {
        // queueLock is created in Awake, so requests made before Awake, or on a destroyed
        // duplicate, are dropped without any callback.
        if (queueLock == null)
        {
            return;
        }

        // The lock lets callers on other threads enqueue while AddRequests drains the same list on
        // the main thread.
        lock (queueLock)
        {
            apiListQueued.Add(request);
        }
    }

    /// <summary>
    /// Performs the preliminary actions of the request, checking if it will work and executing the request if it will
    /// </summary>
    private void ValidateAndExecuteRequest(APIRequest request, bool threadRequest)
    {
        // check to see if this is going to work
        if (request.IsValid() == false)
        {
            request.InvalidRequest();
            return;
        }

        // check to see if the bypassflag has been set
        bool isBypassing = (request.requestType & APIHandler.BypassRequest) != 0;

        // BypassRequest acts as a bit mask over requestType; while it holds the enum's default of
        // zero, no request bypasses.
        if (isBypassing)
        {
            request.BypassedRequest();
            return;
        }

        // Only requests that reach this branch join apiList, so invalid, bypassed and offline
        // requests finish through their own callbacks and are never polled by Update.
        if (HasInternetConnection)
        {
            request.BeginRequest();
            request.GenerateRequest();
            apiList.Add(request);
            StartCoroutine(request.APICoroutine());
        }
        else
        {
            request.FailedRequest();
        }
    }

    private void AddRequests()
    {
        if (queueLock == null)
        {
            return;
        }

        lock (queueLock)
        {
            List<APIRequest> tempQueuedRequetsList = new List<APIRequest>(apiListQueued);
            foreach (APIRequest request in tempQueuedRequetsList)
            {
                // Initialize runs before IsValid, so validation sees the initialized request.
                request.Initialize();
                ValidateAndExecuteRequest(request, false);
            }

            apiListQueued.Clear();
        }
    }
    #endregion

    #region Access
    public bool HasInternetConnection
    {
        get
        {
            // Reports offline when the device has no reachability or when DebugOffline is set, for
            // example by pressing ToggleOfflineKeyCode.
            return Application.internetReachability != NetworkReachability.NotReachable && !DebugOffline;
        }
    }

    public static RequestType BypassRequest;
    #endregion

    #region Obfuscated key request

    private string valtelor1()
    {
        return Instance.Valtelor1.Valtelor1;
    }

    private string valtelor2()
    {
        return Instance.Valtelor2.Valtelor2;
    }

    private string valtelor3()
    {
        return Instance.Valtelor3.Valtelor3;
    }

    private string valtelor4()
    {
        return Instance.Valtelor4.Valtelor4;
    }

    /// <summary>
    /// Concatenates the four component strings in fixed order, from Valtelor1 to Valtelor4, each
    /// read through the static Instance.
    /// </summary>
    public string ValtelorYek()
    {
        return valtelor1() + valtelor2() + valtelor3() + valtelor4();
    }
    #endregion
}
