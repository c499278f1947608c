/*
 * Asset holding the network session id, display name and mode that the factory copies into
 * PFNetworkScript.
 */
using UnityEngine;
using Synerex;

public class SynerexSettings : ScriptableObject
{
	public string Network_SessionId = "com.synerex.test";
	public string Network_DisplayName = "GUEST";
	public PFNetworkMode Network_Mode = PFNetworkMode.kPFNetworkModePeer;
}
