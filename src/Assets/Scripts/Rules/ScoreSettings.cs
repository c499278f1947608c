/*
 * Holds point weights as a ScriptableObject and turns a team's tallies into a score.
 */
using UnityEngine;

public class ScoreSettings : ScriptableObject {

	public int pointsPerUnitDestroyed = 5;
	public int pointsPerUnitSpawned = 5;
	public int pointsPerBuildingCaptured = 10;
	public int pointsPerBuildingSpawned = 10;
	public int pointsPerRallyPointSpawned = 10;
	public int pointsForWin = 1000;

	/// <summary>
	/// Adds each tally times its weight to aggregateScore; with the defaults, 3 kills and 2
	/// captures add 3*5 + 2*10 = 35, and a win adds 1000 more.
	/// </summary>
	public int CalculateScore (Team team) 
	{
		int score = team.aggregateScore; 

		score += team.GetUnitsKilled () * pointsPerUnitDestroyed;
		score += team.GetUnitsSpawned () * pointsPerUnitSpawned; 
		score += team.GetBuildingsCaptured () * pointsPerBuildingCaptured;
		score += team.GetBuildingsSpawned () * pointsPerBuildingSpawned;
		score += team.GetRallypointsSpawned () * pointsPerRallyPointSpawned; 

		if (team.wonGame) {
			score += pointsForWin; 
		}
		return score; 
	}

}
