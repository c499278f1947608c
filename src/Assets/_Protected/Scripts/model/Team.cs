/*
 * Keeps one side's state: player identity, resources, unit and building counters, and a single
 * queued action. It also keeps a static per-side registry so other code can find a side's Team,
 * base spawner and AI agent. Start resets values, hands the highlight objects to the base's
 * BaseUnitSpawner and registers all three under teamSide. Many counters are written through to
 * PlayerPrefs, and their increments read the stored value back before adding, so PlayerPrefs holds
 * the running totals. setSide prefixes those keys with the side number. ResetValues zeroes the
 * counters and grants starting resources from difficulty and round number.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

//When a side is instantiated from the TeamPrefs, the Start function is used to initialize teams and spawners
//Custom units will want to add "units" to the team as part of their original constructor.   
public class Team:MonoBehaviour
{
    public string userName;
    public string league;
    public string logo;
    public long accountId;
    public int unitsReachedBase;
    public int unitsReachedMyBase;
    public int unitsReachedBaseGoal;
    public GameObject teamBase;
    public Sides teamSide;

    //Queued goal for the team to be executed on the next turn
    private GameAction actions;

    /// <summary>
    /// This array, resourceRoundIncrement and resourcesMaxByDifficulty are indexed by
    /// RuleController difficulty in ResetValues, so each needs an entry for every difficulty level.
    /// </summary>
    public int[] resourcesStartByDifficulty;
    public int resourcesStart;
    
    public int resources;
    public int[] resourceRoundIncrement;

    public int resourcesEarned;
    public int resourcesSpent;
    public int resourcesMax;
    public int[] resourcesMaxByDifficulty;

    public int unitCount;
    public int unitCountMax;
    protected int unitsKilled;
    protected int buildingsCaptured;

    public bool wonGame;
    public int aggregateScore;

    /// <summary>
    /// Amount added on each timer tick through IncrementResourcesTimer, still subject to the
    /// resourcesMax cap.
    /// </summary>
    public int resourceIncrement = 1;

	/// <summary>
	/// These registries are static and shared by all Team instances; the last Team to run Start for
	/// a side replaces that side's entries.
	/// </summary>
	private static Dictionary<Sides, Team> teams = new Dictionary<Sides, Team>();
	private static Dictionary<Sides, BaseUnitSpawner> spawners = new Dictionary<Sides, BaseUnitSpawner>();
    private static Dictionary<Sides, AIPlayerAgentScript> aiAgents = new Dictionary<Sides, AIPlayerAgentScript>();

    public BaseUnitSpawner baseSpawner { get; private set; }

    //Indicators of goals
    public GameObject highlightCurrent;
    public GameObject highlightAuto;
    /// <summary>
    /// baseSpawner is only set in Start, so reading this earlier throws a NullReferenceException.
    /// </summary>
    public GameObject CurrentRallyPoint { get { return baseSpawner.CurrentRallyPoint; } }

	public bool autoWin = false;
    private Dictionary<UnitTypesEnum, int> unitsSpawned = new Dictionary<UnitTypesEnum, int>();
    private Dictionary<UnitTypesEnum, int> unitsLost = new Dictionary<UnitTypesEnum, int>();

    /// <summary>
    /// Until setSide runs these keys carry no side prefix, so Teams that never call it share the
    /// same PlayerPrefs entries.
    /// </summary>
    private string _USER_NAME = "_USER_NAME";
    private string _USER_LOGO = "_USER_LOGO";
    private string _USER_LEAGUE = "_USER_LEAGUE";
    private string _USER_ID = "_USER_ID";
    private string _USER_UNITS = "_USER_UNITS";
    private string _USER_UNITS_ENEMY = "_USER_UNITS_ENEMY";
    private string _USER_RESOURCES_EARNED = "_USER_RESOURCES_EARNED";
    private string _USER_RESOURCES_SPENT = "_USER_RESOURCES_SPENT";
    private string _USER_UNIT_COUNT = "_USER_UNIT_COUNT";
    private string _USER_UNIT_KILLED = "_USER_UNIT_KILLED";
    private string _USER_BLDG_CAPTURED = "_USER_BLDG_CAPTURED";

    //Static method to work around side issues when finding SideSpawners from the objects
    //Don't forget to clear when the scene unloads
    public static Team GetTeam(Sides team)
    {
        Team result = null;
        // TryGetValue leaves result null for an unregistered side, so callers get null rather than
        // an exception; the spawner and AI lookups below work the same way.
        teams.TryGetValue(team, out result);
        return result;
    }

	public static BaseUnitSpawner GetTeamSpawner(Sides team)
	{
		BaseUnitSpawner result = null;
		spawners.TryGetValue(team, out result);
		return result;
	}

    public static AIPlayerAgentScript GetTeamAI(Sides team)
    {
        AIPlayerAgentScript result = null;
        aiAgents.TryGetValue(team, out result);
        return result;
    }

    void Start()
    {
        // ResetValues reads RuleController.Instance.difficulty, so the RuleController must exist
        // before any Team starts.
        ResetValues(false);
		
		//Inadvertantly forcing the unit spawner to activate before it's ready to be destroyed
		//Defer this to a later call
        baseSpawner = teamBase.GetComponent<BaseUnitSpawner>();
        baseSpawner.autoHighlight = highlightAuto;
        baseSpawner.currentHighlight = highlightCurrent;

        // Registration happens after the reset, so another object that looks up this side during
        // the reset finds no entry.
        spawners[teamSide] = baseSpawner;
        aiAgents[teamSide] = this.GetComponent<AIPlayerAgentScript>();
        teams[teamSide] = this;
    }

    void OnDestroy()
    {
        // Destroying any one Team clears the spawners of every side, while the teams and aiAgents
        // entries stay until they are overwritten.
        spawners.Clear();
    }

    //Providing clients with a way to get the sides team installed at run time
    public Sides getSide() { return teamSide; }

    //Setting the sides team at run time allows us to swap from 2 to N teams in the same game
    public void setSide(Sides in_teamSide, bool setupUI)
    {
        teamSide = in_teamSide;
        // Each call prepends the number again, so calling setSide twice with side 1 produces keys
        // such as 11_USER_NAME.
        string match = ((int)in_teamSide).ToString();
        //_USER_NAME contains the number, probably should switch to regex in future only require updating label
        _USER_NAME = match + _USER_NAME;
        _USER_LOGO = match + _USER_LOGO;
        _USER_LEAGUE = match + _USER_LEAGUE;
        _USER_ID = match + _USER_ID;
        _USER_UNITS = match + _USER_UNITS;
        _USER_UNITS_ENEMY = match + _USER_UNITS_ENEMY;
        _USER_RESOURCES_SPENT = match + _USER_RESOURCES_SPENT;
        _USER_RESOURCES_EARNED = match + _USER_RESOURCES_EARNED;
        _USER_UNIT_COUNT = match + _USER_UNIT_COUNT;
        _USER_UNIT_KILLED = match + _USER_UNIT_KILLED;
        _USER_BLDG_CAPTURED = match + _USER_BLDG_CAPTURED;

        // Resetting after renaming reads name, logo and league from the new keys and zeroes the
        // stored counters under them.
        ResetValues(setupUI);
    }

    public string GetUserName() { return userName; }
    public string GetMascot() { return logo; }
    public long GetAccountId() { return accountId; }

    //Goal Tracking
    public void IncrementMyUnitsReachedEnemyBase()
    { 
        // The stored value, which PlayerPrefs returns as 0 when missing, replaces the field before
        // adding, so a direct change to the field is lost on the next increment.
        unitsReachedBase = PlayerPrefs.GetInt(_USER_UNITS);
        unitsReachedBase ++;
        PlayerPrefs.SetInt(_USER_UNITS, unitsReachedBase);
    }

    public int GetMyUnitsReachedEnemyBase() { return unitsReachedBase; }

    public void IncrementEnemyUnitsReachedMyBase()
    {
        unitsReachedMyBase = PlayerPrefs.GetInt(_USER_UNITS_ENEMY);
        unitsReachedMyBase ++;
        PlayerPrefs.SetInt(_USER_UNITS_ENEMY, unitsReachedMyBase);
    }

    public int GetUnitsReachedMyBase() { return unitsReachedMyBase; }

    public void ResetGoals()
    {
        // Only this team's own goal count is reset; the count of enemy units reaching this base is
        // kept.
        unitsReachedBase = 0;
        PlayerPrefs.SetInt(_USER_UNITS, unitsReachedBase);
    }

    //Scoreboard Tracking
    public int GetScore() { return ScoreHandler.Instance.settings.CalculateScore(this); }

    public void IncrementUnitSpawned(UnitTypesEnum type) 
    { 
        int count;
        // A missing key gives count 0, so the first spawn of any enum value stores 1 without
        // needing the key seeded.
        unitsSpawned.TryGetValue(type, out count);
        unitsSpawned[type] = ++count;
    }

    public int GetSpawnCount(UnitTypesEnum type)
    { 
        int count;
        unitsSpawned.TryGetValue(type, out count);
        return count;
    }  

    public int GetTotalSpawned(params UnitTypesEnum[] types)
    {
        int result = 0;
        // With no types given, every enum value is searched: with 2 Tank and 1 Heli spawned,
        // GetTotalSpawned() and GetTotalSpawned(Tank, Heli) both return 3.
        if(types == null || types.Length == 0)
        {
            types = (UnitTypesEnum[])Enum.GetValues(typeof(UnitTypesEnum));
        }

        //Perform the lookup against the keys supplied by the caller
        var searchKeys = new List<UnitTypesEnum>(types);
        foreach(KeyValuePair<UnitTypesEnum, int> kv in unitsSpawned) {
            if(searchKeys.Contains(kv.Key)) {
                result += kv.Value;
            }
        }  
        return result ;
    }  
    public int GetTotalLost(params UnitTypesEnum[] types)
    {
        int result = 0;
        if(types == null || types.Length == 0)
        {
            types = (UnitTypesEnum[])Enum.GetValues(typeof(UnitTypesEnum));
        }

        //Perform the lookup against the keys supplied by the caller
        var searchKeys = new List<UnitTypesEnum>(types);
        foreach(KeyValuePair<UnitTypesEnum, int> kv in unitsLost) {
            if(searchKeys.Contains(kv.Key)) {
                result += kv.Value;
            }
        }  
        return result ;
    }  

    public int GetUnitsSpawned() 
    { 
        //Add GetSpawnOf.. for each type of unit
        int outcome = GetTotalSpawned(UnitTypesEnum.BruteF,UnitTypesEnum.BruteM,UnitTypesEnum.Tank,UnitTypesEnum.ScoutM,UnitTypesEnum.ScoutF,UnitTypesEnum.SaboM,UnitTypesEnum.SaboF,UnitTypesEnum.TechM,UnitTypesEnum.TechF,UnitTypesEnum.Heli);
        return outcome;
    }

    public int GetUnitsLost() 
    { 
        //Add GetLostSpawnOf.. for each type of unit
        int outcome = GetTotalLost(UnitTypesEnum.BruteF,UnitTypesEnum.BruteM,UnitTypesEnum.Tank,UnitTypesEnum.ScoutM,UnitTypesEnum.ScoutF,UnitTypesEnum.SaboM,UnitTypesEnum.SaboF,UnitTypesEnum.TechM,UnitTypesEnum.TechF,UnitTypesEnum.Heli);
        return outcome;
    }
    public int GetBuildingsSpawned() 
    {
        int outcome = GetTotalSpawned(UnitTypesEnum.Outpost);
        return outcome;
    }

    public int GetBuildingsLost() 
    { 
        int outcome = GetTotalLost(UnitTypesEnum.Outpost);
        return outcome;
    }

    public int GetRallypointsSpawned() 
    { 
        int outcome = GetTotalSpawned(UnitTypesEnum.RallyPoint);
        return outcome;
    }

    public int GetRallypointsLost() 
    { 
        int outcome = GetTotalLost(UnitTypesEnum.RallyPoint);
        return outcome;
    }


	public int GetUnitsKilled() { return unitsKilled; }
    public int GetBuildingsCaptured() { return buildingsCaptured; }
    public int GetUnitCountMax()
    {
        int outcome = unitCountMax;
		// Multiplayer always uses 100, ignoring unitCountMax.
		if(SceneLoader.IsGamePlayMultiplayer()) {
			outcome = 100;
		}
		
        return outcome;
    }


    //Resource tracking
    public void IncrementResourcesTimer() {
        IncrementResources(resourceIncrement);
    }

    public void IncrementResources(int val) 
    { 
        //Don't allow over/undercap values
        int subVal = UnityEngine.Mathf.Min(val, (resourcesMax - resources));
        resources += subVal;
        IncrementResourcesEarned(subVal);
    }

    public void DecrementResources(int val) 
    { 
        // Nothing here stops resources going below zero, so callers must check the cost
        // beforehand.
        resources -= val;
        IncrementResourcesSpent(val);
    }

    public void DecrementResourcesForType(UnitTypesEnum type) 
    { 
        // The cost comes from the spawn info in RuleController's settings for this type.
        UnitSpawnInfo unit = RuleController.Instance.settings.GetSpawnInfo(type);
        DecrementResources(unit.cost);
    }

    public void IncrementResourcesSpent(int val)
    {
        // Spent and earned totals are kept in PlayerPrefs and re-read each time, like the other
        // counters.
        resourcesSpent = PlayerPrefs.GetInt(_USER_RESOURCES_SPENT);
        resourcesSpent += val;
        PlayerPrefs.SetInt(_USER_RESOURCES_SPENT, resourcesSpent);
    }

    public void IncrementResourcesEarned(int val)
    {
        resourcesEarned = PlayerPrefs.GetInt(_USER_RESOURCES_EARNED);
        resourcesEarned += val;
        PlayerPrefs.SetInt(_USER_RESOURCES_EARNED, resourcesEarned);
    }

    //Unit Counting
    public void IncrementUnitCount() 
    {
        unitCount = PlayerPrefs.GetInt(_USER_UNIT_COUNT);
        unitCount ++;
        PlayerPrefs.SetInt(_USER_UNIT_COUNT, unitCount);
    }

    public void DecrementUnitCount() 
    {
        unitCount = PlayerPrefs.GetInt(_USER_UNIT_COUNT);
        // The stored count can go negative if decrements outnumber increments.
        unitCount --;
        PlayerPrefs.SetInt(_USER_UNIT_COUNT, unitCount);
    }

    public void IncrementUnitsLost(UnitTypesEnum type) 
    {
        int count;
        // Only types already in the dictionary are counted; ResetUnitsLost seeds twelve types, so
        // a loss of any other enum value is ignored, unlike IncrementUnitSpawned, which adds new
        // keys.
        if(unitsLost.TryGetValue(type, out count)) {
             unitsLost[type] = ++count;
        }
    }

    public void IncrementUnitsKilled() {
        unitsKilled = PlayerPrefs.GetInt(_USER_UNIT_KILLED);
        unitsKilled ++;
        PlayerPrefs.SetInt(_USER_UNIT_KILLED, unitsKilled);
    }

	public void IncrementBuildingsCaptured() {
		buildingsCaptured = PlayerPrefs.GetInt(_USER_BLDG_CAPTURED);
		buildingsCaptured ++;
        PlayerPrefs.SetInt(_USER_BLDG_CAPTURED, buildingsCaptured);
	}

    private void ResetUnitsSpawned()
    {
        // Seeds all twelve tracked types with 0, so spawn lookups find each key after every reset.
        unitsSpawned[UnitTypesEnum.RallyPoint] = 0;
        unitsSpawned[UnitTypesEnum.BruteM] = 0;
        unitsSpawned[UnitTypesEnum.BruteF] = 0;
        unitsSpawned[UnitTypesEnum.ScoutM] = 0;
        unitsSpawned[UnitTypesEnum.ScoutF] = 0;
        unitsSpawned[UnitTypesEnum.SaboM] = 0;
        unitsSpawned[UnitTypesEnum.SaboF] = 0;
        unitsSpawned[UnitTypesEnum.TechM] = 0;
        unitsSpawned[UnitTypesEnum.TechF] = 0;
        unitsSpawned[UnitTypesEnum.Tank] = 0;
        unitsSpawned[UnitTypesEnum.Heli] = 0;
        unitsSpawned[UnitTypesEnum.Outpost] = 0;
    }

    private void ResetUnitsLost()
    {
        unitsLost[UnitTypesEnum.RallyPoint] = 0;
        unitsLost[UnitTypesEnum.BruteM] = 0;
        unitsLost[UnitTypesEnum.BruteF] = 0;
        unitsLost[UnitTypesEnum.ScoutM] = 0;
        unitsLost[UnitTypesEnum.ScoutF] = 0;
        unitsLost[UnitTypesEnum.SaboM] = 0;
        unitsLost[UnitTypesEnum.SaboF] = 0;
        unitsLost[UnitTypesEnum.TechM] = 0;
        unitsLost[UnitTypesEnum.TechF] = 0;
        unitsLost[UnitTypesEnum.Tank] = 0;
        unitsLost[UnitTypesEnum.Heli] = 0;
        unitsLost[UnitTypesEnum.Outpost] = 0;
    }

    //Very important, when the game loops we must reset all of the values back to the beginning
    public void ResetValues(bool setupUI)
    {
        autoWin = false;
        wonGame = false;

        // PlayerPrefs.GetString returns an empty string for missing keys, so an unset name, logo
        // or league comes back empty.
        userName = PlayerPrefs.GetString(_USER_NAME);
        logo = PlayerPrefs.GetString(_USER_LOGO);
        league = PlayerPrefs.GetString(_USER_LEAGUE);
		accountId = 0;
		// TryParse sets accountId to 0 when parsing fails, so any unparsable value, including the
		// "0L" default, leaves it at 0.
		long.TryParse(FFUtility.GetGamePlayVar(_USER_ID, "0L"), out accountId);

        unitsReachedBase = 0;
        PlayerPrefs.SetInt(_USER_UNITS, unitsReachedBase);

        unitsReachedMyBase = 0;
        PlayerPrefs.SetInt(_USER_UNITS_ENEMY, unitsReachedMyBase);

        unitCount = 0;
        PlayerPrefs.SetInt(_USER_UNIT_COUNT, unitCount);

        unitsKilled = 0;
        PlayerPrefs.SetInt(_USER_UNIT_KILLED, unitsKilled);

        buildingsCaptured = 0;
        PlayerPrefs.SetInt(_USER_BLDG_CAPTURED, buildingsCaptured);

        resourcesSpent = 0;
        PlayerPrefs.SetInt(_USER_RESOURCES_SPENT, resourcesSpent);		

        resourcesEarned = 0;
        PlayerPrefs.SetInt(_USER_RESOURCES_EARNED, resourcesEarned);

        // The max is set and resources zeroed before the grant below, so the start amount is
        // capped.
        resourcesMax = resourcesMaxByDifficulty[RuleController.Instance.difficulty];
        resources = 0;

        // With resourcesStartByDifficulty[1] = 20, round 3 and resourceRoundIncrement[1] = 5, the
        // start is 20 + 3 * 5 = 35; with resourcesMax 30 only 30 is credited.
        resourcesStart = resourcesStartByDifficulty[RuleController.Instance.difficulty] + BGUtilities.GetRoundNumber() * resourceRoundIncrement[RuleController.Instance.difficulty];
        // Earned was zeroed just above, so after this call it equals the start resources actually
        // credited.
        IncrementResources(resourcesStart);

        ResetUnitsSpawned();
        ResetUnitsLost();

        aggregateScore = BGUtilities.GetAggregateScore();

        // Any queued action from the previous round is dropped.
        actions = null;

        if(setupUI) {
        }
    }

    //Queued goal for the team to be executed on the next turn
    public void QueueAction(GameAction ga)
    {
        // There is one slot, so a new action replaces any that has not yet been dequeued.
        actions = ga;
    }

    public GameAction TopAction() 
    {
        // Peeks without clearing; DequeueAction returns the same action and empties the slot, and
        // both return null when nothing is queued.
        return actions;
    }
    public GameAction DequeueAction()
    {
        GameAction ga = actions;
        actions = null;
        return ga;
    }
}
