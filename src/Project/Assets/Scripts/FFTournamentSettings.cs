/*
 * Adds opponent, play count, play-call, difficulty and start-time data, plus display titles, to
 * the base tournament settings.
 */
using System;
using System.Xml.Serialization;
using Valtelor;

public class FFTournamentSettings : BaseTournamentSettings
{
	public string OpponentName { get; set; }
	public string OpponentType { get; set; }
	public int PlaysPerQuarter { get; set; }
	public string PlayCalls { get; set; }
	public int Difficulty { get; set; }
	public DateTime MatchStart { get; set; }

	public string tournamentTitle;
	public string roundTitle;
	public string matchTitle;
}
