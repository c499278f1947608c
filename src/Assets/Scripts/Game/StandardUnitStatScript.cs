/*
 * Keeps unit tallies: spawning adds to the team count, and death credits the killer's team and
 * subtracts from the unit's own team.
 */
using UnityEngine;

public class StandardUnitStatScript : BaseUnitStats
{
	
	protected override void OnSpawnActions(Team newTeam) {
        base.OnSpawnActions(newTeam);

        newTeam.IncrementUnitCount();
    }

    protected override void OnDeathActions(Team killedby) {
        base.OnDeathActions(killedby);
		
		killedby.IncrementUnitsKilled();		
		myTeam.DecrementUnitCount();
    }	
}
