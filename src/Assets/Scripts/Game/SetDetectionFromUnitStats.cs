/*
 * Sizes this object's sphere collider to the unit's range times detectionModifier, at Start and
 * whenever AdjustMyDetection is called by name.
 */
using UnityEngine;

public class SetDetectionFromUnitStats : MonoBehaviour {
	private UnitInfo myUnitInfo;
	private SphereCollider _collider;
	public float detectionModifier = 2f;
	
	// Use this for initialization
	void Start () {
		myUnitInfo = GetComponentInParent<UnitInfo>();
		_collider = GetComponent<SphereCollider>();
		AdjustMyDetection();
	}
	
	void AdjustMyDetection(){
		if(myUnitInfo != null && _collider != null){
			_collider.radius = myUnitInfo.Range * detectionModifier;
		}
	}
}
