/// <summary>
/// Settings for an API loading display: indicator, overlay, title bar flag and message text.
/// </summary>
public class APILoadingData
{
	/// <summary>
	/// All three flags default to true, and the message comes from LocalizationManager under the
	/// default loading key.
	/// </summary>
	public APILoadingData() : this(true, true, true, LocalizationManager.Instance["API.Load.Default.Message"])
	{}

	public APILoadingData(bool showIndicator, bool showOverlay, bool titlebarEnabled, string loadingMessage)
	{
		ShowIndicator = showIndicator;
		ShowOverlay = showOverlay;
		TitlebarEnabled = titlebarEnabled;
		LoadingMessage = loadingMessage;
	}

	public bool ShowIndicator
	{
		get;
		set;
	}

	public bool ShowOverlay
	{
		get;
		set;
	}

	public bool TitlebarEnabled
	{
		get;
		set;
	}

	public string LoadingMessage
	{
		get;
		set;
	}
}
