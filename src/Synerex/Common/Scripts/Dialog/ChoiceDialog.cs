/*
 * Modal two-choice dialog drawn with Unity IMGUI. The setters fill in the text, and
 * setActive(true) runs Init, which parents the layout rects and loads styles from DialogManager's
 * skin. Draw opens a window over the overlay rect, and ChoiceWindow lays out the title, message
 * and buttons inside the dialog group. Pressing a button or the cancel X fires at most one
 * handler, clears both handlers and deactivates the dialog, so each showing needs fresh
 * subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ChoiceDialog : MonoBehaviour, IDialogRenderer{
	//Dialog dimensions and position.
	public ARRect overlayARRect;
	public ARRect dialogARRect;

	//Dialog elements dimensions.
	public ARRect titleARRect;
	public ARRect dividerARRect;
	public ARRect messageARRect;
	public ARRect button1ARRect;
	public ARRect button2ARRect;
	public ARRect button1StackedARRect;
	public ARRect button2StackedARRect;
	public ARRect cancelXARRect;

	//Textures
	public Texture2D dividerTexture;

	//Skins
	private GUIStyle overlayStyle;
	private GUIStyle dialogStyle;
	private GUIStyle windowTitleStyle;
	private GUIStyle subtitleStyle;
	private GUIStyle cancelXStyle;

	public event Action onLeftPressed;
	public event Action onRightPressed;

	private bool dialogActive;
	
	//Dialog Info
	private int depth;
	private string title;
	private string message;
	private string button1;
	private string button2;
	private bool stackButtons;
	private bool displayCancelX;
	private float heightOffset;

	#region IDialog Methods
	public int getDialogId () {
		// Fixed window id passed to GUI.Window in Draw.
		return 244;
	}

	public bool isActive () {
		return this.dialogActive;
	}

	public void setActive (bool active) {
		this.dialogActive = active;

		// Each activation re-runs Init, so parents and styles are refreshed every time the dialog
		// is shown.
		if(active)
			this.Init ();
	}
	
	public int getDepth () {
		return this.depth;
	}

	public void setDepth (int depth) {
		this.depth = depth;
	}

	#endregion

	#region ChoiceDialog Specific Methods

	public string getTitle () {
		return title;
	}
	
	public void setTitle (string title) {
		this.title = title;
	}

	public string getMessage () {
		return this.message;
	}

	public void setMessage (string message) {
		this.message = message;
	}

	public void setButton1 (string button1) {
		this.button1 = button1;
	}

	public void setButton2 (string button2) {
		this.button2 = button2;
	}

	public void setStackButtons(bool stackButtons)
	{
		this.stackButtons = stackButtons;
	}

	public void setDisplayCancelX(bool displayCancelX)
	{
		this.displayCancelX = displayCancelX;
	}

	#endregion

	#region Private Methods
	// Initialize the instance.
	private void Init () {

		//Set parent for reference.
		dialogARRect.parent = overlayARRect;

		//Set parent for reference.
		titleARRect.parent = dialogARRect;
		dividerARRect.parent = dialogARRect;
		messageARRect.parent = dialogARRect;
		button1ARRect.parent = dialogARRect;
		button2ARRect.parent = dialogARRect;
		button1StackedARRect.parent = dialogARRect;
		button2StackedARRect.parent = dialogARRect;
		cancelXARRect.parent = dialogARRect;

		// Set skins from the DialogManager
		overlayStyle = DialogManager.Instance.dialogSkin.FindStyle ("Overlay");
		dialogStyle = DialogManager.Instance.dialogSkin.FindStyle ("Dialog");
		windowTitleStyle = DialogManager.Instance.dialogSkin.FindStyle ("Title");
		subtitleStyle = DialogManager.Instance.dialogSkin.FindStyle ("Subtitle");
		cancelXStyle = DialogManager.Instance.dialogSkin.FindStyle ("CancelXButton");

		// Reset on every activation. The offset moves the divider, grows the message height, and
		// raises the buttons when negative.
		heightOffset = 0f;
	}


	public void Draw () {
		GUI.depth = getDepth ();
		// ChoiceWindow is the callback that draws the window contents each GUI pass.
		GUI.Window (getDialogId (), overlayARRect.GetRectAR(), ChoiceWindow, string.Empty, overlayStyle);
	}

	private void ChoiceWindow (int id) {
		Rect dialogRect = dialogARRect.GetRectAR ();
		Rect messageRect = messageARRect.GetRectAR ();
		Rect dividerRect = dividerARRect.GetRectAR ();
		Rect button1Rect = button1ARRect.GetRectAR ();
		Rect button2Rect = button2ARRect.GetRectAR ();

		// Rects inside the group are relative to dialogRect, which is why the element rects are
		// parented to dialogARRect.
		GUI.BeginGroup (dialogRect, string.Empty, dialogStyle);

		if(displayCancelX)
		{
			// Dismiss.
			if (GUI.Button (cancelXARRect.GetRectAR (), string.Empty, cancelXStyle)) {
				// Cancelling fires neither handler but still clears both.
				setActive (false);
				onLeftPressed = null;
				onRightPressed = null;
			}
		}

		// Window title.
		GUI.Label (titleARRect.GetRectAR (), title, windowTitleStyle);

		// Divider.
		dividerRect.y += heightOffset;

		// Window subtitle.

		// Avoids a null reference crash when the message is missing.
		if(message == null || !message.Equals(string.Empty))
		{
			// Reached when message is null or non-empty; only an empty string skips the label.
			messageRect.height += heightOffset;
			GUI.Label (messageRect, message, subtitleStyle);
		}

		// Button Left
		if(stackButtons)
			button1Rect = button1StackedARRect.GetRectAR();

		if(heightOffset < 0)
			button1Rect.y += heightOffset;

		// The button is drawn only while a handler is subscribed, so an unsubscribed side shows no
		// button at all.
		if (onLeftPressed != null && GUI.Button (button1Rect, button1)) {

			if(onLeftPressed != null)
				this.onLeftPressed ();
			
			// Both handlers are cleared so a later frame cannot fire the other button's action.
			onLeftPressed = null;
			onRightPressed = null;

			setActive (false);
		}

		// Button Right
		if(stackButtons)
			button2Rect = button2StackedARRect.GetRectAR();
		
		if(heightOffset < 0)
			button2Rect.y += heightOffset;
	
		if (onRightPressed != null && GUI.Button (button2Rect, button2)) {
			
			if(onRightPressed != null)
				this.onRightPressed ();
			
			onRightPressed = null;
			onLeftPressed = null;
			
			setActive (false);
		}

		GUI.EndGroup ();
	}
	#endregion

	#region IDialogRenderer implementation
	public void showDialog (Dictionary<string, object> data)
	{
	}
	#endregion
}
