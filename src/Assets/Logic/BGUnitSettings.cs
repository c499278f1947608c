/*
 * Serializable holder of base locations, kept at exactly MAX_PLAYERS entries by PrepareIfInvalid,
 * which allocates a null array or resizes one of the wrong length.
 */
using System;

using UnityEngine;

[Serializable]
public class BGUnitSettings
{
  public const int MAX_PLAYERS = 4;

  public JsonVector3[] baseLocations;

  public static BGUnitSettings GenerateDefault()
  {
    var result = new BGUnitSettings();
    result.PrepareIfInvalid();
    return result;
  }

  public void PrepareIfInvalid()
  {
    if (baseLocations == null)
    {
      baseLocations = new JsonVector3[MAX_PLAYERS];
    }
    else if (baseLocations.Length != MAX_PLAYERS)
    {
      var newArray = new JsonVector3[MAX_PLAYERS];
      // Keeps the leading entries and drops any extras: a length-6 array keeps its first four, and
      // a length-2 array gains two default-valued slots.
      Array.Copy(baseLocations, newArray, Mathf.Min(baseLocations.Length, MAX_PLAYERS));
      baseLocations = newArray;
    }
  }
}
