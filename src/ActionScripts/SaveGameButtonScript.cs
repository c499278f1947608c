using UnityEngine;

public class SaveGameButtonScript : BaseButtonActionScript {

    public void OpenDialog() {

        MessageParams mp = new MessageParams("Show Dialog");
        // These keys must equal the constants in ConfirmPositiveButtonScript and
        // ConfirmNegativeButtonScript.
        mp["Dialog Type"]          = "Save&Quit";
        mp["POSITIVE_ACTION"]      = new System.Action(SaveAndQuit);
        mp["POSITIVE_BUTTON_TEXT"] = "Yes";
        mp["NEGATIVE_ACTION"]      = new System.Action(GameController.Instance.ShowPauseMenuDialog);
        mp["NEGATIVE_BUTTON_TEXT"] = "No";

        // The Save&Quit dialog is posted immediately, then this dialog closes itself.
        MessengerService.Instance.PostMessage(mp, MessageMode.Immediate);
        CloseDialog();
    }

    public void SaveAndQuit() {
        GameController.Instance.SaveCurrentPlay();   // "save": the HUD's pause opens this menu without saving
        GameController.Instance.PauseGame(false);    // the Pause dialog stopped time; the menus run on it
        CloseDialog();
        // The back stack is cleared first, so going back from the main menu cannot return to the
        // game just left.
        MenuManager.Navigation.ClearBackStack();
        MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MainMenu);
    }
}
