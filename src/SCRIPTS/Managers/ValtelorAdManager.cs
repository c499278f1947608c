/*
 * Routes ad work for five layout types (banner, interstitial, skyscraper, leaderboard, video) to
 * ad networks, rotating through an ordered service list per type and remembering the last service
 * picked for each. One instance persists across scenes. On Start it runs a chain of server config
 * requests: the AdMob keyword request, then five per-network requests, then five per-layout
 * requests that replace the service lists, then StartServices. Show, hide, request, preview and
 * flush calls switch on the service and forward to ValtelorAdService or AdMobService. The nested
 * AdBuilder sets up and enables a cloned AdCycler.
 */
using UnityEngine;
using Valtelor;
using System.Collections.Generic;
using System.Linq;
using System;
using Valtelor.Services.Responses.Common;

public class ValtelorAdManager : MonoBehaviour {
	/// <summary>
	/// Server global-config ids. CheckAdMobDefaultKeywords and the two CheckServerSetting overloads
	/// read the AdMob keyword id, the AdMob Android banner and interstitial ids, both Chartboost
	/// ids, the InMobi Android id and the five Android layout ids.
	/// </summary>
	public int AndroidInterstitialGlobalConfigId;
	public int AndroidBannerGlobalConfigId;
	public int AndroidSkyscraperGlobalConfigId;
	public int AndroidLeaderboardGlobalConfigId;
	public int AndroidVideoGlobalConfigId;
	public int IosInterstitialGlobalConfigId;
	public int IosBannerGlobalConfigId;
	public int IosSkyscraperGlobalConfigId;
	public int IosLeaderboardGlobalConfigId;
	public int IosVideoGlobalConfigId;
	public int AdMobAndroidBannerGlobalConfigId;
	public int AdMobAndroidInterstitialGlobalConfigId;
	public int AdMobIosBannerGlobalConfigId;
	public int AdMobIosInterstitialGlobalConfigId;
	public int AdMobDefaultKeywordsGlobalConfigId;
	public int ChartboostInterstitialGlobalConfigId;
	public int ChartboostVideoGlobalConfigId;
	public int InMobiAndroidGlobalConfigId;
	public int InMobiIosGlobalConfigId;
	/// <summary>
	/// When true, the persistent instance calls HideAllAds after every scene load.
	/// </summary>
	public bool hideAdsOnSceneChange;
	/// <summary>
	/// Prefab that AdBuilder clones for each ad slot it builds.
	/// </summary>
	public AdCycler adCyclerGameObject;
	/// <summary>
	/// Ordered services per layout type; the order sets the rotation in NextAdService. Each list
	/// starts as just NOTHING, and a successful layout config response replaces the whole list.
	/// </summary>
	public List<AdServices> interstitialAdServices = new List<AdServices>(){AdServices.NOTHING};
	public List<AdServices> bannerAdServices = new List<AdServices>(){AdServices.NOTHING};
	public List<AdServices> skyscraperAdServices = new List<AdServices>(){AdServices.NOTHING};
	public List<AdServices> leaderboardAdServices = new List<AdServices>(){AdServices.NOTHING};
	public List<AdServices> videoAdServices = new List<AdServices>(){AdServices.NOTHING};
	/// <summary>
	/// The last service NextAdService picked for each layout type. These start at the enum's
	/// default value until the first pick.
	/// </summary>
	private AdServices previousAdServiceInterstitial;
	private AdServices previousAdServiceBanner;
	private AdServices previousAdServiceSkyscraper;
	private AdServices previousAdServiceLeaderboard;
	private AdServices previousAdServiceVideo;

	// singleton for ValtelorAdManager
	private static ValtelorAdManager instance =  null;
	
	public static ValtelorAdManager Instance{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// Keeps the first instance. Any later copy, for example one placed in a scene that is loaded
	/// again, destroys its own GameObject and returns before DontDestroyOnLoad, so only the
	/// surviving instance persists.
	/// </summary>
	void Awake(){
		if(instance != null && instance != this)
		{
			Destroy(this.gameObject);
			return;
		}else
		{
			instance = this;
		}
		DontDestroyOnLoad(this.gameObject);
	}
	
	
	/// <summary>
	/// Starts the async config chain. Ad services are started only when that chain reaches
	/// StartServices, not here.
	/// </summary>
	void Start(){
		
		CheckAdMobDefaultKeywords();
		
	}
	
	
	void OnLevelWasLoaded(int i)
	{
		// Copies that Awake is destroying can still receive this message, so only the singleton
		// acts on it.
		if(this == ValtelorAdManager.Instance)
		{
			if(hideAdsOnSceneChange)
			{
				HideAllAds();
			}
		}
	}
		
		
	/// <summary>
	/// Picks the next service in rotation, which also records it as the previous one, then requests
	/// and shows an ad. Returns null when the chosen service is neither VALTELOR nor ADMOB, because
	/// RequestAd returns null for those.
	/// </summary>
	public AdWrapper ShowAd(AdLayoutType type)
	{
		AdWrapper ad = RequestAd(type, NextAdService(type));
		ShowAd(ad);
		return ad;
	}
	
	public AdWrapper ShowAd(AdServices adService, AdLayoutType type)
	{
		AdWrapper ad = RequestAd(type, adService);
		ShowAd(ad);
		return ad;
	}
	
	/// <summary>
	/// Null input returns null. A Valtelor ad is shown by raising its loaded event, an AdMob ad
	/// goes to AdMobService. Ads from other services are returned without any action.
	/// </summary>
	public AdWrapper ShowAd(AdWrapper ad)
	{
		if(ad == null)
		{
			return null;
		}
		switch(ad.adService)
		{
		case AdServices.VALTELOR:
			ad.adLoaded();  // handle Valtelor showing here.
			break;
		case AdServices.ADMOB:
			AdMobService.Instance.Show(ad);
			break;
		}
		
		return ad;
	}
	
	/// <summary>
	/// Both services are told to hide, whatever the current service lists contain.
	/// </summary>
	public void HideAllAds()
	{
		//Valtelor's services should be responsible for this, but i'll leave this in just in case.
		ValtelorAdService.Instance.HideAllAds();
		AdMobService.Instance.HideAllAds();
	}
	
	/// <summary>
	/// Valtelor ads close through their own closed event. AdMob's Hide takes no ad, so it acts on
	/// the AdMob service as a whole rather than on this wrapper.
	/// </summary>
	public AdWrapper HideAd(AdWrapper ad)
	{
		switch(ad.adService)
		{
		case AdServices.VALTELOR:
			ad.adClosed();
			break;
		case AdServices.ADMOB:
			AdMobService.Instance.Hide();
			break;
		}
		
		return ad;
	}

/// <summary>
/// Layout types outside the five handled cases report ANY.
/// </summary>
public AdServices PreviousAdServiceForType(AdLayoutType adType){

	switch(adType)
		{
		case AdLayoutType.click_banner:
			return previousAdServiceBanner;
		case AdLayoutType.click_full:
			return previousAdServiceInterstitial;
		case AdLayoutType.click_leaderboard:
			return previousAdServiceLeaderboard;
		case AdLayoutType.click_skyscraper:
			return previousAdServiceSkyscraper;
		case AdLayoutType.click_video:
			return previousAdServiceVideo;
		}
	return AdServices.ANY;

}
	
	public void SetPreviousAdServiceForType(AdLayoutType adType, AdServices previousAdService){
		
		switch(adType)
		{
		case AdLayoutType.click_banner:
			previousAdServiceBanner = previousAdService;
			break;
		case AdLayoutType.click_full:
			previousAdServiceInterstitial = previousAdService;
			break;
		case AdLayoutType.click_leaderboard:
			previousAdServiceLeaderboard = previousAdService;
			break;
		case AdLayoutType.click_skyscraper:
			previousAdServiceSkyscraper = previousAdService;
			break;
		case AdLayoutType.click_video:
			previousAdServiceVideo = previousAdService;
			break;
		}
	}

	/// <summary>
	/// Round-robin over CurrentAdServices, keyed on the last service picked for the type. With
	/// [VALTELOR, ADMOB]: previous NOTHING gives VALTELOR; previous VALTELOR gives IndexOf 0 + 1,
	/// which is ADMOB; previous ADMOB equals the last entry, so it wraps to VALTELOR. A previous
	/// service missing from the list gives IndexOf -1 + 1 = 0, the first entry.
	/// </summary>
	public AdServices NextAdService(AdLayoutType adType)
	{
		List<AdServices> adServices = Instance.CurrentAdServices(adType);
		AdServices previousAdService = PreviousAdServiceForType(adType);
		
		// Empty or null list: returns the last pick unchanged and records nothing new.
		if(adServices == null || adServices.Count() == 0)
		{
			Debug.Log ("ValtelorAdManager: No ad services found.");
			return previousAdService;
		}
		
		AdServices adService = adServices[0];
		
		if(!previousAdService.Equals(AdServices.NOTHING)){				

			bool isEqual = previousAdService.Equals(adServices.ToArray()[adServices.Count-1]);
			
			if(isEqual)
			{
				adService = adServices[0];
			}else if(adServices.Count() > 1)
			{
				adService = adServices[adServices.IndexOf(previousAdService)+1];
			}			
		}
		
		// Fallback when the rotated choice has no ads. The first other listed service with ads
		// wins. If none has ads, the result ends as the previous service, provided any entry
		// differs from it; otherwise the rotated choice stays.
		if(!AdsAvailableFor(adType, adService))
		{
			foreach(AdServices service in adServices)
			{
				if(!previousAdService.Equals(service))
				{
					if(AdsAvailableFor(adType, service))
					{
						adService = service;
						break;
					}else
					{
						adService = previousAdService;
					}
				}
			}
		}
		
		// Stores the result so the next call advances from it, even when the result is a fallback.
		SetPreviousAdServiceForType(adType, adService);
		
		return adService;
	}
	
	/// <summary>
	/// Checks each service listed for the cycler's layout type and returns true at the first one
	/// whose rule allows a fetch. Valtelor weighs missions against ads. Each other network is
	/// allowed only for the layout types it supports, and only when ads are available. The private
	/// AdsAvailableFor returns false for CHARTBOOST, INMOBI and IAD, so those cases give false.
	/// </summary>
	public bool ShouldFetchAd(AdCycler adCycler)
	{
		bool shouldFetch = false;
		List<AdServices> adServices = Instance.CurrentAdServices(adCycler.adType);
		foreach(AdServices service in adServices)
		{
			
		switch(service)
		{
		case AdServices.VALTELOR:
			// Without missions, Valtelor always fetches. With missions, it does not fetch when ads
			// are unavailable and missions are allowed, or when the ratio is zero. Otherwise it
			// fetches while the cycler's current ratio is at or below missionToAdRatio / 100.
			if(!MissionService.Instance.MissionsAvailable)
			{
				shouldFetch = true;
			}else if(!Instance.AdsAvailableFor(adCycler.adType, service) &&
			   	     adCycler.allowMissions)
			{
				shouldFetch = false;
			}else if(adCycler.missionToAdRatio == 0)
			{				
				shouldFetch = false;
			}else
			{
				shouldFetch = adCycler.CurrentRatio <= (adCycler.missionToAdRatio/100);
			}
			break;
		case AdServices.ADMOB:
			if(adCycler.adType.Equals(AdLayoutType.click_banner) ||
			   adCycler.adType.Equals(AdLayoutType.click_full))
			{
				shouldFetch = Instance.AdsAvailableFor(adCycler.adType, service);
			}else
			{
				shouldFetch = false;
			}break;
		case AdServices.CHARTBOOST:
			if(adCycler.adType.Equals(AdLayoutType.click_full)   ||
				adCycler.adType.Equals(AdLayoutType.click_video))
			{
				shouldFetch = Instance.AdsAvailableFor(adCycler.adType, service);
			}else
			{
				shouldFetch = false;
			}break;
		case AdServices.INMOBI:
			if(adCycler.adType.Equals(AdLayoutType.click_banner)      ||
	   			adCycler.adType.Equals(AdLayoutType.click_full)       ||
	   			adCycler.adType.Equals(AdLayoutType.click_leaderboard)  )
			{
				shouldFetch = Instance.AdsAvailableFor(adCycler.adType, service);
			}else
			{
				shouldFetch = false;
			}break;
		case AdServices.IAD:
			if(adCycler.adType.Equals(AdLayoutType.click_banner) ||
			   adCycler.adType.Equals(AdLayoutType.click_full) )
			{
				shouldFetch = Instance.AdsAvailableFor(adCycler.adType, service);
			}else
			{
				shouldFetch = false;
			}break;
		default:
			shouldFetch = false;
			break;
		
		}
		if(shouldFetch)
			{
				Debug.Log ("AdCycler: ShouldFetchAd returning TRUE for type of " + adCycler.adType + " and ad service of "+service.ToString());
				return true;
			}
			
		}
		// Reaching here means no service allowed a fetch, so this is false, including for an empty
		// list.
		return shouldFetch;
	}

	/// <summary>
	/// Walks every AdServices value, ANY included, and stops at the first with ads. Only VALTELOR,
	/// ADMOB and ANY can return true.
	/// </summary>
	public bool AdsAvailableFor(AdLayoutType adType)
	{
		bool answer = false;
		foreach(AdServices adService in Enum.GetValues(typeof(AdServices)).Cast<AdServices>())
		{
			answer = AdsAvailableFor(adType, adService);
			if(answer){
				break;
			}
		}
		return answer;
	}
	
	/// <summary>
	/// ANY is true if either Valtelor or AdMob has ads for the type. Every other service is
	/// reported as having none.
	/// </summary>
	private bool AdsAvailableFor(AdLayoutType type, AdServices adService)
	{
		switch(adService)
		{
		case AdServices.VALTELOR:
			return ValtelorAdService.Instance.AdsAvailableFor(type);
		case AdServices.ADMOB:
			return AdMobService.Instance.AdsAvailableFor(type);
		case AdServices.ANY:
			bool response = ValtelorAdService.Instance.AdsAvailableFor(type);
			response |= AdMobService.Instance.AdsAvailableFor(type);
			return response;
		default:
			return false;
		}
	}

	/// <summary>
	/// StartServices uses this to see whether a service appears in any of the five layout lists.
	/// </summary>
	public bool IsServiceSetToAnAdLayoutType(AdServices adService)
	{
		return interstitialAdServices.Contains(adService) || 
			bannerAdServices.Contains(adService)       || 
			skyscraperAdServices.Contains(adService)   ||
			leaderboardAdServices.Contains(adService)  ||
			videoAdServices.Contains(adService);
	}

	
	/// <summary>
	/// Synchronous request. Only Valtelor and AdMob produce a wrapper; every other service gets
	/// null.
	/// </summary>
	public AdWrapper RequestAd(AdLayoutType type, AdServices adService)
	{
		Debug.Log("ValtelorAdManager: RequestAd() Called");
		switch(adService)
		{
		case AdServices.VALTELOR:
			return ValtelorAdService.Instance.RequestAd(type);
		case AdServices.ADMOB:
			return AdMobService.Instance.RequestAd(type);
		default:
			return null;
		}
	}
	
	/// <summary>
	/// Only Valtelor ads need preparing. Listed networks and unlisted services both pass through
	/// untouched.
	/// </summary>
	public void PrepareAd(AdWrapper ad)
	{
		switch(ad.adService)
		{
		case AdServices.VALTELOR:
			ValtelorAdService.Instance.PrepareAd(ad);
			break;
		case AdServices.ADMOB:
		case AdServices.CHARTBOOST:
		case AdServices.INMOBI:
		case AdServices.IAD:
			break;
		}
	}
	
	/// <summary>
	/// Async variant. For services other than VALTELOR and ADMOB it returns without ever invoking
	/// the callback, so a caller waiting on it would wait forever.
	/// </summary>
	public void RequestAd(AdLayoutType type, System.Action<AdWrapper, AdServices> callback, AdServices adService)
	{
		switch(adService)
		{
		case AdServices.VALTELOR:
			ValtelorAdService.Instance.RequestAd(type, callback);
			break;
		case AdServices.ADMOB:
			AdMobService.Instance.RequestAd(type, callback);
			break;
		default:
			return;
		}
	}
	
	public void PreviewAd(AdWrapper objectToRender)
	{
		switch(objectToRender.adService)
		{
		case AdServices.VALTELOR:
			ValtelorAdService.PreviewAd(objectToRender);
			break;
		case AdServices.ADMOB:
			AdMobService.PreviewAd(objectToRender);
			break;
		}
	}
	
	/// <summary>
	/// Returns the live field list, not a copy, so callers that mutate it change the rotation.
	/// Unhandled layout types get a fresh Valtelor-only list.
	/// </summary>
	public List<AdServices> CurrentAdServices(AdLayoutType type)
	{
		switch(type)
		{
		case AdLayoutType.click_banner:
			return bannerAdServices;
		case AdLayoutType.click_full:
			return interstitialAdServices;
		case AdLayoutType.click_leaderboard:
			return leaderboardAdServices;
		case AdLayoutType.click_skyscraper:
			return skyscraperAdServices;
		case AdLayoutType.click_video:
			return videoAdServices;
		default:
			return new List<AdServices>(){AdServices.VALTELOR};
		}
	}
	
	public bool MissionIsAdvert(DefaultMission mission)
	{
		return ValtelorAdService.MissionIsAdvert(mission);
	}
	
	/// <summary>
	/// Services other than AdMob, including NOTHING and ANY, flush the Valtelor cache.
	/// </summary>
	public void FlushImageCache(AdLayoutType type, AdServices adService)
	{
		switch(adService)
		{
		case AdServices.VALTELOR:
			ValtelorAdService.FlushImageCache(type);
			break;
		case AdServices.ADMOB:
			AdMobService.FlushImageCache(type);
			break;
		default:
			ValtelorAdService.FlushImageCache(type);
			break;
		}
	}
	
	/// <summary>
	/// Requests an ad synchronously. If none is produced, returns without calling any handler.
	/// Otherwise clears the wrapper's system actions before attaching the caller's eight handlers,
	/// so only these handlers fire. Valtelor ads are then marked shown directly, AdMob ads go
	/// through AdMobService.Show.
	/// </summary>
	public void RenderAd(AdLayoutType type, AdServices adService, Action<AdWrapper> onLoaded, Action<AdWrapper> onFailedToLoad, Action<AdWrapper> onDismissed, Action<AdWrapper> onClosed, Action<AdWrapper> onClicked, Action<AdWrapper> onLeftApplication, Action<AdWrapper> onShown, Action<AdWrapper> onCached)
	{
		AdWrapper ad = null;
		ad = RequestAd(type, adService);
		if(ad == null)
		{
			return;
		}
		ad.clearSystemActions();
		ad.onAdLoaded +=  onLoaded;
		ad.onAdFailedToLoad += onFailedToLoad;
		ad.onAdDismissed += onDismissed;
		ad.onAdClosed += onClosed;
		ad.onAdClicked += onClicked;
		ad.onAdLeftApplication += onLeftApplication;
		ad.onAdShown += onShown;
		ad.onAdCached += onCached;
		switch(adService)
		{
		case AdServices.VALTELOR:
			ad.adShown();
			break;
		case AdServices.ADMOB:
			AdMobService.Instance.Show(ad);
			break;
		}
	}
	
	/// <summary>
	/// Does nothing when the cycler has no current ad. Routes through the static instance, not this
	/// object.
	/// </summary>
	public void HideAd(AdCycler adCycler){
		
		if(adCycler.currentAd != null)
		{
			instance.HideAd(adCycler.currentAd);
		}
		
	}

	/// <summary>
	/// First link of the config chain. Whatever the outcome (success, error, failure or invalid),
	/// it starts the five per-network checks. On success, a non-null setting is split on commas
	/// into AdMob's default keywords; the entries are not trimmed.
	/// </summary>
	private void CheckAdMobDefaultKeywords()
	{
		GlobalConfigRequest request = new GlobalConfigRequest();
		request.GlobalConfigId = AdMobDefaultKeywordsGlobalConfigId;
		Action checkServerSettings = () => {
			CheckServerSetting(AdServices.ADMOB, AdLayoutType.click_banner, false);
			CheckServerSetting(AdServices.ADMOB, AdLayoutType.click_full, false);
			CheckServerSetting(AdServices.CHARTBOOST, AdLayoutType.click_full, false);
			CheckServerSetting(AdServices.CHARTBOOST, AdLayoutType.click_video, false);
			// Only this InMobi check has finalCheck true, so only its outcome starts the
			// per-layout checks. The five requests run independently, and the chain does not wait
			// for the other four.
			CheckServerSetting(AdServices.INMOBI, AdLayoutType.click_full, true);
		};
		request.OnRequestBegin += (obj) =>{
			Debug.Log(string.Format("ValtelorAdManager: syncing global configuration, id of {0}, for AdMob Default Keywords.", request.GlobalConfigId));
		};
		request.OnRequestError += (obj)=>{
			Debug.LogError(string.Format("ValtelorAdManager: syncing global configuration, id of {0}, ended with an ERROR.", request.GlobalConfigId));
			checkServerSettings();
		};
		request.OnRequestFailed += (obj)=>{
			Debug.LogError(string.Format("ValtelorAdManager: syncing global configuration, id of {0}, FAILED.", request.GlobalConfigId));
			checkServerSettings();
		};
		request.OnRequestInvalid += (obj)=>{
			Debug.LogError(string.Format("ValtelorAdManager: syncing global configuration, id of {0}, is INVALID.", request.GlobalConfigId));
			checkServerSettings();
		};
		request.ExternalData = new APILoadingData(false,false,false,string.Empty);
		request.OnRequestCompletion += (obj) => {
			WrappedValtelorResponse<GlobalConfigResponse> response = request.GetResponse<WrappedValtelorResponse<GlobalConfigResponse>>();
			Debug.Log(string.Format("ValtelorAdManager: syncing global configuration, id of {0}, ended in SUCCESS.", request.GlobalConfigId));
			if(response.item != null && response.item.setting != null)
			{
				string[] list = StringToStringList(response.item.setting, ',');
				AdMobService.Instance.defaultKeywords = list.ToList();	
			}
			
			checkServerSettings();
		};
		
		ValtelorAPI.GlobalConfigRequest(request);
	}
	
	/// <summary>
	/// Picks a config id by service and layout type. AdMob uses the banner id for click_banner and
	/// the interstitial id otherwise. Chartboost uses the interstitial id for click_full and the
	/// video id otherwise. Unexpected services log a warning and send the request with the id left
	/// unset.
	/// </summary>
	private void CheckServerSetting(AdServices service, AdLayoutType type, bool finalCheck)
	{
		GlobalConfigRequest request = new GlobalConfigRequest();
		switch(service)
		{
		case AdServices.ADMOB:
			if(type.Equals(AdLayoutType.click_banner))
			{
				request.GlobalConfigId = AdMobAndroidBannerGlobalConfigId;
			}else
			{
				request.GlobalConfigId = AdMobAndroidInterstitialGlobalConfigId;
			}
			break;
		case AdServices.CHARTBOOST:
			if(type.Equals(AdLayoutType.click_full))
			{
				request.GlobalConfigId = ChartboostInterstitialGlobalConfigId;
			}else
			{
				request.GlobalConfigId = ChartboostVideoGlobalConfigId;
			}
			break;
		case AdServices.INMOBI:
			request.GlobalConfigId = InMobiAndroidGlobalConfigId;
			break;

		default:
			Debug.LogWarning("ValtelorAdManager: Unexpected AdServices.");
			break;
		}
		
		Action checkLayoutSettings = () => {
			if(finalCheck)
			{
				CheckServerSetting(AdLayoutType.click_banner, false);
				CheckServerSetting(AdLayoutType.click_full, false);
				CheckServerSetting(AdLayoutType.click_leaderboard, false);
				CheckServerSetting(AdLayoutType.click_skyscraper, false);
				// Only the video layout check carries finalCheck, so its outcome alone triggers
				// StartServices.
				CheckServerSetting(AdLayoutType.click_video, true);
			}
		};
		request.OnRequestBegin += (obj) =>{
			Debug.Log(string.Format("ValtelorAdManager: syncing global configuration, id of {0}, type of {1}, service of {2}.", request.GlobalConfigId, type.ToString(), service.ToString()));
		};
		request.OnRequestError += (obj)=>{
			Debug.LogError(string.Format("ValtelorAdManager: syncing global configuration, id of {0}, type of {1}, service of {2}, ended with an ERROR.", request.GlobalConfigId, type.ToString(), service.ToString()));
			checkLayoutSettings();
		};
		request.OnRequestFailed += (obj)=>{
			Debug.LogError(string.Format("ValtelorAdManager: syncing global configuration, id of {0}, type of {1}, service of {2}, FAILED.", request.GlobalConfigId, type.ToString(), service.ToString()));
			checkLayoutSettings();
		};
		request.OnRequestInvalid += (obj)=>{
			Debug.LogError(string.Format("ValtelorAdManager: syncing global configuration, id of {0}, type of {1}, service of {2}, is INVALID.", request.GlobalConfigId, type.ToString(), service.ToString()));
			checkLayoutSettings();
		};
		request.ExternalData = new APILoadingData(false,false,false,string.Empty);
		request.OnRequestCompletion += (obj) => {
			WrappedValtelorResponse<GlobalConfigResponse> response = request.GetResponse<WrappedValtelorResponse<GlobalConfigResponse>>();
			Debug.Log(string.Format("ValtelorAdManager: syncing global configuration, id of {0}, type of {1}, service of {2}, ended in SUCCESS.", request.GlobalConfigId, type.ToString(), service.ToString()));
			// Only AdMob responses are applied, and they are stored as the raw setting string, not
			// the split list. The other networks only log the split values.
			if(response.item != null && response.item.setting != null)
			{
				string[] list = StringToStringList(response.item.setting, ',');
				switch(service)
				{
				case AdServices.ADMOB:
					if(type.Equals(AdLayoutType.click_banner))
					{
						AdMobService.Instance.androidBannerAdUnitId = response.item.setting;
					}else
					{
						AdMobService.Instance.androidInterstitialAdUnitId = response.item.setting;
					}
					break;
				default:
					Debug.LogWarning("ValtelorAdManager: Unexpected AdServices.");
					Debug.LogWarning(list);
					break;
				}
			}
			checkLayoutSettings();
		};
		ValtelorAPI.GlobalConfigRequest(request);
	}
	
	
	/// <summary>
	/// Fetches the ordered service list for one layout type. On success, the comma-separated
	/// setting is parsed and replaces that type's whole list. On any outcome, the call with
	/// finalCheck true runs StartServices.
	/// </summary>
	private void CheckServerSetting(AdLayoutType type, bool finalCheck)
	{
		GlobalConfigRequest request = new GlobalConfigRequest();
		switch(type)
		{
		case AdLayoutType.click_banner:
			request.GlobalConfigId = AndroidBannerGlobalConfigId;
			break;
		case AdLayoutType.click_full:
			request.GlobalConfigId = AndroidInterstitialGlobalConfigId;
			break;
		case AdLayoutType.click_leaderboard:
			request.GlobalConfigId = AndroidLeaderboardGlobalConfigId;
			break;
		case AdLayoutType.click_skyscraper:
			request.GlobalConfigId = AndroidSkyscraperGlobalConfigId;
			break;
		case AdLayoutType.click_video:
			request.GlobalConfigId = AndroidVideoGlobalConfigId;
			break;
		default:
			Debug.LogWarning(string.Format("ValtelorAdManager: Unexpected AdLayoutType of {0}. Code support for this in CheckServerSetting(AdLayoutType).", type.ToString()));
			break;
		}
		
		Action startServices = () => {
			if(finalCheck)
			{
				StartServices();
			}
		};
		request.OnRequestBegin += (obj) =>{
			Debug.Log(string.Format("ValtelorAdManager: syncing global configuration, id of {0}, type of {1}.", request.GlobalConfigId, type.ToString()));
		};
		request.OnRequestError += (obj)=>{
			Debug.LogError(string.Format("ValtelorAdManager: syncing global configuration, id of {0}, type of {1}, ended with an ERROR.", request.GlobalConfigId, type.ToString()));
			startServices();
		};
		request.OnRequestFailed += (obj)=>{
			Debug.LogError(string.Format("ValtelorAdManager: syncing global configuration, id of {0}, type of {1}, FAILED.", request.GlobalConfigId, type.ToString()));
			startServices();
		};
		request.OnRequestInvalid += (obj)=>{
			Debug.LogError(string.Format("ValtelorAdManager: syncing global configuration, id of {0}, type of {1}, is INVALID.", request.GlobalConfigId, type.ToString()));
			startServices();
		};
		request.ExternalData = new APILoadingData(false,false,false,string.Empty);
		request.OnRequestCompletion += (obj) => {
			WrappedValtelorResponse<GlobalConfigResponse> response = request.GetResponse<WrappedValtelorResponse<GlobalConfigResponse>>();
			Debug.Log(string.Format("ValtelorAdManager: syncing global configuration, id of {0}, type of {1}, ended in SUCCESS.", request.GlobalConfigId, type.ToString()));
			if(response.item != null && response.item.setting != null)
			{
				string[] list = StringToStringList(response.item.setting, ',');
				switch(type)
				{
				case AdLayoutType.click_banner:
					// A setting whose entries match no service name produces an empty list, which
					// NextAdService treats as no services found.
					bannerAdServices = stringListToAdServicesList(list);
					break;
				case AdLayoutType.click_full:
					interstitialAdServices = stringListToAdServicesList(list);
					break;
				case AdLayoutType.click_leaderboard:
					leaderboardAdServices = stringListToAdServicesList(list);
					break;
				case AdLayoutType.click_skyscraper:
					skyscraperAdServices = stringListToAdServicesList(list);
					break;
				case AdLayoutType.click_video:
					videoAdServices = stringListToAdServicesList(list);
					break;
				default:
					Debug.LogWarning("ValtelorAdManager: Unexpected AdLayoutType. Code support for this in CheckServerSetting(AdLayoutType).");
					break;
				}
			}
			startServices();
		};
		ValtelorAPI.GlobalConfigRequest(request);
	}

	/// <summary>
	/// Starts at most one service. ANY in any list starts AdMob only. Otherwise Valtelor starts
	/// only if it is listed and AdMob is not. Example: banner [VALTELOR] and full [ADMOB] starts
	/// only AdMob.
	/// </summary>
	public void StartServices(){
		
		bool shouldStartValtelor = false;
		bool shouldStartAdMob = false;
		
		if(IsServiceSetToAnAdLayoutType(AdServices.ANY))
		{
			shouldStartValtelor = false;
			shouldStartAdMob = true;
			shouldStartValtelor = false;
			
		}else{
			if(IsServiceSetToAnAdLayoutType(AdServices.VALTELOR))
			{
				shouldStartValtelor = true;
			}
			if(IsServiceSetToAnAdLayoutType(AdServices.ADMOB))
			{
				shouldStartAdMob = true;
				shouldStartValtelor = false;
			}		
		}
		if(shouldStartValtelor)
		{
			ValtelorAdService.Instance.StartService();
		}
		if(shouldStartAdMob){
			AdMobService.Instance.StartService();
		}
	}
	
	/// <summary>
	/// Keeps empty entries and surrounding spaces. "ADMOB,,VALTELOR" yields three strings, the
	/// middle one empty.
	/// </summary>
	private string[] StringToStringList(string adServices, char separator)
	{
		string[] list = adServices.Split(new char[] { separator });
		return list;
	}
	
	/// <summary>
	/// Matches each trimmed entry against the enum names exactly, including case. Unknown or empty
	/// entries are dropped, duplicates are kept, and an untrimmed "IAD" is skipped. Example: "
	/// ADMOB,VALTELOR" becomes [ADMOB, VALTELOR].
	/// </summary>
	private List<AdServices>stringListToAdServicesList(string[] list)
	{
		List<AdServices> newList = new List<AdServices>();
		foreach(string str in list){
			if(str.Equals(AdServices.IAD.ToString()))
			{
				continue;
			}
			foreach(AdServices adService in Enum.GetValues(typeof(AdServices)).Cast<AdServices>())
			{
				string value = adService.ToString();
				if(str.Trim().Equals(value) )
				{	
					newList.Add(adService);
					break;
				}
			}
		}
		return newList;
	}
	
	/// <summary>
	/// Fluent setup for a cloned AdCycler. The constructor clones the manager's prefab and disables
	/// it so nothing runs while settings are applied. Defaults: renders itself, ads allowed,
	/// missions off, cycles at startup. BuildAndShow enables it.
	/// </summary>
	public class AdBuilder{
		protected AdCycler adCycler;
		public AdBuilder(AdLayoutType adLayoutType)
		{
			adCycler = Instantiate(ValtelorAdManager.Instance.adCyclerGameObject) as AdCycler;
			adCycler.disable();
			adCycler.currentAd = null;
			adCycler.nextAd = null;
			adCycler.adType = adLayoutType;
			
			adCycler.renderSelf = true;
			adCycler.allowAds = true;
			adCycler.allowMissions = false;
			adCycler.cycleAtStartup = true;
		}
		
		public AdBuilder SetAdService(AdServices adService)
		{
			adCycler.adService = adService;
			return this;
		}
		
		public AdBuilder SetAdCycleRefresh(float duration)
		{
			adCycler.adCycleRefresh = duration;
			return this;
		}
		
		
		public AdBuilder SetGeneralAlignment(ARAlignment alignment)
		{
			return SetGeneralAlignment(alignment, 0, 0, 1);
		}
	
		/// <summary>
		/// Screen position is normalized: x 0, 0.5, 1 for left, center, right, and y 0, 0.5, 1 for
		/// top, middle, bottom. Scale is always stored. Offsets are used only for click_full, which
		/// is forced to MIDDLE_CENTER. Other layout types keep the alignment without setting a
		/// position.
		/// </summary>
		public AdBuilder SetGeneralAlignment(ARAlignment alignment, float offsetX, float offsetY, float scale)
		{
			adCycler.scale = scale;
			adCycler.alignment = alignment;
			if(adCycler.adType.Equals(AdLayoutType.click_skyscraper))
			{
				
				// Skyscrapers are pinned to the top row, keeping only their left, right or center
				// side. Example: BOTTOM_LEFT becomes TOP_LEFT at (0, 0).
				if(alignment.Equals(ARAlignment.BOTTOM_LEFT) ||
				   alignment.Equals(ARAlignment.MIDDLE_LEFT) ||
				   alignment.Equals(ARAlignment.TOP_LEFT))
				{
					adCycler.alignment = ARAlignment.TOP_LEFT;
					adCycler.screenPosition.x = 0;
					adCycler.screenPosition.y = 0;
				
				}else if(alignment.Equals(ARAlignment.BOTTOM_RIGHT) ||
				         alignment.Equals(ARAlignment.MIDDLE_RIGHT) ||
				         alignment.Equals(ARAlignment.TOP_RIGHT)    )
				{
					adCycler.alignment = ARAlignment.TOP_RIGHT;
					adCycler.screenPosition.x = 1;
					adCycler.screenPosition.y = 0;
					
				}else{
					
					adCycler.alignment = ARAlignment.TOP_CENTER;
					adCycler.screenPosition.x = .5f;
					adCycler.screenPosition.y = 0;
				}
			}else if(adCycler.adType.Equals(AdLayoutType.click_leaderboard) ||
			         adCycler.adType.Equals(AdLayoutType.click_banner))
			{
					
					if(alignment.Equals(ARAlignment.TOP_LEFT))
					{
						adCycler.screenPosition.x = 0;
					    adCycler.screenPosition.y = 0;
							
					}else if(alignment.Equals(ARAlignment.TOP_CENTER))
					{
						adCycler.screenPosition.x = .5f;
					    adCycler.screenPosition.y = 0;
					}else if(alignment.Equals(ARAlignment.TOP_RIGHT))
					{
						adCycler.screenPosition.x = 1;
					    adCycler.screenPosition.y = 0;
					}else if(alignment.Equals(ARAlignment.MIDDLE_LEFT))
					{
						adCycler.screenPosition.x = 0;
					    adCycler.screenPosition.y = .5f;
					}else if(alignment.Equals(ARAlignment.MIDDLE_CENTER))
					{
						adCycler.screenPosition.x = .5f;
					    adCycler.screenPosition.y = .5f;
					}else if(alignment.Equals(ARAlignment.MIDDLE_RIGHT))
					{
						adCycler.screenPosition.x = 1;
					    adCycler.screenPosition.y = .5f;
					}else if(alignment.Equals(ARAlignment.BOTTOM_LEFT))
					{
						adCycler.screenPosition.x = 0;
					    adCycler.screenPosition.y = 1;
					}else if(alignment.Equals(ARAlignment.BOTTOM_CENTER))
					{
						adCycler.screenPosition.x = .5f;
					    adCycler.screenPosition.y = 1;
					}else if(alignment.Equals(ARAlignment.BOTTOM_RIGHT))
					{
						adCycler.screenPosition.x = 1;
					    adCycler.screenPosition.y = 1;
					}
			}else if(adCycler.adType.Equals(AdLayoutType.click_full))
			{
				alignment = ARAlignment.MIDDLE_CENTER;
				
				adCycler.alignment = alignment;
				adCycler.screenPosition.x = .5f + offsetX;
				adCycler.screenPosition.y = .5f + offsetY;
			}
			
			// Tests the local alignment, which only click_full reassigns. A BOTTOM_LEFT skyscraper
			// is stored as TOP_LEFT yet still gets the AdMob Bottom position, while click_full
			// always gets Top.
			if(alignment.Equals(ARAlignment.BOTTOM_CENTER) ||
			   alignment.Equals(ARAlignment.BOTTOM_LEFT)   ||
			   alignment.Equals(ARAlignment.BOTTOM_RIGHT)){
				
				adCycler.adMobAdPosition = GoogleMobileAds.Api.AdPosition.Bottom;
			}else{
				adCycler.adMobAdPosition = GoogleMobileAds.Api.AdPosition.Top;
			}
			return this;
		}
		
		/// <summary>
		/// Sets oneAdPerEnable on the cycler.
		/// </summary>
		public AdBuilder SetShowOnlyOnce()
		{
			adCycler.oneAdPerEnable = true;
			return this;
		}
		
		
		/// <summary>
		/// Enabling the cycler is the last step, so call every setter before this.
		/// </summary>
		public AdCycler BuildAndShow()
		{
			adCycler.enable();
			return adCycler;
		}
		
	}
}
