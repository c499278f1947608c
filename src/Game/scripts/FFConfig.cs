/*
 * FFConstants collects the keys used to store values in Unity's PlayerPrefs, plus a few fixed
 * limits, defaults and game strings. FFUtility wraps PlayerPrefs to keep these values between
 * sessions. The profile list is stored as one JSON string, the multiplayer mode as an enum member
 * name, and the host flag as an int of 1 or 0. Other gameplay values are read and written by key
 * with typed overloads. The L_ and R_ keys form two parallel sets with matching suffixes, one set
 * for each side of a match.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class FFConstants
{
	/// <summary>
	/// The whole profile list lives under this single key, written by SaveProfilesToStorage and
	/// read by LoadProfilesFromStorage.
	/// </summary>
	public const string 	USER_PROFILES_ARRAY					= "FF PROFILES ARRAY";
	public const int		MAX_PROFILES						= 4;
	public const int		MAX_TEAM_LOGOS						= 6;
	/// <summary>
	/// Format string whose {0} takes a number: string.Format(TEAM_LOGO_STRING, 3) gives
	/// "team_logo3".
	/// </summary>
	public const string 	TEAM_LOGO_STRING					= "team_logo{0}";
	public const string		USER_NAME             				= "name";
	public const string		USER_LEAGUE_INDEX     				= "leagueIndex";
	public const string		USER_TEAM_LOGO						= "teamLogo";
	public const string		USER_STATUS							= "status";
	
	#region Multiplayer
		public const string MP_GAME_MODE 						= "MP_GAME_MODE"; 
		public const string NETWORK_CON							= "NETWORK_CON";
		public const string PEER_NAME 							= "PEER_NAME";
		public const string PEER_LEAGUE 						= "PEER_LEAGUE";
		public const string PEER_LOGO 							= "PEER_LOGO";
		public const string PEER_HASH_KEY 						= "PEER_HASH_KEY";

		/// <summary>
		/// Holds an int, not a string: SetGamePlayHost writes 1 or 0 and IsGamePlayHost compares it
		/// with 1.
		/// </summary>
		public const string L_USER_HOST							= "1_USER_HOST";
		public const string REPLAY_REQUEST						= "REPLAY_REQUEST";

		/// <summary>
		/// L_ keys hold one side's name, league, logo and stats, and R_ keys below hold the same
		/// fields for the other side.
		/// </summary>
		public const string L_USER_NAME							= "1_USER_NAME";
		public const string L_USER_LEAGUE						= "1_USER_LEAGUE";
		public const string L_USER_LOGO							= "1_USER_LOGO";
		public const string L_USER_TOTAL_PLAY					= "1_USER_TOTAL_PLAY";
		public const string L_USER_ACCURACY						= "1_USER_ACCURACY";
		public const string L_USER_POINTS						= "1_USER_POINTS";
		public const string L_USER_TURNOVERS					= "1_USER_TURNOVERS";
		public const string L_USER_PUNTS						= "1_USER_PUNTS";
		public const string L_USER_FIELD_GOALS					= "1_USER_FIELD_GOALS";
		public const string L_USER_CONVERSIONS					= "1_USER_CONVERSIONS";
		public const string L_USER_ID							= "1_USER_ID";

		public const string R_USER_NAME							= "2_USER_NAME";
		public const string R_USER_LEAGUE						= "2_USER_LEAGUE";
		public const string R_USER_LOGO							= "2_USER_LOGO";
		public const string R_USER_TOTAL_PLAY					= "2_USER_TOTAL_PLAY";
		public const string R_USER_ACCURACY						= "2_USER_ACCURACY";
		public const string R_USER_POINTS						= "2_USER_POINTS";
		public const string R_USER_TURNOVERS					= "2_USER_TURNOVERS";
		public const string R_USER_PUNTS						= "2_USER_PUNTS";
		public const string R_USER_FIELD_GOALS					= "2_USER_FIELD_GOALS";
		public const string R_USER_CONVERSIONS					= "2_USER_CONVERSIONS";
		public const string R_USER_ID							= "2_USER_ID";
	#endregion

	public const string NO_OF_PLAYERS						= "NO_OF_PLAYERS";

	public const string PLAYS_PER_PERIOD					= "PLAYS_PER_PERIOD";

	/// <summary>
	/// Used as the local fallback when PLAYS_PER_PERIOD has never been stored, for example when
	/// comparing settings with a peer.
	/// </summary>
	public const int	PLAYS_PER_QUARTER_DEFAULT_LITE		= 5;
	public const int	PLAYS_PER_QUARTER_DEFAULT_PRO		= 5;

	public const string PLAY_CALL							= "PLAY_CALL";
	public const string OFFENSE								= "Offense";
	public const string DEFENSE								= "Defense";

	public const string SOUND_VALUE							= "SOUND_VALUE";
	public const string MUSIC_VALUE							= "MUSIC_VALUE";
	public const string X_DEVIATION							= "X_RANGE";
	public const string Y_DEVIATION							= "Y_RANGE";

	public const string PLAYER_SKILL_LEVEL 					= "PLAYER_SKILL_LEVEL";
	public const string AI_SKILL_LEVEL 						= "AI_SKILL_LEVEL";

	public const string MP_DIFFICULTY_LEVEL 				= "MP_DIFFICULTY_LEVEL";
	public const string CHALL_DIFFICULTY_LEVEL 				= "CHALL_DIFFICULTY_LEVEL";
	public const string TOURN_DIFFICULTY_LEVEL 				= "TOURN_DIFFICULTY_LEVEL";

	public const string DICE_VALUE							= "diceValue";

	public const string LEFT								= "Left";
	public const string RIGHT								= "Right";

	public const string AREAS								= "areas";
	public const string PLAY								= "play";
	public const string ZONE								= "zone";
	public const string TD									= "TD";

	public const string PUNT								= "Punt";

	public const string DICE_1_TOP_FACE_VAL					= "dice1TopFaceVal";
	public const string DICE_2_TOP_FACE_VAL					= "dice2TopFaceVal";
	
	public const string CHOICE								= "Choice";
	public const string ONE_PASS							= "1Pass";
	public const string ONE_RUN								= "1Run";
	public const string TWO_PASS							= "2Pass";
	public const string TWO_RUN								= "2Run";
	public const string THREE_PASS							= "3Pass";
	public const string THREE_RUN							= "3Run";
	public const string ENDZONE_ONE							= "Endzone1";
	public const string ENDZONE_TWO							= "Endzone2";
	public const string MIDDLE								= "Middle";
	/// <summary>
	/// Zone ids are strings, so compare them as text rather than parsing them to int.
	/// </summary>
	public const string ZONE_ONE							= "1";
	public const string ZONE_TWO							= "2";
	public const string ZONE_THREE							= "3";

	public const string RUN									= "Run";
	public const string PASS								= "Pass";
}

#region Utility class - holds all the utility functions used in the app
public static class FFUtility
{
	/// <summary>
	/// A missing key makes GetString return an empty string, so a first run gets an empty list
	/// instead of null; stored text that is not valid JSON for the list makes JsonConvert throw.
	/// </summary>
	public static  List<UserProfileData> LoadProfilesFromStorage()
	{
		List<UserProfileData> profiles = null;
		string jsonString = PlayerPrefs.GetString(FFConstants.USER_PROFILES_ARRAY);
		if (!string.IsNullOrEmpty(jsonString))
		{
			profiles = JsonConvert.DeserializeObject<List<UserProfileData>>(jsonString);
		}
		else
		{
			profiles = new List<UserProfileData>();
		}
		return profiles;
	}
	
	/// <summary>
	/// Overwrites the entire stored list, so callers must pass every profile, not only the one that
	/// changed.
	/// </summary>
	public static void SaveProfilesToStorage(List<UserProfileData> profiles)
	{
		string jsonString = JsonConvert.SerializeObject(profiles);
		PlayerPrefs.SetString(FFConstants.USER_PROFILES_ARRAY, jsonString);
	}

	public static FFMPlayerType LoadMulitplayerTypeFromStorage()
	{
		FFMPlayerType type = FFMPlayerType.kFFNoGameMode;

		// Unset keys default to the kFFNoGameMode name; parsing ignores case, and a stored name
		// that matches no enum member makes Enum.Parse throw.
		string jsonString = PlayerPrefs.GetString(FFConstants.MP_GAME_MODE, FFMPlayerType.kFFNoGameMode.ToString());
		type = (FFMPlayerType)System.Enum.Parse( typeof( FFMPlayerType ), jsonString, true );


		return type;
	}
	
	public static void SaveMultiplayerTypeToStorage( FFMPlayerType playerType )
	{
		// Stores the member name rather than its number, so renaming an enum member makes older
		// stored values fail to parse.
		PlayerPrefs.SetString(FFConstants.MP_GAME_MODE, playerType.ToString());
	}

	public static FFMPlayerType GetMultiplayerTypeFromStorage()
	{
		// Same key, default and case-insensitive parse as LoadMulitplayerTypeFromStorage, so both
		// return the same value.
		string jsonString = PlayerPrefs.GetString(FFConstants.MP_GAME_MODE, FFMPlayerType.kFFNoGameMode.ToString());
		FFMPlayerType type = (FFMPlayerType)System.Enum.Parse( typeof( FFMPlayerType ), jsonString, true );

		return type;
	}

	public static bool IsGamePlayHost()
	{
		// An unset key reads as 0, and any stored value other than 1 counts as not host.
		return PlayerPrefs.GetInt( FFConstants.L_USER_HOST , 0) == 1;
	}

	public static void SetGamePlayHost( bool isHost )
	{
		PlayerPrefs.SetInt( FFConstants.L_USER_HOST, isHost ? 1 : 0 );
	}

	public static void SetGamePlayStringVar( string key, string val )
	{
		PlayerPrefs.SetString( key, val );
	}

	/// <summary>
	/// PlayerPrefs keeps int, float and string values by type, so reading a key with a getter of
	/// another type returns the default instead of converting.
	/// </summary>
	public static void SetGamePlayVar(string key, int val)
	{
		PlayerPrefs.SetInt(key, val);
	}
	
	public static int GetGamePlayVar(string key, int defaultVal)
	{
		return PlayerPrefs.GetInt(key, defaultVal);
	}
	
	public static void SetGamePlayVar(string key, string val)
	{
		PlayerPrefs.SetString(key, val);
	}
	
	public static string GetGamePlayVar(string key, string defaultVal)
	{
		return PlayerPrefs.GetString(key, defaultVal);
	}
	
	public static void SetGamePlayVar(string key, float val)
	{
		PlayerPrefs.SetFloat(key, val);
	}
	
	public static float GetGamePlayVar(string key, float defaultVal)
	{
		return PlayerPrefs.GetFloat(key, defaultVal);
	}
	
	public static void ClearGamePlayVar(string key)
	{
		// After deletion, getters return the caller's default and GamePlayVarExists returns false.
		PlayerPrefs.DeleteKey(key);
	}

	public static bool GamePlayVarExists( string key )
	{
		return PlayerPrefs.HasKey( key );
	}
}
#endregion
