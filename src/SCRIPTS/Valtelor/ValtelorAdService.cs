using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Valtelor;
using Valtelor.Datamodel;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Mission;
using Valtelor.Services.Responses.Games;

/// <summary>
/// Singleton that fetches Valtelor ads per layout into AdContainers, hands them out and opens
/// click-through URLs. It stops itself once the disable-ads purchase is recorded in PlayerPrefs.
/// </summary>
public class ValtelorAdService : MonoBehaviour
{
    public bool isEnabled = false;
    public bool debugMode = false;
    private bool adsDisabled = false;

    /// <summary>
    /// A list of ads that are supported by the game. This should be filled out in the inspector
    /// </summary>
    public List<AdContainer> supportedAds = new List<AdContainer>();

    /// <summary>
    /// A Map of Ads that are supported by the game
    /// </summary>
    private Dictionary<AdLayoutType, AdContainer> supportedAdMap = new Dictionary<AdLayoutType, AdContainer>();

    public string debugDeviceType = string.Empty;
    public string debugDeviceVersion = string.Empty;
    
    /// <summary>
    /// Prepare the service
    /// Place all Unity overrides here, call the Services main base so that AppSettings and other properties can be set
    /// using the AppSettings in the inspector
    /// </summary>
    private void Awake()
    {
        // Check if the game already has a Service Instance
        if (Instance != null && Instance != this)
        {
            // If it does then destroy the previous Game Object
            Destroy(this.gameObject);
            // The newer duplicate is the one destroyed, so the first instance and its state
            // survive scene loads.
            return;
        }
        else
        {
            // No Game Object exists so make sure the game object is not destroyed
            // when loading another level (this prevents multiple instances of the
            // service from being in game while consumer traverses the game).
            instance = this;
            // The map is still empty at this point, so this call does nothing until StartService
            // builds it.
            RestrictViewedPercentage();
            DontDestroyOnLoad(gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        ((IAPSingleton)IAPSingleton.Instance).GetComponent<InAppPurchaseScript>().onPurchaseComplete += HandleDisableAdPurchase;

        InitialCheckAdsDisabled();
    }

    // Update is called once per frame
    void Update()
    {
        // A disabled service does no polling, so the PlayerPrefs check below only runs while
        // enabled.
        if (!isEnabled)
            return;

        CheckAdsDisabled();
        RestrictViewedPercentage();

        foreach (KeyValuePair<AdLayoutType, AdContainer> entry in supportedAdMap)
        {
            AdContainer ac = entry.Value;

            if (ac == null) continue;

            // Check for Prefetching
            if (ac.RequiresFetch() && ac.FetchStatus == AssetStatus.UNFETCHED)
            {
                // Only UNFETCHED containers are fetched, so a request already IN_PROGRESS is not
                // repeated. Failed requests drop back to UNFETCHED and are retried on a later
                // frame.
                FetchAds(ac);
            }
        }
    }

    /// <summary>
    /// Instance of the service
    /// </summary>
    private static ValtelorAdService instance = null;

    /// <summary>
    /// Property to get the Ad Service Singleton
    /// </summary>
    public static ValtelorAdService Instance
    {
        get 
        {
            return instance; 
        }
    }

    /// <summary>
    /// Property to see if ads have been disabled for purchase
    /// </summary>
    public bool AdsDisabled
    {
        get { return adsDisabled; }
        // Every assignment triggers StopService or StartService, even when the value does not
        // change.
        set 
        {
            adsDisabled = value;

            if (value)    
                StopService(); 
            else 
                StartService();
        }
    }

    /// <summary>
    /// If supportedAds lists a type twice, the later entry wins. Until this runs the map is empty,
    /// so AdsAvailableFor and RequestAd find nothing.
    /// </summary>
    private void CreateAdMap()
    {
        foreach (AdContainer container in supportedAds)
        {
            supportedAdMap[container.type] = container;
        }
    }
	#region Ad Disabling

    /// <summary>
    /// Copies the saved flag straight into the field, bypassing the AdsDisabled setter, so startup
    /// never calls StartService or StopService.
    /// </summary>
    private void InitialCheckAdsDisabled()
    {
        // Check if playerpref is set
        bool adDisablePurchased = (PlayerPrefs.GetInt("AdsDisabled", 0) == 1);

        // Check if PlayerPref value and AdsDisabled.value match
        if (adDisablePurchased != AdsDisabled)
        {
            // If they dont match, set AdsDisabled to match adDisablePurchased;
            adsDisabled = adDisablePurchased;
        }
    }

	/// <summary>
	/// Goes through the setter, so a purchase recorded mid-session stops the service on the next
	/// enabled frame.
	/// </summary>
	private void CheckAdsDisabled()
    {
        // Check if playerpref is set
        bool adDisablePurchased = (PlayerPrefs.GetInt("AdsDisabled", 0) == 1);

        // Check if PlayerPref value and AdsDisabled.value match
        if (adDisablePurchased != AdsDisabled)
        {
            // If they dont match, set AdsDisabled and to match adDisablePurchased
            AdsDisabled = adDisablePurchased;
        }
    }
	#endregion


    public bool AdsAvailableFor(AdLayoutType suffix)
    {
        bool hasAssets = false;
		
		// Make sure the ad type is supported
		if(supportedAdMap.ContainsKey(suffix))
		{
			// A null inspector slot counts as having no ads.
			if(supportedAdMap[suffix] != null)
				hasAssets = supportedAdMap[suffix].AdAvailable;
		}
        return hasAssets;
    }

	#region Ad Popping
    private void RestrictViewedPercentage()
    {
        List<AdContainer> temp = new List<AdContainer>(supportedAdMap.Values);
		
        // Do a percent complete check
        foreach (AdContainer container in temp)
        {
            // Remove the levels that are past the view percent while keeping them in the datapool
            container.RestrictViewedPercentage();
        }
    }
    #endregion

    #region Active Ad Service Management
    /// <summary>
    /// Enable the service to be active
    /// </summary>
    public void StartService()
    {
        // Check if the service is already enabled
        if (isEnabled)
            StopService();

        // Stopping first resets every container, so a restart begins from a clean fetch state.
        // With ads disabled the service stays off.
        if (AdsDisabled)
            return;

        // Enable the service
        isEnabled = true;

        // Print a debug message
        Debug.Log("ValtelorAdService enabled!");

        CreateAdMap();
    }

    /// <summary>
    /// Disable the service
    /// </summary>
    public void StopService()
    {
        // Disable the service
        isEnabled = false;

        // Print a debug message
        Debug.Log("ValtelorAdService disabled!");

        //Copy ads to a new map because they could be removed while enumerating
        List<AdContainer> temp = new List<AdContainer>(supportedAdMap.Values);
        foreach (AdContainer container in temp)
        {
            container.Reset();
        }
    }
    #endregion Active Ad Service Management

    #region Image Loading
    public bool IsDataReady(int gameLevelId)
    {
        bool isReady = false;
        // Example: level 42 checks <PersistentDataPath>/GameLevels/42. Only the file's existence
        // is tested, not its content.
        string levelDataPath = string.Format("{0}/{1}/{2}", MenuManager.Instance.PersistentDataPath, "GameLevels", gameLevelId);
        isReady = File.Exists(levelDataPath);
        return isReady;
    }
    #endregion Image Loading

    #region Ad Network Management
    public void Show(AdWrapper ad)
    {
    }

    public void Hide(AdWrapper ad)
    {
    }

    public void HideAllAds()
    {
    }
    #endregion Ad Network Management

    #region Valtelor Ad Management
    public void FetchAds(AdContainer container)
    {
        // Check if the fetch is complete first
        if (container.FetchStatus != AssetStatus.UNFETCHED)
        {
            return;
        }

        // Start Fetching Ads
        Debug.Log(string.Format("ValtelorAdService: Fetching ads for type {0}", container.type.ToString()));

        // Start the Fetch
        container.FetchStatus = AssetStatus.IN_PROGRESS;

        AdsFindRequest request = new AdsFindRequest(MenuManager.Instance.AppSettings.AppKey, CreativeType.AD);
        request.IncludeGameData = true;
        // Always asks for the first page, with at most adsPerRequest ads.
        request.AdStart = 0;
        request.AdLimit = container.adsPerRequest;
        request.Suffix = container.type.ToString();
        // Carries the container through the request so the shared callbacks know which slot to
        // update.
        request.InternalData = container;

        // The device overrides apply only in debug mode.
        if (debugMode)
        {
            request.Device = debugDeviceType;
            request.DeviceVersion = debugDeviceVersion;
        }

        request.OnRequestCompletion += new Action<APIRequest>(this.FetchAdSuccess);
        request.OnRequestFailed += new Action<APIRequest>((APIRequest obj) =>
        {
            // This is just a Bad Disconnect on the Client end so leave as unfetched
            AdContainer adContainer = obj.GetInternalData<AdContainer>();
            adContainer.FetchStatus = AssetStatus.UNFETCHED;
        });
        request.OnRequestError += new Action<APIRequest>((APIRequest obj) =>
        {
            // This is a real Failure, but will still reset to UNFETCH for now as the data slot is not currently full
            Debug.LogError(obj.Response);
            AdContainer adContainer = obj.GetInternalData<AdContainer>();
            adContainer.FetchStatus = AssetStatus.UNFETCHED;
        });

        // Make an API Request To Fetch the ads
        APIHandler.Instance.MakeAPIRequest(request);
    }

    private void FetchAdSuccess(APIRequest request)
    {
        // Stop the Fetch
        AdContainer container = request.GetInternalData<AdContainer>();
        container.FetchStatus = AssetStatus.COMPLETE;

        // Log the Completion
        WrappedValtelorResponse<MissionResponse[]> response = request.GetResponse<WrappedValtelorResponse<MissionResponse[]>>();
        // item can be null even when the response is valid. In that case nothing is added.
        MissionResponse[] ads = response != null ? response.item : null;
        if (response != null)
        {
            if (response.valid)
            {
                List<MissionResponse> tempList = ads != null ? new List<MissionResponse>(ads) : null;

                if (tempList != null)
                {
                    List<DefaultMission> missionList = new List<DefaultMission>();
                    
                    foreach (MissionResponse missionResponse in tempList)
                    {
                        // Responses with an invite status, or whose first level is not a CLICK
                        // layout, are dropped.
                        if (MissionIsAdvert(missionResponse))
                        {
                            DefaultMission mission = (DefaultMission)missionResponse;
                            missionList.Add(mission);
                        }
                    }

                    AddAdvertisements(missionList, container.type);
                }
                else
                {
                    container.FetchStatus = AssetStatus.UNFETCHED;
                }
            }
            else
            {
                container.FetchStatus = AssetStatus.UNFETCHED;
                Debug.Log(response.message);
            }

        }
        else
        {
            container.FetchStatus = AssetStatus.UNFETCHED;
            Debug.Log("ValtelorAdService: No response for the ad request");
        }

        container.FetchStatus = AssetStatus.UNFETCHED;
    }

    #region Parsing Methods
    /// <summary>
    /// Looks only at the first game, pack and level, and each of those lists must be non-empty.
    /// Example: "click_banner" upper-cases to "CLICK_BANNER", splits to "CLICK" and counts as an
    /// ad.
    /// </summary>
    public bool MissionIsAdvert(MissionResponse mission)
    {
        bool isAd = false;

        // Filter strictly for missions that dont have an invite status
        if (string.IsNullOrEmpty(mission.inviteStatus))
        {
            // Get the levels data suffix
            GameResponse game = mission.games.items[0];
            PackResponse pack = game.packs.items[0];
            GameLevelResponse level = pack.levels.items[0];
            string levelSuffix = level.getGameDataSuffix();
            string gamePlaySuffix = levelSuffix.ToUpper();
            string[] split = gamePlaySuffix.Split(new string[] { "_" }, StringSplitOptions.None);

            switch (split[0])
            {
                case "CLICK":
                    {
                        isAd = true;
                        break;
                    }
            }
        }

        return isAd;
    }

    /// <summary>
    /// Same rule for an already converted mission. A null suffix or an empty list throws.
    /// </summary>
    public static bool MissionIsAdvert(DefaultMission mission)
    {
        bool isAd = false;

        // Get the levels data suffix
        DefaultGame game = mission.games[0];
        DefaultGamePack pack = game.packs[0];
        DefaultGameLevel level = pack.Levels[0];
        string levelSuffix = level.gameDataSuffix;
        string gamePlaySuffix = levelSuffix.ToUpper();
        string[] split = gamePlaySuffix.Split(new string[] { "_" }, StringSplitOptions.None);

        switch (split[0])
        {
            case "CLICK":
                {
                    isAd = true;
                    break;
                }
        }

        return isAd;
    }

    private void AddAdvertisements(List<DefaultMission> adsList, AdLayoutType type)
    {
        if (adsList == null || adsList.Count == 0)
            return;

        Dictionary<AdLayoutType, List<AdWrapper>> tempDict = new Dictionary<AdLayoutType, List<AdWrapper>>();

        // For every active mission
        foreach (DefaultMission mission in adsList)
        {
            #region Level Parsing
            // For every active game in the mission
            foreach (DefaultGame game in mission.games)
            {
                // For every active pack in the game
                foreach (DefaultGamePack pack in game.packs)
                {
                    // For every active level in the pack
                    foreach (DefaultGameLevel level in pack.Levels)
                    {
                        #region Asset Data Parsing
                        // If Enum.Parse throws, the level is skipped, so this starting value is
                        // never used for an ad.
                        AdLayoutType gameDataSuffix = AdLayoutType.click_banner;

                        // Convert it out to exact enum
                        try
                        {
                            // The catch below also covers the AdWrapper constructor, which parses
                            // the same suffix again and loads level data.
                            gameDataSuffix = (AdLayoutType)Enum.Parse(typeof(AdLayoutType), level.gameDataSuffix, true);

                            if (supportedAdMap.ContainsKey(gameDataSuffix))
                            {
                                // Levels of other supported layouts in the same response are
                                // ignored. Only the requested type is kept.
                                if (gameDataSuffix == type)
                                {
                                    // Check if we already have a list for this layout
                                    if (!tempDict.ContainsKey(gameDataSuffix))
                                    {
                                        tempDict.Add(gameDataSuffix, new List<AdWrapper>());
                                    }

                                    tempDict[gameDataSuffix].Add(new AdWrapper(level, mission.missionId, game.gameId, pack.packId));
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Unsupported level
                            Debug.Log(string.Format("Unsupported GameDataSuffix: {0}", level.gameDataSuffix)) ;
                            Debug.LogError(exception.Message);
                            Debug.LogError(exception.StackTrace);
                            Debug.LogError(exception.InnerException);
                        }
                        #endregion
                    }
                }
            }
            #endregion Level Parsing
        }

        foreach (KeyValuePair<AdLayoutType, List<AdWrapper>> entry in tempDict)
        {
            // Keys enter tempDict only after the ContainsKey check above, so this lookup cannot
            // miss.
            if (supportedAdMap[entry.Key] != null)
                supportedAdMap[entry.Key].AddAdvertisements(entry.Value);
        }
    }

    /// <summary>
    /// Synchronous. Returns null when the type is unsupported or its container has nothing to give.
    /// </summary>
    public AdWrapper RequestAd(AdLayoutType type)
    {
        // Return null if the container doesnt exist. It is up to the AdFetcher to add an AdContainer
        AdWrapper ad = null;
        if (supportedAdMap.ContainsKey(type))
        {
            ad = supportedAdMap[type].RequestAd();
        }
        else
        {
            Debug.Log(string.Format("ValtelorAdService: The ad type {0} is not supported in this build. Please add it to Supported Ads in the inspector", type));
        }

        return ad;
    }
    #endregion Parsing Methods
    #endregion Valtelor Ad Management

    public void RequestAd(AdLayoutType type, Action<AdWrapper, AdServices> callback)
    {
        if (supportedAdMap.ContainsKey(type))
        {
            StartCoroutine(RequestAdCoroutine(type, callback));
        }
        else
        {
            Debug.Log(string.Format("ValtelorAdService: The ad type {0} is not supported in this build. Please add it to Supported Ads in the inspector", type));
        }
    }

    /// <summary>
    /// Polls once per frame with no timeout, so it keeps running until an ad appears. The callback
    /// must not be null, and it always reports VALTELOR as the source.
    /// </summary>
    private IEnumerator RequestAdCoroutine(AdLayoutType type, Action<AdWrapper, AdServices> callback)
    {
        AdWrapper ret = null;

        // Wait until an ad is available
        do
        {
            ret = RequestAd(type);
            yield return new WaitForEndOfFrame();
        } while (ret == null);
        callback.Invoke(ret, AdServices.VALTELOR);
    }

    /// <summary>
    /// This starts the request for an image for an ad
    /// </summary>
    /// <param name="ad"></param>
    public void PrepareAd(AdWrapper ad)
    {
        // Default to full res
        string url = ad.image.fullURL;

        // Prefer the high resolution image when available
        if (!string.IsNullOrEmpty(ad.image.griplyURL))
        {
            url = ad.image.griplyURL;
        }

        // Extra data is just loaded while the app is running
        ad.loadImage = new ImageAsset(url);
        ValtelorIO.FetchAsset(ad.loadImage, false);
    }

	#region Preview Edit
	public static void PreviewAd(AdWrapper ad)
    {
        PreviewAd(ad, 0);
    }

    /// <summary>
    /// Only CLICK ads (in any case) do anything, and other types are ignored. adData must be
    /// loaded.
    /// </summary>
    public static void PreviewAd(AdWrapper ad, int timeTaken)
    {
        AdMissionData adData = ad.adData;
        switch (adData.type.ToUpper())
        {
            case "CLICK":
                {
                    // Open the url in a browser instance
                    if (!string.IsNullOrEmpty(adData.info))
                    {
                        // When there is extra info, the action URL opens at once. The dialog
                        // button then opens the info URL and scores the ad, so scoring waits for
                        // that button.
                        DialogManager.Instance.ShowMultibuttonDialog(LocalizationManager.Instance["Dialog.MultiButton.Ad.Title"], false,
                            new string[] { "learn more" },
                            new System.Action[] { () =>
												{
													AdClicked(adData.info);
													ScoreAd(ad, timeTaken);
												} 
											});
                        AdClicked(adData.action);
                    }
                    else
                    {
                        // Without info, the click is scored immediately.
                        AdClicked(adData.action);
                        ScoreAd(ad, timeTaken);
                    }

                    // Posted in both branches, even before the dialog button is pressed.
                    MessageParams mp = new MessageParams("AdClicked");
                    mp["AdWrapper"] = ad;
                    MessengerService.Instance.PostMessage(mp);
                    break;
                }
        }
    }

    public static void ScoreAd(AdWrapper ad, int timeTaken)
    {
        ScoreSaveRequest toSave = new ScoreSaveRequest();
        toSave.MissionId = ad.missionId;
        toSave.GameId = ad.gameId;
        toSave.PackId = ad.packId;
        toSave.GameLevelId = ad.levelId;
        toSave.Points = (int)ad.adData.points;
        toSave.TimeTaken = timeTaken;
        toSave.OnRequestError += delegate(APIRequest obj)
        {
            Debug.Log(string.Format("Error scoring mission:{0}", ad.levelId));
        };
        toSave.OnRequestCompletion += ScoreComplete;
        APIHandler.Instance.MakeAPIRequest(toSave);
    }

    // Called When the associated Save Game Request Succeeds
    private static void ScoreComplete(APIRequest request)
    {
        WrappedValtelorResponse<ScoreResponse> wrapper = request.GetResponse<WrappedValtelorResponse<ScoreResponse>>();
        // Check for null or invalid token
        if (wrapper != null)
        {
            AppDataHelper toProcess = new AppDataHelper();
            toProcess.ParseMessages(wrapper.messages, MenuManager.Instance.profiles.currentProfile);
            toProcess.Clear();
        }
    }
#endregion Preview Edit
	#region Disable Ad Stuff
    private void HandleDisableAdPurchase(PurchaseItemData item)
    {
        // Any purchase code containing "disable_ads" qualifies. Only the pref is written here, and
        // CheckAdsDisabled in Update acts on it.
        if(!string.IsNullOrEmpty(item.PurchaseCode) && item.PurchaseCode.Contains("disable_ads"))
        {
            PlayerPrefs.SetInt("AdsDisabled", 1);
        }
    }
	#endregion
	
    #region Image Cache Helpers
    /// <summary>
    /// These names must match FlushImageCache. Layouts not listed get an empty string.
    /// </summary>
    public static string GetImageCache(bool hiRes, AdLayoutType layout)
    {
        if (hiRes)
        {
            switch(layout)
            {
                case AdLayoutType.click_banner: return "AdImages2xBanner";
                case AdLayoutType.click_leaderboard: return "AdImages2xLeaderboard";
                case AdLayoutType.click_skyscraper: return "AdImages2xSkyscraper";
                case AdLayoutType.click_full: return "AdImages2xInterstitial";
            }
        }
        else
        {
            switch (layout)
            {
                case AdLayoutType.click_banner: return "AdImagesBanner";
                case AdLayoutType.click_leaderboard: return "AdImagesLeaderboard";
                case AdLayoutType.click_skyscraper: return "AdImagesSkyscraper";
                case AdLayoutType.click_full: return "AdImagesInterstitial";
            }
        }

        return string.Empty;
    }

    public static void FlushImageCache(AdLayoutType layout)
    {
        // Find the ImageCache
        string cacheKey = string.Empty;
        string cacheKey2x = string.Empty;
        switch (layout)
        {
            case AdLayoutType.click_banner:
                {
                    cacheKey2x = "AdImages2xBanner";
                    cacheKey = "AdImagesBanner";
                    break;
                }
            case AdLayoutType.click_leaderboard:
                {
                    cacheKey2x = "AdImages2xLeaderboard";
                    cacheKey = "AdImagesLeaderboard";
                    break;
                }
            case AdLayoutType.click_skyscraper:
                {
                    cacheKey2x = "AdImages2xSkyscraper";
                    cacheKey = "AdImagesSkyscraper";
                    break;
                }
            case AdLayoutType.click_full:
                {
                    cacheKey2x = "AdImages2xInterstitial";
                    cacheKey = "AdImagesInterstitial";
                    break;
                }
        }

        // Check if we support this layout
        if (string.IsNullOrEmpty(cacheKey))
            return;

        // There is an image cache avaialble, clear it
        MenuManager.Instance.caches.getCache(cacheKey).ResetAllAssets();
        // Both resolutions are flushed, since either may have been cached.
        MenuManager.Instance.caches.getCache(cacheKey2x).ResetAllAssets();
    }
    #endregion Image CAche Helpers

    #region Click Ad Stuff
    private static void AdClicked(string url)
    {
        if (string.IsNullOrEmpty(url))
            return;

        // Parse out params
        string[] parts = url.Split(new string[] { "?" }, 2, StringSplitOptions.None);
        // Only the first "?" splits the URL. For example, "a?b=1?c" gives base "a" and query
        // "b=1?c".
        int numParts = parts.Length;
        if (numParts == 0)
        {
            Debug.LogError(string.Format("Splitting click url: {0} resulted in 0 elements", url));
            return;
        }
        string baseURL = parts[0];
        Dictionary<string, string> queryParams = new Dictionary<string, string>();

        if (parts.Length == 2 && !string.IsNullOrEmpty(parts[1]))
        {
            string queryString = parts[1];
            string[] pairs = queryString.Split(new string[] { "&" }, StringSplitOptions.None);
            foreach (string pair in pairs)
            {
                // The limit of 2 keeps later "=" signs in the value, so "k=a=b" yields k -> "a=b".
                // Pairs with no "=" are dropped.
                string[] keyValue = pair.Split(new string[] { "=" }, 2, StringSplitOptions.None);
                if (keyValue.Length != 2)
                {
                    continue;
                }
                string param = keyValue[0];
                string value = keyValue[1];
                if (value == null) value = "";
                queryParams[param] = value;
            }
        }
        string deviceId = string.Empty;
        deviceId = MenuManager.Instance.UniqueDeviceID;

        // These fixed keys overwrite any parameter of the same name from the click URL.
        queryParams["deviceId"] = deviceId.ToString();
        queryParams["accountId"] = MenuManager.Instance.LoginAccountId.ToString();
        queryParams["version"] = APIRequest.API_VERSION.ToString();
        queryParams["gameType"] = MenuManager.Instance.AppSettings.GameType.ToString();
        queryParams["appKey"] = APIHandler.Instance.AppSettings.AppKey.ToString();
        queryParams["appVersion"] = MenuManager.Instance.AppSettings.AppVersion.ToString();
        queryParams["applicationId"] = ((long)MenuManager.Instance.AppSettings.AppID).ToString();
        queryParams["appName"] = MenuManager.Instance.AppSettings.AppName.ToString();

        float lat = LocationContainer.Instance.LastLatitude;
        // A value of exactly 0 is treated as no position fix and is left out.
        if (lat != 0.0f)
            queryParams["latitude"] = lat.ToString();

        float lon = LocationContainer.Instance.LastLongitude;
        if (lon != 0.0f)
            queryParams["longitude"] = lon.ToString();

        queryParams["clientTime"] = GetTimestamp().ToString();

        string device = string.Empty;
        device = SystemInfo.deviceModel;

        queryParams["device"] = device;
        queryParams["deviceType"] = SystemInfo.deviceType.ToString();
        queryParams["deviceOS"] = SystemInfo.operatingSystem.ToString();

        string qString = "?";
        List<string> paramList = new List<string>();
        // Parameter order follows dictionary enumeration and is not guaranteed.
        foreach (KeyValuePair<string, string> kvp in queryParams)
        {
            string key = kvp.Key.ToString();
            string val = kvp.Value.ToString();
            // Values are escaped, but keys are sent as they came.
            paramList.Add(string.Format("{0}={1}", key, WWW.EscapeURL(val)));
        }
        string joinedList = string.Join("&", paramList.ToArray());
        string fullURL = string.Format("{0}{1}{2}", baseURL, qString, joinedList);
        // Only the base URL is logged, not the parameters added above.
        Debug.Log(baseURL);
        ValtelorIO.OpenURL(fullURL);
    }
    #endregion

    #region Utility Methods
    /// <summary>
    /// Gets the timestamp. This is the number of milliseconds since January 1st 1970
    /// </summary>
    /// <returns>The timestamp.</returns>
    static long GetTimestamp()
    {
        DateTime utcNow = DateTime.UtcNow;
        // Subtraction ignores DateTimeKind, so this unspecified-kind epoch works against UtcNow.
        // One second past the epoch gives 1000.
        DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        return (long)(utcNow - unixEpoch).TotalMilliseconds;
    }
    #endregion

    public class ValtelorAds : MonoBehaviour
    {
    }
}
