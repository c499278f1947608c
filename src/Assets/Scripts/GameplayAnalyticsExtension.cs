/*
 * Static helpers that send gameplay analytics events keyed by level id and keep two PlayerPrefs
 * entries: a gameplay-started flag stored as 1 or 0, and the last started level id stored as a
 * string. Each public method updates those entries as needed and then calls one private sender.
 * For example, StartLevel(42) stores "42", sets the flag to 1 and sends "Level_Started" with 42.
 * Because the values live in PlayerPrefs, they persist between sessions.
 */
using UnityEngine;
using Valtelor;

public class GameplayAnalyticsExtension : MonoBehaviour 
{
	/// <summary>
	/// The PlayerPrefs key for the last started level id, which is stored as text.
	/// </summary>
	public const string LastLevelStarted 		= "LastLevelStarted";
	public const string LevelStartedString	    = "Level_Started";
	public const string LevelRestartedString	= "Level_Restarted";
	public const string LevelSkippedString		= "Level_Skipped";
	public const string BoughtMoreLivesString	= "Bought_More_Lives";
	public const string LifeLostString			= "Lost_Life";
	public const string LostTheGameString		= "Lost_The_Game";
	
	/// <summary>
	/// The PlayerPrefs key for the started flag; 1 means true and 0 means false.
	/// </summary>
	public const string GameplayStarted			= "GameplayStarted";
	
	private static void LevelPlayed(long levelId)
	{
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Level_Played, levelId);
	}
	
	private static void LevelStarted(long levelId)
	{
		ValtelorAPI.SendAnalytic(LevelStartedString, levelId);
	}
	
	private static void LevelQuit(long levelId)
	{
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Level_Quit, levelId);
	}
	
	private static void LevelComplete(long levelId)
	{
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Level_Completed, (long)MenuManager.Instance.LevelId);
	}
	
	private static void LevelRestarted(long levelId)
	{
		ValtelorAPI.SendAnalytic(LevelRestartedString, levelId);
	}
	
	private static void LevelSkipped(long levelId)
	{
		ValtelorAPI.SendAnalytic(LevelSkippedString, levelId);
	}
	
	private static void BoughtMoreLives(long levelId)
	{
		ValtelorAPI.SendAnalytic(BoughtMoreLivesString, levelId);
	}
	
	private static void LifeLost(long levelId)
	{
		ValtelorAPI.SendAnalytic(LifeLostString, levelId);
	}
	
	private static void LostGame(long levelId)
	{
		ValtelorAPI.SendAnalytic(LostTheGameString, levelId);
	}
	
	
	public static void StartLevel(long levelId)
	{
		SetLastLevelStarted (levelId);
		SetGameplayStarted(true);
		
		LevelStarted(levelId);
	}
	
	public static void EndLevel(long levelId)
	{
		// Clears the flag but keeps the stored level id; only CompleteLevel deletes the id.
		SetGameplayStarted (false);
		
		LevelQuit(levelId);
	}
	
	public static void RestartLevel(long levelId)
	{
		SetLastLevelStarted(levelId);
		SetGameplayStarted(true);
		
		LevelRestarted(levelId);
	}
	
	public static void CompleteLevel(long levelId)
	{
		// The stored id is removed, so GetLastLevelStarted has nothing to parse until StartLevel
		// or RestartLevel runs again.
		DeleteLastLevelStarted ();
		SetGameplayStarted(false);
		
		LevelComplete(levelId);
		
	}
	
	public static void SkipLevel(long levelId)
	{
		// Sets the flag without changing the stored level id.
		SetGameplayStarted(true);
		
		LevelSkipped(levelId);
	}
	
	public static void MoreLivesBought(long levelId)
	{
		SetGameplayStarted(true);
		
		BoughtMoreLives(levelId);
	}
	
	/// <summary>
	/// Sends the event only; neither PlayerPrefs entry changes.
	/// </summary>
	public static void LifeWasLost(long levelId)
	{
		LifeLost(levelId);
	}
	
	public static void GameWasLost(long levelId)
	{
		SetGameplayStarted(false);
		LostGame(levelId);
	}
	
	/// <summary>
	/// A missing key returns the default 0, which reads as false.
	/// </summary>
	public static bool WasGameplayStarted()
	{
		//1 is true, 0 is false
		return PlayerPrefs.GetInt(GameplayStarted, 0) == 1; 
	}
	
	private static void SetGameplayStarted(bool started)
	{
		PlayerPrefs.SetInt(GameplayStarted, started ? 1 : 0);
	}
	
	/// <summary>
	/// The key must hold a number. PlayerPrefs.GetString returns an empty string for a missing key,
	/// and long.Parse rejects that with a FormatException, for example right after CompleteLevel.
	/// </summary>
	public static long GetLastLevelStarted()
	{
		return long.Parse (PlayerPrefs.GetString(LastLevelStarted));
	}
	
	private static void SetLastLevelStarted(long levelId)
	{
		PlayerPrefs.SetString(LastLevelStarted, levelId.ToString());
	}
	
	private static void DeleteLastLevelStarted()
	{
		PlayerPrefs.DeleteKey(LastLevelStarted);
	}
}
