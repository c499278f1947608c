/*
 * Records which scene and game type the next match uses in gameplay variables, and loads that
 * scene on demand. Several constants share the value "GamePlay", so multiplayer, tournament and
 * human-versus-AI matches load the same scene. These modes are told apart only by the
 * GAME_TYPE_MODE variable, which holds a ScoreHandler.GameType name as a string.
 */
using UnityEngine;

public class SceneLoader : MonoBehaviour 
{
    public const string LEVEL_TO_LOAD = "UNITY_LOAD_LEVEL";

    public const string MODE_MULTI = "GamePlay";
    public const string MODE_HUMAN_VS_AI = "GamePlay";
    public const string MODE_CHALLENGE = "ChallengeGamePlay";

    public const string ENTRYSCENE = "EntryScene";
    public const string MULTIPLAYER_GAMESCENE = "GamePlay";
    public const string SINGLEPLAYER_GAMESCENE = "GamePlay";

    public const string GAME_TYPE_MODE = "GameTypeMode";

    public void StartGame()
    {
        // With no stored level, the multiplayer scene name is loaded.
        string level = FFUtility.GetGamePlayVar(LEVEL_TO_LOAD, MODE_MULTI);
        Application.LoadLevel( level);
    }

    public static void SetGamePlayToChallenge()
    {
        FFUtility.SetGamePlayStringVar(LEVEL_TO_LOAD, MODE_CHALLENGE);
        FFUtility.SetGamePlayStringVar(GAME_TYPE_MODE, ScoreHandler.GameType.CHALLENGE.ToString());
    }

    public static void SetGamePlayToMultiplayer()
    {
        FFUtility.SetGamePlayStringVar(LEVEL_TO_LOAD, MODE_MULTI);
        FFUtility.SetGamePlayStringVar(GAME_TYPE_MODE, ScoreHandler.GameType.MULTIPLAYER.ToString());
    }

    public static void SetGamePlayToTournament()
    {
        FFUtility.SetGamePlayStringVar(LEVEL_TO_LOAD, MODE_MULTI);
        FFUtility.SetGamePlayStringVar(GAME_TYPE_MODE, ScoreHandler.GameType.TOURNAMENT.ToString());
    }

    public static void SetGamePlayToHumanVsAI()
    {
        FFUtility.SetGamePlayStringVar(LEVEL_TO_LOAD, MODE_HUMAN_VS_AI);
        FFUtility.SetGamePlayStringVar(GAME_TYPE_MODE, ScoreHandler.GameType.SINGLE_PLAYER.ToString());
    }

    public static void SetGamePlayToHumanVsAITournament()
    {
        FFUtility.SetGamePlayStringVar(LEVEL_TO_LOAD, MODE_HUMAN_VS_AI);
        FFUtility.SetGamePlayStringVar(GAME_TYPE_MODE, ScoreHandler.GameType.TOURNAMENT.ToString());
    }

    /// <summary>
    /// An unset mode reads as SINGLE_PLAYER, so both checks treat a fresh session as single player.
    /// The tournament and challenge modes make both checks return false.
    /// </summary>
    public static bool IsGamePlayMultiplayer()
    {
        return FFUtility.GetGamePlayVar(GAME_TYPE_MODE, ScoreHandler.GameType.SINGLE_PLAYER.ToString()) == ScoreHandler.GameType.MULTIPLAYER.ToString();
    }

    public static bool IsGamePlaySinglePlayer()
    {
        return FFUtility.GetGamePlayVar(GAME_TYPE_MODE, ScoreHandler.GameType.SINGLE_PLAYER.ToString()) == ScoreHandler.GameType.SINGLE_PLAYER.ToString();
    }
}
