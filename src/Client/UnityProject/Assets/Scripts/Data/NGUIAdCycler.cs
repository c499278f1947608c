/*
 * Cycles Valtelor ads onto an NGUI texture. Turning EnableCycling on starts a coroutine that
 * checks each frame until ads are allowed and available. It then schedules requestAndPlaceAds,
 * which requests and prepares a next ad and reschedules itself every cycleRefreshRate seconds,
 * unless oneAdPerEnable switches cycling off after one request. Update polls the pending ad each
 * frame, and once its image has loaded it becomes currentAd and its texture is placed. Turning
 * cycling off stops the coroutine and any pending invoke, then discards the shown image.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Valtelor;

public class NGUIAdCycler : MonoBehaviour
{
    /// <summary>
    /// The setter acts only on a change of state; setting the value it already has just stores it
    /// again.
    /// </summary>
    public bool EnableCycling
    {
        get { return cyclingEnabled; }
        set
        {
            if(cyclingEnabled && !value)
            {
                StopCoroutine("StartRequestingAds");
                CancelInvoke("requestAndPlaceAds");
                DiscardAdImage();
                
                // Held ads whose layout type differs from adType are dropped, so changing adType
                // and toggling cycling never shows an ad of the old layout.
                if(currentAd.IsNotNull() && !currentAd.adType.Equals(adType))
                {
                    currentAd = null;
                }

                if(nextAd.IsNotNull() && !nextAd.adType.Equals(adType))
                {
                    nextAd = null;
                }

            }
            
            if(!cyclingEnabled && value)
            {
                if(currentAd.IsNotNull() && !currentAd.adType.Equals(adType))
                {
                    currentAd = null;
                }
                
                if(nextAd.IsNotNull() && !nextAd.adType.Equals(adType))
                {
                    nextAd = null;
                }

                DiscardAdImage();
                StartCoroutine("StartRequestingAds");
            }
            // Stored last so both checks above compare against the previous state.
            cyclingEnabled = value;
        }
    }
    private bool cyclingEnabled;
    public bool cycleAtStartup = false;
    /// <summary>
    /// When true, one request is made and then cycling turns itself off; it must be enabled again
    /// to get another ad.
    /// </summary>
    public bool oneAdPerEnable = false;

    public AdLayoutType adType = AdLayoutType.click_full;
    /// <summary>
    /// Fixed to VALTELOR, and adLoaded places only VALTELOR ads.
    /// </summary>
    private AdServices adService = AdServices.VALTELOR;
    public bool allowAds = true;

    private AdWrapper currentAd;
    private AdWrapper nextAd;
    
    public UITexture NGUIAdPlacement;
    public int cycleRefreshRate = 30;

    private IEnumerator StartRequestingAds()
    {
        Debug.Log("AdCycler: StartRequestingAds: " + adType.ToString());
        bool somethingAvailable = allowAds && ValtelorAdManager.Instance.AdsAvailableFor(adType);
        while (!somethingAvailable)
        {
            yield return new WaitForEndOfFrame();
            somethingAvailable = allowAds && ValtelorAdManager.Instance.AdsAvailableFor(adType); 
        }

        // The first request comes 0.1 seconds after ads become available; later ones come at
        // cycleRefreshRate.
        Invoke("requestAndPlaceAds",0.1f);
    }

    void Start()
    {
        currentAd = null;
        nextAd = null;
        if(cycleAtStartup)
        {
            EnableCycling = true;
        }
    }

    void Update()
    {
        if(CheckNextAdReady())
        {
            // nextAd is cleared so the next requestAndPlaceAds run fetches a new ad instead of
            // only rescheduling.
            currentAd = nextAd;
            nextAd = null;
            currentAd.clearSystemActions();
            currentAd.adLoaded();
            adLoaded(currentAd);
        }
    }


    public void Render()
    {
        if(currentAd.IsNull())
        {
            Debug.Log("NGUIAdCycler failed to render, currentAd is NULL");
            return;
        }
        currentAd.clearSystemActions();
        // adLoaded is subscribed so the texture is placed when the manager reports the ad loaded.
        currentAd.onAdLoaded += adLoaded;
        ValtelorAdManager.Instance.ShowAd(currentAd);
    }
    
    private void requestAndPlaceAds()
    {

        // While an ad is still pending, no new one is requested; the method only reschedules and
        // leaves the pending ad for Update to promote.
        if (nextAd.IsNull())
        {
            nextAd = ValtelorAdManager.Instance.RequestAd(adType, adService);
            if (nextAd.IsNotNull())
            {
                ValtelorAdManager.Instance.PrepareAd(nextAd);
            }

            // Switching off here runs the setter's shutdown, which discards the current image;
            // nextAd survives when its type matches adType, so Update can still show it.
            if (oneAdPerEnable)
            {
                EnableCycling = false;
            }
            else
            {
                Invoke("requestAndPlaceAds", cycleRefreshRate);
            }
        }
        else
        {
            Invoke("requestAndPlaceAds", cycleRefreshRate);
        }
    }
    
    private void adLoaded(AdWrapper ad)
    {
        switch (ad.adService)
        {
            case AdServices.VALTELOR:
                placeAds();
                break;
        }
    }
    
    private void placeAds()
    {
        if (currentAd.IsNotNull() && currentAd.adImage.IsNotNull())
        {
            NGUIAdPlacement.mainTexture = currentAd.adImage.actualImage;
        }
    }


    private bool CheckNextAdReady()
    {
        bool result = false;
        if(nextAd.IsNotNull())
        {
            result = CheckAdReady(nextAd);
        }
        return result;
    }

    /// <summary>
    /// For VALTELOR the checks run in order: with no load image the ad is prepared again and waits;
    /// while loading, or while level data is not ready, it waits; then ad data is generated and the
    /// load image is either promoted or the ad is dropped.
    /// </summary>
    private bool CheckAdReady(AdWrapper ad)
    {
        switch (ad.adService)
        {
            case AdServices.VALTELOR:
                if (ad.loadImage.IsNull())
                {
                    ValtelorAdManager.Instance.PrepareAd(ad);
                    return false;
                }
            
                if (ad.loadImage.assetStatus == AssetStatus.IN_PROGRESS)
                {
                    return false;
                }
            
                if (!ValtelorAdService.Instance.IsDataReady(ad.levelId))
                {
                    return false;
                }
            
                ad.GenerateAdData();
            
            
                if (ad.loadImage.assetStatus == AssetStatus.COMPLETE)
                {
                    //Since it did load we need to copy load image to final image
                    ad.adImage = ad.loadImage;

                    //and init the load image again
                    ad.loadImage = null;
                    
                    return true;
                }
                else
                {
                    //This ad failed to load, skip it and move on
                    Debug.Log(string.Format("Error fetching image for ad {0}. Moving on to next ad", ad.levelId));
                    // nextAd is nulled so the following requestAndPlaceAds run requests a fresh
                    // ad.
                    DiscardAdImage();
                    ad.loadImage = null;
                    nextAd = null;
                    Debug.Log("Valtelor ad ready: FALSE");
                    return false;
                }
        // For AdMob and InMobi, readiness only means an id is set (a slot id of -1 means none);
        // iAd is never reported ready.
        case AdServices.ADMOB:
                Debug.Log("Check AdMob ad is ready: " + ((!string.IsNullOrEmpty(ad.googleAdMobUnitId))).ToString());
                return (!string.IsNullOrEmpty(ad.googleAdMobUnitId));
        case AdServices.INMOBI:
                Debug.Log("Check InMobi ad is ready: " + ((ad.inMobiSlotId != -1)).ToString());
                return (ad.inMobiSlotId != -1);
            case AdServices.IAD:
                
                Debug.Log("Check iAd ad is ready");

                return false;
            default:
            ad = null;
                return false;
        }
    }

    /// <summary>
    /// Hides the current ad and clears its image data, then blanks the texture; currentAd itself is
    /// kept, and nothing happens when it is null.
    /// </summary>
    private void DiscardAdImage()
    {
        if(currentAd.IsNotNull())
        {
			ValtelorAdManager.Instance.HideAd(currentAd);
			
			if(currentAd.adImage.IsNotNull())
            {
                currentAd.adImage.ClearData(true);
            }

            currentAd.adImage = null;
            NGUIAdPlacement.mainTexture = null;
        }
    }
}
