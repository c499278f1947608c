/*
 * Waits for the duration given in Setup, then posts an optional message, fires an optional
 * delegate and posts "DestroyDialog".
 */
using System;
using System.Collections;
using UnityEngine;

public class TimedDialogActions : MonoBehaviour {

    public UISprite mascot;

    private string onCompleteMessage;
    private Action onCompleteDelegate;
    /// <summary>
    /// Setup always overwrites this default with the "Duration" parameter.
    /// </summary>
    private float duration = 2;

    public void Setup(MessageParams mp) {
        duration = mp.GetParameter<float>("Duration");
        if(mp.HasParameter<string>("ConfirmMessage")) {
            onCompleteMessage = mp.GetParameter<string>("ConfirmMessage");
        }
        if(mp.HasParameter<Action>("OnCompleteDelegate")) {
            onCompleteDelegate = mp.GetParameter<Action>("OnCompleteDelegate");
        }
        StartCoroutine(Wait());
    }

    public IEnumerator Wait() {
        yield return new WaitForSeconds(duration);
        if(!string.IsNullOrEmpty(onCompleteMessage)) {
            MessengerService.Instance.PostMessage(onCompleteMessage, MessageMode.Immediate);
        }
        onCompleteDelegate.SafeFire();
        // Cleared after firing, so the delegate runs only once.
        onCompleteDelegate = null;

        MessengerService.Instance.PostMessage("DestroyDialog");
    }
}
