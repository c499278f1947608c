/*
 * Multiplies the base attack damage by bombDamageMod against Outposts.
 */
using UnityEngine;


public class SaboAttackActuator : AttackActuatorScript
{
    public float bombDamageMod = 2f;

    protected override int GetDamageForTarget() {
        UnitInfo info = attackTarget.GetComponent<UnitInfo>();

        float mod = 1f;
        if (info.unitTypeEnum.IsAny(UnitTypesEnum.Outpost)) {

            mod = bombDamageMod;
        }

        // Floored after scaling: a base of 3 with a mod of 1.5 gives 4.
        return Mathf.FloorToInt(base.GetDamageForTarget() * mod);
    }
}
