/*
 * Requests the application configuration for a version and routes the outcome to ValtelorAPI's
 * default app config callbacks. The constructor wires the completion, error and failure handlers
 * and stores the app key, and Initialize sets the endpoint and POST mode. On completion the raw
 * text is checked in stages: not JSON, envelope not parsed, envelope invalid, and payload not
 * deserialized. Each stage reports through its own Post call before returning.
 */
using System;
using Valtelor;
using Valtelor.Services.Responses;
using System.Runtime.ConstrainedExecution;
using Valtelor.Services.Responses.Common;
using Newtonsoft.Json;

namespace Valtelor
{
    public class AppConfigGetByVersion : APIRequest
    {
        public AppConfigGetByVersion(string appKey, string configVersion) : base(RequestType.None)
        {
             
            {
                OnRequestCompletion += new Action<APIRequest>(MyOnComplete);
                OnRequestError += new Action<APIRequest>(MyOnError);
                OnRequestFailed += new Action<APIRequest>(MyOnFailure);
                this.ConfigVersion = configVersion;
                this.AppKey = appKey;
            }
             
        }

        public override void Initialize()
        {
             
            {
                base.Initialize();
                this.API = String.Format("/api/{0}/appconfig/getbyversion", API_VERSION);
                this.RequiresValidIdentifier = false;
                this.IsPost = true;
                // The version sent is always the app version from settings. This assignment
                // replaces the configVersion passed to the constructor once Initialize runs.
                this.ConfigVersion = MenuManager.Instance.AppSettings.AppVersion;
            }
             
        }

        /// <summary>
        /// Version to get app config for.
        /// </summary>
        [Required]
        [FieldData("configVersion")]
        [DefaultValue("")]
        [FieldRequiresValidation(null, "")]
        public string ConfigVersion { get; set; }

        private void MyOnComplete(APIRequest request)
        {
            var rawResponse = request.Response;

            if (!IsValidJson(rawResponse))
            {
                if (IsHTML(rawResponse))
                {
                    // An HTML body is reported with the endpoint and the signed URL attached, so
                    // the call that produced it can be identified.
                    ValtelorAPI.PostOnGetDefaultAppConfigException(new Services.Exceptions.ValtelorHTMLException(rawResponse) { API = request.API, Params = SignedURL });
                }
                else
                {
                    Services.Exceptions.ValtelorUnknownResponseFormatException e = new Services.Exceptions.ValtelorUnknownResponseFormatException(rawResponse);
                    ValtelorAPI.PostOnGetDefaultAppConfigException(e);
                }
                return;
            }

            // The envelope is read first only for its valid flag. The payload itself is
            // deserialized separately from the raw text below.
            var valtelorResponse = request.GetResponse<ValtelorResponse>();
            if (valtelorResponse == null)
            {
                ValtelorAPI.PostOnGetDefaultAppConfigException(new Services.Exceptions.ValtelorJsonFormatMismatchException(rawResponse, typeof(ValtelorResponse)));
                return;
            }

            if (valtelorResponse.valid)
            {
                Services.Responses.Common.ApplicationConfigurationResponse ret = null;
                try
                {
                    Services.Responses.Common.WrappedValtelorResponse<Services.Responses.Common.ApplicationConfigurationResponse> parsedResponse =
                        JsonConvert.DeserializeObject<WrappedValtelorResponse<Services.Responses.Common.ApplicationConfigurationResponse>>(rawResponse);

                    ret = parsedResponse.item;
                }
                catch (Exception ex)
                {
                    // A deserialization failure posts two exceptions, the original one and a
                    // format mismatch naming the expected type, and then stops without a success
                    // call.
                    ValtelorAPI.PostOnGetDefaultAppConfigException(ex);
                    ValtelorAPI.PostOnGetDefaultAppConfigException(new Services.Exceptions.ValtelorJsonFormatMismatchException(rawResponse, typeof(ApplicationConfigurationResponse)));
                    return;
                }

                ValtelorAPI.PostOnGetDefaultAppConfigSuccess(ret);
            }
            else
            {
                ValtelorAPI.PostOnGetDefaultAppConfigInvalid(valtelorResponse);
            }
        }

        private void MyOnError(APIRequest request)
        {
            ValtelorAPI.PostOnGetDefaultAppConfigFailure(request.Response);
        }

        private void MyOnFailure(APIRequest request)
        {
            // Failure here carries a fixed message instead of the response text that MyOnError
            // passes on.
            ValtelorAPI.PostOnGetDefaultAppConfigFailure("Not connected to the internet");
        }
    }
}
