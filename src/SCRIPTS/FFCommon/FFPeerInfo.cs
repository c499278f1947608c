/*
 * Unity component with empty Start and Update callbacks, adding no runtime behaviour.
 */
using UnityEngine;

public class FFPeerInfo : MonoBehaviour {
	
	void Start () {
		
	}
	
	void Update () {
		
	}		
	
}
