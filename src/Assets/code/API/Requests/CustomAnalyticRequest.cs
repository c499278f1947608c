/*
 * Builds a usage analytics event with a free-form string tag and posts it to the same analytics
 * usage endpoint as the enum-tagged request. The constructors mark it for offline storage in the
 * Analytics folder and store the tag. Initialize collects app details, the last location, a client
 * timestamp and the device description, then asks for the device and OS fields to be URL-encoded.
 * It adds an achievement increment and an error message to the usual analytics fields.
 */
using System;
using Valtelor;
using UnityEngine;

namespace Valtelor
{
    public class CustomeAnalyticRequest : APIRequest
    {
        public CustomeAnalyticRequest()
            : base(RequestType.ANALYTICS) 
        {
             
            {
                // The offline settings are set at construction as well as in Initialize, so they
                // hold even before Initialize runs.
                OfflineFolder = "Analytics";
                SaveOffline = true; 
            }
             

        }

        /// <summary>
        /// This chains to the parameterless constructor first, so the offline settings are in place
        /// before the tag is stored.
        /// </summary>
        public CustomeAnalyticRequest(string tag)
            : this()
        {
            this.Tag = tag;
        }

        public override void Initialize()
        {
             
            {
                base.Initialize();
                this.API = String.Format("/api/{0}/analytics/usage", API_VERSION);
                this.AppVersion = MenuManager.Instance.AppSettings.AppVersion;
                this.AppID = (int)MenuManager.Instance.AppSettings.AppID;
                this.AppName = MenuManager.Instance.AppSettings.AppName;
                this.Latitude = LocationContainer.Instance.LastLatitude;
                this.Longitude = LocationContainer.Instance.LastLongitude;

                // A ClientTime set by the caller is kept. Only 0 is replaced with the current time
                // in milliseconds.
                if (this.ClientTime == 0)
                {
                    this.ClientTime = GetTimestamp();
                }

                string deviceInfo = string.Empty;
                deviceInfo = SystemInfo.deviceModel;
                // With a count of 1 the model string is not split, so a non-empty model such as
                // "Maker Model X" becomes the Device value unchanged.
                string[] split = deviceInfo.Split(new string[] { " " }, 1, StringSplitOptions.RemoveEmptyEntries);
                this.Device = split[0];
                this.DeviceType = SystemInfo.deviceType;
                this.DeviceOS = SystemInfo.operatingSystem;
                this.RequiresValidIdentifier = true;
                this.SaveOffline = true;
                this.OfflineFolder = "Analytics";
                this.IsPost = true;
                // The arguments are the wire names from the FieldData attributes of DeviceOS and
                // Device, whose SystemInfo text can contain spaces.
                URLEncode("deviceOS");
                URLEncode("device");
            }
             
        }

        /// <summary>
        /// MANDATORY tag for this analytic call
        /// </summary>
        [Required]
        [FieldData("tag")]
        [DefaultValue("")]
        [FieldRequiresValidation(null, "")]
        public string Tag { get; set; }

        /// <summary>
        /// Unlike the other properties here, this one carries no field attributes. Initialize fills
        /// it from settings after an int cast.
        /// </summary>
        public long AppID { get; set; }

        [Required]
        [FieldData("appVersion")]
        [DefaultValue("")]
        [FieldRequiresValidation(null, "")]
        public string AppVersion { get; set; }

        [Required]
        [FieldData("appName")]
        [DefaultValue("")]
        [FieldRequiresValidation(null, "")]
        public string AppName { get; set; }

        [Optional]
        [FieldData("deviceType")]
        [DefaultValue(DeviceType.Unknown)]
        [IgnoreOnValues(DeviceType.Unknown)]
        public DeviceType DeviceType { get; set; }

        [Required]
        [FieldData("device")]
        [DefaultValue("")]
        [FieldRequiresValidation(null, "")]
        public string Device { get; set; }

        [Required]
        [FieldData("deviceOS")]
        [DefaultValue("")]
        [FieldRequiresValidation(null, "")]
        public string DeviceOS { get; set; }

        [Optional]
        [FieldData("city")]
        [DefaultValue("")]
        [IgnoreOnValues(null, "")]
        public string City { get; set; }

        [Optional]
        [FieldData("state")]
        [DefaultValue("")]
        [IgnoreOnValues(null, "")]
        public string State { get; set; }

        [Optional]
        [FieldData("country")]
        [DefaultValue("")]
        [IgnoreOnValues(null, "")]
        public string Country { get; set; }

        [Optional]
        [FieldData("zip")]
        [DefaultValue("")]
        [IgnoreOnValues(null, "")]
        public string zip { get; set; }

        [Optional]
        [FieldData("locationDescription")]
        [DefaultValue("")]
        [IgnoreOnValues(null, "")]
        public string LocationDescription { get; set; }

        [Optional]
        [FieldData("clientTime")]
        [DefaultValue(0L)]
        [IgnoreOnValues(0L)]
        public long ClientTime { get; set; }

        [Optional]
        [FieldData("achievementIncrement")]
        [DefaultValue(0L)]
        [IgnoreOnValues(0L)]
        public long AchievementIncrement { get; set; }

        [Optional]
        [FieldData("errorMessage")]
        [DefaultValue("")]
        [IgnoreOnValues(null, "")]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Returns whole milliseconds from the Unix epoch to now in UTC with fractions truncated,
        /// so 2.9 ms past the epoch gives 2.
        /// </summary>
        public static long GetTimestamp()
        {        //utility funtion for use with above param
            DateTime utc = DateTime.UtcNow;
            DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            TimeSpan ts = (utc - start);
            return (long)ts.TotalMilliseconds; //returns in milliseondsd since 1/1/1970
        }
    }

    
}
