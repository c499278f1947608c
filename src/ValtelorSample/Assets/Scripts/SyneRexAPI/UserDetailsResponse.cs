/*
 * Plain class, not a MonoBehaviour, with empty private Start and Update methods.
 */
using UnityEngine;
public class UserDetailsResponse {
	void Start () {
	
	}
	
	void Update () {
	
	}
}
