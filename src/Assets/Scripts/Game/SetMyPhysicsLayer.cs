/*
 * Sets this object's physics layer, rejecting values above 31, the highest Unity layer index.
 */
using UnityEngine;

public class SetMyPhysicsLayer : MonoBehaviour {
	public void SetMyLayer(int layer) {
        if (layer > 31) {
            Debug.Log("You cannont set a layer to a value greater than 31...");
            return;
        }

		gameObject.layer = layer;
	}
}
