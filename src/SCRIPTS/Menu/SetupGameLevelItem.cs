/*
 * Fills one row of a tournament match list: its title, local start time and opponent, and which of
 * the won badge and the play, details and winners buttons are shown. It also builds an
 * FFTournamentSettings object for the match and registers it with TournamentSingleton. OnPlayRound
 * makes that object the current settings and opens the lobby, so Setup must run first.
 */
using UnityEngine;


using Valtelor;

using System;

public class SetupGameLevelItem : MonoBehaviour 
{
    public UILabel title;
    public UILabel start;
    public UILabel opponent;
    public UIButton details;
    public UIButton winners;
    public UIButton play;
    public UISprite won;
    public DateTime startTime;

    public enum ClickAction
    { DETAILS, WINNERS, NONE }
    FFTournamentSettings settings;
    string format = "MM/dd/yyyy @hh:mm tt";

    /// <summary>
    /// Minutes after the start during which the play button can still appear.
    /// </summary>
    double showPlayEnd = 5;

    public void Setup(long missionId, long gameId, long packId, long levelId, long accountId, string opponentId, string opponentAccountType, string missionTitle, string packTitle, string title, DateTime start, DateTime end, string opponent, bool showPlay, bool showWinner, string difficulty, ClickAction action)
    {
        // The button names carry the mission id, plus the pack id for winners, so each button
        // object holds its row's ids.
        play.name = missionId.ToString();
        details.name = missionId.ToString();
        winners.name = missionId.ToString() + "_" + packId.ToString();

        this.title.text = string.Format("{0} {1} {2}", missionTitle, packTitle, title);
        this.startTime = start.ToLocalTime();
        this.start.text = this.startTime.ToString(this.format);
        this.opponent.text = opponent;

        won.gameObject.SetActive(false);
        play.gameObject.SetActive(false);

        // The won badge takes priority: when showWinner is true, the play button stays hidden
        // whatever showPlay says.
        if(showWinner)
        {
            won.gameObject.SetActive(true);
        }
        else if(showPlay)
        {
            //Show play button
            DateTime startLocalTime = start.ToLocalTime();
            // DateTime.Now is already local, so ToLocalTime leaves it unchanged.
            DateTime currentLocalTime = System.DateTime.Now.ToLocalTime();

            //play stays available until a few minutes after the start
            if (currentLocalTime <= startLocalTime.AddMinutes(this.showPlayEnd))
            {
                // Example: a start of 14:00 local keeps play visible up to and including 14:05,
                // and hides it after that.
                play.gameObject.SetActive(true);
            }
        }

        //Set tournament setting for this level
        settings = new FFTournamentSettings();
        // An opponent id that does not parse as a number leaves result at 0, which becomes
        // OpponentId.
        long result = 0;
        long.TryParse(opponentId, out result);
        // Easy is kept for a null difficulty or a failed parse; parsing ignores case, so "hard"
        // matches HARD.
        settings.Difficulty = (int)AIPlayer.Skill.Easy;

        if (difficulty != null)
        {
            try
            {
                Difficulty d = (Difficulty)System.Enum.Parse(typeof(Difficulty), difficulty, true);
                switch (d)
                {
                    case Difficulty.MEDIUM:
                        settings.Difficulty = (int)AIPlayer.Skill.Medium;
                        break;
                    case Difficulty.HARD:
                        settings.Difficulty = (int)AIPlayer.Skill.Hard;
                        break;
                    case Difficulty.VERY_HARD:
                        settings.Difficulty = (int)AIPlayer.Skill.VeryHard;
                        break;
                    default:
                        settings.Difficulty = (int)AIPlayer.Skill.Easy;
                        break;
                }
            }
            catch (Exception e)
            {
                // A name not in Difficulty makes Enum.Parse throw; the warning is logged and the
                // Easy default stays.
                Debug.LogWarning(e.Message);
            }
        }

        settings.TournamentId = missionId;
        settings.GameId = gameId;
        settings.RoundId = packId;
        settings.MatchId = levelId;
        // Stores the start value as passed in, not the local conversion used for display.
        settings.MatchStart = start;
        settings.OpponentId = result;
        settings.OpponentName = opponent;
        settings.OpponentType = opponentAccountType;
        // Play calls and plays per quarter are fixed here, not read from the user's game settings.
        settings.PlayCalls = "Offense";
		settings.PlaysPerQuarter = 5;
        settings.tournamentTitle = missionTitle;
        settings.roundTitle = packTitle;
        settings.matchTitle = title;

        SingletonScript<TournamentSingleton>.Instance.setTournamentSettings(settings);

        // Details and winners never show together; NONE hides both.
        switch(action)
        {
            case ClickAction.DETAILS:
                details.gameObject.SetActive(true);
                winners.gameObject.SetActive(false);
                break;
            case ClickAction.WINNERS:
                details.gameObject.SetActive(false);
                winners.gameObject.SetActive(true);
                break;
            default:
                details.gameObject.SetActive(false);
                winners.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Does nothing unless Setup has run, because settings is only created there.
    /// </summary>
    public void OnPlayRound()
    {
        Debug.Log("OnPlayRound");
        if (this.settings != null)
        {
            SingletonScript<TournamentSingleton>.Instance.CurrentSettings  = this.settings;
            MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[(int)GamePlayManager.CustomMenuKeys.Lobby], false);
        }
    }
}
