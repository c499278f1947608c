/*
 * Holds a unit's combat stats and its owner. Health lives on the component, while damage, range,
 * reload and their caps come from a per-unit copy of the unit type's spawn settings, fetched on
 * first use. An ownership change goes through AssignOwnership, which broadcasts
 * OnConvertedOwnership down the unit's root so every script, this one included, resets. Here that
 * reset drops the cached settings, refills health and reapplies layers through the spawner. Damage
 * records the killing team for Perceive, and a MassDestroy message removes every non-base unit
 * through the active network library.
 */
using UnityEngine;

[System.Serializable]
public class UnitInfo : PerceptronScript, IConvertOwnership
{
    public const string MASS_DESTROY_UNITS = "MassDestroy";

    private MessageListener listener;

    public UnitOwner unitOwner;
    public Transform spawner;
    public UnitTypesEnum unitTypeEnum;
    private UnitSpawnInfo typeInfo;


    #region UnitAgentScript_Variables
    public Vector3 myOffset { get; set; }
    #endregion

    /// <summary>
    /// Set only by the hit that kills the unit and cleared on conversion; Perceive passes it to the
    /// AI.
    /// </summary>
    public Team killedByUnit { get; private set; }

    private void Awake()
    {
        // Reading MaxHealth here makes the first TypeInfo fetch, so RuleController's settings must
        // exist before this component wakes.
        Health = MaxHealth;

        listener = GetComponent<MessageListener>();
        listener.AddMessageAction(MASS_DESTROY_UNITS, new ListenerAction(MassDestroy));
    }

    public void AssignOwnership(Team team)
    {
        unitOwner.owner = team;
        if (team.teamBase != null)
        {
            // With no team base the previous spawner is kept, so the layers applied on conversion
            // come from the old spawner.
            spawner = team.teamBase.transform;
        }

        // Sent from the root so sibling and child scripts hear it too, including this component's
        // OnConvertedOwnership.
        transform.root.BroadcastMessage("OnConvertedOwnership", team);
    }

    public void OnConvertedOwnership(Team team)
    {
        // Clearing the cache before reading MaxHealth makes the next line fetch a fresh copy,
        // which drops any upgrades applied through the setters.
        typeInfo = null;
        Health = MaxHealth;
        killedByUnit = null;

        if (spawner)
        {
            spawner.GetComponent<BaseUnitSpawner>().AssignLayers(transform.root.gameObject);
        }
    }
    
    public UnitSpawnInfo TypeInfo
    {
        get
        {
            // Fetched once per unit and reused, so the Damage, Range and ReloadRate setters change
            // only this cached object until a conversion discards it.
            if (typeInfo.IsNull())
            {
                typeInfo = RuleController.Instance.settings.GetSpawnInfo(unitTypeEnum).Copy();
            }
            return typeInfo;
        }
    }

	public Team MyTeam
	{
		get 
		{
			return unitOwner.owner;
		}
		private set
		{
            if (value != null)
            {
                unitOwner.owner = value;
            }
		}
	}

    public int Cost { get { return TypeInfo.cost; } }

    public int Damage
    {
        get
        {
            return TypeInfo.damage;
        }
        set
        {
            TypeInfo.damage = value;
        }
    }

    public int DamageMaximum { get { return TypeInfo.damageMaximum; } }

	public int Health { get; set; }

	public bool IsDead
	{
		get 
		{
			return Health <= 0;
		}
	}

    private int MaxHealth { get { return TypeInfo.health; } }

	public int HealthMaximum { get { return TypeInfo.healthMaximum; } }

    public float MovementSpeed { get { return TypeInfo.movement; } }

    public float Range
    {
        get
        {
            return TypeInfo.range;
        }
        set
        {
            TypeInfo.range = value;
        }
    }

    public float RangeMaximum { get { return TypeInfo.rangeMaximum; } }

    public float ReloadRate
    {
        get
        {
            return TypeInfo.reload;
        }
        set
        {
            TypeInfo.reload = value;
        }
    }

    public float ReloadRateMaximum { get { return TypeInfo.reloadMaximum; } }

    public float AvoidanceFactor { get { return TypeInfo.avoid; } }


	public virtual void TakeDamage(Team from, int damage)
	{

		if (!IsDead) 
		{
			// Clamped at zero, e.g. Health 3 and damage 5 leaves 0. The killer is recorded only on
			// the hit that crosses to dead, because the outer check skips any later hits.
			Health = Mathf.Max(Health - damage, 0);
			if (IsDead)
			{
				killedByUnit = from;
				BroadcastMessage("OnDeathStat", killedByUnit);
			}
		}
	}
	
	/// <summary>
	/// This network-callable overload receives a side and resolves it to a Team before applying the
	/// damage.
	/// </summary>
	[PFTNet.RFC(Synerex.PFConstants.Net.DAMAGE_UNIT)]
	[TNet.RFC(Synerex.PFConstants.Net.DAMAGE_UNIT)]
	public void TakeDamage(Sides team, int damage)
	{
		TakeDamage (Team.GetTeam (team), damage);
	}

	public void Die()
	{
		// Destroys the unit through whichever network library is active, so the removal reaches
		// the other players.
		if (BGUtilities.GetNetImpl () == NetImpl.TNET) {
			TNManager.Destroy (this.gameObject);
		} else {
			PFTNManager.Destroy(this.gameObject);
		}
	}

    public bool IncrementHealth(int value)
    {
        // Returns false and changes nothing at the cap; otherwise it adds up to the cap, e.g.
        // Health 8, cap 10, value 5 gives 10. HealthMaximum caps increments, while MaxHealth (the
        // type's health) is the starting value.
        bool acted = (Health != HealthMaximum);
        if (acted)
        {
            Health = Mathf.Min(Health + value, HealthMaximum);
        }

        return acted;
    }

    public bool IncrementDamage(int value)
    {
        bool acted = (Damage != DamageMaximum);
        if (acted)
        {
            Damage = Mathf.Min(Damage + value, DamageMaximum);
        }

        return acted;
    }

    public bool IncrementReloadRate(float value)
    {
        // Reload improves downward: the value is subtracted and ReloadRateMaximum acts as the
        // floor, e.g. 2.0 minus 0.5 with a floor of 1.8 gives 1.8.
        bool acted = (ReloadRate != ReloadRateMaximum);
        if (acted)
        {
            ReloadRate = Mathf.Max(ReloadRate - value, ReloadRateMaximum);
        }

        return acted;
    }

    public bool IncrementRange(float value)
    {
        bool acted = (Range != RangeMaximum);
        if (acted)
        {
            Range = Mathf.Min(Range + value, RangeMaximum);
        }

        return acted;
    }

    #region UnitAgentScript_Methods
    /// <summary>
    /// Copies death state, dispersal offset and killer into the AI's perception state.
    /// </summary>
    public override void Perceive(UnitAgentScript.PerceptionState state)
    {
        state.isDead = this.IsDead;
        state.disperseOffset = this.myOffset;
        state.killedBy = killedByUnit;
    }

    private void MassDestroy(MessageParams msg)
    {
        // Bases survive a mass destroy; every other unit type is removed.
        if (unitTypeEnum != UnitTypesEnum.Base)
        {
            Die();
        }
    }
    #endregion
}

[System.Serializable]
public class UnitOwner
{
    public Team owner;

    /// <summary>
    /// Two owners are equal when their teams share a side; anything that is not a UnitOwner is
    /// unequal.
    /// </summary>
    public override bool Equals(object obj)
    {
        var compareTo = obj as UnitOwner;
        if (compareTo != null)
        {
            return owner.teamSide == compareTo.owner.teamSide;
        }
        return false;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public UnitOwner Clone()
    {
        // MemberwiseClone is shallow, so the clone refers to the same Team object.
        return (UnitOwner)this.MemberwiseClone();
    }
}
