using UnityEngine;

public class SetGameModeOnActive : MonoBehaviour
{
    void OnEnable()
    {
        SetGameModeOnActive.gameMode = this.gameModeOnEnable;
    }

    public static GameMode gameMode;
    public GameMode gameModeOnEnable;
}
