// --------------------
// ExternalDataRequest.cs
//	-- ExternalDataRequest object
//	
// Description:
//  ExternalDataRequest is a request configuration object
//	used to pull data from OUTSIDE Valtelor Data (Not API)
//
// Access:
//	Everyone
// --------------------

using System;

using UnityEngine;


namespace Valtelor
{
	/// <summary>
	/// Holds a GET request to an arbitrary URL outside the Valtelor API. Initialize attaches app,
	/// location and device details as fields. PrepareRequest skips base preparation for local or
	/// sound requests.
	/// </summary>
	public class ExternalDataRequest : APIRequest
	{
		
		/// <summary>
		/// Defaults to a non-local request.
		/// </summary>
		public ExternalDataRequest( string dataURL ) : this(dataURL, false)
		{
		}
		
		public ExternalDataRequest( string dataURL, bool localRequest ) : base(RequestType.None)
		{
			this.URL = dataURL;
			LocalRequest = localRequest;
			// Every instance is marked as expecting an image.
			expectsImage = true;
		}
		
		public override void Initialize ()
		{
			base.Initialize ();
			
			// App details come from the MenuManager singleton and coordinates from
			// LocationContainer, so both must be ready before Initialize.
			AppVersion = MenuManager.Instance.AppSettings.AppVersion;
			
			AppID 	   = (int)(MenuManager.Instance.AppSettings.AppID);
			AppName	   = MenuManager.Instance.AppSettings.AppName;
			
			Latitude   = LocationContainer.Instance.LastLatitude;
			Longitude  = LocationContainer.Instance.LastLongitude;
			
			// A ClientTime set before Initialize is kept; only 0 is replaced with the current
			// time.
			if ( ClientTime == 0 )
			{
				ClientTime = GetTimestamp();
			}
			
			string devName = string.Empty;
			
			devName = SystemInfo.deviceModel;
			
			string[] devToks = devName.Split(new string[] { " " }, 1,  StringSplitOptions.RemoveEmptyEntries );
			
			Device     = devToks[0];
			
			DeviceType = SystemInfo.deviceType;
			DeviceOS   = SystemInfo.operatingSystem;
						
			RequiresValidIdentifier = true;
			
			// Fields travel in the URL for this GET request, so the free-text app name, device OS
			// and device model are marked for URL encoding by their keys.
			IsPost = false;
			
			URLEncode("appName");
			URLEncode("deviceOS");
			URLEncode("device");
			
		}
		
		/// <summary>
		/// These two flags have no FieldData tag; they only steer PrepareRequest.
		/// </summary>
		public bool LocalRequest { get; set; }
		public bool SoundRequest { get; set; }
		/// <summary>
		/// Listed with 0 and 1 as its validation values.
		/// </summary>
		[Required]
		[FieldData("applicationId")]
		[DefaultValue(0)]
		[FieldRequiresValidation(0, 1)] // cannot require APPID = 0
		public long AppID {
			get;
			set;
		}
		
		[Required]
		[FieldData("appVersion")]
		[DefaultValue("")]
		[FieldRequiresValidation(null, "")]
		public string AppVersion {
			get;
			set;
		}
		
		[Required]
		[FieldData("appName")]
		[DefaultValue("")]
		[FieldRequiresValidation(null, "")]
		public string AppName {
			get;
			set;
		}
		
		[Optional]
		[FieldData("deviceType")]
		[DefaultValue(DeviceType.Unknown)]
		[IgnoreOnValues(DeviceType.Unknown)]
		public DeviceType DeviceType {
			get;
			set;
		}
		
		[Required]
		[FieldData("device")]
		[DefaultValue("")]
		[FieldRequiresValidation(null, "")]
		public string Device {
			get;
			set;
		}
		
		[Required]
		[FieldData("deviceOS")]
		[DefaultValue("")]
		[FieldRequiresValidation(null, "")]
		public string DeviceOS {
			get;
			set;
		}
		
		[Optional]
		[FieldData("clientTime")]
		[DefaultValue(0)]
		[IgnoreOnValues(0)]
		public long ClientTime
		{
			get;
			set;
		}
		
		[Optional]
		[FieldData("advertising_id")]
		[DefaultValue("")]
		[IgnoreOnValues( null, "" )]
		public string AdvertiserId {
			get;
			set;
		}
		
		[Optional]
		[FieldData("mac")]
		[DefaultValue("")]
		[IgnoreOnValues( null, "" )]
		public string MAC {
			get;
			set;
		}
		
		[Optional]
		[FieldData("md5Mac")]
		[DefaultValue("")]
		[IgnoreOnValues( null, "" )]
		public string MAC_MD5 {
			get;
			set;
		}
		
		[Optional]
		[FieldData("macSha1")]
		[DefaultValue("")]
		[IgnoreOnValues( null, "" )]
		public string MAC_SHA1 {
			get;
			set;
		}
		
		public override void PrepareRequest ()
		{
			// Sound and local requests return before any base preparation; only remote requests go
			// through the base.
			if (SoundRequest) { return; }
			
			if (LocalRequest)
			{
				return;
			}
			
			// All ExternalDataRequests are requested via HTTP GET
			base.PrepareRequest();
		}
		
		/// <summary>
		/// Gives milliseconds since 1970-01-01 UTC, truncated by the cast. One second after the
		/// epoch yields 1000.
		/// </summary>
		public static long GetTimestamp()
		{
			DateTime current = DateTime.UtcNow;
			DateTime epochDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);
			
			return (long)(current - epochDate).TotalMilliseconds;
		}
	}
}
