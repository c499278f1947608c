/*
 * On start, grows the attached sphere collider's radius by 1.5 per round number, then scales the
 * result by one plus the rule difficulty.
 */
using UnityEngine;

public class IncreasePlaceableArea : MonoBehaviour {

	const float roundIncreaseFactor = 1.5f;

	SphereCollider sphereCollider;


	// Use this for initialization
	void Start () {
		sphereCollider = GetComponent<SphereCollider> ();
		float initialPlaceableRadius = sphereCollider.radius;
		float increaseFactor = BGUtilities.GetRoundNumber() * roundIncreaseFactor;
		sphereCollider.radius = (initialPlaceableRadius + increaseFactor) * (1 + RuleController.Instance.difficulty);
	}
}
