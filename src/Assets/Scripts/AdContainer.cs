using System;
using System.Collections.Generic;
using UnityEngine;
using Valtelor;
namespace Valtelor {
    [Serializable]
    public class AdContainer
    {
        public AdLayoutType type;
        public int adRequestStart;
        public bool firstFetchPerformed;

        private int currentIndex = -1;
        private List<AdWrapper> ads = new List<AdWrapper>();
        private object adLock = new object();

        // fraction of cached ads viewed before another batch is fetched
        public float viewedFetchPercentage = 0.6f;

        public int adCacheSize = 10;
        public int adsPerRequest = 10;

        public AssetStatus FetchStatus { get; set; }

        public bool AdAvailable
        {
            get { return ads.Count > 0; }
        }

        public string LayoutTypeString
        {
            get { return type.ToString(); }
        }

        public void Initialize()
        {
            this.adLock = new object();
        }

        public void RestrictViewedPercentage()
        {
            // Values above 1 could never be reached, since the viewed fraction tops out at 1. At
            // 0, every RequiresFetch with ads cached returns true.
            viewedFetchPercentage = Mathf.Clamp(viewedFetchPercentage, 0.0f, 1.0f);
        }

        public void Reset()
        {
            FetchStatus = AssetStatus.UNFETCHED;
            currentIndex = -1;
            firstFetchPerformed = false;
            adRequestStart = 0;
            ads.Clear();

            // clean-up any media assets that we're keeping references to outside of adsHandler.
            MessengerService.Instance.PostMessage("ReleaseAds", MessageMode.Immediate);
        }

        /// <summary>
        /// always keep currentIndex in range(0, #ads) except when there are no ads,
        ///  then set to (-1)
        /// </summary>
        private void IncrementIndex()
        {
            if (ads.Count == 0)
            {
                currentIndex = -1;
            }
            else
            {
                // Wraps around; with 10 ads, index 9 becomes 0.
                currentIndex = (++currentIndex) % ads.Count;
            }
        }

        public void AddAdvertisements(List<AdWrapper> adsList)
        {
            if (adsList == null || adsList.Count == 0)
            {
                return;
            }

            lock (adLock)
            {
                List<AdWrapper> newAdList = new List<AdWrapper>(ads);
                newAdList.AddRange(adsList);
                int listCount = newAdList.Count;
                if (listCount > adCacheSize)
                {
                    int startIndex = listCount - adCacheSize;
                    // Keeps the newest adCacheSize ads and shifts the index by the number dropped.
                    // For example, with a cache of 10, 8 held plus 5 new gives 13, so 3 are
                    // dropped and index 5 becomes 2. An index that falls inside the dropped range
                    // clamps to 0.
                    ads = newAdList.GetRange(startIndex, adCacheSize);
                    // offset any ads that might have been viewed
                    currentIndex = Mathf.Max(0, currentIndex - startIndex);
                }
                else
                {
                    ads = newAdList;
                }
                // Counts every ad received, including ones trimmed from the cache.
                adRequestStart += adsList.Count;
            }
        }

        /// <summary>
        /// only true when requesting another batch of ads
        /// </summary>
        /// <returns><c>true</c>, if another batch should be requested, <c>false</c> otherwise.</returns>
        public bool RequiresFetch()
        {
            bool fetch = false;
            if (currentIndex >= 0)
            {
                // (+ 1) because currentIndex is 0 based
                float viewedPercent = (currentIndex + 1f) / ads.Count;
                if (viewedPercent >= viewedFetchPercentage)
                {
                    fetch = true;
                }
            }
                // first fetch, since currentIndex == -1 and no fetch yet
            else if (currentIndex == -1 && !firstFetchPerformed)
            {
                fetch = true;
                // Reading this flips the flag, so the first fetch is requested only once per
                // Reset.
                firstFetchPerformed = true;
            }
            return fetch;
        }

        public AdWrapper RequestAd()
        {
            AdWrapper wrapper = null;
            lock (adLock)
            {
                IncrementIndex();
                if (currentIndex >= 0)
                {
                    wrapper = ads[currentIndex];
                }
            }
            return wrapper;
        }

        public List<AdWrapper> GetAllAds()
        {
            // This is the internal list itself. Reset empties it in place, while AddAdvertisements
            // swaps in a new list.
            return ads;
        }



    }
}
