/*
 * Pauses the game as soon as the button is set up; Resume sends an analytic event, unpauses and
 * closes the dialog.
 */
using UnityEngine;

public class ResumeGameButtonScript : BaseButtonActionScript {

    public override void Setup(MessageParams msg) {
        base.Setup(msg);

        GameController.Instance.PauseGame(true);
    }

    public void Resume() {
        Valtelor.ValtelorAPI.SendAnalytic("Game_Resume_Button_Pressed");

        GameController.Instance.PauseGame(false);
        CloseDialog();
    }
}
