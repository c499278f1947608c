/*
 * Keeps, per side, the units currently stationed at a location and hands them to commands that
 * deploy them. StationUnit files each unit under its own team's side, so one location can hold
 * units of both sides. The deploy methods remove units from those lists and pass them to
 * DeployUnitsCommand or CommandSingleton. The lists are created in Awake, so stationing must not
 * happen before it runs.
 */
using UnityEngine;
using System.Collections.Generic;
using SvS;

public class StationAndDeployUnits : MonoBehaviour
{
    public const string UnitsStationedScript = "Units stationed";

    UnitInfo myUnitInfo = null;

    /// <summary>
    /// Only PLAYER_1 and PLAYER_2 keys exist, so a team on any other side fails the dictionary
    /// lookup.
    /// </summary>
    Dictionary<Sides, List<GameObject>> stationedUnits = new Dictionary<Sides, List<GameObject>>();
    
    private void Awake()
    {
        stationedUnits[Sides.PLAYER_1] = new List<GameObject>();
        stationedUnits[Sides.PLAYER_2] = new List<GameObject>();
        
        myUnitInfo = GetComponent<UnitInfo>();
    }

    public Team GetMyTeam()
    {
        return myUnitInfo.MyTeam;
    }

    public bool AreUnitsStationed( Team team)
    {
        return stationedUnits[team.getSide()].Count > 0;
    }

    public int GetStationedUnitsCount( Team team)
    {
        int count = 0;
        List<GameObject> stationed = stationedUnits[team.getSide()];
        foreach (var unit in stationed)
        {
            // Destroyed units compare equal to null in Unity, and both they and dead units are
            // skipped, so this count can be lower than the list length that AreUnitsStationed
            // tests.
            if (unit != null && unit.GetComponent<UnitInfo>().IsDead == false)
            {
                count++;
            }
        }
        return count;
    }

    public GameObject[] GetStationedUnits( Team team)
    {
        return stationedUnits[team.getSide()].ToArray();
    }

    public void StationUnit(GameObject go)
    {
        UnitInfo unitInfo = go.GetComponent<UnitInfo>();
        stationedUnits[unitInfo.MyTeam.getSide()].Add(go);
    }

    void RemoveUnit( GameObject unit)
    {
        UnitInfo unitInfo = unit.GetComponent<UnitInfo>();
        stationedUnits[unitInfo.MyTeam.getSide()].RemoveAll((GameObject obj) => {
            return obj == unit;
        });
    }

    /// <summary>
    /// Sends every unit stationed for the location's own team towards its base spawner's current
    /// rally point, then empties that team's list; the other side's units stay.
    /// </summary>
    public void DeployTroops()
    {
        GameObject[] units = GetStationedUnits(myUnitInfo.MyTeam);
        new DeployUnitsCommand(myUnitInfo.MyTeam.teamBase, units,
            myUnitInfo.MyTeam.teamBase.GetComponent<BaseUnitSpawner>().CurrentRallyPoint, false).PostCommand();
        stationedUnits[myUnitInfo.MyTeam.getSide()].Clear();
    }

    public void DeployUnits(GameObject[] units)
    {
        DeployUnits(units, null, false);
    }
    public void DeployUnits(GameObject[] units, bool specialActionOnDeploy)
    {
        DeployUnits(units, null, specialActionOnDeploy);
    }
    /// <summary>
    /// Only the given units are taken off the list, and a null rally point is passed through
    /// unchanged.
    /// </summary>
    public void DeployUnits(GameObject[] units, GameObject rallypoint, bool specialActionOnDeploy)
    {
        Sides side = myUnitInfo.MyTeam.getSide();
        List<GameObject> stationed = stationedUnits[side];

        foreach (var unit in units)
        {
            stationed.Remove(unit);
        }

        CommandSingleton.Instance.DeployUnits(units, myUnitInfo.MyTeam, rallypoint, specialActionOnDeploy);
    }
}
