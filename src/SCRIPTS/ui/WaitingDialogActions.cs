/*
 * Like the loading dialog, it updates its label on "UpdateLoadingMessage" and posts an optional
 * message when destroyed, but Setup does not show an initial text.
 */
using UnityEngine;

[RequireComponent (typeof (MessageListener))]
public class WaitingDialogActions : MonoBehaviour {

    public UILabel messageLabel;

    private string onCloseMessage;

    private MessageListener listener;

    private void OnDestroy() {
        if(!string.IsNullOrEmpty(onCloseMessage)) {
            MessengerService.Instance.PostMessage(onCloseMessage);
        }
    }

    public void Setup(MessageParams mp) {
        listener = GetComponent<MessageListener>();
        listener.AddMessageAction("UpdateLoadingMessage", new ListenerAction(onUpdateLoadingMessage));
        if(mp.HasParameter<string>("OnCloseMessage")) {
            onCloseMessage = mp.GetParameter<string>("OnCloseMessage");
        }
    }

    private void onUpdateLoadingMessage(MessageParams mp) {
        messageLabel.text = mp.GetParameter<string>("Message");
    }
}
