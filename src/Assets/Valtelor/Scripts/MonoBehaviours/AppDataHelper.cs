/*
 * Builds outgoing server payloads and applies incoming server responses to local user profiles.
 * Its Set* methods build a one-branch mission→game→pack→level→object tree in shared fields. Each
 * call appends a new mission to a running list. GetAppResponse serializes only the latest branch,
 * while GetScoreResponse merges every accumulated branch by id first. On the way in,
 * ParseAppResponse picks a profile, merges missions, packs and levels into it by id, then runs
 * each server message code through HandleMessage to patch tickets, scores, completion and lock
 * state.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Valtelor;
using P31RestKit;
using Valtelor.Services.Responses.Games;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Account;

public class AppDataHelper {

	#region PROPERTIES		
	/// <summary>
	/// Builder state shared by the Set*, Convert* and Get* methods. Each Convert* step hangs its
	/// node on the response created by the step above it, so these must be filled top-down within
	/// one call chain.
	/// </summary>
	AppResponse appResponse = null;
	MissionResponse missionResponse = null;
	GameResponse gameResponse = null;
	PackResponse packResponse = null;
	DefaultGamePack packData = null;
	GameLevelResponse levelResponse = null;
	DefaultGameLevel levelData = null;
	GameObjectResponse levelObjectResponse = null;
	DefaultGameLevelObject levelObjectData = null;

	public bool MarkMissionsForDeletionEnabled { get; set; }
	public bool MarkGamesForDeletionEnabled { get; set; }
	/// <summary>
	/// Read by ParseDefaultPacks. When true, existing profile packs missing from the incoming
	/// default pack list get flagged before the merge.
	/// </summary>
	public bool MarkPacksForDeletionEnabled { get; set; }
	
	/// <summary>
	/// Captured once in the constructor. If MenuManager later points at another profile, this
	/// instance keeps using the one it saw at construction.
	/// </summary>
	UserProfile currentProfile = null;
	
	/// <summary>
	/// Grows by one entry on every SetMission call, including the indirect calls from SetGame,
	/// SetPack, SetLevel and SetLevelObject. GetScoreResponse coalesces this whole list.
	/// </summary>
	List<MissionResponse> missionResponses = new List<MissionResponse>();
	#endregion

	#region ACTION FUNCTIONS
	public AppDataHelper()
	{
		currentProfile = MenuManager.Instance.profiles.currentProfile;
	}

	/// <summary>
	/// Wraps only the most recently built missionResponse in an AppResponse with empty profile and
	/// message sections. Earlier branches in missionResponses are not included.
	/// </summary>
	public string GetAppResponse()
	{
		appResponse = new AppResponse();
		appResponse.missions = new MissionListResponse();
		appResponse.profile = new ProfileResponse();
		appResponse.messages = new MessageListResponse();


		// If no Set* method has run yet, missionResponse is still null and the list holds a single
		// null entry.
		appResponse.missions.items = new List<MissionResponse>(new MissionResponse[] { missionResponse });
		appResponse.missions.count = 1;

		string json = string.Empty;
		
		try
		{
			json = JsonConvert.SerializeObject(appResponse);
		}
		catch(Exception e)
		{
			// A serialization failure is logged, not rethrown, so callers receive string.Empty in
			// that case.
			Debug.LogError(e.Message);
			Debug.LogError(e.StackTrace);
			Debug.LogError(e.InnerException);
		}
		return json;
	}

	/// <summary>
	/// Like GetAppResponse, but the mission list is replaced by the coalesced form of every branch
	/// built since construction. Example: SetLevel for mission 3, game 1, pack 7, level 10, then
	/// again for level 11, gives one mission 3 → game 1 → pack 7 holding levels 10 and 11.
	/// </summary>
	public string GetScoreResponse()
	{
		appResponse = new AppResponse();
		appResponse.missions = new MissionListResponse();
		appResponse.profile = new ProfileResponse();
		appResponse.messages = new MessageListResponse();

		appResponse.missions.items = new List<MissionResponse>(new MissionResponse[] { missionResponse });
		appResponse.missions.count = 1;

		// This overwrites the single-mission list set just above, so the serialized missions come
		// only from Coalesce.
		MissionResponse[] compressedMissions = Coalesce();

		appResponse.missions.items = new List<MissionResponse>(compressedMissions);
		appResponse.missions.count = compressedMissions.Length;

		string json = string.Empty;
		
		try
		{
			json = JsonConvert.SerializeObject(appResponse);
		}
		catch(Exception e)
		{
			Debug.LogError(e.Message);
			Debug.LogError(e.StackTrace);
			Debug.LogError(e.InnerException);
		}
		return json;
	}

	/// <summary>
	/// Starts a fresh branch. The invite status comes from MenuManager's active mission, not from a
	/// lookup of missionId, so an active mission must be set before calling.
	/// </summary>
	public void SetMission(int missionId)
	{
		missionResponse = new MissionResponse();
		missionResponse.missionId = missionId;
		missionResponse.inviteStatus = MenuManager.Instance.ActiveMission.inviteStatus;
		missionResponse.games = new GameListResponse();
		// The new mission is appended even when an entry with the same id exists. Duplicates are
		// merged later by CoalesceMissions.
		missionResponses.Add(missionResponse);
	}

	/// <summary>
	/// Calls SetMission first, so each SetGame creates a new mission entry holding exactly this one
	/// game.
	/// </summary>
	public void SetGame(int missionId, int gameId)
	{
		SetMission(missionId);

		gameResponse = new GameResponse();
		gameResponse.gameId = gameId;
		gameResponse.packs = new PackListResponse();
		missionResponse.games.items = new List<GameResponse>(new GameResponse[] { gameResponse });
		missionResponse.games.count = 1;
	}

	/// <summary>
	/// Looks the pack up in the captured profile by id. A miss leaves packData null, and
	/// ConvertPack then substitutes an empty placeholder.
	/// </summary>
	public void SetPack(int missionId, int gameId, int packId)
	{
		SetGame(missionId, gameId);

		packData = currentProfile.getGamePackById(packId);
		// Packs are always attached with the DATA action here. Only levels and objects carry the
		// caller's action.
		ConvertPack(ActionType.DATA.ToString());
	}

	public void SetPack(int missionId, int gameId, DefaultGamePack pack)
	{
		SetGame(missionId, gameId);
		
		packData = pack;
		ConvertPack(ActionType.DATA.ToString());	
	}

	/// <summary>
	/// Converts packData to a PackResponse with the explicit cast, or builds an empty placeholder.
	/// It then makes that the sole pack under the current gameResponse. The action parameter is not
	/// read.
	/// </summary>
	private void ConvertPack(string action)
	{
		if (packData != null)
		{
			packResponse = (PackResponse)packData;
		}
		else
		{
			// The placeholder keeps later steps working: ConvertLevel writes into
			// packResponse.levels, which exists here even without pack data.
			packData = new DefaultGamePack();
			packResponse = new PackResponse();
			packResponse.levels = new GameLevelListResponse();
		}
		
		gameResponse.packs.items = new List<PackResponse>(new PackResponse[] { packResponse });
		gameResponse.packs.count = 1;		
	}

	/// <summary>
	/// Selects the level source in this order: levelId 0 takes MenuManager's active level
	/// regardless of packId. Otherwise packId -1 searches the profile's saved pack, -2 the
	/// community pack, and any other value the profile's regular packs.
	/// </summary>
	public void SetLevel(int missionId, int gameId, int packId, int levelId, string action)
	{
		SetPack(missionId, gameId, packId);

		if (levelId == 0)
		{
			levelData = MenuManager.Instance.ActiveLevel;
		}
		else if (packId == -1)
		{
			levelData = currentProfile.savedPack.getGameLevelById(levelId);
		}
		else if (packId == -2)
		{
			levelData = currentProfile.communityPack.getGameLevelById(levelId);
		}
		else
		{
			levelData = currentProfile.getGameLevelById(packId, levelId);
		}
		
		ConvertLevel(action);
	}

	/// <summary>
	/// Same chain as the id-based overload, but the caller's pack and level objects are used
	/// directly with no profile lookup.
	/// </summary>
	public void SetLevel(int missionId, int gameId, DefaultGamePack pack, DefaultGameLevel level, string action)
	{
		SetPack(missionId, gameId, pack);

		levelData = level;
		
		ConvertLevel(action);
	}
	
	/// <summary>
	/// Converts levelData, or an empty placeholder when it is null, and stamps the action on both
	/// the level and its permission list when one exists. The level then becomes the only level of
	/// packResponse, which ConvertPack must already have set.
	/// </summary>
	private void ConvertLevel(string action)
	{
		if (levelData != null)
		{
			levelResponse = (GameLevelResponse)levelData;
		}
		else
		{
			levelData = new DefaultGameLevel();
			levelResponse = new GameLevelResponse();

			levelResponse.gameObjects = new GameObjectListResponse();
		}
		
		// The action is written after the cast, so it replaces any action the conversion produced.
		levelResponse.action = action;
		if (levelResponse.userPermissionsList != null)
		{
			levelResponse.userPermissionsList.action = action;
		}

		packResponse.levels.items = new List<GameLevelResponse>(new GameLevelResponse[] { levelResponse });
		packResponse.levels.count = 1;	
	}

	/// <summary>
	/// Resolves the level again from packData by the given level's GameLevelId, not the passed
	/// object itself, and writes the permissions onto that stored level before conversion.
	/// </summary>
	public void SetLevelPermissions(int missionId, int gameId, DefaultGamePack pack, DefaultGameLevel level, List<UserPermissionsData> permissions, string action)
	{
		SetPack(missionId, gameId, pack);

		// packData is the pack passed in, or a new empty pack when null was passed. In the empty
		// case this lookup finds no level, and ConvertLevel falls back to a placeholder.
		levelData = packData.getGameLevelById(level.GameLevelId);

		// A null or empty permission list leaves the level's existing permissions untouched
		// instead of clearing them.
		if (permissions != null && permissions.Count > 0)
		{
			levelData.permissions = permissions;
		}

		ConvertLevel(action);
	}

	/// <summary>
	/// Builds the level branch with the DATA action, then attaches one object found by id across
	/// the profile. The caller's action applies only to the object.
	/// </summary>
	public void SetLevelObject(int missionId, int gameId, int packId, int levelId, int levelObjectId, string action)
	{
		SetLevel(missionId, gameId, packId, levelId, ActionType.DATA.ToString());
		
		levelObjectData = currentProfile.getGameLevelObjectById(levelObjectId);

		ConvertLevelObject(action);
	}
	
	public void SetLevelObject(int missionId, int gameId, DefaultGamePack pack, DefaultGameLevel level, DefaultGameLevelObject levelObject, string action)
	{
		SetLevel(missionId, gameId, pack, level, ActionType.DATA.ToString());

		levelObjectData = levelObject;

		ConvertLevelObject(action);
	}

	/// <summary>
	/// Mirrors ConvertLevel one layer down: converts or substitutes the object, stamps the action,
	/// and makes it the only entry under levelResponse.gameObjects.
	/// </summary>
	private void ConvertLevelObject(string action)
	{
		if (levelObjectData != null)
		{
			levelObjectResponse = (GameObjectResponse)levelObjectData;
		}
		else
		{
			levelObjectData = new DefaultGameLevelObject();
			levelObjectResponse = new GameObjectResponse();
		}
		
		levelObjectResponse.action = action;


		levelResponse.gameObjects.items = new List<GameObjectResponse>(new GameObjectResponse[] { levelObjectResponse });
		levelResponse.gameObjects.count = 1;	
	}

	#endregion

	#region PARSING FUNCTIONS

	/// <summary>
	/// These overloads only resolve which profile to use and default the message callback to null.
	/// All work happens in the (UserProfile, AppResponse, Action) overload.
	/// </summary>
	public MissionResponse ParseAppResponse(AppResponse appResponse)
	{
		return ParseAppResponse(appResponse, null);
	}

	public MissionResponse ParseAppResponse(AppResponse appResponse, Action<MessageData> onHandleMessage)
	{
		return ParseAppResponse(MenuManager.Instance.profiles.currentProfile, appResponse, onHandleMessage);
	}	

	public MissionResponse ParseAppResponse(string accountId, AppResponse appResponse)
	{
		return ParseAppResponse(accountId, appResponse, null);
	}

	/// <summary>
	/// Resolves the account id through MenuManager. An unknown id yields a null profile, which the
	/// final overload logs and rejects.
	/// </summary>
	public MissionResponse ParseAppResponse(string accountId, AppResponse appResponse, Action<MessageData> onHandleMessage)
	{
		UserProfile profile = null;
		profile = MenuManager.Instance.profiles.getProfile(accountId);
		return ParseAppResponse(profile, appResponse, onHandleMessage);
	}	

	public MissionResponse ParseAppResponse(UserProfile profile, AppResponse appResponse)
	{
		return ParseAppResponse(profile, appResponse, null);
	}

	/// <summary>
	/// Returns the first mission in the response after merging, or null when either input is null.
	/// Side effects go through MenuManager: the stored profile, the shared message list, and
	/// possibly the current profile.
	/// </summary>
	public MissionResponse ParseAppResponse(UserProfile profile, AppResponse appResponse, Action<MessageData> onHandleMessage)
	{
		if (profile == null)
		{
			Debug.LogError("Profile provided to ParseAppResponse was null!");
			return null;
		}
		
		if (appResponse == null)
		{
			Debug.LogError("AppResponse provided to ParseAppResponse was null!");
			return null;
		}
		
		UserProfile useProfile = null;

		// When the response carries profile info, a new UserProfile built from it is stored first.
		// If that account matches the passed profile, the stored copy is fetched back and used.
		// Otherwise the passed profile receives the missions and messages.
		if (appResponse.profile != null && appResponse.profile.profileInfo != null)
		{
			string id = appResponse.profile.profileInfo.accountId.ToString();

			MenuManager.Instance.profiles.UpdateProfile(
				new UserProfile(int.Parse(id), appResponse.profile)
				);

			if (profile.accountId.ToString() == id)
			{
				useProfile = MenuManager.Instance.profiles.getProfile(id);
			}
			else
			{
				useProfile = profile;
			}
		}
		else
		{
			useProfile = profile;
		}

		// Missions are merged before messages because message handlers such as mission or level
		// scoring look up missions, games, packs and levels in this same profile.
		MissionResponse response = ParseMissions(appResponse.missions, useProfile);
		
        ParseMessages(appResponse, useProfile, onHandleMessage);
        
        // The merged profile is written back to MenuManager even when no profile info arrived in
        // the response.
        MenuManager.Instance.profiles.UpdateProfile(useProfile, true);
		if (useProfile.profileInfo != null)
		{
			// Only the logged-in account becomes the current profile. Responses for other accounts
			// update storage but leave the current selection alone.
			if (MenuManager.Instance.LoginAccountId == useProfile.profileInfo.accountId)
			{
				MenuManager.Instance.profiles.currentProfile = useProfile;
			}
		}

		return response;
	}

	/// <summary>
	/// Replaces each mission in the profile by id: an existing entry with the same missionId is
	/// removed, then the converted one is appended, so updated missions move to the end of the
	/// list. Default packs are then refreshed from mission 0.
	/// </summary>
	public MissionResponse ParseMissions(MissionListResponse missions, UserProfile profile)
	{
		if (missions == null)
		{
			return null;
		}
		
		DefaultMission mission = null;
		
		foreach (MissionResponse response in missions.items)
		{
			// A response the cast turns into null is skipped without touching the profile.
			mission = (DefaultMission)response;
			
			if (mission != null)
			{
				DefaultMission existingMission = profile.getMissionByID((int)response.missionId);
				if (existingMission != null)
				{
					profile.missions.Remove(existingMission);
				}
				
				profile.missions.Add(mission);
			}
		}

		ParseDefaultPacks(profile);

		// Returns the first mission from the response even when some missions were skipped, or
		// null for an empty list.
		if (missions.items.Count > 0)
		{
			return missions.items[0];
		}
		return null;

	}

	/// <summary>
	/// Only the first game in the list is used. Its packs are merged into the profile through
	/// ParsePacks.
	/// </summary>
	public void ParseGames(GameListResponse games, UserProfile profile)
	{
		if (games.count > 0)
		{
			GameResponse gameResponse = games.items[0];
			ParsePacks(gameResponse.packs, profile);			
		}
	}

	/// <summary>
	/// Sorts packs by id. A positive id replaces or adds a regular profile pack. An id of -1 merges
	/// into the saved pack, and -2 into the community pack. Packs with id 0 or below -2 are
	/// ignored.
	/// </summary>
	public void ParsePacks(PackListResponse packs, UserProfile profile)
	{
		if (packs.count > 0)
		{
			foreach (PackResponse packResponse in packs.items)
			{
				DefaultGamePack pack = (DefaultGamePack)packResponse;
				
				if (pack.packId > 0)
				{
					DefaultGamePack existingPack = profile.getGamePackById(pack.packId);
					if (existingPack != null)
					{
						profile.packs.Remove(existingPack);
					}
					
					profile.packs.Add(pack);
				}
				else if (packResponse.packId == -1)
				{
					// Temporary levels
					foreach (DefaultGameLevel level in pack.Levels)
					{
						// Within the saved pack, a level with GameLevelId -1 does not hold a
						// level: its objects replace the profile's myLevelObjects list wholesale.
						if (level.GameLevelId == -1)
						{
							profile.myLevelObjects.Clear();
							profile.myLevelObjects.AddRange(level.GameObjects);
						}
						else
						{
							DefaultGameLevel existingLevel = profile.savedPack.getGameLevelById(level.GameLevelId);
							if (existingLevel != null)
							{
								profile.savedPack.Levels.Remove(existingLevel);
							}
							
							profile.savedPack.Levels.Add(level);
						}
					}
					
					// Paging state comes from the response's level list, so the saved pack reports
					// whether the server has more levels to fetch.
					profile.savedPack.hasMoreResults = packResponse.levels.hasMoreResults;
				}
				else if (packResponse.packId == -2)
				{
					// Temporary levels
					foreach (DefaultGameLevel level in pack.Levels)
					{
						// Community levels are upserted by id. A replaced level moves to the end
						// of the list.
						DefaultGameLevel existingLevel = profile.communityPack.getGameLevelById(level.GameLevelId);
						if (existingLevel != null)
						{
							profile.communityPack.Levels.Remove(existingLevel);
						}
						profile.communityPack.Levels.Add(level);
					}
					
					profile.communityPack.hasMoreResults = packResponse.levels.hasMoreResults;
				}
			}
		}
	}

	/// <summary>
	/// Merges the packs held by mission 0, game 0 into the profile using the same id rules as
	/// ParsePacks. It returns quietly when that mission or game is absent. Here hasMoreResults
	/// comes from each pack itself instead of its level list.
	/// </summary>
	public void ParseDefaultPacks(UserProfile profile)
	{
		DefaultMission mission = profile.getMissionByID(0);
		
		if (mission == null)
		{
			return;
		}
		
		DefaultGame game = mission.getGameById(0);
		
		if (game == null)
		{
			return;
		}
		
		List<DefaultGamePack> packs = game.packs;
		
		// Deletion marking runs only when the incoming list is non-empty. Example: profile packs 4
		// and 5 with incoming packs 5 and 6 flag pack 4 true and pack 5 false, and pack 6 is added
		// by the loop below.
		if (packs.Count > 0)
		{
			// Mark packs for deletion if the flag is set
			if (MarkPacksForDeletionEnabled)
			{
				MarkPacksForDeletion(packs, profile);
			}
			
			foreach (DefaultGamePack pack in packs)
			{
				var p = pack as DefaultGamePack;
				
				if (p.packId > 0)
				{
					DefaultGamePack existingPack = profile.getGamePackById(p.packId);
					if (existingPack != null)
					{
						profile.packs.Remove(existingPack);
					}
					
					profile.packs.Add(p);
				}
				else if (pack.packId == -1)
				{
					foreach (DefaultGameLevel level in p.Levels)
					{
						if (level.GameLevelId == -1)
						{
							profile.myLevelObjects.Clear();
							profile.myLevelObjects.AddRange(level.GameObjects);
						}
						else
						{
							DefaultGameLevel existingLevel = profile.savedPack.getGameLevelById(level.GameLevelId);
							if (existingLevel != null)
							{
								profile.savedPack.Levels.Remove(existingLevel);
							}
							
							profile.savedPack.Levels.Add(level);
						}
					}
					
					profile.savedPack.hasMoreResults = pack.hasMoreResults;
				}
				else if (pack.packId == -2)
				{
					foreach (DefaultGameLevel level in p.Levels)
					{
						DefaultGameLevel existingLevel = profile.communityPack.getGameLevelById(level.GameLevelId);
						if (existingLevel != null)
						{
							profile.communityPack.Levels.Remove(existingLevel);
						}
						
						profile.communityPack.Levels.Add(level);
					}
					
					profile.communityPack.hasMoreResults = pack.hasMoreResults;
				}
			}
		}
	}

	/// <summary>
	/// Flags each existing profile mission whose missionId is absent from the given list and clears
	/// the flag on those present. The copy is iterated while flags are written to profile.missions
	/// at the same index.
	/// </summary>
	private void MarkMissionsForDeletion(List<DefaultMission> missions, UserProfile profile)
	{
		Debug.Log("Running AppDataHelper.MarkMissonsForDeletion()...");
		List<DefaultMission> existingMissions = new List<DefaultMission>(profile.missions);
		
		for (int i = 0; i < existingMissions.Count; i++)
		{
			bool found = false;
			foreach (DefaultMission game in missions)
			{
				if (existingMissions[i].missionId == game.missionId)
				{
					found = true;					
					break;
				}
			}
			profile.missions[i].ReadyForDeletion = !found;
		}		
	}

	/// <summary>
	/// Same matching as MarkMissionsForDeletion, applied to profile.packs by packId. Packs only in
	/// the incoming list are not touched here.
	/// </summary>
	private void MarkPacksForDeletion(List<DefaultGamePack> packs, UserProfile profile)
	{
		Debug.Log("Running AppDataHelper.MarkPacksForDeletion()...");
		List<DefaultGamePack> existingPacks = new List<DefaultGamePack>(profile.packs);
		
		for (int i = 0; i < existingPacks.Count; i++)
		{
			bool found = false;
			foreach (DefaultGamePack p in packs)
			{
				if (existingPacks[i].packId == p.packId)
				{
					found = true;
					break;
				}
			}
			profile.packs[i].ReadyForDeletion = !found;
		}		
	}
	
	public void ParseMessages(AppResponse appResponse, UserProfile profile, Action<MessageData> onHandleMessages)
	{
		// This overload clears the shared message list first, so it holds only this response's
		// messages. The MessageListResponse overload below appends without clearing.
		MenuManager.Instance.profiles.messageList.Clear();
		
		if (appResponse.messages != null && appResponse.messages.count > 0)
		{
			foreach (MessageResponse messageResponse in appResponse.messages.items)
			{
				MessageData message = (MessageData)messageResponse;

				MenuManager.Instance.profiles.messageList.Add(message);
				
				HandleMessage(message, profile);
				
				if (onHandleMessages != null)
				{
					onHandleMessages.Invoke(message);
				}
			}
		}
	}

	/// <summary>
	/// Appending variant. Each message is stored, applied to the profile, then passed to the
	/// optional callback in list order.
	/// </summary>
	public void ParseMessages(MessageListResponse messages, UserProfile profile, Action<MessageData> onHandleMessages = null)
	{
		if (messages != null && messages.count > 0)
		{
			foreach (MessageResponse messageResponse in messages.items)
			{
				MessageData message = (MessageData)messageResponse;
				MenuManager.Instance.profiles.messageList.Add(message);

				HandleMessage(message, profile);

				if (onHandleMessages != null)
				{
					onHandleMessages.Invoke(message);
				}
			}
		}
	}


	/// <summary>
	/// Applies one server message to the profile by its numeric code. Codes in the 2000s touch
	/// tickets, 3000s missions, 4000s games, 5000s packs, 6000s levels, and 7000s objects. Many
	/// codes are accepted without action. Lookups that miss log an error and skip the message
	/// rather than throwing.
	/// </summary>
	private void HandleMessage(MessageData message, UserProfile profile)
	{
		Debug.Log(string.Format("Handling message ({0})...", message.message));		
		switch (message.code)
		{
#region MISC
			case 2001:
				// Purchase Ticket
				break;
                
			case 2002:
				// Use 1 Ticket
				long purchased1 = 0;
				// Adds the value to available tickets and subtracts the same amount from used.
				// Example: updateValue "2" turns available 5 and used 3 into 7 and 1. A
				// non-numeric value changes nothing.
				if (long.TryParse(message.updateValue, out purchased1))
				{
					profile.appInfo.ticketsAvailable += purchased1;
					profile.appInfo.ticketsUsed -= purchased1;
				}
				break;
                
			case 2003:
				// Buy Ticket
				long itemId = 0;
				//figure out which item was purchased, id is in message.ids								
				if (long.TryParse(message.ids, out itemId))
				{
					// Here ids holds a single purchase item id, not the comma list GetIds reads.
					// Only the first matching purchase item is incremented, by exactly one.
					if (itemId > 0)
					{
						//bump up the quantity
						foreach (PurchaseItemData purchase in profile.appInfo.purchaseItems)
						{
							if (itemId == purchase.Id)
							{
								purchase.Quantity++;
								break;
							}
						}
					}
				}
				long purchased2 = 0;
				// The ticket credit is parsed separately from the item id, so a bad id still lets
				// the ticket count rise.
				if (long.TryParse(message.updateValue, out purchased2))
				{
					profile.appInfo.ticketsAvailable += purchased2;
				}
				break;
                
			case 2005:
				// Gift Ticket

				//bump up the quantity
				long giftTicket = 0;
				if (long.TryParse(message.ids, out giftTicket))
				{
					if (giftTicket > 0)
					{
						foreach (PurchaseItemData purchase in profile.appInfo.purchaseItems)
						{
							if (giftTicket == purchase.Id)
							{
								purchase.Quantity++;
								break;
							}
						}
					}
				}
				break;
				
			case 2006:
				// Consume Ticket
				break;
				
			case 2007:
				// Set Available Tickets
				long available = 0;
				if (long.TryParse(message.updateValue, out available))
				{
					// Codes 2007 to 2010 overwrite their counter outright instead of adjusting it,
					// and leave it unchanged when the value does not parse.
					profile.appInfo.ticketsAvailable = available;
				}
				break;
				
			case 2008:
				// Set Earned Tickets
				long earned = 0;
				if (long.TryParse(message.updateValue, out earned))
				{
					profile.appInfo.ticketsEarned = earned;
				}
				break;
				
			case 2009:
				// Set Purchased Tickets
				long purchased = 0;
				if (long.TryParse(message.updateValue, out purchased))
				{
					profile.appInfo.ticketsPurchased = purchased;
				}
				break;
				
			case 2010:
				// Set Used Tickets
				long used = 0;
				if (long.TryParse(message.updateValue, out used))
				{
					profile.appInfo.ticketsUsed = used;
				}
				break;

			case 2011:
				// Store Mission Update Timestamp is used to trigger new data update check
				long timestamp = 0;
                // The parse result is ignored, so an unparsable value stores a timestamp of 0.
                long.TryParse(message.updateValue, out timestamp);
				MenuManager.Instance.StoreMissionUpdateTimestamp(timestamp);
				break;
#endregion

#region APP
			case 3001:
				// Score Mission

				// Get prerequisite data
				var ivals = GetIds(message);
				// GetIds adds a key only for a token that parsed. The indexer here requires ids to
				// start with a numeric mission token, or the dictionary throws.
				DefaultMission curMission = profile.getMissionByID(ivals["mission"]);

				if (curMission == null)
				{
					UnityEngine.Debug.LogError("Skipping scoring mission because mission " + ivals["mission"] + " does not exist locally!");
					break;
				}
				
				// Update the score
				int score = 0;
				if (int.TryParse(message.updateValue, out score))
				{
					// Scores are kept in slot 0. An empty score list gets one ScoreData, and the
					// slot's points are then overwritten, not compared with the old value.
					if (curMission.scores.Count == 0)
					{
						curMission.scores.Add(new ScoreData());
					}
					curMission.scores[0].points = score;
					
					Debug.Log("Score parsed for mission: " + curMission.missionId + ", value: " + score);
				}
				else
				{
					Debug.LogError("Mission score couldn't be parsed");
					break;
				}
				
				break;
				
			case 3002:
				// Complete Mission

				var missionVals = GetIds(message);
				DefaultMission curCompleteMission = profile.getMissionByID(missionVals["mission"]);
				if (curCompleteMission == null)
				{
					UnityEngine.Debug.LogError("Skipping completing mission because mission " + missionVals["mission"] + " does not exist locally!");
					break;
				}
				try
				{
					// Parsing ignores case, so "completed" and "COMPLETED" both map. An unknown
					// name throws, and the catch logs it and leaves the status as it was.
					curCompleteMission.InviteStatus = (MissionInviteStatus)System.Enum.Parse(typeof(MissionInviteStatus), message.updateValue, true);

					if (curCompleteMission.InviteStatus == MissionInviteStatus.COMPLETED)
					{
						// The analytic is sent for every 3002 message that sets COMPLETED, even if
						// the mission was already completed.
						ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Mission_Completed, curCompleteMission.missionId);
					}
				}
				catch (Exception e)
				{
					Debug.LogError(e.Message);
					Debug.LogError(message.updateValue + " could not be parsed into MissionInviteStatus.  Most likely this will occur on production server");
					break;
				}
                
				break;
				
			case 3003:
				// Unlock Mission
				break;
				
			case 3004:
                // Consume Mission Ticket
				break;
			case 3005:
				// Set Start Time
				break;
				
			case 3006:
				// Set End Time
				break;
				
			case 3007:
				// Set Mission Completed
				var missionValsCompleted = GetIds(message);
				DefaultMission curCompleteMissionCompleted = profile.getMissionByID(missionValsCompleted["mission"]);
				if (curCompleteMissionCompleted == null)
				{
					UnityEngine.Debug.LogError("Skipping completing mission because mission " + missionValsCompleted["mission"] + " does not exist locally!");
				}
				else
				{
					try
					{
						bool completed = false;
						// A value that is not "true" or "false" (in any case) fails TryParse and
						// leaves the flag unchanged.
						if (bool.TryParse(message.updateValue, out completed))
						{
							curCompleteMissionCompleted.completed = completed;
						}
					}
					catch (Exception e)
					{
						Debug.LogError(e.Message);
						Debug.LogError(message.updateValue + " could not be parsed into bool.");
						break;
					}
				}
				
				break;
#endregion

#region GAME
			case 4001:
				//Score Game
				var gameVals = GetIds(message);
				DefaultGame curGame = null;
				
				// The mission and game keys must both be present in ids, as in "3,1" for mission
				// 3, game 1.
				DefaultMission curGameMission = profile.getMissionByID(gameVals["mission"]);
				if (curGameMission == null)
				{
					UnityEngine.Debug.LogError("Skipping scoring game because mission " + gameVals["mission"] + " does not exist locally!");
				}
				else
				{
					curGame = curGameMission.getGameById(gameVals["game"]);
					if (curGame == null)
					{
						UnityEngine.Debug.LogError("Skipping scoring game because game " + gameVals["game"] + " does not exist locally!");
						break;
					}
					
					int curGameScore = 0;
					if (int.TryParse(message.updateValue, out curGameScore))
					{
						if (curGame.scores.Count == 0)
						{
							curGame.scores.Add(new ScoreData());
						}
						curGame.scores[0].points = curGameScore;
						
						Debug.Log("Score parsed for game: " + curGame.gameId + ", value: " + curGameScore);
					}
					else
					{
						Debug.LogError("Game score couldn't be parsed");
						break;
					}
				}

				break;
				
			case 4002:
				// Complete Game

				var completeGameVals = GetIds(message);
				DefaultGame curGameComplete = null;

				DefaultMission curCompleteGameMission = profile.getMissionByID(completeGameVals["mission"]);
				if (curCompleteGameMission == null)
				{
					UnityEngine.Debug.LogError("Skipping completing game because mission " + completeGameVals["mission"] + " does not exist locally!");
				}
				else
				{
					curGameComplete = curCompleteGameMission.getGameById(completeGameVals["game"]);
					if (curGameComplete == null)
					{
						UnityEngine.Debug.LogError("Skipping completing game because game " + completeGameVals["game"] + " does not exist locally!");
					}
					else
					{
						// Completing a game only sets its flag. Nothing else is unlocked here,
						// unlike level completion.
						curGameComplete.completed = true;
					}
				}
				break;
				
			case 4003:
				// Unlock Game
				break;
				
			case 4004:
				// Prerequisites Already Complete
				break;
				
			case 4005:
				// Set Start Time
				break;
				
			case 4006:
				// Set End Time
				break;
#endregion

#region PACK
			case 5001:
				// Load Pack?
				break;
				
			case 5002:
				// Complete Pack
				// Find game pack
				var packDataComplete = GetIds(message);
				DefaultGamePack curPack = null;

				// Mission 0 with game 0 addresses a pack held directly on the profile, as in
				// "0,0,7". Any other pair walks mission → game → pack.
				if (packDataComplete["mission"] == 0 && packDataComplete["game"] == 0)
				{
					curPack = profile.getGamePackById(packDataComplete["pack"]);
				}
				else
				{
					DefaultMission curPackMission = profile.getMissionByID(packDataComplete["mission"]);
					if (curPackMission == null)
					{
						UnityEngine.Debug.LogError("Skipping completing pack because mission " + packDataComplete["mission"] + " does not exist locally!");
						break;
					}
					
					DefaultGame curPackGame = curPackMission.getGameById(packDataComplete["game"]);
					if (curPackGame == null)
					{
						UnityEngine.Debug.LogError("Skipping completing pack because game " + packDataComplete["game"] + " does not exist locally!");
						break;
					}
					
					curPack = curPackGame.getPackById(packDataComplete["pack"]);
				}
				
				if (curPack == null)
				{
					UnityEngine.Debug.LogError("Skipping completing pack because pack " + packDataComplete["pack"] + " does not exist locally!");
				}
				else
				{
					curPack.completed = true;
				}
				break;
				
			case 5003:
				// Purchase Pack?
				break;
				
			case 5004:
				// Prerequsites Already Complete
				break;
				
			case 5005:
                int packId = 0;
                // ids holds a bare pack id here. A failed parse leaves 0, which is then looked up
                // as pack 0.
                int.TryParse(message.ids, out packId);
                DefaultGamePack downloadedPack = profile.getGamePackById(packId);
                if (downloadedPack != null)
                {
					downloadedPack.downloaded = true;	
				}
				break;
					
			case 5006:
				// Load Notification
				break;
#endregion

#region LEVEL
			case 6001:
				// Score Level

				// Find level
				var levelDataScore = GetIds(message);
				DefaultGameLevel curLevel = null;

				// Same addressing as pack completion, extended by a fourth token for the level, as
				// in "0,0,7,10" or "3,1,7,10".
				if (levelDataScore["mission"] == 0 && levelDataScore["game"] == 0)
				{
					curLevel = profile.getGameLevelById(levelDataScore["pack"], levelDataScore["level"]);
				}
				else
				{
					DefaultMission curLevelMission = profile.getMissionByID(levelDataScore["mission"]);
					if (curLevelMission == null)
					{
						UnityEngine.Debug.LogError("Skipping scoring level because mission " + levelDataScore["mission"] + " does not exist locally!");
						break;
					}

					DefaultGame curLevelGame = curLevelMission.getGameById(levelDataScore["game"]);
					if (curLevelGame == null)
					{
						UnityEngine.Debug.LogError("Skipping scoring level because game " + levelDataScore["game"] + " does not exist locally!");
						break;
					}

					DefaultGamePack curLevelPack = curLevelGame.getPackById(levelDataScore["pack"]);
					if (curLevelPack == null)
					{
						UnityEngine.Debug.LogError("Skipping scoring level because pack " + levelDataScore["pack"] + " does not exist locally!");
						break;
					}

					curLevel = curLevelPack.getGameLevelById(levelDataScore["level"]);
				}

				if (curLevel == null)
				{
					UnityEngine.Debug.LogError("Skipping scoring level because level " + levelDataScore["level"] + " does not exist locally!");
					break;
				}
                
				// Update the score
				int curLevelScore = 0;
				if (int.TryParse(message.updateValue, out curLevelScore))
				{
					if (curLevel.scores.Count == 0)
					{
						curLevel.scores.Add(new ScoreData());
					}
					curLevel.scores[0].points = curLevelScore;
					
					Debug.Log("Score parsed for level: " + curLevel.GameLevelId + ", value: " + curLevelScore);
				}
				else
				{
					Debug.LogError("Level score couldn't be parsed");
					break;
				}
                break;
				
			case 6002:
				// Complete Level

				var levelData = GetIds(message);
				var curCompleteLevel = default(DefaultGameLevel);
				var curCompleteLevelPack = default(DefaultGamePack);

				// In the profile-level case the pack is also fetched, so the next level can be
				// unlocked below.
				if (levelData["mission"] == 0 && levelData["game"] == 0)
				{
					curCompleteLevelPack = profile.getGamePackById(levelData["pack"]);
					curCompleteLevel = profile.getGameLevelById(levelData["pack"], levelData["level"]);
				}
				else
				{
					DefaultMission curCompleteLevelMission = profile.getMissionByID(levelData["mission"]);
					if (curCompleteLevelMission == null)
					{
						UnityEngine.Debug.LogError("Skipping completing level because mission " + levelData["mission"] + " does not exist locally!");
						break;
					}

					DefaultGame curCompleteLevelGame = curCompleteLevelMission.getGameById(levelData["game"]);
					if (curCompleteLevelGame == null)
					{
						UnityEngine.Debug.LogError("Skipping completing level because game " + levelData["game"] + " does not exist locally!");
						break;
					}

					curCompleteLevelPack = curCompleteLevelGame.getPackById(levelData["pack"]);
					if (curCompleteLevelPack == null)
					{
						UnityEngine.Debug.LogError("Skipping completing level because pack " + levelData["pack"] + " does not exist locally!");
						break;
					}

					curCompleteLevel = curCompleteLevelPack.getGameLevelById(levelData["level"]);
				}
               
                                
				if (curCompleteLevel == null)
				{
					UnityEngine.Debug.LogError("Skipping completing level because level " + levelData["level"] + " does not exist locally!");
				}
				else
				{
					curCompleteLevel.completed = true;
					curCompleteLevel.locked = false;

					if (curCompleteLevelPack != null)
					{
						// The next level is found by list position, not by id. Example: completing
						// the level at index 2 of 5 unlocks index 3. Completing the last level
						// unlocks nothing.
						int curLevelIndex = curCompleteLevelPack.Levels.IndexOf(curCompleteLevel);

						//unlock next level if possible
						int nextIdex = curLevelIndex + 1;

						if (nextIdex < curCompleteLevelPack.Levels.Count)
						{
							curCompleteLevelPack.Levels[nextIdex].locked = false;
						}						
					}
				}
                break;
				
			case 6003:
				// Unlock Level
				break;
				
			case 6004:
				// Prerequisites Already Complete
				break;
				
			case 6005:
				// Set Start Time
				break;
				
			case 6006:
				Debug.LogWarning("Level Tickets code recv'd");
				break;
#endregion

#region OBJECT
			case 7001:
				// Score Object

				// Find the object's level
				var levelObjectDataScore = GetIds(message);
				DefaultGameLevel curObjectLevel = null;

				// Objects need five tokens: mission, game, pack, level and object, such as
				// "0,0,7,10,42". The level is resolved first, then the object within it.
				if (levelObjectDataScore["mission"] == 0 && levelObjectDataScore["game"] == 0)
				{
					curObjectLevel = profile.getGameLevelById(levelObjectDataScore["pack"], levelObjectDataScore["level"]);
				}
				else
				{
					DefaultMission curLevelObjectMission = profile.getMissionByID(levelObjectDataScore["mission"]);
					if (curLevelObjectMission == null)
					{
						UnityEngine.Debug.LogError("Skipping scoring object because mission " + levelObjectDataScore["mission"] + " does not exist locally!");
						break;
					}
					
					DefaultGame curLevelObjectGame = curLevelObjectMission.getGameById(levelObjectDataScore["game"]);
					if (curLevelObjectGame == null)
					{
						UnityEngine.Debug.LogError("Skipping scoring object because game " + levelObjectDataScore["game"] + " does not exist locally!");
						break;
					}

					DefaultGamePack curLevelObjectPack = curLevelObjectGame.getPackById(levelObjectDataScore["pack"]);
					if (curLevelObjectPack == null)
					{
						UnityEngine.Debug.LogError("Skipping scoring object because pack " + levelObjectDataScore["pack"] + " does not exist locally!");
						break;
					}

					curObjectLevel = curLevelObjectPack.getGameLevelById(levelObjectDataScore["level"]);
				}

				if (curObjectLevel == null)
				{
					UnityEngine.Debug.LogError("Skipping scoring object because level " + levelObjectDataScore["level"] + " does not exist locally!");
					break;
				}

				DefaultGameLevelObject curLevelObject = curObjectLevel.getLevelObjectById(levelObjectDataScore["object"]);
				if (curLevelObject == null)
				{
					UnityEngine.Debug.LogError("Skipping scoring object because object " + levelObjectDataScore["object"] + " does not exist locally!");
					break;
				}
				
				// Update the score
				int curLevelObjectScore = 0;
                if (int.TryParse(message.updateValue, out curLevelObjectScore))
                {
                	if (curLevelObject.scores.Count == 0)
                    {
                        curLevelObject.scores.Add(new ScoreData());
                    }
                    curLevelObject.scores[0].points = curLevelObjectScore;
					
					Debug.Log("Score parsed for object: " + curLevelObject.GameObjectId + ", value: " + curLevelObjectScore);
                }
				else
				{
					Debug.LogError("Object score couldn't be parsed");
					break;
				}
                break;
				
			case 7002:
				// Complete Object
				break;
				
			case 7003:
				// Unlock Object
				break;
				
			case 7004:
				// Prerequisites Already Complete
				break;
				
			case 7005:
				// Set Start Time
				break;
				
			case 7006:
				Debug.LogWarning("Object Tickets code recv'd");
				break;
#endregion
				
			// Unknown codes are logged as warnings and otherwise ignored, so new server codes do
			// not break parsing.
			default:
				Debug.LogWarning(string.Format("A message with code {0} came in. I didn't know what to do with it...", message.code));
				break;
		}
	}

	/// <summary>
	/// Splits ids on commas and maps positions to fixed keys: first mission, then game, pack, level
	/// and object. Example: "12, 3, 7" yields mission 12, game 3 and pack 7. A token that is not an
	/// integer leaves its key absent rather than set to 0.
	/// </summary>
	public Dictionary<string, int> GetIds(MessageData message)
	{
		Dictionary<string, int> ints = new Dictionary<string, int>();
		
		// Tokens are trimmed before parsing, so spaces after commas are accepted. An empty ids
		// string gives one empty token, and no keys.
		string[] tokens = message.ids.Split(new char[] {','});
		int size = tokens.Length;
		int value = 0;

		if (size >= 1 && int.TryParse(tokens[0].Trim(), out value))
		{
			ints["mission"] = value;
		}

		if (size >= 2 && int.TryParse(tokens[1].Trim(), out value))
		{
			ints["game"] = value;
		}

		if (size >= 3 && int.TryParse(tokens[2].Trim(), out value))
		{
			ints["pack"] = value;
		}

		if (size >= 4 && int.TryParse(tokens[3].Trim(), out value))
		{
			ints["level"] = value;
		}

		if (size >= 5 && int.TryParse(tokens[4].Trim(), out value))
		{
			ints["object"] = value;
		}

		return ints;
	}
	#endregion


	#region COALESCIAN FUNCTIONS

	/// <summary>
	/// Entry point of the merge used by GetScoreResponse. It works on a snapshot of
	/// missionResponses and builds new response objects at every level.
	/// </summary>
	private MissionResponse[] Coalesce()
	{
		MissionResponse[] missions = CoalesceMissions(missionResponses.ToArray());

		return missions;
	}

	/// <summary>
	/// Groups missions by missionId in first-seen order. Each group's game lists are concatenated,
	/// then the combined games are merged recursively. A group keeps the invite status and action
	/// of its first occurrence.
	/// </summary>
	private MissionResponse[] CoalesceMissions(MissionResponse[] missions)
	{
		List<MissionResponse> mission_response_list = new List<MissionResponse>();

		MissionResponse m = null;

		foreach (MissionResponse mission in missions)
		{
			m = mission_response_list.Find(obj => obj.missionId == mission.missionId);

			if (m == null)
			{
				m = new MissionResponse();
				m.missionId = mission.missionId;
				m.inviteStatus = mission.inviteStatus;
				m.games = new GameListResponse();
				m.games.items = new List<GameResponse>();
				m.action = mission.action;

				mission_response_list.Add(m);
			}
			
			// A fresh list is built each pass, so the new group never shares a games list with an
			// input mission.
			List<GameResponse> list = new List<GameResponse>(m.games.items);

			list.AddRange(mission.games.items);
			
			m.games.items = list;
			m.games.count = list.Count;
		}

		foreach (MissionResponse r in mission_response_list)
		{
			r.games.items = CoalesceGames(r.games.items);
			r.games.count = r.games.items.Count;
		}

		return mission_response_list.ToArray();
	}

	/// <summary>
	/// Same grouping one level down, by gameId. Pack lists are concatenated per game and then
	/// merged by CoalescePacks.
	/// </summary>
	private List<GameResponse> CoalesceGames(List<GameResponse> games)
	{
		List<GameResponse> game_response_list = new List<GameResponse>();

		GameResponse g = null;

		foreach (GameResponse game in games)
		{
			g = game_response_list.Find(obj => obj.gameId == game.gameId);

			if (g == null)
			{
				g = new GameResponse();
				g.gameId = game.gameId;
				g.packs = new PackListResponse();
				g.packs.items = new List<PackResponse>();
				g.action = game.action;

				game_response_list.Add(g);
			}

			List<PackResponse> list = new List<PackResponse>(g.packs.items);

			list.AddRange(game.packs.items);

			g.packs.items = list;
			g.packs.count = list.Count;
		}

		foreach (GameResponse r in game_response_list)
		{
			r.packs.items = CoalescePacks(r.packs.items);
			r.packs.count = r.packs.items.Count;
		}

		return game_response_list;
	}

	/// <summary>
	/// Groups packs by packId. The first occurrence supplies packType and action, and levels are
	/// concatenated and merged by CoalesceLevels.
	/// </summary>
	private List<PackResponse> CoalescePacks(List<PackResponse> packs)
	{
		List<PackResponse> pack_response_list = new List<PackResponse>();

		PackResponse p = null;

		foreach (PackResponse pack in packs)
		{
			p = pack_response_list.Find(obj => obj.packId == pack.packId);

			if (p == null)
			{
				p = new PackResponse();
				p.packId = pack.packId;
				p.levels = new GameLevelListResponse();
				p.levels.items = new List<GameLevelResponse>();
				p.action = pack.action;
				p.packType = pack.packType;

				pack_response_list.Add(p);
			}

			List<GameLevelResponse> list = new List<GameLevelResponse>(p.levels.items);

			list.AddRange(pack.levels.items);

			p.levels.items = list;
			p.levels.count = list.Count;
		}

		foreach (PackResponse r in pack_response_list)
		{
			r.levels.items = CoalesceLevels(r.levels.items);
			r.levels.count = r.levels.items.Count;
		}

		return pack_response_list;
	}

	/// <summary>
	/// Groups levels by gameLevelId. Objects are concatenated and merged afterwards. The first
	/// occurrence supplies allocateTickets and action.
	/// </summary>
	private List<GameLevelResponse> CoalesceLevels(List<GameLevelResponse> levels)
	{
		List<GameLevelResponse> level_response_list = new List<GameLevelResponse>();

		GameLevelResponse l = null;

		foreach (GameLevelResponse level in levels)
		{
			l = level_response_list.Find(obj => obj.gameLevelId == level.gameLevelId);

			if (l == null)
			{
				l = new GameLevelResponse();
				l.gameLevelId = level.gameLevelId;
				l.allocateTickets = level.allocateTickets;
				l.gameObjects = new GameObjectListResponse();
				l.gameObjects.items = new List<GameObjectResponse>();
				l.scores = new ScoreListResponse();
				l.action = level.action;

				level_response_list.Add(l);
			}

			List<GameObjectResponse> list = new List<GameObjectResponse>(l.gameObjects.items);

			list.AddRange(level.gameObjects.items);

			l.gameObjects.items = list;
			l.gameObjects.count = list.Count;

			// The score kept is the highest in this occurrence's list. Ties keep the earliest:
			// points 5, 9, 9 keep the first 9. When the same level appears again with scores, its
			// own top replaces the earlier one rather than being compared with it.
			if (level.scores != null && level.scores.items != null)
			{
				ScoreResponse top = null;
				foreach (ScoreResponse s in level.scores.items)
				{
					if (top == null)
					{
						top = s;
					}
					else if (s.points > top.points)
					{
						top = s;
					}
				}
				l.scores.items = new List<ScoreResponse>(new ScoreResponse[] { top });
			}
		}

		foreach (GameLevelResponse r in level_response_list)
		{
			r.gameObjects.items = CoalesceObjects(r.gameObjects.items);
			r.gameObjects.count = r.gameObjects.items.Count;
		}

		return level_response_list;
	}

	/// <summary>
	/// Groups objects by gameObjectId. Score selection works as in CoalesceLevels, so the last
	/// occurrence that carries scores decides the kept top score.
	/// </summary>
	private List<GameObjectResponse> CoalesceObjects(List<GameObjectResponse> objects)
	{
		List<GameObjectResponse> obj_response_list = new List<GameObjectResponse>();

		GameObjectResponse o = null;

		foreach (GameObjectResponse go in objects)
		{
			o = obj_response_list.Find(obj => obj.gameObjectId == go.gameObjectId);

			if (o == null)
			{
				o = new GameObjectResponse();
				o.gameObjectId = go.gameObjectId;
				o.allocateTickets = go.allocateTickets;
				o.scores = new ScoreListResponse();
				o.action = go.action;

				obj_response_list.Add(o);
			}

			if (go.scores != null && go.scores.items != null)
			{
				ScoreResponse top = null;
				foreach (ScoreResponse s in go.scores.items)
				{
					if (top == null)
					{
						top = s;
					}
					else if (s.points > top.points)
					{
						top = s;
					}
				}
				o.scores.items = new List<ScoreResponse>(new ScoreResponse[] { top });
			}
		}

		return obj_response_list;
	}
	#endregion

	#region CLEAR
	/// <summary>
	/// Drops all builder state, including the accumulated mission list and the profile captured by
	/// the constructor.
	/// </summary>
	public void Clear()
	{
		appResponse = null;
		currentProfile = null;
		gameResponse = null;
		levelData = null;
		levelObjectData = null;
		levelObjectResponse = null;
		levelResponse = null;
		missionResponse = null;
		missionResponses = null;
		packData = null;
		packResponse = null;
	} 
	#endregion

	/// <summary>
	/// Builds a profile from the response's profile sections and merges its missions, without
	/// storing it in MenuManager or processing messages. The response must carry profile info.
	/// </summary>
	public UserProfile CreateProfile(AppResponse appResponse)
	{		
		UserProfile profile = new UserProfile(			
			appResponse.profile.profileInfo.accountId,
			appResponse.profile.profileInfo,
			appResponse.profile.appInfo,
			appResponse.profile.friendInfo);
		
		ParseMissions(appResponse.missions, profile);
		
		return profile;
	}
}
