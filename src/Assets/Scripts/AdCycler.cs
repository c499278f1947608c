using UnityEngine;
using System.Collections;

namespace Valtelor
{
    /// <summary>
    /// OnGUI ad slot: cycles the ads of one layout (see NGUIAdCycler, its NGUI sibling).
    /// Every adCycleRefresh seconds it asks the ad manager for the next ad, prepares it and, once its image is
    /// ready, makes it the current ad. With renderSelf it draws itself through its AdRenderScript,
    /// otherwise its owner calls Render(rect) (InterstitialAdDialog).
    /// With allowMissions, a turn the ad manager says not to fetch an ad for (ShouldFetchAd) shows the profile's next open
    /// mission instead, as a challenge banner drawn by its DoodleMissionRendererScript.
    /// </summary>
    public class AdCycler : MonoBehaviour
    {
        public AdLayoutType adType = AdLayoutType.click_banner;
        public AdServices adService = AdServices.ANY;
        public bool cycleAtStartup = false;
        public bool oneAdPerEnable = false;
        public bool renderSelf = true;
        public bool allowAds = true;
        public bool allowMissions = false;
        public float adCycleRefresh = 30f;
        public float scale = 1f;
        public ARAlignment alignment = ARAlignment.BOTTOM_CENTER;
        public Vector2 screenPosition = new Vector2(.5f, 1f);
        public GoogleMobileAds.Api.AdPosition adMobAdPosition = GoogleMobileAds.Api.AdPosition.Bottom;
        public float missionToAdRatio = 0;
        public AdRenderScript adRenderer;
        public DoodleMissionRendererScript missionRenderer;
        public MissionWrapper currentMission;

        public AdWrapper currentAd;
        public AdWrapper nextAd;

        private bool cyclingEnabled;
        private bool started;
        private int adsShown;
        private int missionsShown;

        public AdWrapper CurrentAd { get { return currentAd; } }

        /// <summary>Share of ads among the items shown so far (0..1): ShouldFetchAd fetches an ad while it is at most missionToAdRatio %.</summary>
        public float CurrentRatio
        {
            get { return (adsShown + missionsShown) == 0 ? 0f : (float)adsShown / (adsShown + missionsShown); }
        }

        public bool EnableCycling
        {
            get { return cyclingEnabled; }
            set
            {
                if (cyclingEnabled && !value)
                {
                    StopCoroutine("StartRequestingAds");
                    CancelInvoke("requestAndPlaceAds");
                }
                if (!cyclingEnabled && value)
                {
                    if (currentAd != null && !currentAd.adType.Equals(adType)) currentAd = null;
                    if (nextAd != null && !nextAd.adType.Equals(adType)) nextAd = null;
                    StartCoroutine("StartRequestingAds");
                }
                cyclingEnabled = value;
            }
        }

        void Start()
        {
            if (adRenderer == null) adRenderer = GetComponent<AdRenderScript>();
            if (missionRenderer == null) missionRenderer = GetComponent<DoodleMissionRendererScript>();
            started = true;
            if (cycleAtStartup) enable();
        }

        // A slot that cycles from startup cycles again whenever its screen comes back (OnDisable stops it).
        void OnEnable()
        {
            if (started && cycleAtStartup) EnableCycling = true;
        }

        public void enable()
        {
            enabled = true;
            EnableCycling = true;
        }

        public void disable()
        {
            EnableCycling = false;
            if (ValtelorAdManager.Instance != null) ValtelorAdManager.Instance.HideAd(this);
            currentAd = null;
            nextAd = null;
            currentMission = null;
        }

        private IEnumerator StartRequestingAds()
        {
            do
            {
                yield return new WaitForEndOfFrame();
            } while (!(allowAds && ValtelorAdManager.Instance != null && ValtelorAdManager.Instance.AdsAvailableFor(adType)));
            // on the next frame, not in game time: the interstitial opens at a match's end, which stops time
            requestAndPlaceAds();
        }

        private void requestAndPlaceAds()
        {
            if (nextAd == null && (!allowMissions || ValtelorAdManager.Instance.ShouldFetchAd(this)))
            {
                AdServices service = adService;
                if (service == AdServices.ANY || service == AdServices.NOTHING)
                    service = ValtelorAdManager.Instance.NextAdService(adType);
                nextAd = ValtelorAdManager.Instance.RequestAd(adType, service);
                if (nextAd != null)
                {
                    nextAd.AdMobAdPosition = adMobAdPosition;
                    nextAd.alignment = alignment;
                    if (nextAd.adImage == null) ValtelorAdManager.Instance.PrepareAd(nextAd);
                }
                if (oneAdPerEnable)
                {
                    EnableCycling = false;
                    return;
                }
            }
            else if (nextAd == null && MissionService.Instance.MissionsAvailable)
            {
                ShowMission();
            }
            Invoke("requestAndPlaceAds", adCycleRefresh);
        }

        void Update()
        {
            if (nextAd == null || !CheckAdReady(nextAd)) return;

            AdWrapper previous = currentAd;
            currentMission = null;
            currentAd = nextAd;
            nextAd = null;
            if (previous != null && previous != currentAd) ValtelorAdManager.Instance.HideAd(previous);
            adsShown++;

            currentAd.clearSystemActions();
            currentAd.onAdFailedToLoad += AdFailedToLoad;
            Debug.Log(string.Format("AdCycler: showing {0} ad {1} ({2})", currentAd.adService, currentAd.levelId, adType));
            if (currentAd.adService != AdServices.VALTELOR || !renderSelf)
            {
                ValtelorAdManager.Instance.ShowAd(currentAd);
            }
        }

        // A network's ad that fails to load gives way at once to the next service of this layout; a one-ad cycler
        // (the interstitial's) asks once more while the failed ad is still its own.
        private void AdFailedToLoad(AdWrapper ad)
        {
            Debug.Log(string.Format("AdCycler: {0} ad failed to load, trying the next service", ad.adService));
            bool current = currentAd == ad;
            if (current) currentAd = null;
            if (cyclingEnabled)
            {
                CancelInvoke("requestAndPlaceAds");
                Invoke("requestAndPlaceAds", 0.1f);
            }
            else if (oneAdPerEnable && current)
            {
                requestAndPlaceAds();
            }
        }

        // The profile's open missions (as MissionService.MissionsAvailable counts them) take turns in the slot.
        private void ShowMission()
        {
            System.Collections.Generic.List<DefaultMission> open = MenuManager.Instance.profiles.currentProfile.missions
                .FindAll(m => m.missionId != 0 && !m.completed && !m.ReadyForDeletion);
            if (currentAd != null) ValtelorAdManager.Instance.HideAd(currentAd);
            currentAd = null;
            currentMission = new MissionWrapper(open[missionsShown % open.Count]);
            missionsShown++;
            Debug.Log(string.Format("AdCycler: showing mission {0} ({1})", currentMission.Mission.missionId, adType));
        }

        private bool CheckAdReady(AdWrapper ad)
        {
            switch (ad.adService)
            {
                case AdServices.VALTELOR:
                    if (ad.adImage != null && ad.adImage.assetStatus == AssetStatus.COMPLETE) return true;
                    if (ad.loadImage == null)
                    {
                        ValtelorAdManager.Instance.PrepareAd(ad);
                        return false;
                    }
                    if (ad.loadImage.assetStatus == AssetStatus.IN_PROGRESS || !ValtelorAdService.Instance.IsDataReady(ad.levelId)) return false;
                    ad.GenerateAdData();
                    if (ad.loadImage.assetStatus == AssetStatus.COMPLETE)
                    {
                        ad.adImage = ad.loadImage;
                        ad.loadImage = null;
                        return true;
                    }
                    Debug.Log(string.Format("AdCycler: error fetching image for ad {0}. Moving on to next ad", ad.levelId));
                    ad.loadImage = null;
                    nextAd = null;
                    return false;
                case AdServices.ADMOB:
                    return !string.IsNullOrEmpty(ad.googleAdMobUnitId);
                case AdServices.INMOBI:
                    return ad.inMobiSlotId != -1;
                default:
                    nextAd = null;
                    return false;
            }
        }

        void OnGUI()
        {
            if (renderSelf && currentMission != null && missionRenderer != null)
            {
                MessageParams mission = new MessageParams("RenderMission");
                mission["ObjectToRender"] = currentMission;
                mission["LayoutType"] = adType;
                mission["ScreenPosition"] = screenPosition;
                mission["Alignment"] = alignment;
                mission["Scale"] = scale;
                missionRenderer.RenderWrapper(mission);
                return;
            }
            if (!renderSelf || currentAd == null || currentAd.adService != AdServices.VALTELOR || adRenderer == null) return;

            MessageParams message = new MessageParams("RenderAd");
            message["ObjectToRender"] = currentAd;
            message["LayoutType"] = adType;
            message["AdService"] = currentAd.adService;
            message["ScreenPosition"] = screenPosition;
            message["Alignment"] = alignment;
            message["Scale"] = scale;
            adRenderer.RenderWrapper(message);
        }

        /// <summary>Draws the current ad in the given rect; a press previews (clicks) it.</summary>
        public void Render(Rect rect)
        {
            if (currentAd == null) return;
            currentAd.adArea = rect;
            if (currentAd.adService != AdServices.VALTELOR) return;

            if (currentAd.adImage != null && currentAd.adImage.actualImage != null)
            {
                GUI.DrawTexture(rect, currentAd.adImage.actualImage, ScaleMode.ScaleToFit);
            }
            if (GUI.Button(rect, string.Empty, GUIStyle.none))
            {
                ValtelorAdManager.Instance.PreviewAd(currentAd);
            }
        }

        void OnDisable()
        {
            EnableCycling = false;
        }
    }
}
