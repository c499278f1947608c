/*
 * Applies game rules when two tagged objects collide, then checks whether either team has met its
 * win condition. Awake registers the singleton and both networking components, and reads the goal
 * count and skill levels from gameplay variables. UnitCollisionOccurred looks up each object's
 * UnitInfo and owning Team and stores them in fields. It then dispatches on the caller's tag to a
 * rule handler that reads those fields, so the handlers only make sense when called from it. Enemy
 * troops reaching a base are broadcast to SetUnitsReachedBase on every client. ValidateObjectives
 * compares the attacking team's arrival count with numberOfEnemiesTouchBase to decide the game.
 */
using UnityEngine;
using TNetUnityProxy;
using PFTNetUnityProxy;
using SvS;
using SvS.UI;
using SvS.Cost;
using SvS.Spatial;
using BansheeGz.BGSpline.Components;

public class RuleController : MonoBehaviour {

    private const float _TIMER_FOR_ALERT = 3f;

    private TNObject tno;
    private PFTNObject pftno;

    /// <summary>
    /// Static reference to the singleton RuleController instance.
    /// </summary>
    /// <value>The instance.</value>
    public static RuleController Instance { get; private set; }

    #region Inspector Properties
    public RuleControllerSettings settings;
    public GameController gameController;
    public AudioManager audioManager;
    #endregion
    private void Awake()
    {
        Instance = this;
        // Both network components are registered because each send picks one of them at runtime
        // through BGUtilities.GetNetImpl, and RFCs arriving on either one must reach this object.
        tno = GetComponent<TNObject>();
        tno.Register();
        pftno = GetComponent<PFTNObject>();
        pftno.Register();

        settings.BuildUnitsListing();

        // The value 5 applies when the gameplay variable is absent, and it overrides the field's
        // initializer of 1. For example, with the default a team completes its objective when its
        // fifth unit reaches the enemy base.
        numberOfEnemiesTouchBase = FFUtility.GetGamePlayVar("PLAYS_PER_PERIOD", 5);
        difficulty = FFUtility.GetGamePlayVar("PLAYER_SKILL_LEVEL", 0);
        aiDifficulty = FFUtility.GetGamePlayVar("AI_SKILL_LEVEL", 0);
    }
	#region Collision Rules
    /// <summary>
    /// Per-collision cache filled by UnitCollisionOccurred and read by the rule handlers; values
    /// from the previous collision stay until the next one overwrites them.
    /// </summary>
    private UnitInfo callerInfo = null,
        trigInfo = null;
    private Team callerTeam = null,
        trigTeam = null;

    public string lastCollider = string.Empty;

    public int numberOfEnemiesTouchBase = 1;

    /// <summary>
    /// Skill levels read by ScoreHandler, where 0 to 3 select the Easy, Medium, Hard and Pro score
    /// multipliers; in this class aiDifficulty is only stored.
    /// </summary>
    public int difficulty = 0;
    public int aiDifficulty = 0;

    /// <summary>
    /// Entry point for collision reports. Nothing happens once the game is over; otherwise the
    /// caller's tag selects the rule set, and both teams are then checked for a result.
    /// </summary>
    public void UnitCollisionOccurred( GameObject caller, GameObject triggerer)
    {
        // Return if the game is already gameover
        if ( GameController.Instance.gameOver)
        {
            return;
        }

        // GetComponentInParent lets a collider on a child object resolve to its unit; objects
        // without a UnitInfo leave the team null, which makes most handlers return early.
        callerInfo = caller.GetComponentInParent<UnitInfo>();
        trigInfo = triggerer.GetComponentInParent<UnitInfo>();
        
        callerTeam = null;
        if ( callerInfo != null)
        {
            callerTeam = callerInfo.unitOwner.owner;
        }
		
        trigTeam = null;
        if ( trigInfo != null)
        {
            trigTeam = trigInfo.unitOwner.owner;
        }
        
        // Tags with no case skip straight to the objective checks without applying any rule.
        switch (caller.tag)
        {
            case "Player":
                TroopCollisionRules( caller, triggerer); 
                break;
            case "Armor":
                ArmorPointCollisionRules(caller, triggerer); 
                break;
            case "Aerial":
                AerialPointCollisionRules(caller, triggerer); 
                break;
            case "Base":
                BaseCollisionRules( caller, triggerer); 
                break;
            case "Rally Point":
                RallyPointCollisionRules(caller, triggerer);
                break;
            case "Outpost":
                TowerCollisionRules( caller, triggerer); 
                break;
        }

        // ValidateObjectives returns InProgress for a null team, so the log line only runs when
        // the team, and therefore its UnitInfo, was found.
        ObjectiveStatus status = ValidateObjectives(callerTeam);
        if (status != ObjectiveStatus.InProgress)
        {
            Debug.Log(string.Format("{0} has won or lost the game", callerInfo.unitOwner.owner.teamSide));
            gameController.gameOver = true;
        }

        // Both teams are checked, so a single collision can mark the game over from either side.
        status = ValidateObjectives(trigTeam);
        if (status != ObjectiveStatus.InProgress)
        {
            Debug.Log(string.Format("{0} has won or lost the game", trigInfo.unitOwner.owner.teamSide));
            gameController.gameOver = true;
        }

    }

    private bool HasTeamFailedObjectives( Team team)
	{
		return false;
	}

	private bool HasTeamCompletedObjectives( Team team)
	{
		// Example: with numberOfEnemiesTouchBase at 5, a count of 4 keeps the team in progress and
		// the fifth arrival completes it.
		if(team.GetMyUnitsReachedEnemyBase() >= numberOfEnemiesTouchBase)
			return true;
		else
			return false;
	}

    private bool HasTeamAutoWon(Team team)
    {
        return team.autoWin;
    }

    /// <summary>
    /// Checks run in priority order: auto-win, then failure, then completion. Each call also
    /// rewrites team.wonGame, setting it back to false while the team is still in progress.
    /// </summary>
    ObjectiveStatus ValidateObjectives( Team team)
    {
        if( team == null)
            return ObjectiveStatus.InProgress;

        ObjectiveStatus status = ObjectiveStatus.InProgress;

        if( HasTeamAutoWon(team))
        {
            status = ObjectiveStatus.Complete;
            team.wonGame = true;
            Debug.Log(string.Format("{0} has won the game", team.teamSide));
        }
        else if( HasTeamFailedObjectives( team))
        {
            status = ObjectiveStatus.Failed;
            team.wonGame = false;
            Debug.Log(string.Format("{0} has lost the game", team.teamSide));
        }
        else if( HasTeamCompletedObjectives( team))
        {
            status = ObjectiveStatus.Complete;
            team.wonGame = true;
            Debug.Log(string.Format("{0} has won the game", team.teamSide));
        }
        else
        {
            team.wonGame = false;
        }

        return status;
    }

    /// <summary>
    /// Stops at the first team whose result is decided, so teams after it in the array are not
    /// validated on that call.
    /// </summary>
    public void ValidateObjectivesForAllTeams( params Team[] teams)
    {
        foreach( Team t in teams)
        {
            ObjectiveStatus status = ValidateObjectives( t);
            if( status != ObjectiveStatus.InProgress)
            {
                GameController.Instance.gameOver = true;
                break;
            }
        }
    }

    /// <summary>
    /// Acts only when a troop of one team touches something of another team. A base contact updates
    /// both teams' counters locally, without the network broadcast used when the base is the
    /// caller.
    /// </summary>
    private void TroopCollisionRules( GameObject troop, GameObject other)
    {
        if( callerTeam == null || trigTeam == null || callerTeam == trigTeam)
            return;
        switch (other.tag)
        {
            case "Base":
                if (!GameController.Instance.gameOver)
                {
                    callerTeam.IncrementMyUnitsReachedEnemyBase();
                    trigTeam.IncrementEnemyUnitsReachedMyBase();
                }
                break;
            case "Player":
                break;
            case "Armor":
                break;
            case "Aerial":
                break;
            default:
                break;
        }

    }
	
	/// <summary>
	/// Reacts only when the unit is heading for this very rally point. Placement near it is
	/// unlocked only for the same team, but the unit is stationed there in either case.
	/// </summary>
	private void RallyPointCollisionRules(GameObject rallypoint, GameObject other)
	{
        var unitAgent = other.GetComponentInParent<UnitAgentScript>();
		if (unitAgent != null && unitAgent.rallyPoint == rallypoint)
		{
            UnitInfo otherInfo = other.GetComponentInParent<UnitInfo>();
            UnitInfo rallypointInfo = rallypoint.GetComponentInParent<UnitInfo>();
            if (otherInfo != null && rallypointInfo != null && otherInfo.MyTeam == rallypointInfo.MyTeam)
            {
                var rallypointPlacement = rallypoint.GetComponentInChildren<RallypointPlaceable>();
                rallypointPlacement.canPlaceNearby = true;
            }
			StationUnitAtLocation( rallypoint, other);
		}
	}

    private void ArmorPointCollisionRules(GameObject troop, GameObject other)
    {
        if (callerTeam == null || trigTeam == null || callerTeam == trigTeam)
            return;
        switch (other.tag)
        {
            case "Base":
                break;
            case "Player":
                break;
            case "Armor":
                break;
            case "Aerial":
                break;
            default:
                break;
        }
    }
    private void AerialPointCollisionRules(GameObject troop, GameObject other)
    {
        if (callerTeam == null || trigTeam == null || callerTeam == trigTeam)
            return;
        switch (other.tag)
        {
            case "Base":
                break;
            case "Player":
                break;
            case "Armor":
                break;
            case "Aerial":
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Rally points touching a base are ignored, and friendly or teamless objects are stationed at
    /// the base. An enemy object is destroyed with instant-death damage; an enemy troop is first
    /// counted as having reached the base, unless the game is already over.
    /// </summary>
    private void BaseCollisionRules(GameObject theBase, GameObject other)
    {
        if (other.tag != "Rally Point")
        {
            if (callerTeam == null || trigTeam == null || callerTeam == trigTeam)
            {
                StationUnitAtLocation(theBase, other);
            }
            else
            {
                if (other.tag == "Player" && !GameController.Instance.gameOver)
                {
                    SendSetUnitsReachedBase(trigTeam.teamSide, callerTeam.teamSide);
                }
                CommandSingleton.Instance.DamageUnit(other, theBase, 1, SvS.DamageUnitCommand.DamageType.InstantDeath);
            }
        }
    }

    /// <summary>
    /// The sides sent are taken from the cached collision fields: the arriving unit's team as
    /// attacker and the base owner's team as defender.
    /// </summary>
    private void SendSetUnitsReachedBase(Sides attacker, Sides defender)
    {
        if (BGUtilities.GetNetImpl() == BGUtilities.TNET_IMPLEMENTATION)
        {
            // With TNet, AllSaved runs the call on every client and keeps it stored on the server,
            // so players who join later receive it too.
            tno.Send("SetUnitsReachedBase", TNet.Target.AllSaved, new object[] { trigTeam.teamSide, callerTeam.teamSide });
        }
        else
        {
            pftno.Send("SetUnitsReachedBase", PFTNet.Target.AllSaved, new object[] { trigTeam.teamSide, callerTeam.teamSide });
        }
    }

    /// <summary>
    /// Runs on every client from the broadcast above, so each client's Team counters for both sides
    /// stay in step.
    /// </summary>
    [PFTNet.RFC]
    [TNet.RFC]
    void SetUnitsReachedBase(Sides attacker, Sides defender)
    {
        Team dTeam = Team.GetTeam(defender);
        Team aTeam = Team.GetTeam(attacker);
        dTeam.IncrementEnemyUnitsReachedMyBase();
        aTeam.IncrementMyUnitsReachedEnemyBase();
    }

    /// <summary>
    /// A unit of the tower's own team whose agent has the deployment special action may be consumed
    /// by the tower. A consumed unit is neither stationed nor allowed to unlock nearby placement.
    /// Otherwise a same-team contact unlocks placement near the tower and the unit is stationed
    /// there. The team comparison also holds when both teams are null.
    /// </summary>
    private void TowerCollisionRules(GameObject theTower, GameObject other)
    {
        bool placeOk = true;

        // Consume unit if it should consume units, and can consume this one
        if (callerTeam == trigTeam)
        {
            UnitAgentScript agent = other.GetComponentInParent<UnitAgentScript>();
            if (agent != null && agent.PerformSpecialActionOnDeployment)
            {
                ConsumeUnitScript consumer = theTower.GetComponentInChildren<ConsumeUnitScript>();
                if (consumer != null && consumer.ConsumeUnit(trigInfo))
                {
                    placeOk = false;
                }
            }
        }
        if (placeOk)
        {
            // They can place a tower near it if:
            // - They own the tower
            // - The tower was deployed by a unit on their team
            if (trigInfo != null && callerInfo != null && trigInfo.MyTeam == callerInfo.MyTeam)
            {
                var towerPlacement = theTower.GetComponentInChildren<RallypointPlaceable>();
                towerPlacement.canPlaceNearby = true;
            }
            StationUnitAtLocation( theTower, other);
        }
    }
    
    /// <summary>
    /// All four conditions are computed and all must hold. A negative maximum means no limit;
    /// otherwise the team's spawn count must stay below it, so a limit of 3 with 3 already spawned
    /// refuses the spawn.
    /// </summary>
    public bool CanUnitBeSpawned( UnitTypesEnum type, Team team)
    {
        UnitSpawnInfo info = settings.GetSpawnInfo(type);
        bool limitAllows = true;
        int limit = info.GetMaxSpawnable();
        if (limit >= 0)
        {
            limitAllows = limit > team.GetSpawnCount(type);
        }
        bool costAllows = AllowableByCost( info, team);
        bool allowableByCount = AllowableByCount(type, team);
        return info.isEnabled && limitAllows && costAllows && allowableByCount;
    }

    /// <summary>
    /// The None unit type is always affordable; any other type needs a cost no greater than the
    /// team's resources.
    /// </summary>
    protected bool AllowableByCost(UnitSpawnInfo info, Team team)
    {
        if (info.unitType.IsAny(UnitTypesEnum.None))
        {
            return true;
        }
        return (info.cost <= team.resources);
    }

    /// <summary>
    /// Outposts and rally points bypass the team's unit cap; other types need unitCount below
    /// GetUnitCountMax.
    /// </summary>
    protected bool AllowableByCount(UnitTypesEnum type, Team team)
    {
        if (type.IsAny(UnitTypesEnum.Outpost, UnitTypesEnum.RallyPoint))
        {
            return true;
        }
        return team.unitCount < team.GetUnitCountMax();
    }

    /// <summary>
    /// Locations without a StationAndDeployUnits component simply do not take the unit.
    /// </summary>
    void StationUnitAtLocation( GameObject location, GameObject unit)
    {
        StationAndDeployUnits locationControl = location.GetComponent<StationAndDeployUnits>();
        if (locationControl != null)
        {
            locationControl.StationUnit(unit);
        }
    }
		
	#endregion
    /// <summary>
    /// Only lastCollider is cleared; team counters and the cached collision fields keep their
    /// values.
    /// </summary>
    public void ResetState()
    {
        lastCollider = string.Empty;
    }

    /// <summary>
    /// Returns the top of the object's hierarchy, which is the object itself when it has no parent.
    /// </summary>
    private GameObject GetParent(GameObject go)
    {
        return go.transform.root.gameObject;
    }

    /// <summary>
    /// Message id 100 matches the numeric RFC id on WriteTeamStat, so each client stores the stat
    /// in its own gameplay variables. Unlike the base broadcast, Target.All is not saved for later
    /// joiners.
    /// </summary>
    public void WriteStat(string stat, int value)
    {
        if (BGUtilities.GetNetImpl() == BGUtilities.TNET_IMPLEMENTATION)
        {
            tno.Send((byte)100, TNet.Target.All, stat, value);
        }
        else
        {
            pftno.Send((byte)100, PFTNet.Target.All, stat, value);
        }
    }

    [PFTNet.RFC((byte)100)]
    [TNet.RFC((byte)100)]
    private void WriteTeamStat(string stat, int value)
    {
        FFUtility.SetGamePlayVar(stat, value);
    }
}
