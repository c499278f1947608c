/*
 * Tracks one team's attempt to reach a target rallypoint. The constructor requires a non-null
 * target. SetDeployedUnits records the army and estimates its arrival time. Repeated ReviewStatus
 * calls then move the mode: stationed units give EXPLORED, a living army moves UNEXPLORED to
 * IN_PROGRESS, and an army with no living unit returns IN_PROGRESS to UNEXPLORED.
 */
using System;
using UnityEngine;

public class ExplorationNode
{
	public enum ExplorationMode
	{
		UNEXPLORED, IN_PROGRESS, EXPLORED
	}
	
	public ExplorationNode( Team team, GameObject target )
	{
		SetTeam( team );
		SetExplorationTarget( target );
	}

	/// <summary>
	/// The mode starts as UNEXPLORED, the enum's default value, because the constructor never sets
	/// it.
	/// </summary>
	public ExplorationMode mode { get; private set; }
	public GameObject targetRallypoint { get; private set; }
	public StationAndDeployUnits sadu { get; private set; }
	public float expectedArrivalTime { get; private set; }
	public GameObject[] deployedUnits { get; private set; }
	public Team myTeam { get; private set; }
	
	public void ReviewStatus()
	{
		switch( mode )
		{
		case ExplorationMode.UNEXPLORED:
			// Did the UNEXPLORED status remain unchanged?
			// Did they change to IN PROGRESS?
			
			if( sadu.AreUnitsStationed( myTeam ) )
			{
				SwitchToExplored();
			}
			else if( IsArmyAlive() )
			{
				SwitchToInProgress();
			}
			
			break;
		case ExplorationMode.IN_PROGRESS:
			// Did the IN PROGRESS status remain unchanged?
			// Did they change to EXPLORED?
			// Did they reset to UNEXPLORED?
			if( sadu.AreUnitsStationed( myTeam ) )
			{
				SwitchToExplored();
			}
			else if( !IsArmyAlive() )
			{
				// Clearing the units keeps later reviews at UNEXPLORED until SetDeployedUnits
				// supplies a new army.
				deployedUnits = null;
				SwitchToUnexplored();
			}
			break;
		case ExplorationMode.EXPLORED:
			// EXPLORED is terminal, since ReviewStatus never leaves it.
			break;
		}
	}

	protected void SwitchToUnexplored ()
	{
		this.mode = ExplorationMode.UNEXPLORED;
	}

	protected void SwitchToInProgress ()
	{
		this.mode = ExplorationMode.IN_PROGRESS;
	}

	protected void SwitchToExplored ()
	{
		this.mode = ExplorationMode.EXPLORED;
	}

	public void SetExplorationTarget( GameObject rallypoint )
	{
		if( rallypoint == null )
		{
			throw new ArgumentNullException("rallypoint", "The parameter CANNOT be null!");
		}
		
		this.targetRallypoint = rallypoint;
		// ReviewStatus calls this component without a check, so the target or one of its children
		// needs it.
		this.sadu = rallypoint.GetComponentInChildren<StationAndDeployUnits>();
	}
	
	public void SetExpectedArrivalTime( float time )
	{
		this.expectedArrivalTime = time;
	}

	public void SetDeployedUnits( GameObject originatingRallypoint ,GameObject[] units )
	{
		this.deployedUnits = units;
		
		Vector3 distance = this.targetRallypoint.transform.position - originatingRallypoint.transform.position;
		// Height difference is ignored. For example, a target at (10,5,0) and an origin at (4,0,8)
		// give a length of 10; with a slowest speed of 2, arrival is Time.time plus 5.
		distance.y = 0f;
		float length = distance.magnitude;
		
		float slowestUnitsMovementSpeed = DetermineSlowestMovementSpeed( units );
		
		// With no usable units the speed stays float.MaxValue, so the estimate is about Time.time.
		float estimatedArrivalTime = Time.time + length / slowestUnitsMovementSpeed;
		
		SetExpectedArrivalTime( estimatedArrivalTime );
	}
	
	public void SetTeam( Team team )
	{
		this.myTeam = team;
	}
	
	protected bool HasDeployedArmy()
	{
		return IsValidArmy( deployedUnits );
	}
	
	protected bool IsValidArmy( GameObject[] units )
	{
		return units != null && units.Length > 0;
	}
	
	protected bool IsArmyAlive()
	{
		bool armyLives = false;
		
		if( HasDeployedArmy() )
		{
			foreach( GameObject gameObject in deployedUnits )
			{
				// Null entries, including destroyed objects, which Unity compares as null, are
				// skipped.
				if( gameObject == null )
				{
					continue;
				}
				
				UnitInfo info = gameObject.GetComponent<UnitInfo>();
				// One unit with positive health is enough to count the army as alive.
				if( info.Health > 0 )
				{
					armyLives = true;
					break;
				}
			}
		}
		
		return armyLives;
	}
	
	protected float DetermineSlowestMovementSpeed( GameObject[] units )
	{
		// Starting at MaxValue lets the first real unit's speed win the first Min.
		float slowestUnitsMovementSpeed = float.MaxValue;
		
		if( IsValidArmy( units ) )
		{
			foreach( GameObject gameObject in units )
			{
				if( gameObject == null )
				{
					continue;
				}
				
				UnitInfo info = gameObject.GetComponent<UnitInfo>();
				slowestUnitsMovementSpeed = Mathf.Min( slowestUnitsMovementSpeed, info.MovementSpeed );
			}
		}
		
		return slowestUnitsMovementSpeed;
	}
}
