/*
 * Fills the title, message and image from whichever Setup parameters are present. On OK it posts
 * the optional confirm message, fires the optional delegate and destroys the dialog object.
 */
using System;
using UnityEngine;

public class TutorialDialogActions : MonoBehaviour {

    public UILabel titleLabel;
    public UITexture imageTexture;
    public UILabel messageLabel;
    private string onCompleteMessage;
    private Action onCompleteDelegate;

    public void Setup(MessageParams mp) {
        if(mp.HasParameter<string>("Title")) {
            titleLabel.text = mp.GetParameter<string>("Title");
        }
        if(mp.HasParameter<string>("Message")) {
            messageLabel.text = mp.GetParameter<string>("Message");
        }
        if(mp.HasParameter<Texture2D>("Texture")) {
            imageTexture.mainTexture = mp.GetParameter<Texture2D>("Texture");
        }
        if(mp.HasParameter<string>("ConfirmMessage")) {
            onCompleteMessage = mp.GetParameter<string>("ConfirmMessage");
        }
        if(mp.HasParameter<Action>("OnCompleteDelegate")) {
            onCompleteDelegate = mp.GetParameter<Action>("OnCompleteDelegate");
        }
    }

    public void OnClickOk() {
        Debug.Log("TutorialDialog::OnClickOk");
        // Checks only for null, so an empty confirm message would still be posted.
        if(onCompleteMessage != null) {
            MessengerService.Instance.PostMessage(onCompleteMessage, MessageMode.Immediate);
        }
        onCompleteDelegate.SafeFire();
        // Destroys the dialog directly instead of going through a close message.
        Destroy(gameObject);
    }
}
