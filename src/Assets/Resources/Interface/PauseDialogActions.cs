/*
 * Each pause-dialog choice posts its own message and then asks for the pause dialog to be hidden
 * by posting HidePauseDialog, in that order.
 */
using UnityEngine;


public class PauseDialogActions : ChoiceDialogActions
{
	public override void OnClickChoiceOne ()
	{
		Synerex.Log.i("PauseDialog::OnClickChoiceOne: "+choiceOne.text);
		MessengerService.Instance.PostMessage(choiceOneMessage);
		HideDialog();
	}
	
	public override void OnClickChoiceTwo ()
	{
		Synerex.Log.i("PauseDialog::OnClickChoiceTwo: "+choiceTwo.text);
		MessengerService.Instance.PostMessage(choiceTwoMessage);
		HideDialog();
	}

	void HideDialog()
	{
		"HidePauseDialog".PostMessage();
	}
}
