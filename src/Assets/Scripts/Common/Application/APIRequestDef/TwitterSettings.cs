/*
 * Asset holding the Twitter key pair that TwitterContainer passes to TwitterCombo.init.
 */
using UnityEngine;

public class TwitterSettings : ScriptableObject
{
	
	public string apiKey;
	public string apiKeySecret;
    
}
