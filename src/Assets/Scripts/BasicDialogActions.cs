/*
 * Fills a confirm/cancel dialog from a MessageParams bag and handles its two buttons. Setup must
 * run before either click. It stores the optional messages and callbacks that OnClickOk and
 * OnClickCancel later post or fire, and after either click the dialog's GameObject destroys
 * itself.
 */
using UnityEngine;
using System;

public class BasicDialogActions : MonoBehaviour
{
	public const string DIALOG_MESSAGE = "Message";
	public const string CONFIRM_LABEL = "ConfirmLabel";
	public const string CANCEL_LABEL = "CancelLabel";
	public const string CONFIRM_MESSAGE = "ConfirmMessage";
	public const string CANCEL_MESSAGE = "CancelMessage";

	public UILabel messageLabel;
	public UILabel confirmLabel;
	public UILabel cancelLabel;
	public UIButton confirmButton;
	public UIButton cancelButton;

	private string confirmMessage;
	private string cancelMessage;
	
	private Action confirmAction;
	private Action cancelAction;
	
	public void Setup(MessageParams mp)
	{
			messageLabel.text = mp.GetParameter<string>(DIALOG_MESSAGE);
			confirmMessage = mp.GetParameter<string>(CONFIRM_MESSAGE);
			cancelMessage = mp.GetParameter<string>(CANCEL_MESSAGE);
			confirmAction = mp.GetParameter<Action>("ConfirmAction");
			cancelAction = mp.GetParameter<Action>("CancelAction");
		
			// Label texts change only when their key is present, so a missing key leaves the label
			// with the text it already had.
			if(mp.HasParameter<string>(DIALOG_MESSAGE)){
				messageLabel.text = mp.GetParameter<string>(DIALOG_MESSAGE);
			}
			if(mp.HasParameter<string>(CONFIRM_LABEL)){
				confirmLabel.text = mp.GetParameter<string>(CONFIRM_LABEL);
			}
			if(mp.HasParameter<string>(CANCEL_LABEL)){
				cancelLabel.text = mp.GetParameter<string>(CANCEL_LABEL);
			}
			// Setup enables both buttons again each time it runs.
			if(confirmButton.IsNotNull())
				confirmButton.isEnabled = true;
			if(cancelButton.IsNotNull())
				cancelButton.isEnabled = true;
	}
	
	public void OnClickOk()
	{
		Debug.Log("OnClickOk");
		// When no message was given, nothing is posted, but the stored callback still goes to
		// SafeFire and the dialog is destroyed either way.
		if (confirmMessage != null) 
		{
			MessengerService.Instance.PostMessage(confirmMessage, MessageMode.Immediate);
		}
		confirmAction.SafeFire();
		Destroy(this.gameObject);
	}

	public void OnClickCancel()
	{
		Debug.Log("OnClickCancel");
		if (cancelMessage != null) 
		{
			MessengerService.Instance.PostMessage(cancelMessage, MessageMode.Immediate);
		}
		cancelAction.SafeFire();
		Destroy(this.gameObject);
	}
}
