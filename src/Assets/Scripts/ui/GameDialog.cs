/*
 * Base for dialogs that keep their setup message and type. Close runs PrecloseTasks, then posts
 * "Hide Dialog" with the stored type, then runs PostCloseTasks.
 */
using UnityEngine;

public class GameDialog : MonoBehaviour {
    protected string DialogType { get; set; }

    protected MessageParams setupMessage { get; set; }

    protected void Setup(MessageParams msg) {

        setupMessage = msg;
        // Stored so that Close can name this dialog in the "Hide Dialog" message.
        DialogType = setupMessage.GetParameter<string>("Dialog Type");

        SetupFromMessage(setupMessage);
    }

    protected virtual void SetupFromMessage(MessageParams msg) {
    }

    public void Close() {
        PrecloseTasks();
        // Send message to DialogManager to destroy this dialog
        MessageParams message = new MessageParams("Hide Dialog");
        message["Dialog Type"] = DialogType;
        MessengerService.Instance.PostMessage(message, MessageMode.Immediate);
        PostCloseTasks();
    }

    protected virtual void PrecloseTasks() {
    }

    protected virtual void PostCloseTasks() {
    }
}
