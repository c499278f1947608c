/*
 * On every enable, moves the object to baseTransform's position plus resetOffset, unless no base
 * is set.
 */
using UnityEngine;

public class ResetToBase : MonoBehaviour {
	public Transform baseTransform;
	public Vector3 resetOffset;

	void OnEnable() {
		ResetToBasePosition();
	}

	void ResetToBasePosition() {
		if (baseTransform.IsNotNull()) {
			ResetToBasePosition(baseTransform);
		}
	}

	void ResetToBasePosition(Transform baseT) {
		transform.position = baseT.position + resetOffset;
	}
}
