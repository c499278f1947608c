/*
 * Holds per-difficulty terrain and base-placement tables in a ScriptableObject asset and returns
 * the entries for the current effective difficulty. Difficulty comes from the live RuleController
 * when one exists, and otherwise from the stored gameplay variable, which defaults to 0.
 * TerrainDifficulty passes that value, the round number, the round interval and MaxDiffLevel to
 * BGUtilities. Each accessor indexes its array with the result, so every array needs an entry for
 * each level that adjustment can return.
 */
using UnityEngine;

public class GameSettings : ScriptableObject
{
    public const int MaxDiffLevel = 3;

    [Header("Table of terrain sizes per difficulty level")]
    public Vector3[] terrainSizeByDifficulty;

    [Header("Distance position from edge of terrain")]
    public Vector3 terrainEdgeOffset;
    
    [Header("Area that each base will spawn in (restricted to the min base distance)")]
    public Vector3[] baseSpawnAreas;
    
    [Header("Minimum distance between the two bases")]
    public float[] minBaseDistances;
    
    [Header("The offset away from the base position the AI's initial rally point will be placed")]
    public float[] aiRallypointOffsets;

    [Header("How many rounds until the difficulty will increase")]
    public int increaseTerrainSizeEveryXRounds = 3;

    public int Difficulty
    {
        get
        {
            // Outside a running match there is no RuleController, so the stored skill level is
            // used instead.
            if(RuleController.Instance != null) {
                return RuleController.Instance.difficulty;
            }
            else {
                return FFUtility.GetGamePlayVar("PLAYER_SKILL_LEVEL", 0);
            }
        }
    }

    public int TerrainDifficulty
    {
        get
        {
            return BGUtilities.AdjustDifficultyByRoundNumber(Difficulty, BGUtilities.GetRoundNumber(), increaseTerrainSizeEveryXRounds, MaxDiffLevel);
        }
    }

    /// <summary>
    /// Each access recomputes TerrainDifficulty, so the value can change between rounds without
    /// reloading the asset.
    /// </summary>
    public Vector3 TerrainSize { get { return terrainSizeByDifficulty[TerrainDifficulty]; } }

    public Vector3 BaseSpawnArea { get { return baseSpawnAreas[TerrainDifficulty]; } }

    public float MinBaseDistance { get { return minBaseDistances[TerrainDifficulty]; } }

    public float AIRallypointOffset { get { return aiRallypointOffsets[TerrainDifficulty]; } }
}
