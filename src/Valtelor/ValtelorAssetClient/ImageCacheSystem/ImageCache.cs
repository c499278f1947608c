using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Valtelor {
	/// <summary>
	/// Serializable so the container can hold and edit these fields as data.
	/// </summary>
	[Serializable]
	public class ImageCache
	{
		public ImageCache ()
		{}

		private string Directory {
			get {
				// Only argument {1} is used, so the directory is exactly cacheName.
				return string.Format("{1}", "ImageCaches", cacheName);
			}
		}

		public string cacheName = string.Empty;
		public int cacheCount = 0; //read-only <number of assets in the cache>
		public int cacheSize; //in Mbytes, read-only <runtime size of cache>
		public bool SaveAssetsToDisc = false;

		public List<ImageAsset> DefinedAssets = new List<ImageAsset> ();
		private Dictionary<string, ImageAsset> cachedAssets = new Dictionary<string, ImageAsset>();
		private List<string> cacheOrder = new List<string>();

		public Texture2D defaultImage; //this is an image independent of the cache data -which is useful for providing some reference to the user in lieu of an actual image attempt or if an image fetch fails.

		//FIFO limitations:
		public int maxCacheCount = 10;
		public float maxCacheSize = 10f; //in Mbytes, size limit of the cache
		public CacheDeleteType cacheDeleteType;

		public ImageAsset GetAsset(string imageURL)
		{
			return GetAsset(imageURL, true);
		}

		/// <summary>
		/// Fetches an asset from the cache. Depending on the asset state will attempt to fetch it if it has not been fetched
		/// </summary>
		/// <param name="imageURL"> Image URL </param>
		/// <param name="fetchIfUnfetched"> If TRUE image will be fetched if it has not been fetched</param>
		public ImageAsset GetAsset(string imageURL, bool fetchIfUnfetched)
		{
			ImageAsset asset = null;

			// A null or empty URL returns a fresh invalid asset carrying the default image.
			// Nothing is added to the cache.
			if(string.IsNullOrEmpty(imageURL))
			{
				asset = InvalidAsset;
				asset.defaultImage = defaultImage;
				return asset;
			}

			// Trimmed so that URLs differing only by surrounding whitespace share one entry.
			imageURL = imageURL.Trim();

			if(!cachedAssets.ContainsKey(imageURL))
			{
				ImageAsset _asset = null;

				// A defined asset with the same URL is reused, so the cache and DefinedAssets
				// share one instance.
				_asset = DefinedAssets.Find(obj => obj.imageURL == imageURL);

				if(_asset == null)
				{
					_asset = new ImageAsset(imageURL);
				}

				AddAsset(_asset);
			}

			asset = cachedAssets[ imageURL ];

			if(fetchIfUnfetched && asset.assetStatus == AssetStatus.UNFETCHED)
			{
				// Predefined assets never join cacheOrder, so eviction never resets them. The
				// Contains check re-queues an asset that eviction reset without queuing a new one
				// twice.
				if(!asset.predefined && !cacheOrder.Contains(imageURL)) CacheURL(asset);
				FetchAsset(asset);
			}

			// Stamped on every return so a changed defaultImage reaches assets already cached.
			asset.defaultImage = defaultImage;
			return asset;
		}

		public ImageAsset GetPredefinedAsset(string assetName)
		{
			ImageAsset asset = null;

			asset = DefinedAssets.Find(obj => obj.imageURL == assetName);

			if(asset == null)
			{
				asset = InvalidAsset;
				asset.defaultImage = defaultImage;
			}

			return asset;
		}

		public void AddDefinedAssets()
		{
			foreach(ImageAsset asset in DefinedAssets)
			{
				// false keeps defined assets out of cacheOrder, so FIFO eviction never touches
				// them.
				AddAsset(asset, false);
			}
		}

		/// <summary>
		/// Adds an asset to cache.
		/// </summary>
		/// <param name="asset"> Asset. </param>
		private void AddAsset(ImageAsset asset)
		{
			AddAsset(asset, true);
		}

		private void AddAsset(ImageAsset asset, bool cacheURL)
		{
			if(string.IsNullOrEmpty (asset.imageURL))
			{
				Debug.LogError("You cannot add an Asset with a URL that is null or empty!");
				return;
			}
			asset.defaultImage = defaultImage;
			// The indexer replaces an existing entry with the same URL rather than throwing.
			cachedAssets[asset.imageURL] = asset;

			if(cacheURL) CacheURL(asset);

			cacheCount = cachedAssets.Count;
		}

		/// <summary>
		/// Cache the URL
		/// </summary>
		private void CacheURL(ImageAsset asset)
		{
			cacheOrder.Add(asset.imageURL);
			UpdateCache();
		}

		/// <summary>
		/// Updates the cache. If it breaks either of the limitations ::maxCacheCount or ::maxCacheSize then it resets entries until it doesn't
		/// </summary>
		private void UpdateCache()
		{
			//calculate the runtime size of the cache:
			double size_bytes = CalculateRelativeCacheSize();
			// Truncated to whole megabytes, e.g. 3,145,727 bytes gives 2.
			cacheSize = (int)(size_bytes / (1024f * 1024f));

			switch(cacheDeleteType)
			{
			case CacheDeleteType.COUNT:
				// Evicts oldest first until at most maxCacheCount URLs are queued. Entries stay in
				// cachedAssets, only reset.
				while(cacheOrder.Count > maxCacheCount) {
					ResetAsset();
				}
				break;
			case CacheDeleteType.SIZE:
				// The fraction is dropped before scaling: 10.5 gives 10 * 1,048,576 = 10,485,760
				// bytes.
				long cache_max_bytes = (long)maxCacheSize * 1024 * 1024; //just saying (1024 * 1024) gives an int instead of long
				// The Count guard ends the loop once nothing is left to evict, even if images
				// outside cacheOrder keep the size over the limit.
				while(size_bytes > cache_max_bytes && cacheOrder.Count > 0) {
					ResetAsset ();
					// Recomputed because ResetAsset dropped one image reference.
					size_bytes = CalculateRelativeCacheSize();
				}
				cacheSize = (int)(size_bytes / (1024f * 1024f));
				break;
			}
		}

		public void ClearAll()
		{
			//remove all of the assets from the cache that are not defined.
			int i = cacheOrder.Count;
			// Walks backwards so RemoveAt never shifts an index still to be visited.
			while(--i >= 0)
			{
				string assetURL = cacheOrder[ i ];
				cacheOrder.RemoveAt( i );
				
				ImageAsset entry = null;
				if( cachedAssets.ContainsKey(assetURL) ) {
					entry = cachedAssets[ assetURL ];
				}

				if(entry != null)
				{
					entry.assetStatus = AssetStatus.UNFETCHED;
					entry.ClearData();
					// Predefined entries keep their dictionary slot but lose their data.
					if(!entry.predefined)
						RemoveAsset(assetURL);		
				}

			}
		}

		private void RemoveAsset(string assetURL)
		{
			cachedAssets.Remove(assetURL);
			cacheCount = cachedAssets.Count;
			//calculate the runtime size of the cache:
			double size_bytes = CalculateRelativeCacheSize();
			cacheSize = (int)(size_bytes / (1024f * 1024f));
		}

		/// <summary>
		/// Resets the asset to unfetched
		/// </summary>
		private void ResetAsset()
		{
			// Index 0 is the oldest URL. Callers must make sure cacheOrder is non-empty.
			string assetURL = cacheOrder[ 0 ];
			cacheOrder.RemoveAt( 0 );

			ImageAsset entry = null;
			if(cachedAssets.ContainsKey( assetURL ) ) {
				entry = cachedAssets[ assetURL ];
			}
			
			if(entry != null)
			{
				entry.assetStatus = AssetStatus.UNFETCHED;
				// Only the image reference is dropped. The entry stays mapped, so a later GetAsset
				// refetches it.
				entry.actualImage = null;
			}
		}

		/// <summary>
		/// Resets all the non-predefined assets in the cache
		/// </summary>
		/// <param name="ignoreURLs"> Asset URLs to ignore </param>
		public void ResetAllAssets(params string[] ignoreURLs)
		{
			List<string> ignoredAssetURLs = new List<string>(ignoreURLs);
			foreach(var kvp in cachedAssets)
			{
				if(DefinedAssets.Contains(kvp.Value))
					continue;

				// The ignore list is compared against dataURL, not the imageURL dictionary key.
				if(ignoredAssetURLs.Contains(kvp.Value.dataURL))
					continue;

				kvp.Value.assetStatus = AssetStatus.UNFETCHED;
				kvp.Value.ClearData(true);
			}
			// Cleared for all URLs, ignored ones included. Those stay COMPLETE, so GetAsset does
			// not re-queue them for eviction.
			cacheOrder.Clear();
			cacheCount = cachedAssets.Count;
			//calculate the runtime size of the cache:
			double size_bytes = CalculateRelativeCacheSize();
			cacheSize = (int)(size_bytes / (1024f * 1024f));
		}

		private long CalculateDefinedAssetsSize()
		{
			long size_bytes = 0;

			foreach(ImageAsset _asset in DefinedAssets)
			{
				if(_asset != null && _asset.actualImage != null)
				{
					int height = _asset.actualImage.height;
					int width = _asset.actualImage.width;
				
					// e.g. 1024 x 1024 gives 4,194,304 bytes.
					size_bytes += width * height * 4; //4 bytes per pixel RGBA32
				}
			}

			return size_bytes;
		}

		private long CalculateCacheSize()
		{
			long size_bytes = 0;

			foreach(KeyValuePair<string, ImageAsset> kvp in cachedAssets)
			{
				ImageAsset _asset = kvp.Value;
				if(_asset != null && _asset.actualImage != null)
				{
					int height = _asset.actualImage.height;
					int width = _asset.actualImage.width;
				
					size_bytes += width * height * 4; //4 bytes per pixel RGBA32
				}
			}

			return size_bytes;
		}
		
		private long CalculateRelativeCacheSize()
		{
			// Defined images don't count toward maxCacheSize, e.g. 12 MB cached with 2 MB defined
			// counts as 10 MB.
			return CalculateCacheSize() - CalculateDefinedAssetsSize();
		}

		/// <summary>
		/// Fetchs the asset data via external data request
		/// </summary>
		private void FetchAsset(ImageAsset asset)
		{
			// Anything already in progress or finished is not requested again.
			if(asset.assetStatus != AssetStatus.UNFETCHED) return;

			string url = asset.imageURL;
			bool LocalFile = false;
			string _directory = Directory;

			// A copy on disc is preferred. LocalFile marks the request so completion does not
			// write it back.
			if(ValtelorIO.AssetOnDisc(_directory, asset.imageURL, asset.fileExtension))
			{
				url = ValtelorIO.CreateLocalFileURL(_directory, Path.GetFileNameWithoutExtension(asset.imageURL), asset.fileExtension);
				LocalFile = true;
			}

			// Set before the request goes out so a repeat GetAsset during the fetch starts no
			// second request.
			asset.assetStatus = AssetStatus.IN_PROGRESS;

			ExternalDataRequest _requestData = new ExternalDataRequest(url, LocalFile);
			_requestData.expectsImage = true;

			// The asset rides on the request so each handler acts on its own asset.
			_requestData.InternalData = asset;

			_requestData.OnRequestError += (obj) => {
				obj.GetInternalData<ImageAsset>().assetStatus = AssetStatus.ERROR;
				Debug.Log ("Error: " + obj.Response);
			};
			
			_requestData.OnRequestFailed += (obj) => {
				obj.GetInternalData<ImageAsset>().assetStatus = AssetStatus.FAILED;
				Debug.Log ("Failure: " + obj.Response);
			};
			
			_requestData.OnRequestCompletion += (obj) => {
				ImageAsset img_asset = obj.GetInternalData<ImageAsset>();
				if(obj.ResponseTexture != null)
				{
					img_asset.SetDataFromRequest(obj);
					img_asset.assetStatus = AssetStatus.COMPLETE;
					
					//Saving to disc
					if(SaveAssetsToDisc && !((ExternalDataRequest)obj).LocalRequest) //Only write to disc if SaveToDisc is true and the request was not a local fetch
					{
						// The folder is created under the persistent path first, because
						// SaveToDisc is given only the relative _directory.
						string Directory = string.Format("{0}/{1}", MenuManager.Instance.PersistentDataPath, _directory);
						if(!System.IO.Directory.Exists(Directory)) System.IO.Directory.CreateDirectory(Directory);
						img_asset.SaveToDisc(_directory, img_asset.fileExtension);
					}
					//End Saving
	
					//calculate the runtime size of the cache:
					double size_bytes = CalculateRelativeCacheSize();
					// Only the size is refreshed here. The limit is enforced on the next CacheURL.
					cacheSize = (int)(size_bytes / (1024f * 1024f));
				}
				else
				{
					img_asset.assetStatus = AssetStatus.BAD_FORMAT;
				}
			};

			_requestData.OnRequestInvalid += (obj) => {
				DialogManager.Instance.ShowAlert("Invalid request");
				obj.GetInternalData<ImageAsset>().assetStatus = AssetStatus.INVALID;
			};

			APIHandler.Instance.MakeAPIRequest(_requestData);
		}

		public static ImageAsset InvalidAsset
		{
			get { 
				// A new instance on each access, so setting defaultImage on one never affects
				// another.
				ImageAsset asset = new ImageAsset(null) {assetStatus = AssetStatus.INVALID};
				return asset;
			}
		}
		
		public static ImageCache InvalidCache
		{
			get {
				ImageCache cache = new ImageCache (){ cacheName = "INVALID"} ;
				return cache;
			}
		}
		
		public int CacheCount
		{
			// Reads the live dictionary, unlike cacheCount, which updates only on add, remove or
			// reset.
			get {return cachedAssets.Count ;}
		}

	}
}
