/*
 * A dialog renderer for full-screen click ads. Each activation asks the ad manager for the next
 * service. One service case draws the ad inside an overlay window with a cancel button; the other
 * listed services draw the ad straight through the cycler with no overlay or cancel button.
 * Deactivation stops and disables the cycler. An "AdClicked" message about the ad currently shown
 * closes the dialog. Drawing happens when DialogManager's OnGUI finds the dialog active.
 */
using UnityEngine;
using Valtelor;
using System.Collections.Generic;

[RequireComponent (typeof(MessageListener))]
public class InterstitialAdDialog : MonoBehaviour , IDialogRenderer {

	public AdCycler adCycler;
	public ARRect overlayRect;
	public ARRect adRect;
	public ARRect cancelRect;
	public Texture2D cancelTexture;
	private GUIStyle overlayStyle;
	private GUIStyle cancelStyle;
	/// <summary>
	/// The delay in seconds before the Invoke call in Init runs ShowCancelButton.
	/// </summary>
	public float cancelButtonDelay;

	private MessageListener listener;

	private bool showCancelButton = false;
	private bool dialogActive;
	private int  depth;

	void Start()
	{
	
		// The listener must exist before the handler is added; RequireComponent guarantees it.
		listener = GetComponent<MessageListener>();
		listener.AddMessageAction("AdClicked", AdClicked);


		if (adCycler != null) {
			adCycler.oneAdPerEnable = true;
			adCycler.adType = AdLayoutType.click_full;
		}
	}

	#region IDialogRenderer implementation

	public int getDialogId ()
	{
		return 10001;
	}

	public bool isActive ()
	{
		return dialogActive;
	}

	/// <summary>
	/// Every activation re-runs Init, so the ad service and styles are chosen again each time the
	/// dialog is shown.
	/// </summary>
	public void setActive (bool active)
	{
		dialogActive = active;
		if (active) 
		{ 
			Init();
		}
		else
		{
			if (adCycler != null)
			{
				// Stops cycling and disables the cycler, so nothing is rendered after the dialog
				// closes.
				adCycler.oneAdPerEnable = true;
				adCycler.EnableCycling = false;
				adCycler.disable();
			}
		}
	}

	public int getDepth ()
	{
		return depth;
	}

	public void setDepth (int depth)
	{
		this.depth = depth;
	}

	private void Init()
	{
		AdServices adService = ValtelorAdManager.Instance.NextAdService(AdLayoutType.click_full);
		Debug.Log(string.Format("InterstitialAdDialog: Attempting loading of ad service {0}", adService.ToString()));
		ValtelorAdManager.Instance.NextAdService(AdLayoutType.click_full);
		switch (adService)
		{
		case AdServices.VALTELOR: 
			InitStyles(false);
			showCancelButton = true;
			Invoke("ShowCancelButton", cancelButtonDelay);
			break;
		case AdServices.ADMOB:
			// Passing true leaves overlayStyle null, so Draw renders the ad directly and
			// DrawWindow, with its cancel button, never runs.
			InitStyles(true);
			showCancelButton = false;
			break;
		case AdServices.CHARTBOOST:
			InitStyles(true);
			showCancelButton = false;
			break;
		case AdServices.INMOBI:
			InitStyles(true);
			showCancelButton = false;
			break;
		case AdServices.IAD:
			InitStyles(true);
			showCancelButton = false;
			break;
		// An unlisted service changes nothing, so the styles and cancel flag from the previous
		// activation carry over.
		default:
			break;
		}
		InitRects();

		if (adCycler != null) {
			// Sets up the cycler to show one ad without cycling and without rendering itself; Draw
			// then calls Render explicitly.
			adCycler.cycleAtStartup = false;
			adCycler.EnableCycling = false;
			adCycler.oneAdPerEnable = true;
			adCycler.adType = AdLayoutType.click_full;
			adCycler.renderSelf = false;
			adCycler.enable();
		}

	}

	private void InitStyles(bool noOverlay)
	{
		if(noOverlay) 
		{
			overlayStyle = null;
		}
		else 
		{
			// DialogManager.Instance and its dialogSkin must already be set when the dialog is
			// activated.
			overlayStyle = DialogManager.Instance.dialogSkin.FindStyle("Overlay");
		}
		cancelStyle = DialogManager.Instance.dialogSkin.FindStyle("Image");
	}

	private void InitRects()
	{
	
	}

	public void Draw ()
	{
		GUI.depth = getDepth ();

		// A non-null overlay style is what switches to the windowed path with the cancel button.
		if (overlayStyle != null) 
		{
			GUI.Window(getDialogId(), overlayRect.GetRectAR(), DrawWindow, string.Empty, overlayStyle);
		}
		else 
		{
			adCycler.Render (adRect.GetRectAR());
		}
	}

	private void DrawWindow(int id) 
	{
		if (showCancelButton) 
		{
			if (GUI.Button (cancelRect.GetRectAR (), cancelTexture, cancelStyle)) 
			{
				// Closing through the cancel button goes through setActive(false), which also
				// disables the cycler.
				setActive (false);
			}
		}
		
		if (adCycler != null) 
		{
			adCycler.Render (adRect.GetRectAR ());
		}
	}

	public void showDialog (Dictionary<string, object> data)
	{
		
	}
		
	#endregion

	private void ShowCancelButton()
	{
		showCancelButton = true;
	}

	private void AdClicked(MessageParams message)
	{
		AdWrapper adWrapper = message.GetParameter<AdWrapper>("AdWrapper");

		// The ad is compared by reference, so clicks on any other ad are ignored.
		if (adCycler != null && adCycler.CurrentAd == adWrapper)
		{
			setActive(false);
		}
	}
}
