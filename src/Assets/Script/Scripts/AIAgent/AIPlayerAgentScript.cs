/*
 * Drives a computer-controlled team on the host. A coroutine waits a curve-driven delay, then does
 * one of three things: targets the enemy base, lays out three rally points around its own base, or
 * runs a weighted random action. Actions spawn random units at the base, send stationed units to
 * rally points or the enemy base, or explore. Exploration keeps a list of nodes, each tied to a
 * rally point. An explored node either finds the enemy base or adds a new node one placeable
 * radius further on. Initialize must run before any action, because it sets the spawner, placeable
 * area, rally point list and start time that the actions read.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class AIPlayerAgentScript : MonoBehaviour
{
	public Team me;
	/// <summary>
	/// Assigned only in Initialize; the one-argument DeployUnits reads it, so it stays null until
	/// Initialize has run.
	/// </summary>
	private BaseUnitSpawner spawner;
	public Team opponent;

	public float startTime;
	public SphereCollider rallypointPlaceableArea;

	/// <summary>
	/// When false, SpawnRandomUnit returns at once, so PerformAction still deploys, fortifies and
	/// explores but adds no units.
	/// </summary>
	public bool AllowSpawning = true;
	[Range(0, 0.25f)]
	public float rallypoint0Distance = 0.1f;
	public float rallypointOtherDistance = 0.5f;
	/// <summary>
	/// Upper bound for the sideways offset of the two flank rally points; Initialize uses the
	/// smaller of this and the placeable radius minus 5.
	/// </summary>
	public float rallypointOtherOffset = 50.0f;

	/// <summary>
	/// Three slots filled asynchronously by the build callbacks in Initialize: 0 is the outpost
	/// ahead of the base, and 1 and 2 are hidden flank points.
	/// </summary>
	public List<GameObject>					rallypoints;
	/// <summary>
	/// Nodes still to be explored; Explore handles at most one per call and removes explored nodes
	/// after it finishes iterating.
	/// </summary>
	private List<ExplorationNode>			explorationList = new List<ExplorationNode>();

	public ActionPreferences prefs;
	public DifficultySettings[] settings;
	public DifficultySettings currentSettings;

	/// <summary>
	/// Stationed attack cost that spawning tops the base up to, and that a rally point must reach
	/// before it attacks.
	/// </summary>
	public int minimumDeployCount = 5;
	public int minimumAttackCount = 10;

	public float minDecisionMultiplier = 0.01f;
	public float maxDesisionMultiplier = 0.01f;
	/// <summary>
	/// Divisors of (round + 1) in GetRoundSettings; a larger divisor adds fewer extra spawn units
	/// per round.
	/// </summary>
	public float minSpawnMultiplier = 1.5f;
	public float maxSpawnMultiplier = 2.0f;

	/// <summary>
	/// Set by Explore once an explored node lies within the placeable radius of the enemy base,
	/// after which the attack band attacks instead of exploring; Initialize resets it.
	/// </summary>
	private bool foundEnemyBase = false;
	public bool continueExploringAfterFindingEnemy = false;

	[Serializable]
	public struct DifficultySettings
	{
		[Range(0.1f, 10)]
		public float minDecisionTime;
		[Range(0.1f, 10)]
		public float maxDecisionTime;
		
		public AnimationCurve decisionCurve;
		
		public int minSpawnUnits;
		public int maxSpawnUnits;
		
		public float halfExploreAngle;
		public float halfExplorAngleMax;
		public float halfExploreAngleMin;
		public float halfExploreRoundDecrement;
		
		[Range(0, 1)]
		public float exploreCorrectiveValue;

		/// <summary>
		/// MemberwiseClone boxes the struct and returns a field-by-field copy, so the
		/// AnimationCurve reference is shared rather than duplicated.
		/// </summary>
		public DifficultySettings Copy()
		{
			return (DifficultySettings)this.MemberwiseClone();
		}
	}

	[Serializable]
	public struct ActionPreferences
	{
		/// <summary>
		/// Read as percentage bands against a roll of 0 to 99 in PerformAction; any part of 100 not
		/// covered by the three weights does nothing.
		/// </summary>
		public int attackPreference;
		public int defendPreference;
		public int advancePreference;
	}

	public void StartLogicRoutine()
	{
		// Stopping first keeps a single loop running; both calls use the name string, because
		// StopCoroutine by name only stops coroutines that were started by that name.
		StopLogicRoutine();
		StartCoroutine("LogicRoutine");
	}

	public void StopLogicRoutine()
	{
		StopCoroutine("LogicRoutine");
	}

	IEnumerator LogicRoutine()
	{
		// Settings are computed once per start, so the round number and difficulty index are
		// sampled only when the routine starts.
		currentSettings = GetRoundSettings(RuleController.Instance.aiDifficulty);
		while(true)
		{
			float time = DetermineDecisionDelay();
			Debug.LogWarning (string.Format ("AI decision delay: {0}", time));
			yield return new WaitForSeconds(time);

			// Only the host decides; on clients the loop keeps waiting but does nothing. With no
			// rally point it targets the enemy base; once the spawner reports a rally point other
			// than the base, Initialize lays out the three points; PerformAction runs only after
			// all three callbacks have filled rallypoints.
			if(TNManager.isHosting)
			{
				if(IsAttackPathSet())
				{
					PerformAction();
				}
				else 
				if(IsRallyPointSet())
				{
					Initialize();
				}
				else
				{
					TargetEnemyBase();
				}
			}
		}
	}

	void Initialize()
	{
		spawner = me.teamBase.GetComponent<BaseUnitSpawner>();
		startTime = UnityEngine.Time.time;
		rallypointPlaceableArea = spawner.transform.FindChild("Colliders").FindChild("Placeable").GetComponent<SphereCollider>();
		
		foundEnemyBase = false;
		
		// A list of three nulls rather than an empty list, so each callback can assign its own
		// index in whatever order the commands complete.
		rallypoints = new List<GameObject>(new GameObject[3]);
		explorationList.Clear();

		Vector3 baseloc = me.teamBase.transform.position;
		Vector3 enemyBase = opponent.teamBase.transform.position;
		Vector3 dirToEnemyBase = (enemyBase - baseloc).normalized;
		
		float	radius = rallypointPlaceableArea.radius;
		
		// Keeps the flank offset at least 5 units inside the placeable radius.
		float	offsetDistance = Mathf.Min(radius - 5.0f, rallypointOtherOffset);
		
		// Chosen so the flank points land on the placeable circle. With radius 60 and offset 50
		// this is sqrt(3600 - 2500) ≈ 33.2, and each flank point is sqrt(33.2² + 50²) = 60 from
		// the base.
		float	placeableDependentDistance = Mathf.Sqrt(radius * radius - offsetDistance * offsetDistance);
		
		Vector3 rally0Pos = baseloc + dirToEnemyBase * placeableDependentDistance;
		
		CommandSingleton.Instance.BuildOutpost(me.teamBase, rally0Pos, delegate(GameObject go) 
		{
			rallypoints[0] = go;
			explorationList.Add(new ExplorationNode(me, rallypoints[0]));
		});

		// A 90° turn about the vertical axis gives the sideways direction; adding and subtracting
		// it puts one flank on each side of rally point 0.
		Quaternion quaRot = Quaternion.Euler(0.0f, 90.0f, 0.0f);
		
		Vector3 rally1Vector = (quaRot * dirToEnemyBase) * offsetDistance;
		

		CommandSingleton.Instance.SetRallyPoint(me.teamBase, rally0Pos + rally1Vector, false, delegate(GameObject go) {
			rallypoints[1] = go;
			explorationList.Add(new ExplorationNode(me, rallypoints[1]));
			// The flank points are hidden with SetVisibility false; the outpost at index 0 is not.
			go.BroadcastMessage("SetVisibility", false);
		});

		CommandSingleton.Instance.SetRallyPoint(me.teamBase, rally0Pos - rally1Vector, false, delegate(GameObject go) {
			rallypoints[2] = go;
			explorationList.Add(new ExplorationNode(me, rallypoints[2]));
			go.BroadcastMessage("SetVisibility", false);
		});
		
		TargetEnemyBase();
	}

	protected float DetermineDecisionDelay()
	{
		// Elapsed minutes since Initialize form the curve's x axis, so 90 seconds evaluates the
		// curve at 1.5.
		float time = (Time.time - startTime) / 60.0f;
		return currentSettings.decisionCurve.Evaluate(time);
	}

	protected DifficultySettings GetRoundSettings(int index)
	{
		int		ruleIndex = index;
		int		round = BGUtilities.GetRoundNumber();
		
		DifficultySettings newSettings = settings[ruleIndex].Copy();
		
		DifficultySettings original = settings[ruleIndex];
		
		newSettings.minDecisionTime = original.minDecisionTime;
		newSettings.maxDecisionTime = original.maxDecisionTime;
		
		// Extra units grow with the round. At round 2 with divisors 1.5 and 2.0, min gains floor(3
		// / 1.5) = 2 and max gains floor(3 / 2.0) = 1.
		newSettings.minSpawnUnits = original.minSpawnUnits + Mathf.FloorToInt((round + 1) / minSpawnMultiplier);
		newSettings.maxSpawnUnits = original.maxSpawnUnits + Mathf.FloorToInt((round + 1) / maxSpawnMultiplier);
		
		// Adds to the current field values, so every call raises both thresholds again.
		minimumDeployCount += 2 * round;
		minimumAttackCount += 2 * round;
		
		// The exploration cone narrows each round down to a floor. With max 60, decrement 10 and
		// min 20, the half-angle is 30 at round 3 and 20 from round 4 on.
		newSettings.halfExploreAngle = Mathf.Max(newSettings.halfExplorAngleMax - round * newSettings.halfExploreRoundDecrement, 
		                                         newSettings.halfExploreAngleMin);
		
		return newSettings;
	}

	bool IsRallyPointSet()
	{
		GameObject rally = me.teamBase.GetComponent<BaseUnitSpawner>().CurrentRallyPoint;
		
		// A spawner rally point equal to the base itself counts as unset.
		return rally != null && rally != me.teamBase;
	}

	bool IsAttackPathSet()
	{
		// True only after all three Initialize callbacks have fired; LogicRoutine uses it to
		// choose between acting and laying out rally points.
		return rallypoints != null &&
			rallypoints.Count > 0 &&
			rallypoints[0] != null &&
			rallypoints[1] != null &&
			rallypoints[2] != null;
	}

	void SpawnRallyPointAtEnemyBase()
	{
		GameObject origin = me.teamBase;
		Vector3 target = opponent.teamBase.transform.position;
		
		CommandSingleton.Instance.SetRallyPoint(origin, target, true);

		return;
	}

	void PerformAction()
	{	
		// Unity's integer Random.Range excludes the upper bound, so maxSpawnUnits itself is never
		// drawn; equal bounds give that value.
		int	spawnCount = UnityEngine.Random.Range(currentSettings.minSpawnUnits, currentSettings.maxSpawnUnits);
		
		SpawnRandomUnits(spawnCount);
		
		// The roll falls into consecutive bands. With attack 40, advance 30 and defend 20, a roll
		// of 10 explores or attacks, 55 advances, 80 fortifies and 95 does nothing.
		int			perfromSetAction = UnityEngine.Random.Range(0,100);
		
		if(perfromSetAction < prefs.attackPreference)
		{
			if(!foundEnemyBase)
			{
				Debug.Log("I chose to Explore");
				Explore();
			}
			else
			{
				// When set, a single decision both explores and attacks.
				if(continueExploringAfterFindingEnemy)
				{
					Explore();
				}
				Debug.Log("I chose to attack");
				AttackFromRandomRallyPoint();
			}
		}
		else if(perfromSetAction < prefs.attackPreference + prefs.advancePreference)
		{
			Debug.Log("I chose to advance");
			AdvanceUnits();
		}
		else if(perfromSetAction < prefs.attackPreference + prefs.advancePreference + prefs.defendPreference)
		{
			Debug.Log("I chose to fortify");
			FortifiyDefenses();
		}
	}

	[ContextMenu ("Target Enemy Base")]
	void TargetEnemyBase()
	{
		GameObject origin = me.teamBase;
		new SvS.TargetRallyablePoint(origin, opponent.teamBase).PostCommand();
	}

	void SpawnRandomUnits(int num)
	{
		StationAndDeployUnits stationed = me.teamBase.GetComponent<StationAndDeployUnits>();

		for(int index = 0; index < num; ++index)
		{
			// Checked before every spawn: the base is topped up only while its stationed cost is
			// below minimumDeployCount, and at most num units are requested.
			int attackCost = AttackCostOfUnitsStationedAt(stationed);
			
			if(attackCost < minimumDeployCount)
			{
				SpawnRandomUnit();
			}
		}
	}

	void SpawnRandomUnit()
	{
		if(!AllowSpawning)
		{
			return;
		}
		// Ten equally likely cases: helicopter and tank are one in ten each, and each of the four
		// infantry kinds is two in ten.
		int 	randomNums = UnityEngine.Random.Range (0,100000) % 10;
		// An even roll passes true as spawnMale.
		bool	gender = UnityEngine.Random.Range(0, 10000) % 2 == 0;

		switch(randomNums)
		{
		case 0:
			SpawnHelicopter();
			break;
		case 1:
			SpawnSabo(gender);
			break;
		case 2:
			SpawnBrute(gender);
			break;
		case 3:
			SpawnScout(gender);
			break;
		case 4:
			SpawnTech(gender);
			break;
		case 5:
			SpawnSabo(gender);
			break;
		case 6:
			SpawnBrute(gender);
			break;
		case 7:
			SpawnScout(gender);
			break;
		case 8:
			SpawnTech(gender);
			break;
		case 9:
			SpawnTank();
			break;
		}
	}

	void FortifiyDefenses()
	{
		// Sends every unit stationed at the base to the forward outpost with fortify set.
		DeployUnits(me.teamBase, rallypoints[0], true);
	}

	void AdvanceUnits()
	{
		GameObject target = ChooseRandomTarget();
		
		DeployUnits(me.teamBase, target, false);
	}
	
	void DeployUnitsToExplorationNode(GameObject origin, ExplorationNode node)
	{
		DeployUnits(origin, node);
	}

	protected void AttackFromRandomRallyPoint()
	{	
		GameObject target = ChooseRandomTarget();
		
		StationAndDeployUnits stationed = target.GetComponent<StationAndDeployUnits>();

		int attackCost = AttackCostOfUnitsStationedAt(stationed);
		
		// Attacks only from a rally point whose stationed units are worth at least
		// minimumDeployCount. Otherwise base units move to another randomly chosen rally point,
		// which need not be this one.
		if(attackCost >= minimumDeployCount)
		{
			DeployUnits(target, opponent.teamBase, false);
		}
		else
		{
			AdvanceUnits();
		}
	}

	protected void Explore()
	{
		int numExplorationsThisUpdate = 0;
		List<ExplorationNode>	nodesToRemove = null;
		// Handles at most one node per call. The loop breaks after the first unexplored node
		// (units sent) or explored node (queued for removal); in-progress nodes are passed over.
		foreach(ExplorationNode node in explorationList)
		{
			node.ReviewStatus();
			
			switch(node.mode)
			{
			case ExplorationNode.ExplorationMode.UNEXPLORED:
				DeployUnitsToExplorationNode(me.teamBase, node);
				++numExplorationsThisUpdate;
				break;
			case ExplorationNode.ExplorationMode.IN_PROGRESS:
				break;
			case ExplorationNode.ExplorationMode.EXPLORED:
				if(nodesToRemove == null)
				{
					nodesToRemove = new List<ExplorationNode>();
				}
				nodesToRemove.Add(node);
				++numExplorationsThisUpdate;
				break;
			}
			
			if(numExplorationsThisUpdate >= 1)
			{
				break;
			}
		}
		
		// Removal waits until after the loop, because changing explorationList inside the foreach
		// would throw.
		if(nodesToRemove != null)
		{
			foreach(ExplorationNode node in nodesToRemove)
			{
				explorationList.Remove(node);

				bool found = IsExploredNodeNearEnemyBase(node);
				
				if(found)
				{
					foundEnemyBase = true;
					TargetEnemyBase();
					// Units stationed at the discovering node's rally point go straight at the
					// enemy base.
					DeployUnits(node.targetRallypoint, opponent.teamBase, false);
				}
				else
				{
					// A node far from the enemy base is followed by a new node one step further
					// out.
					ExpandExplorationFromNode(node, null);
				}
			}
		}
	}

	protected bool IsExploredNodeNearEnemyBase(ExplorationNode node)
	{
		bool le_bool = false;

		// Uses horizontal distance only; the node counts as near when it is within this team's
		// placeable radius of the enemy base.
		Vector3 targetDiff = node.targetRallypoint.transform.position - opponent.teamBase.transform.position;
		targetDiff.y = 0;
		float targetDist = targetDiff.magnitude;
		
		if(targetDist <= rallypointPlaceableArea.radius)
		{
			le_bool = true;
		}
		return le_bool;
	}

	protected void ExpandExplorationFromNode(ExplorationNode node, Action<GameObject> callback)
	{
		Bounds terrainBounds = GameController.Instance.GetTerrainBounds();
		
		// Starts far outside the terrain so the loop draws a point at least once.
		Vector3 nextRallyPoint = Vector3.one * float.MaxValue;
		
		while(!terrainBounds.Contains(nextRallyPoint))
		{
			nextRallyPoint = GetNextPositionForExplorationNode(node, opponent.teamBase);
			// near the edge every direction may lead off the terrain: keep the point on it
			nextRallyPoint.x = Mathf.Clamp(nextRallyPoint.x, terrainBounds.min.x, terrainBounds.max.x);
			// Only x and z are clamped, so the loop draws again only when y falls outside the
			// bounds.
			nextRallyPoint.z = Mathf.Clamp(nextRallyPoint.z, terrainBounds.min.z, terrainBounds.max.z);
		}
		
		CommandSingleton.Instance.SetRallyPoint(me.teamBase, nextRallyPoint, false, delegate(GameObject rally) {
			if(callback != null)
			{
				callback(rally);
			}
			
			// The new node is hidden, tracked, and fed units from the parent node's rally point
			// rather than from the base.
			ExplorationNode e_node = new ExplorationNode(me, rally);
			rally.BroadcastMessage("SetVisibility", false);
			explorationList.Add(e_node);
			DeployUnitsToExplorationNode(node.targetRallypoint, e_node);
		});
	}

	protected Vector3 GetNextPositionForExplorationNode(ExplorationNode originNode, GameObject targetRallypoint)
	{
		// Each exploration step is one placeable radius long.
		float distance = rallypointPlaceableArea.radius;
		
		Vector3 targetBase = targetRallypoint.transform.position;
		
		Vector3	myBase = me.teamBase.transform.position;
		
		Vector3 originRallypoint = originNode.targetRallypoint.transform.position;
		
		// get our vector
		Vector3 originVector = originRallypoint - myBase;
		originVector.y = 0;
		originVector.Normalize();
		
		// get target vector;
		Vector3 targetVector = targetBase - originRallypoint;
		targetVector.y = 0;
		targetVector.Normalize();
		
		Vector3	originDiff = originRallypoint - myBase;
		
		Vector3	targetDiff = targetBase - myBase;
		
		Vector3	projBase = Vector3.Project(originDiff, targetDiff) ;
		
		float	totalDist = targetDiff.magnitude;
		
		float	myDist = projBase.magnitude;
		
		// Progress along the base-to-target line: the origin's offset projected onto that line,
		// divided by the line's length, clamped to 0 to 1.
		float	percentDistance = Mathf.Clamp01(myDist / totalDist);
		
		// Steering toward the target grows with progress. With exploreCorrectiveValue 0.5 and
		// progress 0.5 the blend weight is 0.25, so the point still mostly keeps the outward
		// heading.
		Vector3 interpedVector = Vector3.Lerp(originVector, 
		                                      targetVector, 
		                                      currentSettings.exploreCorrectiveValue * percentDistance);
		interpedVector.y = 0;
		interpedVector.Normalize();
		
		float		halfAngle = currentSettings.halfExploreAngle;
		
		// A random turn within ±halfExploreAngle about the vertical axis, so rounds with a
		// narrower cone wander less.
		float		randomAngle = UnityEngine.Random.Range(-halfAngle, halfAngle);
		
		Quaternion	randomQuaternion = Quaternion.Euler(0.0f, randomAngle, 0.0f);
		
		Vector3 randomizedVector = randomQuaternion * interpedVector;
		
		Vector3	nextPoint = originRallypoint + randomizedVector * distance;
		return nextPoint;
	}

	[ContextMenu ("Deploy")]
	public void DeployUnits()
	{
		DeployUnits(me.teamBase, opponent.teamBase, false);
	}

	public void DeployUnits(GameObject rallyBase)
	{
		// Relies on Initialize having assigned spawner.
		DeployUnits(rallyBase, spawner.CurrentRallyPoint, false);
	}

	public void DeployUnits(GameObject rallyBase, GameObject targetRally, bool fortify)
	{
		StationAndDeployUnits stationedUnits = rallyBase.GetComponent<StationAndDeployUnits>();
		
		GameObject[] units = stationedUnits.GetStationedUnits(me);
		
		stationedUnits.DeployUnits(units, targetRally, fortify);
	}

	public void DeployUnits(GameObject rallyBase, ExplorationNode exNode)
	{
		if(exNode != null)
		{
			StationAndDeployUnits stationedUnits = rallyBase.GetComponent<StationAndDeployUnits>();
			
			GameObject[] units = stationedUnits.GetStationedUnits(me);
			
			stationedUnits.DeployUnits (units, exNode.targetRallypoint, false);

			// Records on the node which rally base and units were sent; a null node skips both the
			// deploy and this record.
			exNode.SetDeployedUnits(rallyBase, units);
		}
	}

	protected GameObject ChooseRandomTarget()
	{
		// Gives an index from 0 to Count - 1, so with three rally points each is picked about
		// equally.
		int choice = UnityEngine.Random.Range(0, 100000) % rallypoints.Count;
		
		return rallypoints[choice];
	}

	protected int AttackCostOfUnitsStationedAt(StationAndDeployUnits sadu)
	{
		int cost = 0;

		// Null entries and units without UnitInfo add nothing, and an empty station costs 0.
		var units = sadu.GetStationedUnits(me);
		
		foreach(GameObject unit in units)
		{
			if(unit == null)
			{
				continue;
			}
			
			UnitInfo info = unit.GetComponent<UnitInfo>();
			
			if(info == null)
			{
				continue;
			}
			
			cost += info.Cost;
		}
		return cost;
	}

	/// <summary>
	/// The context menu entries let these spawns be triggered from the Inspector; each one spawns
	/// at the base position.
	/// </summary>
	[ContextMenu("Build Helo")]	
	public void SpawnHelicopter()
	{
		CommandSingleton.Instance.SpawnUnit(me.teamBase, me.teamBase.transform.position, UnitTypesEnum.Heli, false);
	}

	[ContextMenu("Build Tank")]	
	public void SpawnTank()
	{
		CommandSingleton.Instance.SpawnUnit(me.teamBase, me.teamBase.transform.position, UnitTypesEnum.Tank, false);
	}

	[ContextMenu("Build Brute-Male")]	
	void SpawnBruteM()
	{
		SpawnBrute(true);
	}
	public void SpawnBrute(bool spawnMale)
	{
		CommandSingleton.Instance.SpawnUnit(me.teamBase, me.teamBase.transform.position, UnitTypesEnum.BruteM, spawnMale);
	}

	public void SpawnScout(bool spawnMale)
	{
		CommandSingleton.Instance.SpawnUnit(me.teamBase, me.teamBase.transform.position, UnitTypesEnum.ScoutM, spawnMale);
	}
	public void SpawnSabo(bool spawnMale)
	{
		CommandSingleton.Instance.SpawnUnit(me.teamBase, me.teamBase.transform.position, UnitTypesEnum.SaboM, spawnMale);
	}
	public void SpawnTech(bool spawnMale)
	{
		CommandSingleton.Instance.SpawnUnit(me.teamBase, me.teamBase.transform.position, UnitTypesEnum.TechM, spawnMale);
	}


}
