/*
 * At match end, posts the tournament scores and, when the tournament singleton holds current
 * settings, marks that match completed by its id.
 */
using Valtelor;

/// <summary>The tournament end-of-match part of GameController.</summary>
public partial class GameController
{
	protected virtual void HandleTournamentScoring()
	{
		SendTournamentScores();
	}

	protected virtual void HandleTournamentStatus()
	{
		BaseTournamentSettings settings = SingletonScript<TournamentSingleton>.Instance.CurrentSettings;
		if (settings != null)
		{
			SingletonScript<TournamentSingleton>.Instance.TournamentMatchCompleted(settings.MatchId);
		}
	}
}
