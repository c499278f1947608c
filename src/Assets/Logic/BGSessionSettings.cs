/*
 * Serializable record of a session's score, round number and play times; GenerateDefault returns
 * an instance with every field zeroed.
 */
using System;

using Newtonsoft.Json;

[Serializable]
public class BGSessionSettings
{
  public float totalCompletedSessionTime;
  public float currentSessionTime;
  public int roundNumber;
  public int score;

  public static BGSessionSettings GenerateDefault()
  {
    var result = new BGSessionSettings();
    result.score = 0;
    result.roundNumber = 0;
    result.currentSessionTime = 0f;
    result.totalCompletedSessionTime = 0f;
    return result;
  }
}
