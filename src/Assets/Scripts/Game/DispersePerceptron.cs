/*
 * Flags in the state whether the unit's root has reached its disperse target.
 */
using UnityEngine;

public class DispersePerceptron : PerceptronScript {
	protected Transform rootTransformMe;

	void Awake() {
		rootTransformMe = transform.root;
	}

	public override void Perceive(UnitAgentScript.PerceptionState state) {
		state.hasReachedDispersePoint = NearDispersePoint(state.MyDisperseTarget);
	}

	public virtual bool NearDispersePoint(Vector3 position) {
		bool hasReachedDisperse = false;

		Vector3 point = rootTransformMe.position;
		Vector3 other = position;
		// Heights are ignored: a root at (3,5,4) and a target at (3,0,4.05) are 0.05 apart, which
		// counts as reached.
		point.y = 0;
		other.y = 0;

		float distance = Vector3.Distance(point, other);

		hasReachedDisperse = distance <= 0.1f;

		return hasReachedDisperse;
	}
}
