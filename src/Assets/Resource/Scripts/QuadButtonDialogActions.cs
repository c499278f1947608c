/*
 * Configures and runs a four-button dialog. Setup copies four message names and a prevent-press
 * flag out of a MessageParams and decides whether each UIButton is enabled. Each click handler
 * later posts the matching message and destroys the dialog object. Setup must run before any
 * click, because the handlers read the message fields it fills.
 */
using UnityEngine;

public class QuadButtonDialogActions : MonoBehaviour {
	
	public UIButton TopLeftButton;
	public UIButton TopRightButton;
	public UIButton BottomLeftButton;
	public UIButton BottomRightButton;
	
	public const string TL_ENABLED = "TopLeftEnabled";
	public const string TR_ENABLED = "TopRightEnabled";
	public const string BL_ENABLED = "BottomLeftEnabled";
	public const string BR_ENABLED = "BottomRightEnabled";
	
	public const string TL_MESSAGE = "TopLeftMessage";
	public const string TR_MESSAGE = "TopRightMessage";
	public const string BL_MESSAGE = "BottomLeftMessage";
	public const string BR_MESSAGE = "BottomRightMessage";
	
	public const string PREVENT_BUTTON_PRESS = "PreventButtonPress";
	
	/// <summary>
	/// Message names posted by the click handlers; they stay null until Setup assigns them.
	/// </summary>
	private string TopLeftMessage;
	private string TopRightMessage;
	private string BottomLeftMessage;
	private string BottomRightMessage;
	
	/// <summary>
	/// When true, every click handler returns without posting or destroying, whatever the buttons'
	/// enabled states are.
	/// </summary>
	private bool preventButtonPress = false;
	
	public void Setup(MessageParams mp)
	{
		TopLeftMessage = mp.GetParameter<string>(TL_MESSAGE);
		TopRightMessage = mp.GetParameter<string>(TR_MESSAGE);
		BottomLeftMessage = mp.GetParameter<string>(BL_MESSAGE);
		BottomRightMessage = mp.GetParameter<string>(BR_MESSAGE);
		
		preventButtonPress = mp.GetParameter<bool>(PREVENT_BUTTON_PRESS);
		
		// An explicit enabled flag overrides the default; otherwise a button is enabled only when
		// presses are not prevented. Example: prevent set and TL_ENABLED true gives an enabled
		// top-left button whose click still does nothing.
		if(mp.HasParameter(TL_ENABLED))
		{
			TopLeftButton.isEnabled = mp.GetParameter<bool>(TL_ENABLED);
		}
		else
		{
			TopLeftButton.isEnabled = !preventButtonPress;
		}
		
		if(mp.HasParameter(TR_ENABLED))
		{
			TopRightButton.isEnabled = mp.GetParameter<bool>(TR_ENABLED);
		}
		else
		{
			TopRightButton.isEnabled = !preventButtonPress;
		}
		
		if(mp.HasParameter(BL_ENABLED))
		{
			BottomLeftButton.isEnabled = mp.GetParameter<bool>(BL_ENABLED);
		}
		else
		{
			BottomLeftButton.isEnabled = !preventButtonPress;
		}
		
		if(mp.HasParameter(BR_ENABLED))
		{
			BottomRightButton.isEnabled = mp.GetParameter<bool>(BR_ENABLED);
		}
		else
		{
			BottomRightButton.isEnabled = !preventButtonPress;
		}
	}
	
	public void OnClickTopLeft()
	{
		if(!preventButtonPress)
		{
			Debug.Log("OnDismissed Quad Button Dialog: TopLeft with message "+TopLeftMessage);
			// Posted in LateUpdate mode, then the dialog's own GameObject is destroyed, closing
			// it; the other three handlers follow the same steps with their own message.
			MessengerService.Instance.PostMessage(TopLeftMessage, MessageMode.LateUpdate);
			Destroy(this.gameObject);
		}
	}
	
	public void OnClickTopRight()
	{
		if(!preventButtonPress)
		{
			Debug.Log("OnDismissed Quad Button Dialog: TopRight with message "+TopRightMessage);
			MessengerService.Instance.PostMessage(TopRightMessage, MessageMode.LateUpdate);
			Destroy(this.gameObject);
		}
	}
	
	public void OnClickBottomLeft()
	{
		if(!preventButtonPress)
		{
			Debug.Log("OnDismissed Quad Button Dialog: BottomLeft with message "+BottomLeftMessage);
			MessengerService.Instance.PostMessage(BottomLeftMessage, MessageMode.LateUpdate);
			Destroy(this.gameObject);
		}
	}
	
	public void OnClickBottomRight()
	{
		if(!preventButtonPress)
		{
			Debug.Log("OnDismissed Quad Button Dialog: BottomRight with message "+BottomRightMessage);
			MessengerService.Instance.PostMessage(BottomRightMessage, MessageMode.LateUpdate);
			Destroy(this.gameObject);
		}
	}
}
