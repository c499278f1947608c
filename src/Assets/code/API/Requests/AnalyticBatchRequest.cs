/*
 * Sends a batch of stored analytics records to the usage batch endpoint as one POST. The records
 * are serialized to JSON into Data, either by the list constructor or by a later SetData call.
 * Initialize fills the app key, app version and device description from settings and Unity's
 * SystemInfo, and does not touch Data, so the list only needs to be supplied before the request is
 * sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valtelor;
using Newtonsoft.Json;
using UnityEngine;

namespace Valtelor
{
    public class AnalyticBatchRequest : APIRequest
    {
        public AnalyticBatchRequest()
            : base(RequestType.ANALYTICS) 
        {
             
            {
            }
             
        }

        public AnalyticBatchRequest(List<OfflineAnalyticData> list)
            : this()
        {
            SetData(list);
        }

        public override void Initialize()
        {
             
            {
                base.Initialize();
                this.API = String.Format("/api/{0}/analytics/usage/batch", API_VERSION);
                this.AppKey = APIHandler.Instance.AppSettings.AppKey;
                this.AppVersion = MenuManager.Instance.AppSettings.AppVersion;

                string deviceInfo = string.Empty;
                deviceInfo = SystemInfo.deviceModel;
                // Splitting with a count of 2 separates the first word from the rest of the model
                // string: "Maker Model X" gives Device "Maker" and Model "Model X". A single-word
                // model leaves Model unset.
                string[] split = deviceInfo.Split(new string[] { " " }, 2, StringSplitOptions.RemoveEmptyEntries);
                this.Device = split[0];
                if (split.Length > 1)
                {
                    this.Model = split[1];
                }

                this.DeviceType = SystemInfo.deviceType;
                this.DeviceOS = SystemInfo.operatingSystem;
                this.RequiresValidIdentifier = true;
                this.IsPost = true;
            }
             
        }

        [FieldRequiresValidation(null, "")]
        [Optional]
        [FieldData("appVersion")]
        [DefaultValue("")]
        public string AppVersion { get; set; }

        [FieldRequiresValidation(null, "")]
        [Required]
        [FieldData("device")]
        [DefaultValue("")]
        public string Device { get; set; }

        [Optional]
        [DefaultValue(DeviceType.Unknown)]
        [FieldData("deviceType")]
        [IgnoreOnValues(DeviceType.Unknown)]
        public DeviceType DeviceType { get; set; }

        [FieldData("deviceOS")]
        [Optional]
        [IgnoreOnValues(null, "")]
        [DefaultValue("")]
        public string DeviceOS { get; set; }

        [Optional]
        [FieldData("model")]
        [IgnoreOnValues(null, "")]
        [DefaultValue("")]
        public string Model { get; set; }

        [Required]
        [FieldData("data")]
        [FieldRequiresValidation(null, "")]
        [DefaultValue("")]
        public string Data { get; set; }

        public void SetData(List<OfflineAnalyticData> list)
        {
            OfflineAnalyticDataList analytic = new OfflineAnalyticDataList();
            // The records are wrapped together with their count, which is the list size at the
            // time of this call. An empty list yields an empty items array and a count of 0.
            analytic.items = list.ToArray(); // assign items array
            analytic.count = list.Count;
            Data = JsonConvert.SerializeObject(analytic);
        }
    }
}
