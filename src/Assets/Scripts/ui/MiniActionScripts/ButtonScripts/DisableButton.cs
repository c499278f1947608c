/*
 * Enables or disables listed buttons by game object name when the "Disable" or "Enable" message
 * arrives.
 */
using UnityEngine;

[RequireComponent (typeof (MessageListener))]
public class DisableButton : MonoBehaviour {

    public const string DISABLE = "Disable";
    public const string ENABLE = "Enable";
    public const string BUTTON_NAME = "Button Game Object Name";

    private MessageListener listener;

    public UIButton[] buttons;

    void Start () {
        listener = GetComponent<MessageListener>();
        // Handlers are registered in Start; messages posted before then are not handled here.
        listener.AddMessageAction(DISABLE, new ListenerAction(Disable));
        listener.AddMessageAction(ENABLE, new ListenerAction(Enable));
    }

    private void Disable(MessageParams msg) {

        foreach(UIButton button in buttons) {
            // Every listed button whose name matches changes state; when none match, nothing
            // changes.
            if(button.gameObject.name == msg.GetParameter<string>(BUTTON_NAME)) {
                button.isEnabled = false;
            }
        }
    }

    private void Enable(MessageParams msg) {
        foreach(UIButton button in buttons) {
            if(button.gameObject.name == msg.GetParameter<string>(BUTTON_NAME)) {
                button.isEnabled = true;
            }
        }
    }
}
