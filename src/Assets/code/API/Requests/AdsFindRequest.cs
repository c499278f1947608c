using System;
using System.Linq;
using Valtelor;
using Valtelor.Services.Responses;
using System.Runtime.ConstrainedExecution;
using Valtelor.Services.Responses.Common;
using Newtonsoft.Json;

namespace Valtelor
{
    /// <summary>
    /// Request for the ads/find endpoint. Results are parsed as an array of MissionResponse and
    /// reported through the ValtelorAPI "GetBrandsAppConfig" callbacks.
    /// </summary>
    public class AdsFindRequest : APIRequest
    {
        /// <summary>
        /// Handlers are attached here, not in Initialize, so they are in place before the request
        /// can run. The key and creative type come from the caller.
        /// </summary>
        public AdsFindRequest(string appKey, CreativeType type)
            : base(RequestType.None)
        {
             
            {
                OnRequestCompletion += new Action<APIRequest>(MyOnComplete);
                OnRequestError += new Action<APIRequest>(MyOnError);
                OnRequestFailed += new Action<APIRequest>(MyOnFailure);
                this.AppKey = appKey;
                this.Type = type;
            }
             
        }

        public override void Initialize()
        {
             
            {
                base.Initialize();
                // API_VERSION is filled into the path, so the endpoint follows the version the
                // base class declares.
                this.API = String.Format("/api/{0}/ads/find", API_VERSION);
                this.RequiresValidIdentifier = true;
                this.IsPost = true;
                this.AppVersion = MenuManager.Instance.AppSettings.AppVersion;
                // Device info is filled in only when both Device and DeviceVersion are empty. A
                // caller that sets either one keeps its own values.
                if (String.IsNullOrEmpty(this.Device) && String.IsNullOrEmpty(this.DeviceVersion))
                {
                    SetDeviceInfo();
                }
            }
             
        }

        /// <summary>
        /// The type of creative to find.
        /// </summary>
        [Required]
        [FieldData("type")]
        public CreativeType Type { get; set; }

        /// <summary>
        /// Version of the app requesting the ad.
        /// </summary>
        [DefaultValue("")]
        [Optional]
        [FieldData("appVersion")]
        [FieldRequiresValidation(null, "")]
        public string AppVersion { get; set; }

        /// <summary>
        /// Mobile device or platform from which the ad request originated from.
        /// </summary>
        [Optional]
        [DefaultValue("")]
        [IgnoreOnValues(null, "")]
        [FieldData("device")]
        public string Device { get; set; }

        /// <summary>
        /// The Valtelor mobile device ID of the device.
        /// </summary>
        [Optional]
        [DefaultValue(-1L)]
        [IgnoreOnValues(-1L)]
        [FieldData("deviceIdentifier")]
        public long DeviceIdentifier { get; set; }

        /// <summary>
        /// The OS version of the platform/device from which the ad request is originated from
        /// </summary>
        [Optional]
        [IgnoreOnValues(null, "")]
        [DefaultValue("")]
        [FieldData("deviceVersion")]
        public string DeviceVersion { get; set; }

        /// <summary>
        /// The starting index amongst found ads if the request is only for ads to be returned at certain index.
        /// </summary>
        [Optional]
        [IgnoreOnValues(0)]
        [DefaultValue(0)]
        [FieldData("start")]
        public int AdStart { get; set; }

        /// <summary>
        /// The number of ads request to be returned based on the search.  Default is 5
        /// </summary>
        [Optional]
        [DefaultValue(5)]
        [FieldData("limit")]
        public int AdLimit { get; set; }

        /// <summary>
        /// A list of audiences to include, only audiences alread set on the creative from the website are included.
        /// </summary>
        [Optional]
        [DefaultValue(false)]
        [FieldData("includeAudiences")]
        public bool IncludeAudiences { get; set; }

        /// <summary>
        /// Backing field to allow strong typing of allocateTickets variable.
        /// </summary>
        [Optional]
        [IgnoreOnValues(-1)]
        [DefaultValue(-1)]
        [FieldData("allocateTickets")]
        private int allocateTickets { get; set; }

        /// <summary>
        /// When set to true, will grant the user ticket when the ad is consumed and if the creative type is instantticket or freeticket, otherwise will not do anything when the ad is consumed.
        /// </summary>
        public bool AllocateTicketsValue
        {
            // Any nonzero backing value reads as true, including the unset default of -1.
            get
            {
                if (allocateTickets == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            // Maps the bool onto 1 or 0. Once it has been assigned, the backing field never
            // returns to -1.
            set
            {
                if (value == true)
                {
                    allocateTickets = 1;
                }
                else
                {
                    allocateTickets = 0;
                }
            }
        }

        /// <summary>
        /// The backing field stays -1 until AllocateTicketsValue is assigned, and
        /// IgnoreOnValues(-1) lists that value.
        /// </summary>
        [Optional]
        [DefaultValue(false)]
        [FieldData("includeGameData")]
        public bool IncludeGameData { get; set; }

        [Optional]
        [IgnoreOnValues(null, "")]
        [DefaultValue("")]
        [FieldData("suffix")]
        public string Suffix { get; set; }

        /// <summary>
        /// Specifies if the ads returned should be ramdomized.
        /// </summary>
        [Optional]
        [DefaultValue(true)]
        [FieldData("randomize")]
        public bool Randomize { get; set; }
        
        /// <summary>
        /// Specifies if only ads that are targetted will be used
        /// </summary>
        [Optional]
        [DefaultValue(false)]
        [FieldData("targetedAdsOnly")]
        public bool TargetedAdsOnly { get; set; }
        

        /// <summary>
        /// Device is chosen by the AmazonBuild flag, not read from the OS string. DeviceVersion is
        /// the third space-separated token of SystemInfo.operatingSystem.
        /// </summary>
        private void SetDeviceInfo()
        {
            string OS = UnityEngine.SystemInfo.operatingSystem;  
            // StringSplitOptions.None keeps empty entries, so repeated spaces shift which token
            // lands at index 2.
            string[] OSArray = OS.Split(new string[] {" "}, StringSplitOptions.None);

            if(OSArray.IsNull())
            {
                UnityEngine.Debug.Log("Operating system could not be split in AdsFindRequest::SetDeviceInfo");
            }

            if (APIHandler.Instance.AppSettings.AmazonBuild)
                this.Device = "Amazon";
            else
                this.Device = "Android";
            this.DeviceVersion = OSArray[2];
        }

        /// <summary>
        /// Returns the fifth space-separated token, or "0" when there are fewer than five. For
        /// example, five tokens give split[4], and four tokens give "0".
        /// </summary>
        private string GetWindowsServicePack(string[] split)
        {
            string d = "0";
            if(split.Length >= 5)
            {
                d = split[4];
            }
            return d;
        }

        /// <summary>
        /// Checks run from loosest to strictest. First the body must be JSON, then it must fit the
        /// ValtelorResponse envelope, then the valid flag must be set. Only then is it parsed as
        /// the typed payload.
        /// </summary>
        private void MyOnComplete(APIRequest request)
        {
            var rawResponse = request.Response;
            // Non-JSON bodies are split into HTML pages and anything else. Only the HTML case
            // carries the API path and signed URL.
            if (!IsValidJson(rawResponse))
            {
                if (IsHTML(rawResponse))
                {
                    ValtelorAPI.PostOnGetBrandsAppConfigException(new Services.Exceptions.ValtelorHTMLException(rawResponse) { API = request.API, Params = SignedURL });
                }
                else
                {
                    Services.Exceptions.ValtelorUnknownResponseFormatException e = new Services.Exceptions.ValtelorUnknownResponseFormatException(rawResponse);
                    ValtelorAPI.PostOnGetBrandsAppConfigException(e);
                }
                return;
            }

            var valtelorResponse = request.GetResponse<ValtelorResponse>();
            if (valtelorResponse == null)
            {
                ValtelorAPI.PostOnGetBrandsAppConfigException(new Services.Exceptions.ValtelorJsonFormatMismatchException(rawResponse, typeof(ValtelorResponse)));
                return;
            }

            // A response that parses but has valid set to false goes to the Invalid callback, not
            // the exception path.
            if (valtelorResponse.valid)
            {
                Services.Responses.Games.MissionResponse[] ret = null;
                try
                {
                    Services.Responses.Common.WrappedValtelorResponse<Services.Responses.Games.MissionResponse[]> parsedResponse =
                        JsonConvert.DeserializeObject<WrappedValtelorResponse<Services.Responses.Games.MissionResponse[]>>(rawResponse);

                    ret = parsedResponse.item;
                }
                catch (Exception ex)
                {
                    ValtelorAPI.PostOnGetBrandsAppConfigException(ex);
                    ValtelorAPI.PostOnGetBrandsAppConfigException(new Services.Exceptions.ValtelorJsonFormatMismatchException(rawResponse, typeof(ApplicationConfigurationResponse)));
                    return;
                }

                ValtelorAPI.PostOnGetBrandsAppConfigSuccess(ret);
            }
            else
            {
                ValtelorAPI.PostOnGetBrandsAppConfigInvalid(valtelorResponse);
            }
        }

        /// <summary>
        /// An error response passes the server's body on to the Failure callback.
        /// </summary>
        private void MyOnError(APIRequest request)
        {
            ValtelorAPI.PostOnGetBrandsAppConfigFailure(request.Response);
        }

        /// <summary>
        /// The failed path has no response to report, so a fixed message is sent.
        /// </summary>
        private void MyOnFailure(APIRequest request)
        {
            ValtelorAPI.PostOnGetBrandsAppConfigFailure("Not connected to the Internet");
        }
    }
}
