/*
 * Holds one ad's state for either the Valtelor service or AdMob: the mission, game, pack and level
 * it scores against, its layout type, its images and its display flags. The constructors hand off
 * to SetAdMobData or SetValtelorData. SetValtelorData parses the level's suffix into adType and
 * builds AdMissionData from the level's inline data or from locally stored level data. The
 * lifecycle callbacks update the isLoading, isLoaded, isShowing and didFail flags before raising
 * the matching event. ScoreAd sends the ad's points to the server and needs adData to be set
 * first.
 */
using System;
using Valtelor;
using Valtelor.Datamodel;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;
using Valtelor.Services.Responses.Mission;

using UnityEngine;

namespace Valtelor
{
    [Serializable]
    public class AdWrapper : BaseWrapper
    {
        public AdLayoutType adType;
        public int missionId;
        public int gameId;
        public int packId;
        public int levelId;
        public AdMissionData adData;
        public AssetStatus fetchStatus;

        public string googleAdMobUnitId;
        /// <summary>
        /// Because of this default, the layout-only constructor leaves the ad marked as a Valtelor
        /// ad.
        /// </summary>
        public AdServices adService = AdServices.VALTELOR;

        public AssetData image = new AssetData();
        public AssetData icon = new AssetData();

        public Rect adArea;

        public bool isLoading;
        public bool isLoaded;
        public bool isShowing;
        public bool didFail;

        public ImageAsset loadImage;
        public ImageAsset adImage;

        public ARAlignment alignment;

        public GoogleMobileAds.Api.AdPosition AdMobAdPosition;
        public long inMobiSlotId = -1;

        /// <summary>
        /// Sets only the layout. The ids, adData and adService keep their defaults.
        /// </summary>
        public AdWrapper(AdLayoutType adLayoutType)
        {
            adType = adLayoutType;
        }

        public AdWrapper(string _googleAdMobUnitId, AdLayoutType _adType)
        {
            adType = _adType;
            // adType must be set first, because SetAdMobData's warnings read it.
            SetAdMobData(_googleAdMobUnitId);
        }

        public AdWrapper(DefaultGameLevel level, int missionId, int gameId, int packId)
        {
            SetValtelorData(level, missionId, gameId, packId);
        }

        public void SetAdMobData(string _googleAdMobUnitId)
        {
            // Both checks only log. The unit id and the ADMOB service are assigned even when the
            // id is empty or the layout is neither click_full nor click_banner.
            if (string.IsNullOrEmpty(_googleAdMobUnitId))
            {
                Debug.Log(string.Format("AdWrapper(string, AdLayoutType) constructor MUST have a non-null, non-empty string to support ad type {0}!", adType.ToString()));
            }
            else if (!adType.Equals(AdLayoutType.click_full) && !adType.Equals(AdLayoutType.click_banner))
            {
                Debug.LogWarning(string.Format("AdWrapper(string, AdLayoutType) constructor _adType is possibly not supported: {0}", adType.ToString()));
            }

            googleAdMobUnitId = _googleAdMobUnitId;
            adService = AdServices.ADMOB;
        }

        public void SetValtelorData(DefaultGameLevel level, int missionId, int gameId, int packId)
        {
            adService = AdServices.VALTELOR;
            this.missionId = missionId;
            this.gameId = gameId;
            this.packId = packId;
            this.levelId = level.gameLevelId;

            // The parse ignores case, so the suffix "CLICK_BANNER" yields click_banner. A suffix
            // naming no AdLayoutType member throws, and AddAdvertisements in the ad service
            // catches that.
            this.adType = (AdLayoutType)Enum.Parse(typeof(AdLayoutType), level.gameDataSuffix, true);

            // Inline level data is preferred and stored data is the fallback, so levelId must
            // already be assigned at this point.
            string tempData = level.levelData;
            if (string.IsNullOrEmpty(tempData))
            {
                tempData = ValtelorIO.LoadGameLevelData(levelId);
            }

            image = level.image;
            icon = level.icon;

            if (!string.IsNullOrEmpty(tempData))
            {
                adData = MissionService.GenerateObjectFromJson<AdMissionData>(tempData);
            }
            // If stored data exists, GenerateAdData re-reads it and replaces the adData parsed
            // above. With nothing stored, the inline result stays.
            GenerateAdData();
        }

        /// <summary>
        /// Leaves adData unchanged when no stored data exists for levelId.
        /// </summary>
        public void GenerateAdData()
        {
            string adLevelData = ValtelorIO.LoadGameLevelData(levelId);
            if (!string.IsNullOrEmpty(adLevelData))
            {
                adData = MissionService.GenerateObjectFromJson<AdMissionData>(adLevelData);
            }
        }

        public void ScoreAd()
        {
            // Points comes from adData.points cast to int, so adData must be non-null. TimeTaken
            // is always reported as 0.
            ScoreSaveRequest toSave = new ScoreSaveRequest();
            toSave.MissionId = missionId;
            toSave.GameId = gameId;
            toSave.PackId = packId;
            toSave.GameLevelId = levelId;
            toSave.Points = (int)adData.points;
            toSave.TimeTaken = 0;
            // Errors are only logged and nothing is retried.
            toSave.OnRequestError += delegate(APIRequest obj)
            {
                Debug.Log(string.Format("Error scoring ad:{0}-{1}-{2}-{3}", missionId, gameId, packId, levelId));
            };
            toSave.OnRequestCompletion += ScoreComplete;
            APIHandler.Instance.MakeAPIRequest(toSave);
        }

        // Called When the associated Save Game Request Succeeds
        private void ScoreComplete(APIRequest request)
        {
            WrappedValtelorResponse<ScoreResponse> wrapper = request.GetResponse<WrappedValtelorResponse<ScoreResponse>>();
            // Check for null or invalid token
            if (wrapper != null)
            {
                AppDataHelper toProcess = new AppDataHelper();
                // Messages in the score response are applied to the current profile, and then the
                // helper is cleared.
                toProcess.ParseMessages(wrapper.messages, MenuManager.Instance.profiles.currentProfile);
                toProcess.Clear();
            }
        }

        public void clearSystemActions()
        {
            // Code inside the class can null field-like events. This drops every subscriber, so a
            // reused wrapper does not notify earlier listeners.
            onAdShown = null;
            onAdLoaded = null;
            onAdLeftApplication = null;
            onAdFailedToLoad = null;
            onAdDismissed = null;
            onAdClosing = null;
            onAdClosed = null;
            onAdClicked = null;
            onAdCached = null;
        }

        #region Ad Image Management
        public void DiscardAdImage()
        {
            // The ad is hidden through the manager before its texture is destroyed.
            Hide();
            if (adImage != null)
                adImage.ClearData(true);
            adImage = null;
            // Tells other listeners to discard their ad images too; DontRequireReceiver is passed
            // so a missing receiver is tolerated.
            MessengerService.Instance.BroadcastMessage("DiscardAdImages", SendMessageOptions.DontRequireReceiver);
        }
        #endregion
        /// <summary>
        /// Hide this ad. Equivalent to calling HideAd on the ValtelorAdManager for this ad.
        /// </summary>
        public void Hide()
        {
            ValtelorAdManager.Instance.HideAd(this);
        }

        /// <summary>
        /// Show this ad. Equivalent to calling ShowAd on the ValtelorAdManager for this ad.
        /// </summary>
        public void Show()
        {
            ValtelorAdManager.Instance.ShowAd(this);
        }

        // delegate methods
        public event Action<AdWrapper> onAdLoaded;
        public event Action<AdWrapper> onAdFailedToLoad;
        public event Action<AdWrapper> onAdDismissed;
        public event Action<AdWrapper> onAdClosing;
        public event Action<AdWrapper> onAdClosed;
        public event Action<AdWrapper> onAdClicked;
        public event Action<AdWrapper> onAdLeftApplication;
        public event Action<AdWrapper> onAdShown;
        public event Action<AdWrapper> onAdCached;

        /// <summary>
        /// Moves to a clean loaded state by clearing isLoading, isShowing and didFail before
        /// raising onAdLoaded.
        /// </summary>
        public void adLoaded()
        {
            isLoading = false;
            isLoaded = true;
            isShowing = false;
            didFail = false;
            if (onAdLoaded != null)
                onAdLoaded(this);
        }

        /// <summary>
        /// Clears isLoaded, so an earlier successful load no longer counts once this runs.
        /// </summary>
        public void adFailedToLoad()
        {
            isLoading = false;
            isLoaded = false;
            isShowing = false;
            didFail = true;
            if (onAdFailedToLoad != null)
                onAdFailedToLoad(this);
        }

        /// <summary>
        /// Clears only isShowing; isLoaded stays set.
        /// </summary>
        public void adDismissed()
        {
            isShowing = false;
            if (onAdDismissed != null)
                onAdDismissed(this);
        }

        /// <summary>
        /// Raises the event only and changes no flags.
        /// </summary>
        public void adClosing()
        {
            if (onAdClosing != null)
                onAdClosing(this);
        }

        public void adClosed()
        {
            isShowing = false;
            if (onAdClosed != null)
                onAdClosed(this);
        }

        /// <summary>
        /// A click counts as showing and clears any earlier failure.
        /// </summary>
        public void adClicked()
        {
            isShowing = true;
            didFail = false;
            if (onAdClicked != null)
                onAdClicked(this);
        }

        public void adLeftApplication()
        {
            if (onAdLeftApplication != null)
                onAdLeftApplication(this);
        }

        public void adShown()
        {
            isShowing = true;
            didFail = false;
            if (onAdShown != null)
                onAdShown(this);
        }

        /// <summary>
        /// Leaves the same flags as adLoaded but raises onAdCached instead.
        /// </summary>
        public void adCached()
        {
            isShowing = false;
            didFail = false;
            isLoading = false;
            isLoaded = true;
            if (onAdCached != null)
                onAdCached(this);
        }
    }
}
