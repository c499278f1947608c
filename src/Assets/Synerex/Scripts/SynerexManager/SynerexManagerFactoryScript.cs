/*
 * Registers a creation hook for SynerexManager. The hook initializes the messenger, route and
 * network singletons, then copies session, display name and mode from the optional settings asset
 * into the network script.
 */
using UnityEngine;
using Synerex;

public class SynerexManagerFactoryScript : MonoBehaviour, IFactoryScript 
{
	public SynerexSettings settings;

	public void Register()
	{
		ValtelorManagementFactory.RegisterCreateMethod<SynerexManager>(ModifyCreation);
	}

	public void ModifyCreation(GameObject go)
	{
		// The singletons are initialized before settings are applied, so the values copied below
		// overwrite the script's field defaults.
		SingletonScript<PFMessengerScript>.Instance.Init();
		SingletonScript<InternetRouteScript>.Instance.Init();
		SingletonScript<PFNetworkScript>.Instance.Init();

		// With no settings asset assigned, the network script keeps its own default fields.
		if(settings.IsNotNull())
		{
			SingletonScript<PFNetworkScript>.Instance.sessionId = settings.Network_SessionId;
			SingletonScript<PFNetworkScript>.Instance.displayName = settings.Network_DisplayName;
			SingletonScript<PFNetworkScript>.Instance.mode = settings.Network_Mode;
		}
	}
}
