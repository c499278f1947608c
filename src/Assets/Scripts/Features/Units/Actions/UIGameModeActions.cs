/*
 * Swaps the rally-point and move-units button sprites when the game mode changes, and opens the
 * pause dialog. It subscribes in Start and unsubscribes in OnDestroy only while the controller
 * still exists. Modes other than PLACE_RALLY and SELECT_RALLY leave the sprites unchanged.
 * PauseGame posts an immediate "Show Dialog" message carrying the dialog type and the message to
 * send on going back.
 */
using UnityEngine;

public class UIGameModeActions : MonoBehaviour {
    public UIButton pauseButton;
    public UIButton rallyPointButton;
    public UIButton moveUnitsButton;

    void Start ()
    {
        GameController.Instance.onGameModeChanged += HandleGameModeChange;
    }
	
	void OnDestroy ()
    {
        if (GameController.Instance != null) {
            GameController.Instance.onGameModeChanged -= HandleGameModeChange;
        }	
	}

    void HandleGameModeChange(GameModes mode)
    {
        if (mode == GameModes.PLACE_RALLY) {
            rallyPointButton.normalSprite = "btn_slider_active";
            moveUnitsButton.normalSprite = "btn_pan";
        } else if (mode == GameModes.SELECT_RALLY) {
            rallyPointButton.normalSprite = "btn_slider";
            moveUnitsButton.normalSprite = "btn_pan_active";
        }
    }

    public void PauseGame()
    {
        MessageParams messageParams = new MessageParams("Show Dialog");
        messageParams["Dialog Type"] = "Pause";
        messageParams["BackMessage"] = "OnClickBackStatsDialog";
        MessengerService.Instance.PostMessage(messageParams, MessageMode.Immediate);
    }
}
