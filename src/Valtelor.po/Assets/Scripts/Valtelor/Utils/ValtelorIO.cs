using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Valtelor.Services.Responses.Common;		// NameStringValueResponse

namespace Valtelor {
/// <summary>
/// File and in-memory cache helpers. Cache keys are full paths under PersistentDataPath.
/// </summary>
public static class ValtelorIO
{
		static Dictionary<string,object> cache = new Dictionary<string, object>();
	
		#region File Access

		/// <summary>
		/// Creates the directory as a side effect. The extension is stripped from fileName, so
		/// "a.jpg" with "png" checks "a.png".
		/// </summary>
		public static bool AssetOnDisc(string relativePath, string fileName, string fileExtension)
		{		
			// Determine the directory of the path
			string imageLocation = string.Format("{0}/{1}",
			                                     MenuManager.Instance.PersistentDataPath,
			                                     relativePath);
		
			// If we don't have a directory already, we'll need one
			if(!Directory.Exists(imageLocation))
				Directory.CreateDirectory(imageLocation);
		
			// Determine the path to save to
			string filename = string.Format("{0}/{1}.{2}",
			                                imageLocation,
			                                Path.GetFileNameWithoutExtension(fileName),
			                                fileExtension);
		
			// Determine if we have already loaded the file
			bool result = File.Exists(filename);
		
			return result;
		}
		/// <summary>
		/// Unlike AssetOnDisc, this never creates a directory. It is true only if the key exists
		/// and holds non-null data.
		/// </summary>
		public static bool AssetInCache(string relativePath, string fileName, string fileExtension)
		{		
			// Determine the directory of the path
			string imageLocation = string.Format("{0}/{1}",
			                                     MenuManager.Instance.PersistentDataPath,
			                                     relativePath);
			
			// Determine the path to save to
			string filename = string.Format("{0}/{1}.{2}",
			                                imageLocation,
			                                Path.GetFileNameWithoutExtension(fileName),
			                                fileExtension);
			
			if(cache.ContainsKey(filename)) { 
				return cache[filename] != null;
			}
			
			// Determine if we have already loaded the file
			return false;
		}
		
		
		public static string CreateLocalFileURL(string relativePath, string fileName, string fileExtension)
		{
			return CreateLocalFileURL(string.Format("{0}/{1}/{2}.{3}",
			                                        MenuManager.Instance.PersistentDataPath,
			                                        relativePath,
			                                        fileName,
			                                        fileExtension));
		}
		
		public static string CreateLocalFileURL(string url)
		{
			return string.Format("file:///{0}", url);
		}
		
		/// <summary>
		/// Fails only on null or empty data. An existing file with override off counts as success
		/// without writing.
		/// </summary>
		public static bool SaveAssetToDisc(byte[] data, string relativePath, string fileName, string fileExtension,
		                                   bool overideIfExistsAlready)
		{
			bool result = false;	// default of success is false
			
			// If we don't have data, return
			if(data == null)
			{
				Debug.LogError(string.Format("Couldn't save data to {0}. Data was NULL!", relativePath));
				return false;
			}
			else if(data.Length == 0)
			{
				Debug.LogError(string.Format("Couldn't save data to {0}. Data had 0 bytes!", relativePath));
				return false;
			}
		
			// Determine the directory of the path
			string imageLocation = string.Format("{0}/{1}",
			                                     MenuManager.Instance.PersistentDataPath,
			                                     relativePath);
		
			// If the image exists already, and we aren't allowed to override the save task, then return as a success
			if(!overideIfExistsAlready && AssetOnDisc(relativePath, fileName, fileExtension))
				return true;
		
			// If we don't have a directory already, we'll need one
			if(!Directory.Exists(imageLocation))
				Directory.CreateDirectory(imageLocation);
		
			// Determine the path to save to
			string filename = string.Format("{0}/{1}.{2}",
			                                imageLocation,
			                                fileName,
			                                fileExtension);
		
			// Save out the image
			using(FileStream fs = File.Create(filename))
				fs.Write(data, 0, data.Length);
		
			result = true;
			return result;
		}
		/// <summary>
		/// Stores the array reference itself, not a copy. The key uses fileName unstripped, while
		/// AssetInCache strips it.
		/// </summary>
		public static bool CacheAssetToMemory(byte[] data, string relativePath, string fileName, string fileExtension,
		                                   bool overideIfExistsAlready)
		{
			bool result = false;	// default of success is false
			
			// If we don't have data, return
			if(data == null)
			{
				Debug.LogError(string.Format("Couldn't cache data to {0}. Data was NULL!", relativePath));
				return false;
			}
			else if(data.Length == 0)
			{
				Debug.LogError(string.Format("Couldn't cache data to {0}. Data had 0 bytes!", relativePath));
				return false;
			}
			
			// Determine the directory of the path
			string imageLocation = string.Format("{0}/{1}",
			                                     MenuManager.Instance.PersistentDataPath,
			                                     relativePath);
			
			// If the image exists already, and we aren't allowed to override the save task, then return as a success
			if(!overideIfExistsAlready && AssetInCache(relativePath, fileName, fileExtension))
				return true;

			
			// Determine the path to save to
			string filename = string.Format("{0}/{1}.{2}",
			                                imageLocation,
			                                fileName,
			                                fileExtension);
			cache[filename] = data;
			
			result = true;
			return result;
		}
		#endregion
	
		#region File to Asset interfaces
		/// <summary>
		/// Fetchs the asset through HTTP protocol. Recommended method of retrieval, caches results for offline usage.
		/// </summary>
		/// <param name='asset'>
		/// Asset.
		/// </param>
		/// <param name='fetchLocally'>
		/// Fetch locally.
		/// </param>
		public static void FetchAsset(ValtelorAsset asset, bool fetchLocally = false, string Directory = "", string fileExtension = "")
		{
			// Any status other than PENDING or UNFETCHED returns here, so repeat calls during
			// IN_PROGRESS send nothing.
			if(asset.assetStatus != AssetStatus.PENDING && asset.assetStatus != AssetStatus.UNFETCHED)	// a pending (or new) file means ready to fetch
				return;	
			
			string url = asset.dataURL;			// url for the asset to fetch
			bool local = false;
		
			// Determine if, in theory, we can fetch the data locally or need to go across the wire

			// If we want to, and we know of a directory to look for
			if(!string.IsNullOrEmpty(Directory) && fetchLocally && AssetOnDisc(Directory, asset.dataURL, asset.fileExtension))
			{
				url = ValtelorIO.CreateLocalFileURL(Directory, Path.GetFileNameWithoutExtension(asset.dataURL), fileExtension);
				local = true;
			}
	
			// Set before sending, so the status check above rejects re-entrant calls for this
			// asset.
			asset.assetStatus = AssetStatus.IN_PROGRESS;
				
			ExternalDataRequest request = new ExternalDataRequest(url, local);
			// The callbacks recover the asset through InternalData, not through the captured
			// variable.
			request.InternalData = asset;
			#region Perform Specific Optimizations Based on Type
			if(asset is ImageAsset)
			{
				request.expectsImage = true;
			}
			else if(asset is SoundAsset)
			{
				request.expectsImage = false;
				request.expectsSound = true;
				request.SoundRequest = true;
			}
			else // Anything else, wacky...
			{
				request.expectsImage = false;
				request.expectsSound = false;
			}
			#endregion
			
			#region Delegates
			request.OnRequestError +=
				(obj => 
				 {
						obj.GetInternalData<ValtelorAsset>().assetStatus = AssetStatus.ERROR;
						Debug.Log("Error: " + obj.Response);
				 }
			);
			
			
			request.OnRequestFailed +=
				(obj => 
				 {
						obj.GetInternalData<ValtelorAsset>().assetStatus = AssetStatus.FAILED;
						Debug.Log("Failure: " + obj.Response);
				 }
			);
			
			
			
			request.OnRequestCompletion +=
				(obj => 
				 {
						// Just inform the asset that it has been downloaded
						ValtelorAsset loadedAsset = obj.GetInternalData<ValtelorAsset>();
						
						loadedAsset.SetDataFromRequest(obj);
						loadedAsset.assetStatus = AssetStatus.COMPLETE;
						
						// Now, save the asset to disc
						if(!String.IsNullOrEmpty(Directory) && !((ExternalDataRequest)obj).LocalRequest)
						{
							// Determine the directory of the path
							string imageLocation = string.Format("{0}/{1}",
						    	                                 MenuManager.Instance.PersistentDataPath,
						        	                             Directory);
							
							// If we don't have a directory already, we'll need one
							if(!System.IO.Directory.Exists(imageLocation))
								System.IO.Directory.CreateDirectory(imageLocation);
							loadedAsset.SaveToDisc(Directory, fileExtension);
						}
				 }
			);
			
			
			request.OnRequestInvalid +=
				(obj => 
				 {
						// Only this outcome alerts the user. Error and failure just log.
						DialogManager.Instance.ShowAlert("Invalid request");
						obj.GetInternalData<ValtelorAsset>().assetStatus = AssetStatus.INVALID;
				 }
			);
			
			#endregion
			
			APIHandler.Instance.MakeAPIRequest(request);
		}

		#endregion
	
		#region Game Data

		/// <summary>
		/// Saves the game level data.
		/// </summary>
		/// <param name="gameLevelId">Game level identifier.</param>
		/// <param name="data">Data.</param>
		public static void SaveGameLevelData(long gameLevelId, string data)
		{	
			// Null or empty data writes nothing and leaves any existing file in place.
			if (string.IsNullOrEmpty (data)) { // just skip this
				return;	
			}
			string loc = MenuManager.Instance.PersistentDataPath + "/GameLevels";
			if (!Directory.Exists (loc)) {
					Directory.CreateDirectory (loc);
			}
			// The file is named by the bare id with no extension. For example, 42 gives
			// PersistentDataPath + "/GameLevels/42".
			string filename = string.Format("{0}/{1}", loc, gameLevelId);

			using (StreamWriter SW = new StreamWriter (filename, false)) {

					SW.Write (data);
			}
		}
	
		/// <summary>
		/// Loads the game level data.
		/// </summary>
		/// <returns>The game level data.</returns>
		/// <param name="gameLevelId">Game level identifier.</param>
		public static string LoadGameLevelData(long gameLevelId)
		{	
			// Returns an empty string when no file exists. The directory is created as a side
			// effect.
			string result = string.Empty;	
		
			// Determine the directory of the path
			string loc =string.Format("{0}/{1}",
				MenuManager.Instance.PersistentDataPath,
				"GameLevels");
		
			// If we don't have a directory already, we'll need one
			if(!Directory.Exists(loc))
				Directory.CreateDirectory(loc);
			string filename = string.Format("{0}/{1}", loc, gameLevelId);

			if(File.Exists(filename))
			{
				using(StreamReader SR = new StreamReader(filename))
					result = SR.ReadToEnd();
			}

			return result;
		}
		public static void SaveGameObjectData(long gameObjectId, List<NameStringValueResponse> objectData)
		{	
			
			if(objectData != null)
			{
				string loc = MenuManager.Instance.PersistentDataPath + "/GameObjects";
				if (!Directory.Exists (loc)) {
						Directory.CreateDirectory (loc);
				}
				string filename = string.Format("{0}/{1}", loc, gameObjectId);
				// Opened with append false, so any previous file is truncated before the new JSON
				// is written.
				using (StreamWriter SW = new StreamWriter (filename, false)) {
						string data = JsonConvert.SerializeObject (objectData);
						if (!string.IsNullOrEmpty (data)){ 
								SW.Write (data);
						}
				}
			}
		}
		private static IEnumerator _SaveGameObjectData(long gameObjectId, List<NameStringValueResponse> objectData)
		{	
			
			if(objectData != null)
			{
				// Waits for end of frame before writing, and again after writing while the file is
				// still open.
				yield return new WaitForEndOfFrame();
				string loc = MenuManager.Instance.PersistentDataPath + "/GameObjects";
				if (!Directory.Exists (loc)) {
						Directory.CreateDirectory (loc);
				}
				string filename = string.Format("{0}/{1}", loc, gameObjectId);
				using (StreamWriter SW = new StreamWriter (filename, false)) {
						
						string data = JsonConvert.SerializeObject (objectData);
						if (!string.IsNullOrEmpty (data)){ 
								SW.Write (data);
								yield return new WaitForEndOfFrame();
						}

				}
			}
		}
		
		public static void SaveGameObjectData(long gameObjectId, Dictionary<string,string> objectData)
		{	
			
			if(objectData != null)
			{
				List<NameStringValueResponse> data = new List<NameStringValueResponse> ();
				// Entries are written in the dictionary's enumeration order.
				foreach (string key in objectData.Keys) {
						String value = objectData[key];
						NameStringValueResponse NSVR = new NameStringValueResponse();
						NSVR.name = key;
						NSVR.valueString = value;
						data.Add (NSVR);
				}
				SaveGameObjectData (gameObjectId, data);
			
			}
		}
	
		/// <summary>
		/// Loads the game object data.
		/// </summary>
		/// <returns>The game object data.</returns>
		/// <param name="gameObjectId">Game object identifier.</param>
		public static List<NameStringValueResponse> LoadGameObjectData(long gameObjectId)
		{	
			string result = string.Empty;	
		
			// Determine the directory of the path
			string loc =string.Format("{0}/{1}",
				MenuManager.Instance.PersistentDataPath,
				"GameObjects");
		
			// If we don't have a directory already, we'll need one
			if(!Directory.Exists(loc))
				Directory.CreateDirectory(loc);
			string filename = string.Format("{0}/{1}", loc, gameObjectId);

			if(File.Exists(filename))
			{
				using(StreamReader SR = new StreamReader(filename))
					result = SR.ReadToEnd();
			}
			// A missing or empty file yields an empty list.
			List<NameStringValueResponse> ResultArray = new List<NameStringValueResponse> ();
			if(!string.IsNullOrEmpty(result)){
					ResultArray =JsonConvert.DeserializeObject<List<NameStringValueResponse>>(result);
			}
			return ResultArray;
		}
		
		public static Dictionary<string,string> LoadGameObjectDataAsDictionary(long gameObjectId)
		{	
			List<NameStringValueResponse> objectData = ValtelorIO.LoadGameObjectData (gameObjectId);
			Dictionary<string,string> OutData = new Dictionary<string, string> ();
			foreach (NameStringValueResponse nsvr in objectData) {
					string key = nsvr.getName ();
					string value = nsvr.getValueString ();
					// The indexer assignment lets duplicate names keep the last value instead of
					// throwing.
					OutData [key] = value;
			}
		
		
			return OutData;
		}
		#endregion
	
	
	    #region external handler for opening of URL, overrideable for other purposes
		/// <summary>
		/// Single place where the app opens URLs.
		/// </summary>
		public static void OpenURL(string url) {
			Application.OpenURL(url);		
		}
	    #endregion

}
}
