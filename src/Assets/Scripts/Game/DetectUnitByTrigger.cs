/*
 * Finds the highest-priority live enemy near the unit and makes it the agent's target. Scans are
 * throttled by the state's last detection time. Each scan sweeps a radius of the unit's range
 * times detectionScale against a layer mask picked by the owner's side, then sorts the hits by
 * priority. The mask is picked again whenever ownership changes.
 */
using UnityEngine;

public class DetectUnitByTrigger : DetectUnitPerceptron, IConvertOwnership {
	
    private UnitInfo myUnitInfo;
    private UnitInfo detectedUnitInfo;
	
	public LayerMask P1unitLayersToPerceive;
	public LayerMask P2unitLayersToPerceive;
    public LayerMask unitLayersToPerceive;
    public float detectionDelay = 0.25f;

    public float detectionScale = 2f;

    public static Vector3 up = Vector3.up * 1000f;
    public static Vector3 down = Vector3.down;

    void Awake()
    {
        myUnitInfo = GetComponentInParent<UnitInfo>();
    }

    private void ReleaseDetectedUnit() {
        detectedUnit = null;
        detectedUnitInfo = null;
    }

    public override void SetAgent(UnitAgentScript agent) {
        base.SetAgent(agent);

        myUnitInfo = GetComponentInParent<UnitInfo>();

	    SetLayersToPerceive();
    }

	public void SetLayersToPerceive(){
		
		switch (myUnitInfo.unitOwner.owner.teamSide){
			case Sides.PLAYER_1:
				unitLayersToPerceive = P1unitLayersToPerceive;
				break;
			case Sides.PLAYER_2:
				unitLayersToPerceive = P2unitLayersToPerceive;
				break;
		}
	}

    public override void Perceive(UnitAgentScript.PerceptionState state) {
        Detect(state);

        if (null == detectedUnit) {
            state.agent.ReleaseTarget();
        } else if (null != detectedUnitInfo && detectedUnitInfo.IsDead) {
            state.agent.ReleaseTarget();
        } else {
            state.agent.SetTarget(detectedUnit);
        }
    }
	
	public void OnConvertedOwnership(Team newTeam){
		SetLayersToPerceive();
	}

    GameObject ChooseTargetFromList(GameObject[] units) {
        GameObject[] unitsInOrder = PrioritizeTargets(units);

        GameObject chosen = null;
        // Dead units and types missing from the priority list share the lowest rank, with no set
        // order among them. If the unit at the head is dead, no target is chosen.
        if (unitsInOrder != null && unitsInOrder.Length != 0 && !unitsInOrder[0].GetComponent<UnitInfo>().IsDead) {
            chosen = unitsInOrder[0];
        }

        return chosen;
    }

    private void Detect(UnitAgentScript.PerceptionState state) {
        float currentTime = Time.time;

        // With the default 0.25 delay and a last scan at 10.0, the next scan runs after 10.25.
        // Between scans, detectedUnit keeps its last pick.
        if (currentTime > state.lastDetectionEvent + detectionDelay) {

            GameObject[] units = FindAllUnitsInRange(transform.root.position, myUnitInfo.Range * detectionScale, unitLayersToPerceive.value);

            detectedUnit = ChooseTargetFromList(units);

            state.lastDetectionEvent = currentTime;
        }
    }

    public static GameObject[] FindAllUnitsInRange(Vector3 position, float range, int layers) {
        RaycastHit[] hits;
        // The cast starts 1000 units above and runs 10000 down, so it sweeps a vertical column of
        // the given radius rather than a sphere around the unit.
        Ray ray = new Ray(position + Vector3.up * 1000f, down);

        hits = Physics.SphereCastAll(ray, range, 10000f, layers);
        if (hits.Length > 0) {
            GameObject[] got = new GameObject[hits.Length];
            for (int i = 0; i < hits.Length; i++) {
                // Each hit maps to its root object, so a unit with several colliders can appear
                // more than once. When nothing is hit, an empty array is returned rather than
                // null.
                got[i] = hits[i].transform.root.gameObject;
            }
            return got;
        }

        return new GameObject[] { };
    }
}
