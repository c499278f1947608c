using UnityEngine;

/// <summary>
/// Base for unit buttons: disabled with no active team, or when the unit type can no longer be
/// spawned.
/// </summary>
public class UnitButtonActionScript : BaseButtonActionScript {
	
	public UnitTypesEnum unitType;

    private Team team {
        get {
            return GameController.Instance.activeTeam;
        }
    }

    /// <summary>
    /// Static, so every unit button shares one timestamp.
    /// </summary>
    static private float lastButtonPress;
    static private float minMultiplayerDelay = 1f;
    

    /// <summary>
	/// <see cref="BaseButtonActionScript.MeetsRestrictions"/>
	/// </summary>
	public override bool MeetsRestrictions() {
        bool restrictionsMet = base.MeetsRestrictions();

        if(team != null) {
            // Check if the number of units a player can create were reached
            restrictionsMet &= RuleController.Instance.CanUnitBeSpawned(unitType, team);
        }
        else {
            //no team, can't build units
			restrictionsMet = false;
		}

        return restrictionsMet;
	}

    static public bool HasMultiplayerDelayLapsed() {
        // Example: a press at 10.0 s with a delay of 1 lapses at 11.0 s. Before any press the
        // timestamp is 0, so it lapses from 1 s.
        bool hasLapsed = Time.time >= lastButtonPress + minMultiplayerDelay;

        return hasLapsed;
    }

    static public void SetLastButtonPressed() {
        lastButtonPress = Time.time;
    }
}
