using System;
using System.Collections.Generic;
using UnityEngine;

// The small shared types of the battle match (sides, unit kinds, modes, queued actions) and its interfaces.

/// <summary>A side of the match. The number prefixes the side's PlayerPrefs keys ("1_USER_NAME").</summary>
public enum Sides { NOT_DECIDED = 0, PLAYER_1 = 1, PLAYER_2 = 2 }

/// <summary>Kinds of units and buildings (M/F are the gendered variants of an infantry type).</summary>
public enum UnitTypesEnum { None, Base, RallyPoint, Outpost, BruteM, BruteF, ScoutM, ScoutF, SaboM, SaboF, TechM, TechF, Tank, Heli }

/// <summary>HUD interaction mode (GameController.onGameModeChanged).</summary>
public enum GameModes { PLACE_RALLY, SELECT_RALLY, SELECT_DEPLOYMENT }

/// <summary>Game a profile is playing (UserData.playingGame).</summary>
public enum GAME_TYPE { }

/// <summary>Result of checking a team's objectives.</summary>
public enum ObjectiveStatus { InProgress, Complete, Failed }

/// <summary>Difficulty levels, same numbers as RuleController.difficulty.</summary>
public enum DifficultySettingEnum { Med = 1, Hard = 2, Pro = 3 }

/// <summary>Values of BGUtilities.GetNetImpl(): which network layer carries the match.</summary>
public static class NetImpl
{
    public const int TNET = 0;       // BGUtilities.TNET_IMPLEMENTATION
}

public interface ICommand
{
    void Execute();
}

public interface IButtonActionScript
{
    void Setup(MessageParams msg);
    bool MeetsRestrictions();
}

/// <summary>Receiver of BroadcastMessage("ShowUI", msg) from the TapController.</summary>
public interface IShowUIScript
{
    void ShowUI(MessageParams input);
}

/// <summary>Receiver of BroadcastMessage("OnConvertedOwnership", team).</summary>
public interface IConvertOwnership
{
    void OnConvertedOwnership(Team team);
}

/// <summary>Receiver of BroadcastMessage("SetVisibility", bool).</summary>
public interface ISetVisibility
{
    void SetVisibility(bool visibility);
}

/// <summary>Gives a status line for the "GameState" analytic.</summary>
public interface IGameStatusUpdater
{
    string GetStatusString();
}

/// <summary>A player's pending order (e.g. the troops selected at a tower), held by Team.</summary>
public class GameAction
{
    public enum GameActionType { TROOP_SELECTION }

    public GameActionType type;
    private Dictionary<string, object> parameters = new Dictionary<string, object>();

    public GameAction(GameActionType type)
    {
        this.type = type;
    }

    public object this[string key]
    {
        get { object value; parameters.TryGetValue(key, out value); return value; }
        set { parameters[key] = value; }
    }

    public T GetParameter<T>(string key)
    {
        object value = this[key];
        return value is T ? (T)value : default(T);
    }
}

/// <summary>A Vector3 that Newtonsoft can write (plain x, y, z) for the saved level settings.</summary>
[Serializable]
public struct JsonVector3
{
    public float x, y, z;

    public JsonVector3(float x, float y, float z)
    {
        this.x = x; this.y = y; this.z = z;
    }

    public static implicit operator Vector3(JsonVector3 v) { return new Vector3(v.x, v.y, v.z); }
    public static implicit operator JsonVector3(Vector3 v) { return new JsonVector3(v.x, v.y, v.z); }
}

/// <summary>The last single-player level setup, kept in PlayerPrefs so it can start a multiplayer game.</summary>
public static class MultiplayerConfigurationSettings
{
    public const string MP_LEVEL_SETTINGS = "BG_MP_LEVEL_SETTINGS";

    public static void SetMultiplayerConfiguration(BGLevelSettings settings)
    {
        BGLevelSettings.SaveToDisc(settings, MP_LEVEL_SETTINGS);
    }

    public static BGLevelSettings GetMultiplayerConfiguration()
    {
        return BGLevelSettings.LoadFromDisc(MP_LEVEL_SETTINGS);
    }
}

// Namespaces the match files import (their types were folded into the global namespace).
namespace FullFrame { }
namespace SvS.UI { }
namespace SvS.Cost { }
namespace SvS.Spatial { }
namespace PFTNetUnityProxy { }
