/*
 * Groups difficulty, session, terrain and unit settings and saves them as one JSON string under a
 * gameplay-variable key through FFUtility. Validate fills any missing section with its default and
 * prepares the unit section. Generate and both load paths call Validate, so the settings they
 * return have no null section. LoadFromDisc falls back to fresh defaults when nothing is stored.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;


[Serializable]
public class BGLevelSettings
{
    public const string LEVEL_SETTINGS = "BG_LEVEL_SETTINGS";

    public BGDifficultySettings difficulty;
    public BGSessionSettings session;
    public BGTerrainSettings terrain;
    public BGUnitSettings unit;

    public static BGLevelSettings Generate()
    {
        var bgLevelSettings = new BGLevelSettings();
        bgLevelSettings.Validate();
        return bgLevelSettings;
    }

    public BGLevelSettings Copy()
    {
        // Shallow copy: the copy shares the four section objects with the original.
        return (BGLevelSettings)MemberwiseClone();
    }

    public void Validate()
    {
        if (difficulty == null)
        {
            difficulty = BGDifficultySettings.GenerateDefault();
        }

        if (session == null)
        {
            session = BGSessionSettings.GenerateDefault();
        }

        if (terrain == null)
        {
            terrain = BGTerrainSettings.GenerateDefault();
        }

        if (unit == null)
        {
            unit = BGUnitSettings.GenerateDefault();
        }

        unit.PrepareIfInvalid();
    }


    #region Serialization

    public static bool SaveToDisc(BGLevelSettings settings)
    {
        return SaveToDisc(settings, LEVEL_SETTINGS);
    }

    public static bool SaveToDisc(BGLevelSettings settings, string location)
    {
        var result = false;
        // Null values are left out and default values are written; an empty result clears the
        // stored key instead of saving and returns false.
        var json = JsonConvert.SerializeObject(settings, Formatting.None, new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Include
        });

        if (!String.IsNullOrEmpty(json))
        {
            FFUtility.SetGamePlayVar(location, json);
            result = true;
        }
        else
        {
            Debug.LogWarning("JSON generated from supplied level settings resulted in an empty string.");
            FFUtility.ClearGamePlayVar(location);
        }

        return result;
    }

    public static BGLevelSettings LoadFromDisc()
    {
        return LoadFromDisc(LEVEL_SETTINGS);
    }

    public static BGLevelSettings LoadFromDisc(string location)
    {
        BGLevelSettings loaded = null;
        var json = FFUtility.GetGamePlayVar(location, string.Empty);

        // Missing or empty data yields an all-default settings object after Validate instead of
        // null.
        if (string.IsNullOrEmpty(json))
        {
            Debug.LogWarning("JSON was not stored or value was an empty string.");
            loaded = new BGLevelSettings();
        }
        else
        {
            // Stored JSON may lack sections, and Validate below fills them in.
            loaded = JsonConvert.DeserializeObject<BGLevelSettings>(json);
        }

        loaded.Validate();
        return loaded;
    }

    #endregion

    #region Saved Game

    /// <summary>
    /// A saved game counts as present whenever the default key exists, whatever it holds.
    /// </summary>
    public static bool IsGameSaved()
    {
        return FFUtility.GamePlayVarExists(LEVEL_SETTINGS);
    }

    public static void ClearSavedGame()
    {
        ClearSavedGame(LEVEL_SETTINGS);
    }

    public static void ClearSavedGame(string location)
    {
        FFUtility.ClearGamePlayVar(location);
    }

    #endregion
}
