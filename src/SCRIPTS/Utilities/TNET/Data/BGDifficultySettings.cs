using UnityEngine;


[System.Serializable]
public class BGDifficultySettings
{
    /// <summary>
    /// Defines broad difficulty scaling factors.  Has an initial value of -1 
    /// because we need the player to select a value.
    /// </summary>
    public int generalDifficulty = -1;
    /// <summary>
    /// -1 likewise means no AI difficulty has been chosen yet.
    /// </summary>
    public int aiDifficulty = -1;

    
    public BGDifficultySettings()
        : base()
    {
    }

    /// <summary>
    /// Leaves both values at -1, so the player still has to select them.
    /// </summary>
    public static BGDifficultySettings GenerateDefault()
    {
        BGDifficultySettings d = new BGDifficultySettings();    
        return d;
    }
}
