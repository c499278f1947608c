/*
 * Handles a vehicle's death animation. The first AnimateDeath call spawns an explosion that is
 * destroyed after 4 seconds. After deathDestructDelay seconds, it has UnitInfo remove the unit
 * through the network manager, and any later calls do nothing.
 */
using UnityEngine;


public class VehicleAnimationActuator : AnimationActuatorScript
{
    private UnitInfo myUnitInfo;
    private bool exploded;
    public GameObject explosionPrefab;
    public float deathDestructDelay = 1f;

    void Start()
    {
        myUnitInfo = GetComponentInParent<UnitInfo>();
    }

    public override void AnimateDeath()
    {
        if (!exploded)
        {
            onDeath();
            exploded = true;
            Invoke("DestroySelf", deathDestructDelay);
        }
    }

    protected virtual void onDeath()
    {
        CreateExplosion();
    }

    private void DestroySelf()
    {
        myUnitInfo.Die();
    }

    private void CreateExplosion()
    {
        GameObject explosion = (GameObject)Instantiate(explosionPrefab, transform.position, Quaternion.identity);
        Destroy(explosion, 4f);
    }
}
