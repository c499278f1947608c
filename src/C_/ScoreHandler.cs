/*
 * Turns a match result into score submissions and analytic events. The win, tie and loss
 * calculators take the team's score, scale it by the player skill level held on RuleController,
 * shrink it in basic training, and log result events. The Team-based OnWin, OnTie and OnLoss
 * overloads send the result as an analytic increment tagged Submit_Score, optionally against a
 * given account. The tournament overloads and the ScoreLevelOn methods instead submit it through
 * ValtelorAPI.CreateScore, with ids from the tournament settings or the menu.
 */
using UnityEngine;
using Valtelor;
using SvS.UI;
using Banshee.Controllers;

public class ScoreHandler : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last instance to wake replaces any earlier one.
    /// </summary>
    public static ScoreHandler Instance { get; private set; }
    public ScoreSettings settings;

    #region Scoring tags
    private const string SCORING_TAG = "Submit_Score";

    private const int WIN_SINGLE_PLAYER = 7;
    private const int TIE_SINGLE_PLAYER = 4;
    private const int LOSS_SINGLE_PLAYER = 1;
    private const int QUIT_SINGLE_PLAYER = 1;

    private const int WIN_MULTIPLAYER = 9;
    private const int TIE_MULTIPLAYER = 5;
    private const int LOSS_MULTIPLAYER = 1;
    private const int QUIT_WIN_MULTIPLAYER = 3;
    private const int QUIT_LOSS_MULTIPLAYER = 2;
    #endregion

    /// <summary>
    /// SceneLoader stores these names as strings and compares them through ToString, so renaming a
    /// member changes which stored values match.
    /// </summary>
    public enum GameType
    {
        SINGLE_PLAYER,
        CHALLENGE,
        MULTIPLAYER,
        TOURNAMENT
    }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The score that gets scaled is team.GetScore(); the game type only selects the win analytic
    /// event sent first.
    /// </summary>
    protected int CalculateWinScore( GameType type, Team team)
    {
        int score = 0;
        switch (type)
        {
            case GameType.MULTIPLAYER:
                ValtelorAPI.SendAnalytic("Win_Game_User");
                score = WIN_MULTIPLAYER;
                break;
            case GameType.CHALLENGE:
            case GameType.TOURNAMENT:
            default:
                ValtelorAPI.SendAnalytic("Win_Game_AI");
                score = WIN_SINGLE_PLAYER;
                break;
        }
        score = team.GetScore();
        int difficulty = 0;
        // In multiplayer the difficulty stays 0, so the score is unscaled and the event is tagged
        // Easy.
        if (!SceneLoader.IsGamePlayMultiplayer())
        {
            difficulty = RuleController.Instance.difficulty;
        }

        string difStr = null;
        // Scaling rounds up: a score of 10 becomes 14 on Medium (13.33), 17 on Hard (16.67) and 20
        // on Pro. A level outside 0 to 3 leaves the score unscaled and difStr null.
        switch (difficulty)
        {
            case 0:
                difStr = "Easy";
                break;
            case 1:
                score = Mathf.CeilToInt(((float)score) * 1.333f);
                difStr = "Medium";
                break;
            case 2:
                score = Mathf.CeilToInt(((float)score) * 1.667f);
                difStr = "Hard";
                break;
            case 3:
                score = Mathf.CeilToInt(((float)score) * 2f);
                difStr = "Pro";
                break;
        }

        // Reduce the score if it this is basic training
        if (BGUtilities.IsBasicTraining())
        {
            // Rounding up means any score from 1 to 1000 becomes 1, and 1500 becomes 2.
            score = Mathf.CeilToInt(((float)score) * 0.001f);
        }

        string playType = "AI";
        if (SceneLoader.IsGamePlayMultiplayer())
        {
            playType = "HUMAN";
        }
        // The arguments fill the pattern as play type, difficulty name and round, giving tags like
        // Win_Game_AI_Hard_Round_2 for round 2. A null difStr is formatted as an empty string.
        ValtelorAPI.SendAnalytic(string.Format("Win_Game_{2}_{0}_Round_{1}", difStr, BGUtilities.GetRoundNumber(), playType));
        return score;
    }

    public void OnWin(GameType type, Team team)
    {
        int score = CalculateWinScore(type, team);
        SendScoreRequest(score);
    }

    public void OnWin(GameType type, Team team, long accountId)
    {
        int score = CalculateWinScore(type, team);
        SendScoreRequest(score, accountId);
    }

    /// <summary>
    /// The score is used as given, with a time taken of 1. The tournament, game, round and match
    /// ids fill the mission, game, pack and level slots of CreateScore, and forOpponent records the
    /// result against the opponent's account instead of the logged-in one.
    /// </summary>
    public void OnWin(GameType type, int score, FFTournamentSettings settings, bool forOpponent)
    {
        long accountId = MenuManager.Instance.LoginAccountId;
        if (forOpponent)
        {
            accountId = settings.OpponentId;
        }
        SendScoreRequest(score, 1, accountId, settings.TournamentId, settings.GameId,
            settings.RoundId, settings.MatchId);
    }

    private int CalculateTieScore(GameType type, Team team)
    {
        int score = 0;
        switch (type)
        {
            case GameType.MULTIPLAYER:
                ValtelorAPI.SendAnalytic("Tie_Game_User");
                score = TIE_MULTIPLAYER;
                break;
            case GameType.CHALLENGE:
            case GameType.TOURNAMENT:
            default:
                ValtelorAPI.SendAnalytic("Tie_Game_AI");
                score = TIE_SINGLE_PLAYER;
                break;
        }
        score = team.GetScore();

        // Unlike the win and loss calculators, the skill level is applied here in multiplayer too,
        // and no event naming difficulty or round is sent.
        int difficulty = RuleController.Instance.difficulty;
        switch (difficulty)
        {
            case 0:
                break;
            case 1:
                score = Mathf.CeilToInt(((float)score) * 1.333f);
                break;
            case 2:
                score = Mathf.CeilToInt(((float)score) * 1.667f);
                break;
            case 3:
                score = Mathf.CeilToInt(((float)score) * 2f);
                break;
        }

        return score;
    }

    public void OnTie(GameType type, Team team)
    {
        int score = CalculateTieScore(type, team);
        SendScoreRequest(score);
    }

    public void OnTie(GameType type, Team team, long accountId)
    {
        int score = CalculateTieScore(type, team);
        SendScoreRequest(score, accountId);
    }

    public void OnTie(GameType type, int score, FFTournamentSettings settings, bool forOpponent)
    {
        long accountId = MenuManager.Instance.LoginAccountId;
        if (forOpponent)
        {
            accountId = settings.OpponentId;
        }
        SendScoreRequest(score, 1, accountId, settings.TournamentId,
            settings.GameId, settings.RoundId, settings.MatchId);
    }

    private int CalculateLossScore(GameType type, Team team)
    {
        int score = 0;
        switch (type)
        {
            case GameType.MULTIPLAYER:
                ValtelorAPI.SendAnalytic("Lose_Game_User");
                score = LOSS_MULTIPLAYER;
                break;
            case GameType.CHALLENGE:
            case GameType.TOURNAMENT:
            default:
                ValtelorAPI.SendAnalytic("Lose_Game_AI");
                score = LOSS_SINGLE_PLAYER;
                break;
        }
        score = team.GetScore();

        int difficulty = 0;
        if (!SceneLoader.IsGamePlayMultiplayer())
        {
            difficulty = RuleController.Instance.difficulty;
        }

        string difStr = null;
        switch (difficulty)
        {
            case 0:
                difStr = "Easy";
                break;
            case 1:
                score = Mathf.CeilToInt(((float)score) * 1.333f);
                difStr = "Medium";
                break;
            case 2:
                score = Mathf.CeilToInt(((float)score) * 1.667f);
                difStr = "Hard";
                break;
            case 3:
                score = Mathf.CeilToInt(((float)score) * 2f);
                difStr = "Pro";
                break;
        }

        // Reduce the score if it this is basic training
        if (BGUtilities.IsBasicTraining())
        {
            score = Mathf.CeilToInt(((float)score) * 0.001f);
        }

        string playType = "AI";
        if (SceneLoader.IsGamePlayMultiplayer())
        {
            playType = "HUMAN";
        }
        // The round in this tag is GetRoundNumber() + 1, whereas the win tag uses GetRoundNumber()
        // directly.
        ValtelorAPI.SendAnalytic(string.Format("Lose_Game_{2}_{0}_Round_{1}", difStr, BGUtilities.GetRoundNumber() + 1, playType));
        return score;
    }

    public void OnLoss(GameType type, Team team)
    {
        int score = CalculateLossScore(type, team);
        SendScoreRequest(score);
    }

    public void OnLoss(GameType type, Team team, long accountId)
    {
        int score = CalculateLossScore(type, team);
        SendScoreRequest(score, accountId);
    }

    public void OnLoss(GameType type, int score, FFTournamentSettings settings, bool forOpponent)
    {
        long accountId = MenuManager.Instance.LoginAccountId;
        if (forOpponent)
        {
            accountId = settings.OpponentId;
        }
        SendScoreRequest(score, 1, accountId, settings.TournamentId,
            settings.GameId, settings.RoundId, settings.MatchId);
    }

    /// <summary>
    /// The analytic event depends only on game type; in multiplayer, winning chooses between the
    /// two quit constants.
    /// </summary>
    public void OnQuit(GameType type, bool winning)
    {
        int score = 0;
        switch (type)
        {
            case GameType.MULTIPLAYER:
                ValtelorAPI.SendAnalytic("Incomplete_Game_Win_User");
                score = QUIT_LOSS_MULTIPLAYER;
                if (winning)
                {
                    score = QUIT_WIN_MULTIPLAYER;
                }
                break;
            case GameType.CHALLENGE:
            case GameType.TOURNAMENT:
            default:
                ValtelorAPI.SendAnalytic("Incomplete_Game_Win_AI");
                score = QUIT_SINGLE_PLAYER;
                break;
        }
        score = 0;
        SendScoreRequest(score);
    }

    private CustomeAnalyticRequest BuildScoreRequest(int score)
    {
        // Scores passed in are already scaled by difficulty in the Calculate methods
        int difficulty = 0;
        switch (difficulty)
        {
            case 0:
                break;
            case 1:
                score = Mathf.CeilToInt(((float)score) * 1.5f);
                break;
            case 2:
                score = Mathf.CeilToInt(((float)score) * 2.0f);
                break;
            case 3:
                score = Mathf.CeilToInt(((float)score) * 2.5f);
                break;
        }

        // The increment is added to the achievement named by SCORING_TAG.
        CustomeAnalyticRequest requestData = new CustomeAnalyticRequest()
        {
            Tag = SCORING_TAG,
            AchievementIncrement = score
        };
        return requestData;
    }

    /// <summary>
    /// Scores of zero or below are not sent.
    /// </summary>
    private void SendScoreRequest(int score)
    {
        if (score <= 0)
        {
            return;
        }
        CustomeAnalyticRequest requestData = BuildScoreRequest(score);
        ValtelorAPI.SendAnalytic(requestData);
    }
    private void SendScoreRequest(int score, long accountId)
    {
        if (score <= 0)
        {
            return;
        }
        CustomeAnalyticRequest requestData = BuildScoreRequest(score);
        requestData.AccountID = accountId;
        ValtelorAPI.SendAnalytic(requestData);
    }

    /// <summary>
    /// Only negative scores are dropped here, so a zero result is still submitted; the app key
    /// comes from APIHandler's settings.
    /// </summary>
    private void SendScoreRequest(int score, int timeTaken, long accountId, long missionId, long gameId, long packId, long levelId)
    {
        if (score < 0)
        {
            return;
        }

        ValtelorAPI.CreateScore(APIHandler.Instance.AppSettings.AppKey, accountId, missionId, gameId, packId, levelId, score, timeTaken);
    }

    /// <summary>
    /// Level results use the logged-in account and the mission, game, pack and level ids held by
    /// MenuManager, together with the caller's timeTaken.
    /// </summary>
    public void ScoreLevelOnWin(GameType type, Team team, int timeTaken)
    {
        int score = CalculateWinScore(type, team);
        SendScoreRequest(score, timeTaken, MenuManager.Instance.LoginAccountId, MenuManager.Instance.MissionId, MenuManager.Instance.GameId, MenuManager.Instance.PackId, MenuManager.Instance.LevelId);
    }

    public void ScoreLevelOnTie(GameType type, Team team, int timeTaken)
    {
        int score = CalculateTieScore(type, team);
        SendScoreRequest(score, timeTaken, MenuManager.Instance.LoginAccountId, MenuManager.Instance.MissionId, MenuManager.Instance.GameId, MenuManager.Instance.PackId, MenuManager.Instance.LevelId);
    }

    public void ScoreLevelOnLoss(GameType type, Team team, int timeTaken)
    {
        int score = CalculateLossScore(type, team);
        SendScoreRequest(score, timeTaken, MenuManager.Instance.LoginAccountId, MenuManager.Instance.MissionId, MenuManager.Instance.GameId, MenuManager.Instance.PackId, MenuManager.Instance.LevelId);
    }
}
