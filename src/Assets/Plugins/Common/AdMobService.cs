/*
 * Keeps one Google Mobile Ads component alive across scenes and uses it to drive banners and
 * interstitials. Start hooks the purchase event and reads the ads-disabled flag from PlayerPrefs,
 * and Update re-reads that flag each frame while running. Changing AdsDisabled starts or stops the
 * service, and starting rebuilds supportedAdMap from the inspector unit ids. Callers get an
 * AdWrapper through RequestAd and pass it to Show, which makes it currentAd and calls RenderAd.
 * The SDK event handlers then forward load, open, close and failure events to currentAd, and call
 * Hide when an interstitial closes or any load fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valtelor;

using UnityEngine;

using GoogleMobileAds.Api;

public class AdMobService : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake, so Instance stays null until some AdMobService has awoken and then
    /// returns that surviving component.
    /// </summary>
    private static AdMobService instance = null;
    
    /// <summary>
    /// Gates Update. StartService sets it true and StopService sets it false, and StartService
    /// first stops a service that is already running.
    /// </summary>
    public bool isEnabled;
    /// <summary>
    /// A non-empty value makes CreateAdMap add a click_banner container holding one AdWrapper for
    /// this id; an empty one leaves banners out of supportedAdMap, so RequestAd and AdsAvailableFor
    /// treat them as unsupported.
    /// </summary>
    public string androidBannerAdUnitId;
    /// <summary>
    /// Plays the same role for click_full: CreateAdMap adds an interstitial container only when
    /// this id is non-empty.
    /// </summary>
    public string androidInterstitialAdUnitId;
    public string iosBannerAdUnitId;
    public string iosInterstitialAdUnitId;
    
    /// <summary>
    /// createAdRequest sends these when there is no profile or the profile has no interests, and
    /// also appends them after the interests when forceDefaultKeywords is set.
    /// </summary>
    public List<string> defaultKeywords = new List<string>{"game"};
    public bool forceDefaultKeywords = false;
    /// <summary>
    /// When true, createAdRequest registers the simulator and the device id from MenuManager as
    /// test devices on every request.
    /// </summary>
    public bool poseAsTestDevice = false;
    
    // userSpecified values
    private bool adsDisabled = false;
    
    /// <summary>
    /// At most one banner view is kept: RenderAd destroys the previous view before it builds a new
    /// one.
    /// </summary>
    private BannerView bannerView;
    /// <summary>
    /// A new object is built for each interstitial request; the loaded handler shows it at once and
    /// Hide destroys it and sets this to null.
    /// </summary>
    private InterstitialAd interstitial;
    
    /// <summary>
    /// Holds the wrapper last passed to Show, and every SDK handler reports to it. Hide clears it
    /// only for interstitials, so a hidden banner stays current and Show can display it again.
    /// </summary>
    private AdWrapper currentAd = null;
    
    // Key = AdLayoutType, Value = AdContainer with AdWrappers for each unit it displays... currently only one
    private Dictionary<AdLayoutType, AdContainer> supportedAdMap = new Dictionary<AdLayoutType, AdContainer>();
    
    /// <summary>
    /// The setter stops or restarts the service even when the value does not change;
    /// CheckAdsDisabled assigns only when the stored flag differs.
    /// </summary>
    public bool AdsDisabled {
        get { return adsDisabled; }
        set {
            adsDisabled = value;
            if (value)
            {
                StopService();
            }
            else
            {
                StartService();
            }
        }
    }
    
    public static AdMobService Instance {
        get { return instance; }
    }
    
    /// <summary>
    /// Later duplicates destroy their whole GameObject and return early, so only the first instance
    /// is marked DontDestroyOnLoad.
    /// </summary>
    void Awake() {
        if (instance != null && instance != this) {
            Destroy(this.gameObject);
            return;
        } else {
            instance = this;
        }
        
        DontDestroyOnLoad(this.gameObject);
        
    }
    
	// Use this for initialization
	void Start () {
        // Needs IAPSingleton set up before this Start runs. A purchase whose code contains
        // disable_ads writes the flag that CheckAdsDisabled later reads.
        IAPSingleton.Instance.GetComponent<InAppPurchaseScript>().onPurchaseComplete += HandleDisableAdPurchase;
		
        // adsDisabled starts false, so a stored flag of 0 changes nothing here and the service
        // stays off until StartService is called; a flag of 1 sets AdsDisabled and stops the
        // service.
        CheckAdsDisabled();
	}
    
	// Update is called once per frame
	void Update () {
        
        // While the service is stopped, the PlayerPrefs flag is not rechecked each frame.
        if (!isEnabled) {
            return;
        }
        
        // Polled each frame, so a disable-ads purchase recorded by HandleDisableAdPurchase stops
        // the service on the next Update.
        CheckAdsDisabled();
        
        // Tick the ad container and get ad content into them
        foreach (KeyValuePair<AdLayoutType, AdContainer> kv in supportedAdMap)
        {
            AdContainer container = kv.Value;
            
            if (container == null) { continue; }
            // FetchAds only moves START to COMPLETE, so a container is marked fetched once each
            // time its status is back at START.
            if (container.FetchStatus == AssetStatus.START) { FetchAds(container); }
            
        }
	}
    
    /// <summary>
    /// Banners are hidden but kept loaded. Interstitials are destroyed and currentAd cleared. An
    /// interstitial that has not loaded is destroyed only once its wrapper has stopped loading, and
    /// on that path the method returns before system actions or currentAd are cleared.
    /// </summary>
    public void Hide() {
        
        if (currentAd == null) {
            return;
        }
        
        switch (currentAd.adType) {
            case AdLayoutType.click_banner:
                if (bannerView != null) {
                    bannerView.Hide();
                    currentAd.isShowing = false;
                    currentAd.didFail = false;
                }
                break;
            
            case AdLayoutType.click_full:
                if (interstitial != null) {
                    if (interstitial.IsLoaded()) {
                        interstitial.Destroy();
                        interstitial = null;
                        currentAd.isShowing = false;
                        currentAd.didFail = false;
                    } else {
                        if (!currentAd.isLoading) {
                            interstitial.Destroy();
                            interstitial = null;
                        }
                        return;
                    }
                }
                break;
            
            // Other layout types have no SDK object here, so nothing is cleared for them.
            default:
                return;
        }
        
        currentAd.clearSystemActions();
        
        // A banner wrapper stays current, so a later Show of the same wrapper can reuse the loaded
        // view.
        if (currentAd.adType.Equals(AdLayoutType.click_full)) { currentAd = null; }
    }
    
    /// <summary>
    /// False for any layout without a container, which is every layout while supportedAdMap is
    /// still empty before StartService.
    /// </summary>
    public bool AdsAvailableFor(AdLayoutType type) {
        bool ret = false;
        
        if (supportedAdMap.ContainsKey(type)) {
            if (supportedAdMap[type] != null) {
                ret = supportedAdMap[type].AdAvailable;
            }
        }
        
        return ret;
    }
    
    /// <summary>
    /// Marks the wrapper as loading before the asynchronous request starts. The SDK handlers report
    /// the result through currentAd, which is why Show sets currentAd before calling this.
    /// </summary>
    private void RenderAd(AdWrapper ad) {
        ad.isLoading = true;
        ad.isLoaded = false;
        
        switch (ad.adType) {
            case AdLayoutType.click_banner:
                string bannerUnitId = ad.googleAdMobUnitId;
                
                Debug.Log(string.Format("AdMobService: Requesting banner with UnitId of {0}", bannerUnitId));
                if (bannerView != null) {
                    // The old native view is destroyed before the field is overwritten, because
                    // after that nothing would still refer to it.
                    bannerView.Destroy();
                }
                bannerView = new BannerView(bannerUnitId, AdSize.Banner, ad.AdMobAdPosition);
                
                // Register for ad events.
                bannerView.AdLoaded += HandleAdLoaded;
                bannerView.AdFailedToLoad += HandleAdFailedToLoad;
                bannerView.AdOpened += HandleAdOpened;
                bannerView.AdClosing += HandleAdClosing;
                bannerView.AdClosed += HandleAdClosed;
                bannerView.AdLeftApplication += HandleAdLeftApplication;
            
                bannerView.LoadAd(createAdRequest());
                break;
            
            case AdLayoutType.click_full:
                string interUnitId = ad.googleAdMobUnitId;
                
                Debug.Log(string.Format("AdMobService: Requesting interstitial with UnitId of {0}", interUnitId));
                // A new interstitial is created on every request, so handlers are attached afresh
                // each time and never stack on an old object.
                interstitial = new InterstitialAd(interUnitId);
                
                // Register for ads events.
                interstitial.AdLoaded += HandleInterstitialLoaded;
                interstitial.AdFailedToLoad += HandleInterstitialFailedToLoad;
                interstitial.AdOpened += HandleInterstitialOpened;
                interstitial.AdClosing += HandleInterstitialClosing;
                interstitial.AdClosed += HandleInterstitialClosed;
                interstitial.AdLeftApplication += HandleInterstitialLeftApplication;
            
                interstitial.LoadAd(createAdRequest());
                break;
            
            default:
                return;
        }
    }
    
    /// <summary>
    /// For the same wrapper as currentAd: a failed ad is dropped so the next call starts fresh, a
    /// showing or loading ad is left alone, a loaded banner is shown, an unloaded banner is
    /// rendered again, and other types are ignored. A different wrapper first hides the current ad.
    /// A null argument stops after that hide; any other wrapper becomes currentAd and is rendered.
    /// </summary>
    public void Show(AdWrapper ad) {
        
        if (currentAd != null) {
            if (currentAd.Equals(ad)) {
                if (currentAd.didFail) {
                    // We don't have this ad loaded. So lets set it as null so we can get a fresh try
                    currentAd = null;
                    return;
                } else {
                    if (currentAd.isShowing || currentAd.isLoading) {
                        return;
                    } else {
                        // this is somewhat unique for a banner. Banners are requested by AdMob's servers and loaded into the view but are not shown. This puts a delay between render and actually showing the views.
                        if (currentAd.adType.Equals(AdLayoutType.click_banner)) {
                    
                            if (ad.isLoaded && bannerView != null) {
                                bannerView.Show();
                                currentAd.isShowing = true;
                                return;
                            } else {
                                // render an ad and wait for the above request to pay off.
                                RenderAd(ad);
                                return;
                            }
                        } else {
                            return;
                        }
                    }
                }
            } else {
                Hide();
            }
        }
        
        if (ad == null) {
            return;
        }
        currentAd = ad;
        
        RenderAd(ad);
    }
    
    /// <summary>
    /// Returns null both for layouts with no container and whenever the container itself hands out
    /// nothing.
    /// </summary>
    public AdWrapper RequestAd(AdLayoutType type) {
        AdWrapper ret = null;
        
        if (supportedAdMap.ContainsKey(type)) {
            ret = supportedAdMap[type].RequestAd();
        } else {
            Debug.Log(string.Format("AdMobService: The ad type {0} is not supported in this build. Please add it to Supported Ads in the inspector", type));
        }
        
        return ret;
    }
    
    /// <summary>
    /// Asynchronous form: the callback runs on a later frame once the container yields a wrapper,
    /// and never runs for an unsupported type.
    /// </summary>
    public void RequestAd(AdLayoutType type, Action<AdWrapper, AdServices> callback){
        if (supportedAdMap.ContainsKey(type)) {
            StartCoroutine(RequestAdCoroutine(type, callback));
        } else {
            Debug.Log(string.Format("AdMobService: The ad type {0} is not supported in this build. Please add it to Supported Ads in the inspector", type));
        }
    }
    
    /// <summary>
    /// Restarting a running service stops it first, so the old containers are reset before
    /// CreateAdMap replaces them.
    /// </summary>
    public void StartService() {
        
        if (isEnabled) {
            StopService();
        }
        
        // if ads are disabled you can't start the service
        if (AdsDisabled) { return; /* *wah wah wahh* */ }

        isEnabled = true;
        
        Debug.Log("AdMobService enabled!");
        
        CreateAdMap();
    }
    
    /// <summary>
    /// Containers are reset but stay in supportedAdMap, so AdsAvailableFor and RequestAd still
    /// consult them after the service stops.
    /// </summary>
    public void StopService() {
        isEnabled = false;
        
        Debug.Log("AdMobService disabled!");
        
        List<AdContainer> tmpAdContainers = new List<AdContainer>(supportedAdMap.Values);
        
        foreach (AdContainer container in tmpAdContainers)
        {
            container.Reset();
        }
    }
    
    public void HideAllAds() {
        Hide();
    }
    
    /* ----------- NETWORK CALLS ------------------- */
    
    public void FetchAds(AdContainer container) {
        // No network request happens here; a container still at START is marked COMPLETE at once.
        if (container.FetchStatus != AssetStatus.START) { return; }
        container.FetchStatus = AssetStatus.COMPLETE;
    }
    
    /* ---------- OVERLOADED PREVIEW --------------- */
    public static void PreviewAd(AdWrapper ad) {
        PreviewAd(ad, 0);
    }
    
    public static void FlushImageCache(Valtelor.AdLayoutType layout) {
    }
    
    /* -------- PRIVATE INTERNAL ---------------- */
    
    public static void PreviewAd(AdWrapper ad, int timeTaken) {
        // timeTaken is ignored. This goes through the singleton, so it needs an AdMobService that
        // has already run Awake.
        Instance.Show(ad);
    }
    
    private void CheckAdsDisabled()
    {
        // The flag is stored as an int. Only exactly 1 counts as disabled, and a missing key reads
        // as 0.
        bool currentlyDisabled = PlayerPrefs.GetInt("AdsDisabled", 0) == 1;
      
        if (currentlyDisabled != this.AdsDisabled)
        {
            AdsDisabled = currentlyDisabled;
        }
    }
    
    /// <summary>
    /// With no profile or no profile info, the request carries unknown gender, a fixed birthday and
    /// the default keywords. Otherwise it maps the profile's gender string, sets the birthday when
    /// a personal profile exists, and sends the interests as keywords, falling back to
    /// defaultKeywords when there are none.
    /// </summary>
    private AdRequest createAdRequest() {
        
        AdRequest.Builder builder = new AdRequest.Builder();
            if (poseAsTestDevice) {
                builder.AddTestDevice("SIMULATOR").AddTestDevice(MenuManager.Instance.UniqueDeviceID);
            }
        
        if (MenuManager.Instance.profiles.currentProfile == null || MenuManager.Instance.profiles.currentProfile.profileInfo == null) {
            builder.
                SetGender(Gender.Unknown).
                TagForChildDirectedTreatment(false).
                SetBirthday(new DateTime(1995, 1, 1)).
                AddExtra("color_bg", "9B30FF");
            
            foreach (string item in defaultKeywords) {
                builder.AddKeyword(item);
            }
            
            return builder.Build();
        }
        
        if (MenuManager.Instance.profiles.currentProfile.profileInfo.gender != null) {
            // The match is exact and case-sensitive, so a lowercase value such as male maps to
            // Unknown.
            if (MenuManager.Instance.profiles.currentProfile.profileInfo.gender.Equals("MALE")) {
                builder.
                    SetGender(Gender.Male);
            } else if (MenuManager.Instance.profiles.currentProfile.profileInfo.gender.Equals("FEMALE")) {
                builder.
                    SetGender(Gender.Female);
            } else {
                builder.
                    SetGender(Gender.Unknown);
            }
        } else {
            builder.SetGender(Gender.Unknown);
        }
        
        if (MenuManager.Instance.profiles.currentProfile.profileInfo.personalProfile != null) {
                 // The stored birthday is read as a tick count in UTC, and a value outside the
                 // DateTime range makes the constructor throw.
                 builder.SetBirthday(new DateTime(MenuManager.Instance.profiles.currentProfile.profileInfo.personalProfile.birthday, DateTimeKind.Utc));
        }
        
        List<Valtelor.Services.Responses.Common.InterestResponse> interests = MenuManager.Instance.profiles.currentProfile.profileInfo.interests;
            
        if (interests == null || interests.Count == 0) {
            
            foreach (string item in defaultKeywords) {
                builder.AddKeyword(item);
            }
            
        } else {
            foreach (Valtelor.Services.Responses.Common.InterestResponse ir in interests) {
                builder.AddKeyword(ir.getInterest());
            }
            
            // With interests [music] and defaults [game], the keywords are music then game only
            // when this flag is true; otherwise only music is sent.
            if (forceDefaultKeywords) {
                foreach (string item in defaultKeywords) {
                    builder.AddKeyword(item);
                }
            }
        }
        
        // Both branches end with the same extra and child-directed tag; the profile branch adds
        // them after the keywords.
        builder.AddExtra("color_bg", "9B30FF").TagForChildDirectedTreatment(false);
        
        return builder.Build();
    }
    
    // Map form AdType->AdServices->item
    private void CreateAdMap() {
        // clear existing adMap...
        supportedAdMap.Clear();
        
        // The map is cleared first, so StartService can rebuild it without Add throwing on a
        // duplicate key. Each layout gets its own container with exactly one wrapper.
        if (!string.IsNullOrEmpty(this.androidBannerAdUnitId)) {
            List<AdWrapper> bannerList = new List<AdWrapper>();
            AdWrapper bannerAd = new AdWrapper(this.androidBannerAdUnitId, AdLayoutType.click_banner);
            bannerList.Add(bannerAd);
            
            AdContainer containerB = new AdContainer();
            containerB.AddAdvertisements(bannerList);
            supportedAdMap.Add(AdLayoutType.click_banner, containerB);
        }
        
        if (!string.IsNullOrEmpty(this.androidInterstitialAdUnitId)) {
            List<AdWrapper> fullList = new List<AdWrapper>();
            AdWrapper fullAd = new AdWrapper(this.androidInterstitialAdUnitId, AdLayoutType.click_full);
            fullList.Add(fullAd);
            
            AdContainer containerF = new AdContainer();
            containerF.AddAdvertisements(fullList);
            supportedAdMap.Add(AdLayoutType.click_full, containerF);
        }
    }
    
    /// <summary>
    /// Calls RequestAd once per frame, waiting for the end of the frame after each try. It keeps
    /// polling while the result is null, and like any coroutine it stops if this GameObject is
    /// destroyed.
    /// </summary>
    private System.Collections.IEnumerator RequestAdCoroutine(AdLayoutType type, Action<AdWrapper, AdServices> callback)
    {
        AdWrapper ret = null;
        do {
            ret = RequestAd(type);
            yield return new WaitForEndOfFrame();
        } while (ret == null);

        callback(ret, AdServices.ADMOB);
    }

    /// <summary>
    /// Only writes the flag; the service stops when Update next polls it. The check is a substring
    /// test, so any purchase code containing disable_ads counts.
    /// </summary>
    private void HandleDisableAdPurchase(PurchaseItemData item){
        // if this purchase has occurred, then disable ads.
        if (!string.IsNullOrEmpty(item.PurchaseCode)) {
            if (item.PurchaseCode.Contains("disable_ads")) {
                PlayerPrefs.SetInt("AdsDisabled", 1);
            }
        }
    }
    
    #region Banner callback handlers
    
    public void HandleAdLoaded(object sender, EventArgs args)
    {
        Debug.Log("AdMobService: HandleAdLoaded event received.");
        // Banner events go to whichever wrapper is current when they arrive, not necessarily the
        // one that made the request.
        if (currentAd != null) { currentAd.adLoaded(); }
    }
    
    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log(
                            "AdMobService: HandleFailedToReceiveAd event received with message: " + args.Message);
        if (currentAd != null) { currentAd.adFailedToLoad(); }
        // The wrapper is told of the failure before Hide clears its system actions.
        Hide();
    }
    
    public void HandleAdOpened(object sender, EventArgs args)
    {   
        Debug.Log("AdMobService: HandleAdOpened event received");
        if (currentAd != null) { currentAd.adShown(); }
    }
    
    void HandleAdClosing(object sender, EventArgs args)
    {
        Debug.Log("AdMobService: HandleAdClosing event received");
    }
    
    public void HandleAdClosed(object sender, EventArgs args)
    {
        Debug.Log("AdMobService: HandleAdClosed event received");
        if (currentAd != null) { currentAd.adClosed(); }
    }
    
    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        Debug.Log("AdMobService: HandleAdLeftApplication event received");
        if (currentAd != null) { currentAd.adLeftApplication(); }
    }
    
    #endregion
    #region Interstitial callback handlers
    
    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        Debug.Log("AdMobService: HandleInterstitialLoaded event received.");
        if (currentAd != null) { currentAd.adLoaded(); }
        
        // The interstitial is shown as soon as it loads, so adShown is reported straight after
        // Show without waiting for the opened event.
        interstitial.Show();
        
        // this has absolutely no confirmation this ever actually happens, sadly, but its the best estimation you can get
        if (currentAd != null) { currentAd.adShown(); }
    }
    
    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log(
                            "AdMobService: HandleInterstitialFailedToLoad event received with message: " + args.Message);
        if (currentAd != null) { currentAd.adFailedToLoad(); }
        Hide();
    }
    
    public void HandleInterstitialOpened(object sender, EventArgs args)
    {   
        Debug.Log("AdMobService: HandleInterstitialOpened event received");
    }
    
    void HandleInterstitialClosing(object sender, EventArgs args)
    {
        Debug.Log("AdMobService: HandleInterstitialClosing event received");
    }
    
    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        Debug.Log("AdMobService: HandleInterstitialClosed event received");
        if (currentAd != null) { currentAd.adClosed(); }
        // Closing ends the interstitial: Hide destroys it if it is loaded, then clears the
        // wrapper's actions and currentAd.
        Hide();
    }
    
    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        Debug.Log("AdMobService: HandleInterstitialLeftApplication event received");
        if (currentAd != null) { currentAd.adLeftApplication(); }
    }
    
    #endregion
}
