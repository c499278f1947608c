/*
 * Serializable terrain settings whose field initializers hold the defaults, so GenerateDefault
 * only constructs one: creator "DEFAULT", densities 6, 10 and 18.
 */
using System;

[Serializable]
public class BGTerrainSettings
{
  public const string DEFAULT_TERRAIN_CREATOR_NAME = "DEFAULT";

  public string terrainCreatorName = DEFAULT_TERRAIN_CREATOR_NAME;

  public int noiseDensity1 = 6;
  public int noiseDensity2 = 10;
  public int controlDensity = 18;

  public static BGTerrainSettings GenerateDefault()
  {
    BGTerrainSettings result = new BGTerrainSettings();
    return result;
  }
}
