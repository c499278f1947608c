/*
 * Extension methods on CommandSingleton, each of which builds one command from game arguments and
 * queues it through PostCommand, which uses CommandSingleton.Instance rather than the obj
 * argument. The commands run later in the singleton's batched queue, so callers see results only
 * through the callbacks some overloads accept.
 */
using System;
using UnityEngine;

public static class CommandExtensions
{
    #region status
    public static void AssignAutoDeployment(this CommandSingleton obj, GameObject receiver, GameObject rallypoint)
    {
        new SvS.AssignAutoDeployCommand(receiver, rallypoint).PostCommand();
    }
    #endregion


    #region actions
    public static void BuildOutpost(this CommandSingleton obj, GameObject receiver, Vector3 position, Action<GameObject> callback)
    {
        new SvS.BuildOutpostCommand(receiver, position, callback).PostCommand();
    }

    public static void BuildOutpost(this CommandSingleton obj, GameObject receiver, Vector3 position)
    {
        // Forwards a null callback, which BuildOutpostCommand skips through SafeFire.
        obj.BuildOutpost(receiver, position, null);
    }

    public static void ConvertTower(this CommandSingleton obj, GameObject receiver, UnitTypesEnum type)
    {
        new SvS.ConvertTowerCommand(receiver, type).PostCommand();
    }

    public static void DamageUnit(this CommandSingleton obj, GameObject receiver, GameObject dealer, int damage, SvS.DamageUnitCommand.DamageType damageType)
    {
        new SvS.DamageUnitCommand(receiver, dealer, damage, damageType).PostCommand();
    }

    /// <summary>
    /// The command's receiver is the team's base object; the rally point and special-action flag
    /// are applied to each deployed unit.
    /// </summary>
    public static void DeployUnits(this CommandSingleton obj, GameObject[] units, Team team, GameObject rallypoint, bool specialActionOnDeploy)
    {
        new SvS.DeployUnitsCommand(team.teamBase, units, rallypoint, specialActionOnDeploy).PostCommand();
    }

    public static void SelectUnits(this CommandSingleton obj, Team command, StationAndDeployUnits deployer, GameObject[] units)
    {
        // Here the receiver is the deployer's own GameObject, and the team and deployer are also
        // passed to the command.
        new SvS.SelectUnitsCommand(deployer.gameObject, command, deployer, units).PostCommand();
    }

    public static void SetRallyPoint(this CommandSingleton obj, GameObject receiver, Vector3 location, bool autoDeploy)
    {
        new SvS.SetRallyPointCommand(receiver, location, autoDeploy, null).PostCommand();
    }

    public static void SetRallyPoint(this CommandSingleton obj, GameObject receiver, Vector3 location, bool autoDeploy, Action<GameObject> callback)
    {
        new SvS.SetRallyPointCommand(receiver, location, autoDeploy, callback).PostCommand();
    }

    public static void TargetRallyablePoint(this CommandSingleton obj, GameObject receiver, GameObject target)
    {
		new SvS.TargetRallyablePoint(receiver, target).PostCommand();
    }

    /// <summary>
    /// The check and the spending happen when the command is queued, not when it runs: if the rule
    /// controller allows the unit for the spawner's team, that team's resources for the type are
    /// decremented immediately.
    /// </summary>
    public static void SpawnUnit(this CommandSingleton obj,
                                GameObject receiver,
                                Vector3 location,
                                UnitTypesEnum type,
                                bool spawnMale)
    {
        var unitInfo = receiver.GetComponent<UnitInfo>();
        if (RuleController.Instance.CanUnitBeSpawned(type, unitInfo.MyTeam))
        {
            unitInfo.MyTeam.DecrementResourcesForType(type);
            // Male and female variants share one spawn command that receives spawnMale; Heli and
            // Tank take no such flag.
            switch (type)
            {
                case UnitTypesEnum.BruteM:
                case UnitTypesEnum.BruteF:
                    new SvS.SpawnBruteCommand(receiver, location, spawnMale).PostCommand();
                    break;
                case UnitTypesEnum.ScoutM:
                case UnitTypesEnum.ScoutF:
                    new SvS.SpawnScoutCommand(receiver, location, spawnMale).PostCommand();
                    break;
                case UnitTypesEnum.SaboM:
                case UnitTypesEnum.SaboF:
                    new SvS.SpawnSaboCommand(receiver, location, spawnMale).PostCommand();
                    break;
                case UnitTypesEnum.TechM:
                case UnitTypesEnum.TechF:
                    new SvS.SpawnTechCommand(receiver, location, spawnMale).PostCommand();
                    break;
                case UnitTypesEnum.Heli:
                    new SvS.SpawnHeliCommand(receiver, location).PostCommand();
                    break;
                case UnitTypesEnum.Tank:
                    new SvS.SpawnTankCommand(receiver, location).PostCommand();
                    break;
            }
        }
    }
    #endregion
}
