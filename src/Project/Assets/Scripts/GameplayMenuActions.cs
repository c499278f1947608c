/*
 * Shows and hides the pause dialog in response to messenger messages. Start registers handlers for
 * the two message names on the required MessageListener and starts with the dialog hidden. Showing
 * activates the dialog before passing it the message parameters.
 */
using System.Xml.Serialization;
using System.Xml.XPath;
using UnityEngine;
using Valtelor;

[RequireComponent(typeof(MessageListener))]
public class GameplayMenuActions : MonoBehaviour
{
	public const string SHOW_PAUSE_DIALOG = "ShowPauseDialog";
	public const string HIDE_PAUSE_DIALOG = "HidePauseDialog";

	private MessageListener listener;

	public PauseDialogActions pauseDialog;

	void Start()
	{
		listener = GetComponent<MessageListener>();
		
		listener.AddMessageAction(SHOW_PAUSE_DIALOG, ShowPauseMenu);
		listener.AddMessageAction(HIDE_PAUSE_DIALOG, HidePauseMenu);

		HidePauseMenu();
	}

	void ShowPauseMenu(MessageParams msg = null)
	{
		// Both handlers act only when pauseDialog passes IsNotNull.
		if (pauseDialog.IsNotNull())
		{
			pauseDialog.gameObject.SetActive(true);
			pauseDialog.Setup(msg);
		}
	}
	
	void HidePauseMenu(MessageParams msg = null)
	{
		if (pauseDialog.IsNotNull())
		{
			pauseDialog.gameObject.SetActive(false);
		}
	}
}
