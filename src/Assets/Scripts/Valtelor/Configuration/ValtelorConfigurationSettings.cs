/*
 * A ScriptableObject holding switches for which configuration sources are on (brand server,
 * default resources, disc, server), whether and how often updates run, and an app-version floor.
 */
using UnityEngine;

/// <summary>Which configuration sources the ValtelorConfigurationManager uses (asset given to FFMasterConfigurationFactoryScript).</summary>
public class ValtelorConfigurationSettings : ScriptableObject
{
	public bool UpdateOnStartup = true;
	public int UpdateIntervalSeconds = 1200;
	public bool LowerAppVersionBrandSupport = false;
	public string MinAppVersionSupported = "";
	public bool UseBrandServerConfiguration = true;
	public bool UseDefaultResourcesConfiguration = true;
	public bool UseDefaultDiscConfiguration = true;
	public bool UseDefaultServerConfiguration = true;
}
