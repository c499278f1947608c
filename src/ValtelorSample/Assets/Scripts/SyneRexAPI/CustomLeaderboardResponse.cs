/*
 * Plain class, not a MonoBehaviour, with empty private Start and Update methods.
 */
using UnityEngine;

public class CustomLeaderboardResponse {
	void Start () {
	
	}
	
	void Update () {
	
	}
}
