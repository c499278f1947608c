/*
 * Plain class, not a MonoBehaviour, with empty private Start and Update methods.
 */
using UnityEngine;

public class PFLoginResponse {
	void Start () {
	
	}
	
	void Update () {
	
	}
}
