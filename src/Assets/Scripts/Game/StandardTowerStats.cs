/*
 * On a team change, also credits the new team with a captured building.
 */
using UnityEngine;

public class StandardTowerStats : BaseUnitStats
{
    protected override void OnChangeTeamsActions(Team newTeam)
    {
        base.OnChangeTeamsActions(newTeam);
		newTeam.IncrementBuildingsCaptured();
    }

}
