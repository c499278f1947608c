/*
 * Looks up named ImageCache entries from the serialized caches list and forwards image requests to
 * them. Each successful name lookup is memoized in cacheMap, so later calls skip the list search.
 * GetAsset, getCache and GetPredefinedAsset share the same lookup, and an unknown name logs an
 * error and returns a freshly built invalid asset or cache rather than null. OnEnable registers
 * each cache's defined assets, and ResetAllAssets clears fetched data in every cache not named.
 */
using System.Collections.Generic;
using Valtelor;
using UnityEngine;

//should be a singleton instance of an image cache system
public class ImageCacheContainer : ScriptableObject {

	public List<ImageCache> caches = new List<ImageCache> ();
	/// <summary>
	/// Filled only by lookups, never in OnEnable; an entry keeps pointing at the same ImageCache
	/// even if the caches list is edited later.
	/// </summary>
	private Dictionary<string, ImageCache> cacheMap = new Dictionary<string, ImageCache>();

	public ImageAsset GetAsset(string cacheName, string imageURL)
	{
		return GetAsset (cacheName, imageURL, true);
	}

	public ImageAsset GetAsset(string cacheName, string imageURL, bool fetchIfUnfetched)
	{
		ImageCache cache = null;

		if(!cacheMap.ContainsKey(cacheName))
		{
			// With duplicate names Find returns the first match, so later duplicates are never
			// reached.
			cache = caches.Find(obj => obj.cacheName == cacheName);

			if(cache == null)
			{
				Debug.LogError (string.Format ("Cache: {0} does not exist!", cacheName));

				return ImageCache.InvalidAsset;
			}

			cacheMap[cacheName] = cache;
		}

		cache = cacheMap[cacheName];

		return cache.GetAsset(imageURL, fetchIfUnfetched);
	}

	public ImageCache getCache(string cacheName)
	{
		ImageCache cache = null;
		
		if(!cacheMap.ContainsKey(cacheName))
		{
			cache = caches.Find(obj => obj.cacheName == cacheName);
			
			if(cache == null)
			{
				Debug.LogError (string.Format ("Cache: {0} does not exist!", cacheName));
				
				return ImageCache.InvalidCache;
			}
			
			cacheMap[cacheName] = cache;
		}
		
		cache = cacheMap[cacheName];

		return cache;
	}

	public ImageAsset GetPredefinedAsset(string cacheName, string assetName)
	{
		ImageCache cache = null;
		
		if(!cacheMap.ContainsKey(cacheName))
		{
			cache = caches.Find(obj => obj.cacheName == cacheName);
			
			if(cache == null)
			{
				Debug.LogError (string.Format ("Cache: {0} does not exist!", cacheName));
				
				return ImageCache.InvalidAsset; 
			}
			
			cacheMap[cacheName] = cache;
		}

		cache = cacheMap[cacheName];

		return cache.GetPredefinedAsset(assetName);
	}
	
	private void OnEnable()
	{
		//initialize all our predefined assets for each cache
	
		foreach(ImageCache cache in caches)
		{
			// Zeroed first because AddDefinedAssets rewrites it only when an asset is actually
			// added, so a cache with no defined assets reports 0.
			cache.cacheCount = 0;
			cache.AddDefinedAssets(); 
		}

	}

	public void ResetAllAssets(params string[] ignoreCache)
	{
		foreach(ImageCache cache in caches)
		{
			// A call with no names passes an empty array, so every cache is reset.
			if(System.Array.IndexOf(ignoreCache, cache.cacheName) >= 0) continue;

			cache.ResetAllAssets();
		}
	}
}
