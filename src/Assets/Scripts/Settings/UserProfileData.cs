/*
 * Holds one player profile: name, league, team logo, game counters and the default and friend
 * flags. Every constructor goes through initUserProfileData, so the three strings are never null
 * afterwards. Newtonsoft serializes all public properties except isUsedByFriend, which is marked
 * JsonIgnore and so is not kept by serialization.
 */
using Newtonsoft.Json;


public class UserProfileData
{
	/// <summary>
	/// Gives a blank profile with all three strings empty; UserData fills unused slots with these.
	/// </summary>
	public UserProfileData() : this(null, null, null) {}

	public UserProfileData(string in_userName, string in_leagueId, string in_teamLogo)
	{
		initUserProfileData(in_userName, in_leagueId, in_teamLogo);
	}


	public string pUserName { get; set; }
	public string pTeamLeague { get; set; }
	public string pTeamLogo { get; set; }
	
	public int totalGamesPlayed { get; set; }
	public int totalWins { get; set; }
	public int totalLosses { get; set; }
	public int totalTies { get; set; }

	public bool isUsersDefaultProfile { get; set; }
	[JsonIgnore]
	public bool isUsedByFriend { get; set; }

	/// <summary>
	/// A null argument becomes an empty string rather than staying null; returns this so a call can
	/// be chained, as createProfileWithName's constructor use relies on.
	/// </summary>
	public UserProfileData initUserProfileData(string in_userName, string in_teamLeague, string in_teamLogo = null)
	{
		// So we don't point to shared strings, we always make a copy
		if (Extensions.IsNull(in_userName))
		{
			pUserName = string.Empty;
		}
		else
		{
			pUserName = string.Copy(in_userName);
		}
		
		if (Extensions.IsNull(in_teamLeague))
		{
			pTeamLeague = string.Empty;
		}
		else
		{
			pTeamLeague = string.Copy(in_teamLeague);
		}
		
		if (Extensions.IsNull(in_teamLogo))
		{
			pTeamLogo = string.Empty;
		}
		else
		{
			pTeamLogo = string.Copy(in_teamLogo);
		}
		
		return this;
	}

	public void initUserProfileData(IUserProfileData in_userProfile)
	{
		//make sure the passed in profile is not null
		if (Extensions.IsNull(in_userProfile))
		{
			// A null profile leaves this one unchanged.
			return;
		}
		
		// The source has no league here, so pTeamLeague becomes empty.
		initUserProfileData(in_userProfile.pUserNameStr, null, in_userProfile.pTeamLogoStr);
	}
	
	public void profileUserName(string in_userName)
	{
		if (Extensions.IsNull(in_userName))
		{
			// Unlike initUserProfileData, a null name is ignored and the old name kept.
			return;
		}
		this.pUserName = string.Copy(in_userName);
	}
	
	public static UserProfileData createProfileWithName(string name)
	{
		UserProfileData activeProfile = UserData.sharedUser().GetActiveProfile();
		// With no active profile originalLogo is null, and the loop below then only turns down
		// empty names.
		string originalLogo = activeProfile != null ? activeProfile.pTeamLogo : null;

		string randomLeagueIndex = MascotAtlasHelper.Instance.GetRandomLeagueIndex();
		string mascotName = "";
		
		// Draws mascots from one random league until it gets a non-empty name that differs from
		// the active profile's logo, so the new profile looks different from the current one.
		while( string.IsNullOrEmpty(mascotName) || mascotName.Equals(originalLogo) )
		{
			mascotName = MascotAtlasHelper.Instance.GetRandomMascotName( randomLeagueIndex );
		}

		UserProfileData newProfile = new UserProfileData(name, randomLeagueIndex, mascotName);

		return newProfile;
	}
	
	public void incTotalGamesPlayed()
	{
		++this.totalGamesPlayed;
	}
	
	public void intTotalWins()
	{
		++this.totalWins;
	}
	
	public void incTotalLosses()
	{
		++this.totalLosses;
	}
	
	public void incTotalTies()
	{
		++this.totalTies;
	}
}
