using UnityEngine;

/// <summary>
/// Empty Unity component: Start and Update do nothing.
/// </summary>
public class JoinSessionState : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
