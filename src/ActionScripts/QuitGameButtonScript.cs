/*
 * Shows a "Quit" confirmation dialog in which Yes runs QuitGame and No reopens the pause menu,
 * then closes the current dialog. QuitGame sends an analytic event and posts the message named by
 * the Setup message's "BackMessage" parameter.
 */
using UnityEngine;

public class QuitGameButtonScript : BaseButtonActionScript {

    public const string QUIT_MSG = "BackMessage";

    private string quitMessage;

    public override void Setup(MessageParams msg) {
        base.Setup(msg);

        quitMessage = msg.GetParameter<string>(QUIT_MSG);
    }

    public void QuitGame() {
        Valtelor.ValtelorAPI.SendAnalytic("Game_Quit_Button_Pressed");

        MessengerService.Instance.PostMessage(quitMessage, MessageMode.Immediate);
        CloseDialog();
    }

    public void OpenDialog() {

        MessageParams mp = new MessageParams("Show Dialog");
        mp["Dialog Type"]       = "Quit";
        // These keys match the constants that the confirm button scripts read, so those buttons
        // pick up these callbacks and labels.
        mp["POSITIVE_ACTION"]   = new System.Action(QuitGame);
        mp["POSITIVE_BUTTON_TEXT"] = "Yes";
        mp["NEGATIVE_ACTION"]   = new System.Action(GameController.Instance.ShowPauseMenuDialog);
        mp["NEGATIVE_BUTTON_TEXT"] = "No";

        MessengerService.Instance.PostMessage(mp, MessageMode.Immediate);
        CloseDialog();
    }
}
