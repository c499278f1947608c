using UnityEngine;
using SvS;

public class AttackActuatorScript : MonoBehaviour
{
	private UnitInfo myUnitInfo;
	public DamageUnitCommand.DamageType unitDamageType;
	private bool canAttack;
	
	public float dealDamageFromAttackDelay;
	protected GameObject attackTarget;

	public GameObject explosivePrefab;

	void Awake()
    {
		//grab the unit info script off my parent	
		myUnitInfo = GetComponentInParent<UnitInfo>();
		//initialize stuff
		canAttack = true;
	}

	/// <summary>
	/// This will actually damage the unit after some delay
	/// </summary>
	public void AttackUnit(GameObject unit)
    {
		// canAttack blocks further attacks until ResetAttack runs after ReloadRate seconds,
		// whatever the damage delay is.
		if(canAttack)
        {
			attackTarget = unit;
			// Delays of 0.01 s or less deal damage at once instead of through Invoke.
			if(dealDamageFromAttackDelay > 0.01f)
            {
				Invoke("DamageUnit", dealDamageFromAttackDelay);
			}
			else
			{
				DamageUnit();
			}
			canAttack = false;
			Invoke("ResetAttack", myUnitInfo.ReloadRate);
		}
	}

	/// <summary>
	/// Deals damage only if the target still exists when the delay ends. Unity's == null is true
	/// for destroyed objects.
	/// </summary>
	protected virtual void DamageUnit()
	{
		if (attackTarget != null)
		{
            int damageToInflict = GetDamageForTarget();
            //play explosive particles
			Explosive();

			SendMessage("PlayAttackSound", SendMessageOptions.DontRequireReceiver);
			CommandSingleton.Instance.DamageUnit(attackTarget, transform.root.gameObject, damageToInflict, unitDamageType);
		}
        attackTarget = null;
	}
    protected virtual int GetDamageForTarget()
    {
        return myUnitInfo.Damage;
    }

	void ResetAttack()
	{
		canAttack = true;
	}

	/// <summary>
	/// Reads attackTarget, so it must run before DamageUnit clears the target.
	/// </summary>
	void Explosive()
	{
		if (explosivePrefab != null)
		{
			//spawn the particle then kill the particle		
			GameObject explosive = (GameObject)Instantiate(explosivePrefab, attackTarget.transform.position, Quaternion.identity);
			Destroy(explosive, 2.0f);
		}
	}
}
