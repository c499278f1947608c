/*
 * Static hub for single-player game state: it keeps the pack's ordered level ids, moves
 * MenuManager's active level through that list, and reads and writes session values (score, round,
 * times, flags and counters) as FFUtility gameplay variables under the string keys declared below.
 * SaveLevelSettings and SetSessionValuesFromSavedGame copy those variables to and from the cached
 * levelSettings kept on disc, and GetMPGameConfiguration serializes a multiplayer configuration
 * with its times and round zeroed. The round number is forced to 0 whenever SceneLoader reports
 * multiplayer play. NetworkSendRFC sends a remote call through whichever networking component the
 * stored implementation value selects.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Newtonsoft.Json;

using Battle.NetCore;

public static class BGUtilities
{
  // gameplayModelVariables
  public const string AggScore = "BG_AGGREGATE_SCORE";
  public const string RoundNum = "BG_ROUND_NUMBER";
  public const string TimePlayed = "BG_TIME_PLAYED";
  public const string CurrentTimePlayed = "BG_CURRENT_TIME_PLAYED";
  public const string GAME_SAVED = "MyGameSaved";
  public const string RESUMING_GAME = "BG_RESUMING_GAME";
  public const string BASIC_TRAINING = "BASIC_TRAINING";
  public const string SHOW_AD_ON_START_GAME = "SHOW_AD_ON_START_GAME";
  public const string NETWORK_IMPLEMENTATION = "BG_NETWORK_IMPLEMENTATION";

  /// <summary>
  /// Values stored under NETWORK_IMPLEMENTATION; NO_IMPLEMENTATION is also what GetNetImpl returns
  /// when nothing has been stored.
  /// </summary>
  public const int NO_IMPLEMENTATION = -1;
  public const int TNET_IMPLEMENTATION = 0;
  public const int PF_TNET_IMPLEMENATION = 1;

  public static BGLevelSettings levelSettings;

  /// <summary>
  /// GetPackId chooses between these two by host mode.
  /// </summary>
  private static long prodPackId = 56394L;
  private static long testPackId = 54626L;

  /// <summary>
  /// Ordered level ids of the current pack; round numbers and the next-level and first-level
  /// helpers all work with indexes into this list.
  /// </summary>
  private static List<int> LevelIds = new List<int>();

  public static void SetLevelIds(List<int> ids)
  {
    // Copies the caller's list, so later changes to that list don't reach this class.
    LevelIds = new List<int>(ids);
  }

  public static int GetLevelId(int roundnumber)
  {
    var levelId = -1;
    // Bounds check: with ids {10, 20, 30}, round 2 gives 30 and round 3 gives -1.
    if (LevelIds != null && LevelIds.Count >= (roundnumber + 1))
    {
      levelId = LevelIds[roundnumber];
    }
    return levelId;
  }

  public static long GetPackId()
  {
    // Production mode gets the production id; every other host mode gets the test id.
    if (APIHandler.Instance.AppSettings.HostMode == ApplicationSettings.HOST_MODE.PRODUCTION)
    {
      return prodPackId;
    }
    else
    {
      return testPackId;
    }
  }

  public static void PrepareGameData()
  {
    // Session values are reset before the saved game is cleared, so a new game starts from zero
    // score, round and times.
    ResetAllSessionValues();

    ClearSavedGame();
  }

  public static void PrepareNextLevel(bool allowPackLoop)
  {
    // Moves MenuManager's active level to the next id in the list; if there is none and looping is
    // allowed, it wraps to the first id, otherwise it only logs an error and leaves the active
    // level as it is.
    var nextLevelId = GetNextLevelId();
    if (nextLevelId != -1)
    {
      MenuManager.Instance.LevelId = nextLevelId;
    }
    else if (allowPackLoop)
    {
      var currentIndex = GetIndexOfActiveLevel();
      if (currentIndex != -1)
      {
        SetActiveLevelToFirstInPack();
      }
      else
      {
        Debug.LogError(string.Format("I believe the current pack (id: {0}) has no levels", GetPackId()));
      }
    }
    else
    {
      Debug.LogError("There are no more levels in this pack and loopling was not allowed.");
    }
  }

  public static int GetNextLevelId()
  {
    var nextLevelId = -1;
    var currentIndex = GetIndexOfActiveLevel();
    try
    {
      // Reading past the end throws ArgumentOutOfRangeException, which is logged and leaves -1:
      // with ids {10, 20, 30} and active level 30 at index 2, index 3 throws and -1 is returned.
      nextLevelId = LevelIds[(currentIndex + 1)];
    }
    catch (Exception e)
    {
      Debug.LogException(e);
    }

    return nextLevelId;
  }

  public static int GetIndexOfActiveLevel()
  {
    // Gives -1 when MenuManager's active level isn't in the list.
    return LevelIds.IndexOf(MenuManager.Instance.LevelId);
  }

  public static void SetActiveLevelToFirstInPack()
  {
    // An empty list throws here, and the active level then falls back to 0.
    try
    {
      MenuManager.Instance.LevelId = LevelIds[0];
    }
    catch (Exception e)
    {
      Debug.LogException(e);
      MenuManager.Instance.LevelId = 0;
    }
  }

  public static bool IsNextLevelAvailable()
  {
    var result = false;
    var currentIndex = GetIndexOfActiveLevel();

    // True only for a listed level that isn't the last one: with {10, 20, 30}, level 20 gives
    // true, while 30 and unlisted levels give false.
    result = (currentIndex != -1) && (currentIndex < (LevelIds.Count - 1));
    return result;
  }

  public static void ResetAggregateScore()
  {
    SetAggregateScore(0);
  }

  public static void SetAggregateScore(int score)
  {
    FFUtility.SetGamePlayVar(AggScore, score);
  }

  public static int GetAggregateScore()
  {
    return FFUtility.GetGamePlayVar(AggScore, 0);
  }

  public static int GetRoundNumber()
  {
    var result = 0;
    // Multiplayer always reads as round 0, whatever value is stored.
    if (!SceneLoader.IsGamePlayMultiplayer())
    {
      result = FFUtility.GetGamePlayVar(RoundNum, 0);
    }
    return result;
  }

  public static void SetRoundNumber(int round)
  {
    // Multiplayer always stores 0, so incrementing the round there has no effect.
    if (SceneLoader.IsGamePlayMultiplayer()) round = 0;
    FFUtility.SetGamePlayVar(RoundNum, round);
  }

  public static void ResetRoundNumber()
  {
    SetRoundNumber(0);
  }

  public static bool IsResumingGame()
  {
    // Booleans are stored as the int 1 or 0; any stored value other than 1 reads as false.
    return FFUtility.GetGamePlayVar(RESUMING_GAME, 0) == 1;
  }

  public static void ResumingGame()
  {
    SetResumingGame(true);
  }

  public static void SetResumingGame(bool resume)
  {
    FFUtility.SetGamePlayVar(RESUMING_GAME, resume ? 1 : 0);
  }

  public static void IncrementRoundNumber()
  {
    IncrementRoundNumber(1);
  }

  public static void IncrementRoundNumber(int inc)
  {
    SetRoundNumber(GetRoundNumber() + inc);
  }

  public static float GetTimePlayed()
  {
    return FFUtility.GetGamePlayVar(TimePlayed, 0f);
  }

  public static void SetTimePlayed(float round)
  {
    FFUtility.SetGamePlayVar(TimePlayed, round);
  }

  public static void ResetTimePlayed()
  {
    SetTimePlayed(0f);
  }

  public static float GetCurrentTimePlayed()
  {
    return FFUtility.GetGamePlayVar(CurrentTimePlayed, 0f);
  }

  public static void IncrementCurrentTimePlayed(float inc)
  {
    SetCurrentTimePlayed(GetCurrentTimePlayed() + inc);
  }

  public static void SetCurrentTimePlayed(float round)
  {
    FFUtility.SetGamePlayVar(CurrentTimePlayed, round);
  }

  public static void ResetCurrentTimePlayed()
  {
    SetCurrentTimePlayed(0f);
  }

  public static bool IsGameSaved()
  {
    return BGLevelSettings.IsGameSaved();
  }

  public static bool IsBasicTraining()
  {
    return FFUtility.GetGamePlayVar(BASIC_TRAINING, 0) == 1;
  }

  public static void SetBasicTraining(bool basic)
  {
    FFUtility.SetGamePlayVar(BASIC_TRAINING, basic ? 1 : 0);
  }

  public static int NumberOfTimesAGameWasStartedOrResumed()
  {
    // The SHOW_AD_ON_START_GAME key holds a running integer count that defaults to 0.
    return FFUtility.GetGamePlayVar(SHOW_AD_ON_START_GAME, 0);
  }

  public static void IncrementNumberOfTimesAGameWasStartedOrResumed()
  {
    IncrementNumberOfTimesAGameWasStartedOrResumed(1);
  }

  public static void IncrementNumberOfTimesAGameWasStartedOrResumed(int inc)
  {
    var count = NumberOfTimesAGameWasStartedOrResumed() + inc;
    SetNumberOfTimesAGameWasStartedOrResumed(count);
  }

  public static void SetNumberOfTimesAGameWasStartedOrResumed(int number)
  {
    FFUtility.SetGamePlayVar(SHOW_AD_ON_START_GAME, number);
  }

  public static void ResetAllSessionValues()
  {
    ResetTimePlayed();
    ResetAggregateScore();
    ResetRoundNumber();
    ResetCurrentTimePlayed();
  }

  public static void SaveLevelSettings()
  {
    // Builds the settings on first use, so saving works even when nothing was loaded.
    if (levelSettings == null)
    {
      levelSettings = BGLevelSettings.Generate();
    }
    // Copies the four live gameplay variables into the session record, then writes the whole
    // settings object to disc.
    levelSettings.session.currentSessionTime = GetCurrentTimePlayed();
    levelSettings.session.roundNumber = GetRoundNumber();
    levelSettings.session.score = GetAggregateScore();
    levelSettings.session.totalCompletedSessionTime = GetTimePlayed();
    BGLevelSettings.SaveToDisc(levelSettings);
  }

  public static string GetMPGameConfiguration()
  {
    // This local hides the static levelSettings field, so the cached single-player settings are
    // left untouched.
    var levelSettings = MultiplayerConfigurationSettings.GetMultiplayerConfiguration();
    // Times and round are zeroed before serializing; the score is kept as the configuration
    // supplied it.
    levelSettings.session.currentSessionTime = 0f;
    levelSettings.session.totalCompletedSessionTime = 0f;
    levelSettings.session.roundNumber = 0;
    return JsonConvert.SerializeObject(levelSettings);
  }

  public static void LoadLevelSettings()
  {
    levelSettings = BGLevelSettings.LoadFromDisc();
  }

  public static void ClearSavedGame()
  {
    BGLevelSettings.ClearSavedGame();
  }

  public static void SetSessionValuesFromSavedGame()
  {
    // Reloads from disc and pushes the saved score, round and times back into the gameplay
    // variables; in multiplayer SetRoundNumber stores 0 instead of the saved round.
    LoadLevelSettings();
    SetAggregateScore(levelSettings.session.score);
    SetRoundNumber(levelSettings.session.roundNumber);
    SetCurrentTimePlayed(levelSettings.session.currentSessionTime);
    SetTimePlayed(levelSettings.session.totalCompletedSessionTime);
  }

  public static int AdjustDifficultyByRoundNumber(int difficulty, int roundNumber, int roundIncrement, int maxDifficulty)
  {
    var result = difficulty;
    // Integer division happens before FloorToInt, so the bonus is the truncated quotient:
    // difficulty 2, round 7 and increment 3 give 2 + 2 = 4, which a maxDifficulty of 3 caps to 3.
    // A roundIncrement of 0 throws DivideByZeroException.
    result += Mathf.FloorToInt(roundNumber / roundIncrement);
    result = Mathf.Min(result, maxDifficulty);
    return result;
  }

  public static void SetNetImpl(int val)
  {
    FFUtility.SetGamePlayVar(NETWORK_IMPLEMENTATION, val);
  }

  public static int GetNetImpl()
  {
    return FFUtility.GetGamePlayVar(NETWORK_IMPLEMENTATION, NO_IMPLEMENTATION);
  }

  public static void NetworkSendRFC(GameObject obj, byte rfcId, params object[] objs)
  {
    // Only TNET_IMPLEMENTATION selects TNObject; any other value, including the unset default of
    // -1, sends through PFTNObject, and both paths target All.
    if (GetNetImpl() == TNET_IMPLEMENTATION)
    {
      TNObject tNObject = obj.GetComponent<TNObject>();
      tNObject.Send(rfcId, TNet.Target.All, objs);
    }
    else
    {
      PFTNObject tNObject = obj.GetComponent<PFTNObject>();
      tNObject.Send(rfcId, PFTNet.Target.All, objs);
    }
  }
}
