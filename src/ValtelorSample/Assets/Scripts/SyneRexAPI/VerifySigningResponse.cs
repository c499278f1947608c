using UnityEngine;
/// <summary>
/// Plain class, not a MonoBehaviour, with empty private Start and Update methods.
/// </summary>
public class VerifySigningResponse {
	void Start () {
	
	}
	
	void Update () {
	
	}
}
