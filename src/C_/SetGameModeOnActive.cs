/*
 * Each time this object is enabled, its inspector-chosen mode becomes the shared static game mode.
 */
using UnityEngine;

public class SetGameModeOnActive : MonoBehaviour
{
    void OnEnable()
    {
        SetGameModeOnActive.gameMode = this.gameModeOnEnable;
    }

    public enum GameMode { MENU, BATTLE_FIELD }

    public static GameMode gameMode;
    public GameMode gameModeOnEnable;
}
