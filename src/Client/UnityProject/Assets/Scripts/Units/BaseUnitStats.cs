/*
 * Counts a unit's spawns and losses on its team and gives subclasses hooks for spawn, team change
 * and death. Start reads UnitInfo from the root and counts the spawn. Ownership conversion fires
 * the change hook only when a known team differs, and death counts the loss on the current team.
 */
using UnityEngine;

public class BaseUnitStats : MonoBehaviour, IConvertOwnership {

	protected Team myTeam;
	protected UnitInfo myUnitInfo;

	// Use this for initialization
	void Start () {
		myUnitInfo = transform.root.GetComponentInChildren<UnitInfo>();
		myTeam = myUnitInfo.MyTeam;
		onSpawn(myTeam);
	}


	public void OnConvertedOwnership(Team team)
	{
		if (myTeam != null && myTeam != team)
		{
			onChangeTeams(team);
		}
		myTeam = team; 	
	}

	private void onSpawn(Team newTeam)
	{
		newTeam.IncrementUnitSpawned(myUnitInfo.unitTypeEnum);
		OnSpawnActions(newTeam);
	}

	protected virtual void OnSpawnActions(Team newTeam) { }

	private void onChangeTeams(Team newTeam)
	{
		OnChangeTeamsActions(newTeam);
	}

	protected virtual void OnChangeTeamsActions(Team newTeam) { }

	public void OnDeathStat(Team killedby)
	{
		myTeam.IncrementUnitsLost(myUnitInfo.unitTypeEnum);
		OnDeathActions(killedby);
	}

	protected virtual void OnDeathActions(Team killedby) { }
}
