/*
 * Lets a unit absorb another unit to raise one of its own stats, chosen by the consumed unit's
 * type. On success, the consumed unit dies and its team's unit count drops.
 */
using UnityEngine;


public class ConsumeUnitScript : MonoBehaviour
{
    private UnitInfo myUnitInfo;

    // Use this for initialization
    void Start()
    {
        // Cached in Start, so ConsumeUnit must not run before this object has started.
        myUnitInfo = GetComponentInParent<UnitInfo>();
    }

    public bool ConsumeUnit(UnitInfo consumableUnit)
    {
        bool success = true;

        switch (consumableUnit.unitTypeEnum)
        {
            case UnitTypesEnum.BruteM:
            case UnitTypesEnum.BruteF:
                success = UpgradeHealth(2);
                break;
            case UnitTypesEnum.SaboM:
            case UnitTypesEnum.SaboF:
                success = UpgradeDamage(1);
                break;
            case UnitTypesEnum.ScoutM:
            case UnitTypesEnum.ScoutF:
                success = UpgradeRange(1f);
				// Sent even when the range upgrade fails. Components such as
				// SetDetectionFromUnitStats on this object or its children resize their detection
				// from the new range.
				gameObject.BroadcastMessage("AdjustMyDetection");	
                break;
            case UnitTypesEnum.TechM:
            case UnitTypesEnum.TechF:
                success = UpgradeReloadRate(0.05f);
                break;
            // Any other type is refused, and the consumed unit is left alive.
            default:
                success = false;
                break;
        }

        if (success)
        {
            consumableUnit.Die();
			consumableUnit.MyTeam.DecrementUnitCount();
        }

        return success;
    }

    private bool UpgradeHealth(int value)
    {
        return myUnitInfo.IncrementHealth(value);
    }

    private bool UpgradeDamage(int value)
    {
        return myUnitInfo.IncrementDamage(value);
    }


    private bool UpgradeReloadRate(float value)
    {
        return myUnitInfo.IncrementReloadRate(value);
    }

    private bool UpgradeRange(float value)
    {
        bool success = myUnitInfo.IncrementRange(value);

        return success;
    }
}
