/*
 * Checks the agent's current target each tick and releases it when it is missing, dead or on the
 * same team. It then records whether the target is close enough to hit.
 */
using UnityEngine;

public class TargetPerceptron : PerceptronScript {
	
	protected Transform rootTransformMe;
	protected UnitInfo myUnitInfo;

	void Awake() {
		rootTransformMe = transform.root;
		myUnitInfo = GetComponentInParent<UnitInfo>();
	}

	public override void Perceive(UnitAgentScript.PerceptionState state) {
        if (null == state.targetUnit) {
            state.agent.ReleaseTarget();
        } else {
            UnitInfo info = state.targetUnit.GetComponent<UnitInfo>();
            if (info.IsDead) {
                state.agent.ReleaseTarget();
            }

			if(info.MyTeam == myUnitInfo.MyTeam){
				state.agent.ReleaseTarget();
			}
        }

        // Re-reads the target, so whatever ReleaseTarget left in the state decides the flag.
        if (null != state.targetUnit) {
            state.hasReachedTargetUnit = TargetIsInMeleeRange(state.targetUnit);
        } else {
            state.hasReachedTargetUnit = false;
        }
	}

	public virtual bool TargetIsInMeleeRange(GameObject targetUnit) {
		bool targetReached = false;

		if (targetUnit != null) {
			Vector3 point = rootTransformMe.position;
			Vector3 other = targetUnit.transform.position;
			point.y = 0;
			other.y = 0;

			float distance = Vector3.Distance(point, other);

			float range = myUnitInfo.Range;

            if (targetUnit.GetComponent<UnitInfo>().unitTypeEnum == UnitTypesEnum.Base) {
                // A Base target must be closer than 0.4, regardless of the unit's range.
                range = 0.400f;
            }

			// A strict comparison on horizontal distance: with range 2, a target 1.9 away is in
			// range and one exactly 2 away is not.
			targetReached = distance < range;
		}

		return targetReached;
	}

	/// <summary>
	/// The same test, without the exception for Base.
	/// </summary>
	public virtual bool TargetIsInProjectileRange(GameObject targetUnit) {
		bool targetReached = false;

		if (targetUnit != null) {
			Vector3 point = rootTransformMe.position;
			Vector3 other = targetUnit.transform.position;
			point.y = 0;
			other.y = 0;

			float distance = Vector3.Distance(point, other);

			targetReached = distance < myUnitInfo.Range;
		}

		return targetReached;
	}
}
