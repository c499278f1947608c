using System;
using System.Collections.Generic;
using System.Linq;
using Valtelor;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using UnityEngine;
public class AchievementMapper : ScriptableObject
{
    public List<IntToStringList> AlbumIndexToAchievementsDefinitions = new List<IntToStringList>();
    public int albumIDDev;
    public int albumIDTest;
    public int albumIDProd;
    public int albumId;
	public HashSet<string> this[int i]
	{
		get
		{
			// Returns null for indices with no definition. GetUnlockStatus then relies only on the
			// cached or stored flag.
			if (ContainsAlbumIndex(i))
			{
				return AlbumIndexToAchievements[i];
			}
			return null;
		}
	}
	
	// Maps albumIndex -> List<AchievementTierID>
    // where the achievements must be on in order to unlock the asset.
    private Dictionary<int, HashSet<string>> AlbumIndexToAchievements = new Dictionary<int, HashSet<string>>();
	
	// A list of all achievements for this user.
	private List<AchievementProgressResponse> achievements = new List<AchievementProgressResponse>();
	
	// Maps achievementTierId (as string) -> AchievementProgress,
    // so we can later map an assetIndex -> AchievementProgress
	private Dictionary<string, AchievementProgressResponse> achievementsMap = new Dictionary<string, AchievementProgressResponse>();
	
	// A list of all album assets using web-friendly assetResponses.
	private List<Asset> album = new List<Asset>();
	
	// A map of album assets. The key is an assetMediaType, and the value is a list of assets that have that type.
	private Dictionary<string, List<Asset>> albumMap = new Dictionary<string, List<Asset>>();
	
	// A map of assetIds as a key and a unlockedStatus boolean.
	private Dictionary<long, bool> unlockedStatuses = new Dictionary<long, bool>();
	
	// The accountId whose achievements were last requested.
    private long currentAccountId = 0;
		
	// Builds the unlock requirements and picks the album id for the current host mode.
	public void Init()
	{
        foreach (IntToStringList k in AlbumIndexToAchievementsDefinitions)
        {
            // A later definition with the same albumElementID replaces an earlier one.
            AlbumIndexToAchievements [k.albumElementID] = new HashSet<string> (k.achievementTierIDsToUnlock);
        }

		// Any other host mode leaves albumId at its serialized value.
		switch (MenuManager.Instance.AppSettings.HostMode)
		{
		case ApplicationSettings.HOST_MODE.TEST:
			albumId = albumIDTest;
			break;
		case ApplicationSettings.HOST_MODE.PRODUCTION:
			albumId = albumIDProd;
			break;
		case ApplicationSettings.HOST_MODE.DEVELOPMENT:
			albumId = albumIDDev;
			break;
		}
	}
	
	public bool ContainsAlbumIndex (int index)
	{
		return AlbumIndexToAchievements.ContainsKey (index);
	}
	
	public bool AchievementRegistered (string achievementTierId)
	{
		return achievementsMap.ContainsKey(achievementTierId);
	}
	
	// Performs an API request to get the album for the configured albumId
	public void GetAlbum ()
	{
        // Cleared before the request, so GetAssetList returns nothing until OnAlbumResponse runs.
        albumMap.Clear();
        GetAlbumRequest request = new GetAlbumRequest (albumId);
		request.OnRequestCompletion += OnAlbumResponse;
		// Error and failure also post "AlbumComplete", so listeners get exactly one completion
		// message per request.
		request.OnRequestError += delegate (APIRequest obj)
			{
			MessageParams completionMessage = new MessageParams("AlbumComplete");
			MessengerService.Instance.PostMessage(completionMessage);
			};
		request.OnRequestFailed += delegate (APIRequest obj)
			{
			MessageParams completionMessage = new MessageParams("AlbumComplete");
			MessengerService.Instance.PostMessage(completionMessage);
			};
		APIHandler.Instance.MakeAPIRequest (request);
	}
	
	// Handles the album response and caches its assets
	private void OnAlbumResponse (APIRequest obj)
	{
        // A null response keeps the previous album list; a response without assets empties it. The
        // "AlbumComplete" message is posted in every case.
        AlbumFullResponse albumResponse = obj.GetResponse<AlbumFullResponse>();
        if (albumResponse == null)
        {
            ValtelorResponse valtelorResponse = obj.GetResponse<ValtelorResponse>();
            if (valtelorResponse != null)
            {
                Debug.LogError(valtelorResponse.message);
            }
            else
            {
                Debug.LogError("GetAlbumRequest returned a non-DefaultGSONResponse: " + obj.Response);
            }
        }
        else if (albumResponse.assets != null)
		{
			foreach (AssetResponse assetResp in albumResponse.assets)
			{
				string assetMediaType = string.Empty;
				// The attached media type takes priority, so an asset is grouped under that type
				// rather than its own mediaType.
				if (!string.IsNullOrEmpty (assetResp.attachedMediaType))
				{
					assetMediaType = assetResp.attachedMediaType;
				}
				else
				{
					assetMediaType = assetResp.mediaType;
				}
				
				if (!albumMap.ContainsKey(assetMediaType))
				{
					albumMap.Add (assetMediaType, new List<Asset> ());
				}
				albumMap[assetMediaType].Add(new Asset(assetResp));
				
				// Every album load resets each asset's cached unlock flag to false, so
				// GetUnlockStatus must recompute it.
				unlockedStatuses[assetResp.assetId] = false;
			}
			
			List<Asset> convertedAlbum = new List<Asset>();
			// The album list is built separately from albumMap. GetUnlockStatus and
			// GetIndexOfAsset index into this list, so indices follow the order of getAssets().
			List<AssetResponse> assetResponses = albumResponse.getAssets();
			foreach (AssetResponse assetResponse in assetResponses)
			{
				convertedAlbum.Add(new Asset(assetResponse));
			}
			album = convertedAlbum;
		}
		else
		{
			album = new List<Asset>();
		}
		
		MessageParams completionMessage = new MessageParams("AlbumComplete");
		MessengerService.Instance.PostMessage(completionMessage);
	}
	
	// Performs an API request to get a list of all achievements for a given accountId
	public void GetAchievements (long accountId)
	{
		// The account is recorded before the response arrives. IsContentMine and the storage
		// checks follow the requested account from this point on.
		currentAccountId = accountId;
		// The map is cleared immediately, so unlock checks made before the response treat every
		// prerequisite as incomplete.
		achievementsMap.Clear();
		
		GetAchievementsRequest request = new GetAchievementsRequest (currentAccountId);
		request.OnRequestCompletion += OnAchievementResponse;
		// Error and failure also post "AchievementsComplete", so listeners are never left waiting.
		request.OnRequestError += delegate (APIRequest obj)
			{
			MessageParams completionMessage = new MessageParams("AchievementsComplete");
			MessengerService.Instance.PostMessage(completionMessage);
			};
		request.OnRequestFailed += delegate (APIRequest obj)
			{
			MessageParams completionMessage = new MessageParams("AchievementsComplete");
			MessengerService.Instance.PostMessage(completionMessage);
			};
		APIHandler.Instance.MakeAPIRequest (request);
	}
	
	// Handles the achievement list response and caches the achievements
	private void OnAchievementResponse (APIRequest obj)
	{
		AchievementListResponse achievementListResponse = obj.GetResponse<AchievementListResponse>();
		if (achievementListResponse == null)
        {
            ValtelorResponse valtelorResponse = obj.GetResponse<ValtelorResponse>();
            if (valtelorResponse != null)
            {
                Debug.LogError(valtelorResponse.message);
            }
            else
            {
                Debug.LogError("GetAchievementRequest returned a non-DefaultGSONResponse: " + obj.Response);
            }
        }
        else if (achievementListResponse.items != null)
        {
			foreach (AchievementProgressResponse resp in achievementListResponse.items)
			{				
				// Keys are tier ids as strings, so they match the strings in
				// AlbumIndexToAchievementsDefinitions. A duplicate tier id keeps the last entry.
				achievementsMap [resp.achievementTierId.ToString()] = resp;
			}
			achievements = new List<AchievementProgressResponse>(achievementListResponse.items);
		}
		else
		{
			achievements = new List<AchievementProgressResponse>();
		}
		MessageParams completionMessage = new MessageParams("AchievementsComplete");
		MessengerService.Instance.PostMessage(completionMessage);
	}
    
    // Returns all album assets of the specified media types.
    // One or more types can be given; types not present in the album are skipped.
	public List<Asset> GetAssetList (params string[] assetMediaType)
	{
		List<Asset> assetList = new List<Asset>();
		foreach (string str in assetMediaType)
		{
			if (albumMap.ContainsKey(str))
			{
				assetList.AddRange(albumMap[str]);
			}
		}
		return assetList;
	}
	
	// Returns a copy of all base level assets
	public List<Asset> GetFullAssetList ()
	{
		return new List<Asset>(album);
	}

	public List<AchievementProgressResponse> GetAchievementsList()
	{
		return new List<AchievementProgressResponse>(achievements);
	}

    public bool IsContentUnlocked(int albumIndex)
	{
		bool unlockedStatus = false;
		unlockedStatus = GetUnlockStatus(albumIndex);
		return unlockedStatus;
	}
	
	// Method to check if an asset has been unlocked.
	private bool GetUnlockStatus (int albumIndex)
	{
		Asset asset = album[albumIndex];
		bool completed = false;
		
		if (asset == null)
		{
			return completed;
		}
		
		//Only check storage if this is the current user's data.
		if (currentAccountId == MenuManager.Instance.LoginAccountId)
		{
			// Check player prefs
			int playerPrefunlock = PlayerPrefs.GetInt(string.Format("{0}_AlbumIndex_{1}", currentAccountId, albumIndex), 0);
			unlockedStatuses[asset.assetId] = playerPrefunlock == 1;
		}		
		if (unlockedStatuses.ContainsKey(asset.assetId))
		{
			completed = unlockedStatuses[asset.assetId];
		}
		// Prerequisites are checked only when the asset is not already unlocked. A stored 1
		// therefore stays unlocked even if achievements later report incomplete.
		if (!completed)
		{
			HashSet<string> prereqs = this[albumIndex];
			if (prereqs != null)
			{
				completed = IsAchievementsComplete(prereqs.ToArray());
			}
		}
		
		// For other accounts, the result lives only in memory, keyed by assetId, until the next
		// album load resets it.
		unlockedStatuses[asset.assetId] = completed;
		//Don't cache data if it isn't your own.
		if (currentAccountId == MenuManager.Instance.LoginAccountId)
		{
			PlayerPrefs.SetInt(string.Format("{0}_AlbumIndex_{1}", currentAccountId, albumIndex), (completed) ? 1 : 0);
		}
        return completed;
	}
	
	public bool CheckCurrentUnlockStatus (int albumIndex)
	{
		bool unlockedStatus = false;
		// Reads only the stored flag for the last requested account and never recomputes it.
		int playerPrefunlock = PlayerPrefs.GetInt(string.Format("{0}_AlbumIndex_{1}", currentAccountId, albumIndex), 0);
		unlockedStatus = playerPrefunlock == 1;
		return unlockedStatus;
	}
	
	//check badge status
	public bool CheckCurrentBadgeStatus (string badgeName)
	{
		bool unlockedStatus = false;
        // With no logged-in account (id 0), badges always read false.
        if (MenuManager.Instance.LoginAccountId != 0)
        {
            int playerprefNotification = PlayerPrefs.GetInt (string.Format ("{0}_Badge_{1}", MenuManager.Instance.LoginAccountId, badgeName), 0);
            return playerprefNotification == 1;
        }
        return unlockedStatus;
	}
	
	//update badge status
	public void UpdateBadgeStatus (string badgeName, bool complete)
	{
        // With no logged-in account, the update is dropped.
        if (MenuManager.Instance.LoginAccountId != 0)
        {
            PlayerPrefs.SetInt (string.Format ("{0}_Badge_{1}", MenuManager.Instance.LoginAccountId, badgeName), complete ? 1 : 0);
        }
	}
	
	//check achievement statuses
	private bool IsAchievementsComplete (params string[] prereqs)
	{
		// An empty prerequisite set yields true. Any tier id missing from achievementsMap yields
		// false without checking the rest.
		bool allComplete = true;
		foreach (string prereq in prereqs)
		{
			if (AchievementRegistered (prereq))
			{
				allComplete &= achievementsMap[prereq].completed;
			}
			else
			{
				//if prereq not in achievementsMap, its never been completed by anyone and will be initialized as false
				allComplete = false;
				break;
			}
		}
		
		return allComplete;
	}

	public int GetIndexOfAsset (Asset asset)
	{
		// Matches by assetId rather than reference; returns -1 when the asset is not in the album.
		return album.FindIndex (delegate (Asset obj) {return obj.assetId == asset.assetId;});
	}
	
	public bool IsContentMine ()
	{
		return currentAccountId == MenuManager.Instance.LoginAccountId;
	}
}

[Serializable]
public class IntToStringList
{
    public int albumElementID;
    public List<string> achievementTierIDsToUnlock;
}
