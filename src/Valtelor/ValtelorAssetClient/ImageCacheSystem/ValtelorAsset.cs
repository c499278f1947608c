/*
 * Base for fetched assets: it keeps a status plus a default and an actual data object, and GetData
 * chooses between them by status. Subclasses supply SetDataFromRequest to fill actualData from a
 * response and ConvertDataToByteArray to turn it into bytes. Cache and SaveToDisc hand those bytes
 * to ValtelorIO under a name taken from dataURL, and SavedToDisc records the result.
 */
using System.IO;
using UnityEngine;

namespace Valtelor {
	
	[System.Serializable]
	public abstract class ValtelorAsset {
		
		public ValtelorAsset(){}

		public ValtelorAsset(string url)
		{
			dataURL = url;
		}

		public string dataURL = string.Empty;
		public string fileExtension = string.Empty;
		
		public AssetStatus assetStatus = AssetStatus.UNFETCHED;
		protected object defaultData = null;
		protected object actualData = null;

		public bool predefined = false;

		public bool SavedToDisc
		{
			get;
			set;
		}

		public virtual object GetData()
		{

			// Any status other than COMPLETE, including IN_PROGRESS or ERROR, falls back to
			// defaultData.
			if(assetStatus == AssetStatus.COMPLETE)
				return actualData;
			return defaultData;
		}

		public virtual void ClearData()
		{
			defaultData = null;
			actualData = null;
		}

		public bool SaveToDisc(string relativePath, string fileExtension)
		{
			// Overwrites any existing file.
			return SaveToDisc (relativePath, fileExtension, true);
		}

		public bool Cache(string relativePath, string fileExtension, bool overrideIfExists)
		{
			if(actualData == null)
				return false;
			
			if(string.IsNullOrEmpty(dataURL))
				return false;
			
			// Only the base name is formatted, so "img/pic.png" gives "pic"; the extension travels
			// as its own argument.
			string fileName = string.Format("{0}", Path.GetFileNameWithoutExtension(dataURL), fileExtension);
			byte[] assetBytes = ConvertDataToByteArray(actualData);
			
			Debug.Log (string.Format ("Caching asset to memory: {0}", fileName));
			SavedToDisc = ValtelorIO.CacheAssetToMemory(assetBytes, relativePath, fileName, fileExtension, overrideIfExists);
			Debug.Log (string.Format ("Done caching asset to memory: {0}", fileName));
			return SavedToDisc;
		}

		public bool SaveToDisc(string relativePath, string fileExtension, bool overrideIfExists)
		{
			// Returns false without touching SavedToDisc when there is nothing to write or no name
			// to derive.
			if(actualData == null)
				return false;

			if(string.IsNullOrEmpty(dataURL))
				return false;
		
			string fileName = string.Format("{0}", Path.GetFileNameWithoutExtension(dataURL), fileExtension);
			byte[] assetBytes = ConvertDataToByteArray(actualData);

			Debug.Log (string.Format ("Writing asset to disc: {0}", fileName));
			SavedToDisc = ValtelorIO.SaveAssetToDisc(assetBytes, relativePath, fileName, fileExtension, overrideIfExists);
			Debug.Log (string.Format ("Done writing asset to disc: {0}", fileName));
			return SavedToDisc;
		}

		public abstract byte[] ConvertDataToByteArray(object data);
		public abstract void SetDataFromRequest(APIRequest request);
	}
}
