/*
 * Reports to the agent each tick whether the unit's root is within half a unit of the state's
 * rally point, ignoring height. A null rally point counts as not reached.
 */
using UnityEngine;

public class RallyPointPerceptron : PerceptronScript {

	protected Transform rootTransformMe;

	void Awake() {
		rootTransformMe = transform.root;
	}

	public override void Perceive(UnitAgentScript.PerceptionState state) {
		state.agent.ReachedRallyPoint(NearRallyPoint(state.rallyPoint));
	}

	public virtual bool NearRallyPoint(GameObject rallypoint) {
		bool rallypointReached = false;

		if (rallypoint != null) {
			Vector3 point = rootTransformMe.position;
			Vector3 other = rallypoint.transform.position;
			point.y = 0;
			other.y = 0;

			float distance = Vector3.Distance(point, other);

			// Is the distance less than 0.5 meters?
			rallypointReached = distance <= 0.5f;
		}

		return rallypointReached;
	}
}
