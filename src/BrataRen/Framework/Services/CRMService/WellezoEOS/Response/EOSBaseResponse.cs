/*
 * Base response type for EOS calls, plus an error response that adds a numeric code and a message
 * read from JSON.
 */
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.CRMService.WellezoEOS.Response
{
    public class EOSBaseResponse
    {
        public EOSBaseResponse()
        {
            
        }
    }

    public class EOSErrorResponse : EOSBaseResponse
    {
        [JsonProperty(PropertyName = "errorCode")]
        public int ErrorCode;
        
        [JsonProperty(PropertyName = "errorMessage")]
        public string ErrorMessage;
    }
}
