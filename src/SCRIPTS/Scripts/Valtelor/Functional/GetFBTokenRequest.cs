/*
 * Sends a POST to the consumer getfbtoken endpoint with no fields of its own and demands a valid
 * identifier.
 */
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Core;

namespace Valtelor
{
    public class GetFBTokenRequest : APIRequest
    {
        
        public GetFBTokenRequest() : base(RequestType.None)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/consumer/getfbtoken", APIRequest.API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }
    }
}
