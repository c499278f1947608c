/*
 * Lazy shared store for the player's profile slots and online status. The list is loaded from
 * storage and padded with blank profiles up to FFConstants.MAX_PROFILES; a slot counts as used
 * only when its name is non-empty. The active profile and the friend's profile are each marked by
 * their own flag, so one profile can hold both. Status changes are passed to statusObserver before
 * being stored.
 */
using UnityEngine;
using System.Collections.Generic;


public class UserData
{
	private static UserData instance;

	public UserData()
	{
		loadProfiles();
		status = UserStatus.NONE;
	}

	public UserStatusDelegator statusObserver {get; set;}
	public string userName { get; set; }

	public List<UserProfileData> profiles { get; private set; }
	public UserStatus status { get; private set; }
	public GAME_TYPE playingGame { get; set; }

	public string computerLogo { get; set; } //the right side team logo, whether AI or another human

	public static UserData sharedUser()
	{
		if (instance == null) 
		{
			// Created on the first call, which also loads profiles from storage.
			instance = new UserData();
		}
		
		return instance;
	}
	
	public void loadProfiles()
	{
		profiles = FFUtility.LoadProfilesFromStorage();
		
		// Only pads; a list loaded at or over MAX_PROFILES is kept as is. Example: two stored
		// profiles and MAX_PROFILES of four gives two blanks added at indexes 2 and 3.
		for (int i = profiles.Count; i < FFConstants.MAX_PROFILES; i++) 
		{
			UserProfileData profile = new UserProfileData();
			
			profile.isUsedByFriend = false;
			profile.isUsersDefaultProfile = false;
			profile.totalGamesPlayed = 0;
			profile.totalWins = 0;
			profile.totalLosses = 0;
			profile.totalTies = 0;
			
			profiles.Add(profile);
		}
	}
	
	public void saveProfiles()
	{
		FFUtility.SaveProfilesToStorage(profiles);
	}
	
	public int profileCount()
	{
		int profileCount = 0;
		
		foreach (UserProfileData profile in profiles)
		{
			// Blank padding slots have empty names, so only filled slots are counted.
			if (!string.IsNullOrEmpty(profile.pUserName))
			{
				++profileCount;
			}
		}
		
		return profileCount;
	}
	
	public void changeStatusTo(UserStatus newStatus)
	{
		// Repeating the current status does nothing and tells no observer.
		if (newStatus == this.status)
		{
			return;
		}
		
		if (statusObserver.IsNotNull())
		{
			// The observer is called while status still holds the old value.
			this.statusObserver.userChangedStatusFromTo(status, newStatus);
		}
		
		this.status = newStatus;
	}
	
	public bool setActiveProfile(int profileindex)
	{
		bool wasSet = false;
		
		//first set all the profiles to default to false
		for (int i = 0; i < profiles.Count; ++i)
		{
			UserProfileData personProfile = profiles[i];
			// Every other profile is cleared first, so at most one is active; an index out of
			// range or a blank slot leaves none active and returns false.
			if (profileindex == i && !string.IsNullOrEmpty(personProfile.pUserName))
			{
				personProfile.isUsersDefaultProfile = true;
				wasSet = true;
			} 
			else
			{
				personProfile.isUsersDefaultProfile = false;
			}
		}
		
		return wasSet;
	}
	
	public bool removeProfileAtIndex(int profileIndex)
	{
		// Refuses when exactly one used profile remains, so a player cannot remove their last
		// profile.
		if (profileCount() == 1)
		{
			Debug.Log("There is only one profile and it cannot be removed until there are 2 or more!");
			return false;
		}
		
		// The bound is MAX_PROFILES, not the list's count; padding normally makes these equal.
		if (profileIndex >= FFConstants.MAX_PROFILES || profileIndex < 0)
		{
			Debug.LogError("The parameter 'profileIndex' passed to UserProfileData::removeProfileAtIndex was out of range with the value: "+profileIndex);
			return false;
		}
		
		UserProfileData profile = profiles[profileIndex];
		bool wasDefaultProfile = profile.isUsersDefaultProfile;
		profiles.Remove(profile);
		profile = new UserProfileData();
		// A blank goes back in at the same index so the other profiles keep their positions.
		profiles.Insert(profileIndex, profile);
		
		if (wasDefaultProfile)
		{
			int count = 0;
			int innerCount;
			// Tries indexes from 0 upward until one is a named slot. Example: removing default
			// slot 0 leaves it blank, so index 0 fails and index 1 becomes active if named; with
			// no named slot, none is active.
			do
			{
				innerCount = count; // prevents the error "Warning !!! body of a loop is empty"
				++count;
			}
			while (setActiveProfile(innerCount) == false && count < FFConstants.MAX_PROFILES);
		}
		return true;
	}
	
	public int getActiveProfileIndex()
	{
		// Stays -1 when no profile is flagged; otherwise the first flagged index is returned.
		int activeProfileIndex = -1;
		for (int i = 0; i < this.profiles.Count; ++i)
		{
			if (this.profiles[i].isUsersDefaultProfile == true)
			{
				activeProfileIndex = i;
				break;
			}
		}
		return activeProfileIndex;
	}

	public UserProfileData GetActiveProfile()
	{
		// Stays null when no profile is flagged as the user's default.
		UserProfileData profile = null;

		foreach (UserProfileData iter in this.profiles)
		{
			if (iter.isUsersDefaultProfile == true)
			{
				profile = iter;
				break;
			}
		}
		return profile;
	}

	/// <summary>
	/// Same rules as setActiveProfile, but on the friend flag, which is separate from the default
	/// flag.
	/// </summary>
	public bool setActiveFriendProfile(int profileIndex)
	{
		bool wasSet = false;
		
		//first set all the profiles to default to false
		for (int i = 0; i < profiles.Count; ++i)
		{
			UserProfileData personProfile = profiles[i];
			if (profileIndex == i && !string.IsNullOrEmpty(personProfile.pUserName))
			{
				personProfile.isUsedByFriend = true;
				wasSet = true;
			} 
			else
			{
				personProfile.isUsedByFriend = false;
			}
		}
		
		return wasSet;
	}
	
	public int getActiveFriendProfileIndex()
	{
		// Stays -1 when no profile is flagged for a friend.
		int activeFriendProfileIndex = -1;
		for (int i = 0; i < this.profiles.Count; ++i)
		{
			if (this.profiles[i].isUsedByFriend == true)
			{
				activeFriendProfileIndex = i;
				break;
			}
		}
		return activeFriendProfileIndex;
	}

	public UserProfileData GetActiveFriendProfile()
	{
		// Stays null when no profile is flagged for a friend.
		UserProfileData profile = null;

		for( int index=0; index<this.profiles.Count; index++ )
		{
			UserProfileData iter = this.profiles[index];
			
			if( iter.isUsedByFriend == true )
			{
				profile = iter;
				break;
			}
		}

		return profile;
	}

	/*	REQUESTED PEER STATUS DATA FORMAT
	 * 
	 * Dictionary<STRING, OBJECT> data = new Dictionary<STRING, OBJECT>();
	 * data["name"] = STRING <userName>;
	 * data["leagueIndex"] = STRING <leagueIndex>;
	 * data["teamLogo"] = STRING <teamLogo>;
	 * data["status"] = STRING <'UserStatus.toString()'>;
	 */
	public Dictionary<string, object> queryStatusData()
	{
		// Stays null when there is no active profile, so callers get null rather than an empty
		// dictionary.
		Dictionary<string, object> statusObject = null;
		UserProfileData activeProfile = GetActiveProfile();
		if (activeProfile.IsNotNull())
		{
			statusObject = new Dictionary<string, object>();
			
			statusObject["name"] = activeProfile.pUserName;
			statusObject["leagueIndex"] = activeProfile.pTeamLeague;
			statusObject["teamLogo"] = activeProfile.pTeamLogo;
			statusObject["status"] = status.ToString();
		}
		
		return statusObject;
	}
}
