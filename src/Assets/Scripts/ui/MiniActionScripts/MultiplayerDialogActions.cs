/*
 * Shows and hides three optional connection alerts in answer to six listener messages; each
 * handler skips an alert that is not assigned. Start also prepares the retry alert's dialog text
 * and its confirm and cancel messages.
 */
using UnityEngine;

[RequireComponent (typeof (MessageListener))]
public class MultiplayerDialogActions : MonoBehaviour {

    public const string ALERT_SHOW_WAITING = "ShowWaiting";
    public const string ALERT_HIDE_WAITING = "HideWaiting";
    public const string ALERT_SHOW_LOST_CONNECTION = "ShowLostConn";
    public const string ALERT_HIDE_LOST_CONNECTION = "HideLostConn";
    public const string ALERT_SHOW_RETRY_CONNECTION = "ShowRetryConn";
    public const string ALERT_HIDE_RETRY_CONNECTION = "HideRetryConn";

    private MessageListener listener;

    public GameObject waitAlert;
    public GameObject lostConnAlert;
    public GameObject retryConnAlert;

    void Start () {
        listener = GetComponent<MessageListener>();
        listener.AddMessageAction(ALERT_SHOW_WAITING, new ListenerAction(ShowWaiting));
        listener.AddMessageAction(ALERT_HIDE_WAITING, new ListenerAction(HideWaiting));
        listener.AddMessageAction(ALERT_SHOW_LOST_CONNECTION, new ListenerAction(ShowLostConnection));
        listener.AddMessageAction(ALERT_HIDE_LOST_CONNECTION, new ListenerAction(HideLostConnection));
        listener.AddMessageAction(ALERT_SHOW_RETRY_CONNECTION, new ListenerAction(ShowRetryConnection));
        listener.AddMessageAction(ALERT_HIDE_RETRY_CONNECTION, new ListenerAction(HideRetryConnection));
        
        // The retry alert is switched on only around its Setup call and is left hidden afterward.
        if(retryConnAlert.IsNotNull()) {
            MessageParams mp = new MessageParams("CreateDialog");
            mp["Message"] = "Reconnection failed with Player";
            mp["ConfirmLabel"] = "Continue";
            mp["CancelLabel"] = "Quit";
            mp["ConfirmMessage"] = "terminateGame";
            mp["CancelMessage"] = "Begin Reconnection";
            retryConnAlert.SetActive(true);
            retryConnAlert.SendMessage("Setup", mp);
            retryConnAlert.SetActive(false);
        }
    }

    private void ShowWaiting(MessageParams msg) {
        if(waitAlert.IsNotNull()) {
            waitAlert.SetActive(true);
        }
    }
    private void HideWaiting(MessageParams msg) {
        if(waitAlert.IsNotNull()) {
            waitAlert.SetActive(false);
        }
    }

    private void ShowLostConnection(MessageParams msg) {
        if(lostConnAlert.IsNotNull()) {
            lostConnAlert.SetActive(true);
        }
    }
    private void HideLostConnection(MessageParams msg) {
        if(lostConnAlert.IsNotNull()) {
            lostConnAlert.SetActive(false);
        }
    }

    private void ShowRetryConnection(MessageParams msg) {
        if(retryConnAlert.IsNotNull()) {
            retryConnAlert.SetActive(true);
        }
    }
    private void HideRetryConnection(MessageParams msg) {
        if(retryConnAlert.IsNotNull()) {
            retryConnAlert.SetActive(false);
        }
    }
}
