/*
 * Builds a single tagged usage analytics event and posts it to the analytics usage endpoint. The
 * tag is set at construction, defaulting to App_Started, and the request is marked to be kept in
 * the Analytics offline folder. Initialize then gathers app identity from MenuManager settings,
 * the last known location from LocationContainer, a client timestamp and the device description
 * from Unity's SystemInfo, so those singletons must be available when it runs. City, state,
 * country, zip and location description are left for the caller to set.
 */
using System;
using Valtelor;
using Valtelor.Services.Responses;
using System.Runtime.ConstrainedExecution;
using Valtelor.Services.Responses.Common;
using Newtonsoft.Json;
using UnityEngine;

namespace Valtelor
{
    public class AnalyticRequest : APIRequest
    {
        /// <summary>
        /// The parameterless form chains to the tag constructor with App_Started, so a bare
        /// instance reports an app start.
        /// </summary>
        public AnalyticRequest()
            : this(AnalyticDefinedTags.App_Started) 
        {
             
        }

        public AnalyticRequest(AnalyticDefinedTags tag)
            : base(RequestType.ANALYTICS) 
        {
             
            {
                this.Tag = tag;
                // Analytics events are grouped under this folder name. Initialize later also turns
                // on SaveOffline.
                OfflineFolder = "Analytics";
            }
             
        }

        public override void Initialize()
        {
             
            {
                base.Initialize();
                this.API = String.Format("/api/{0}/analytics/usage", API_VERSION);
                this.AppVersion = MenuManager.Instance.AppSettings.AppVersion;
                this.AppID = (int)MenuManager.Instance.AppSettings.AppID;
                this.AppName = MenuManager.Instance.AppSettings.AppName;
                // Latitude and Longitude are not declared here and come from the base request.
                // They take whatever position LocationContainer last stored.
                this.Latitude = LocationContainer.Instance.LastLatitude;
                this.Longitude = LocationContainer.Instance.LastLongitude;

                // The event is only stamped when no time was set, so a ClientTime assigned by the
                // caller before Initialize is kept rather than replaced with the current time.
                if (this.ClientTime == 0)
                {
                    this.ClientTime = GetTimestamp();
                }

                string deviceInfo = string.Empty;
                deviceInfo = SystemInfo.deviceModel;
                // A count of 1 means no splitting takes place, so for a non-empty model string
                // Device receives the whole string: "Maker Model X" stays intact.
                string[] split = deviceInfo.Split(new string[] { " " }, 1, StringSplitOptions.RemoveEmptyEntries);
                this.Device = split[0];
                this.DeviceType = SystemInfo.deviceType;
                this.DeviceOS = SystemInfo.operatingSystem;

                this.RequiresValidIdentifier = true;
                this.SaveOffline = true;
                this.IsPost = true;
            }
             
        }

        /// <summary>
        /// MANDATORY tag for this analytic call, bitwise enum
        /// </summary>
        [Required]
        [RequiresSecondarValidation("CustomID", new object[] { -9223372036854775808L }, 
                    AnalyticDefinedTags.Comments_Viewed, AnalyticDefinedTags.Delete_Level_Flag,
                    AnalyticDefinedTags.Delete_Level_Flag_Success, AnalyticDefinedTags.Delete_Level_Flag_Failed, 
                    AnalyticDefinedTags.Download_Pack, AnalyticDefinedTags.Download_Pack_Success, AnalyticDefinedTags.Download_Pack_Failed, 
                    AnalyticDefinedTags.Flag_Level, AnalyticDefinedTags.Flag_Level_Success, AnalyticDefinedTags.Flag_Level_Failed,
                    AnalyticDefinedTags.Group_Previewed, AnalyticDefinedTags.Level_Played, AnalyticDefinedTags.Level_Quit,
                    AnalyticDefinedTags.Level_Published, AnalyticDefinedTags.Level_Saved, AnalyticDefinedTags.Level_Liked,
                    AnalyticDefinedTags.Level_Disliked, AnalyticDefinedTags.Level_Completed, AnalyticDefinedTags.Level_Previewed,
                    AnalyticDefinedTags.Level_Shared_FB, AnalyticDefinedTags.Mission_Accepted, AnalyticDefinedTags.Mission_Played,
                    AnalyticDefinedTags.Mission_Resumed, AnalyticDefinedTags.Mission_Quit, AnalyticDefinedTags.Mission_Liked,
                    AnalyticDefinedTags.Mission_Disliked, AnalyticDefinedTags.Mission_Completed, AnalyticDefinedTags.Mission_Previewed,
                    AnalyticDefinedTags.Mission_Comments_Viewed, AnalyticDefinedTags.Mission_Deactivated, AnalyticDefinedTags.Pack_Chosen,
                    AnalyticDefinedTags.Purchase_Item, AnalyticDefinedTags.Purchase_Item_Success, AnalyticDefinedTags.Purchase_Item_Failed,
                    AnalyticDefinedTags.Purchase_Tickets, AnalyticDefinedTags.Purchase_Tickets_Success, AnalyticDefinedTags.Purchase_Tickets_Failed,
                    AnalyticDefinedTags.Purchase_Pack, AnalyticDefinedTags.Purchase_Pack_Success, AnalyticDefinedTags.Purchase_Pack_Failed,
                    AnalyticDefinedTags.TheirProfile_Friends_Viewed, AnalyticDefinedTags.TheirProfile_Friends_Searched,
                    AnalyticDefinedTags.TheirProfile_Levels_Viewed, AnalyticDefinedTags.TheirProfile_Levels_Searched, AnalyticDefinedTags.TheirProfile_Viewed)]
        [FieldData("tag")]
        public AnalyticDefinedTags Tag { get; set; }

        /// <summary>
        /// This is filled in Initialize from the settings' AppID after a cast to int.
        /// </summary>
        [Required]
        [FieldData("applicationId")]
        [DefaultValue(0)]
        [FieldRequiresValidation(0, 1)]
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

        [FieldData("deviceType")]
        [Optional]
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

        /// <summary>
        /// Holds milliseconds since the Unix epoch as produced by GetTimestamp. 0 is the unset
        /// marker that Initialize tests for.
        /// </summary>
        [Optional]
        [FieldData("clientTime")]
        [DefaultValue(0L)]
        [IgnoreOnValues(0L)]
        public long ClientTime { get; set; }

        /// <summary>
        /// Counts whole milliseconds from the Unix epoch to the current UTC time, with the
        /// fractional part truncated by the cast, so 1.5 ms after the epoch gives 1. Because start
        /// is built without a Kind, the subtraction treats both values as plain ticks, which lines
        /// up only because the left side is UtcNow.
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
