/*
 * Sends a POST for consumer achievements, optionally for a connected account given by id or email.
 * Initialize attaches the device's last known location.
 */
using UnityEngine;

using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses;
using Newtonsoft.Json;

using Valtelor.Services.Exceptions;


namespace Valtelor
{
    public class GetAchievementsRequest : APIRequest
    {

        /// <summary>
        /// Chains with id 0L, and the ConnectionAccountID property is tagged to be ignored on 0.
        /// </summary>
        public GetAchievementsRequest()
            : this(0L)
        {
        }

        public GetAchievementsRequest(long connectionAccountId) : base(RequestType.None)
        {
            this.ConnectionAccountID = connectionAccountId;
        }

        public override void Initialize()
        {
            base.Initialize();
            // This path takes its version from the APIHandler app settings, unlike the other
            // requests here, which use APIRequest.API_VERSION.
            API = string.Format("/api/{0}/consumer/achievement/get", APIHandler.Instance.AppSettings.apiVersion);
            RequiresValidIdentifier = true;
            IsPost = true;
            // Latitude and Longitude are copies of the last values in LocationContainer, taken
            // when Initialize runs.
            Latitude = LocationContainer.Instance.LastLatitude;
            Longitude = LocationContainer.Instance.LastLongitude;
        }

        //Request
        [FieldData("connectionAccountEmail")]
        [IgnoreOnValues(null, "")]
        [DefaultValue("")]
        [Optional]
        public string ConnectionAccountEmail { get; set; }

        [FieldData("connectionAccountId")]
        [IgnoreOnValues(0)]
        [Optional]
        [DefaultValue(0)]
        public long ConnectionAccountID { get; set; }

        /// <summary>
        /// The IncludeUndiscovered field is tagged with a DefaultValue of true.
        /// </summary>
        [DefaultValue(true)]
        [FieldData("includeUndiscovered")]
        [Optional]
        public bool IncludeUndiscovered { get; set; }

    }
    
}
