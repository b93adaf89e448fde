/*
 * Response types for EOS calls: an empty base used as the type constraint when parsing, and an
 * error body read from the errorCode and errorMessage keys.
 */
using Newtonsoft.Json;

namespace BrataRen.MergeDragons.BrataRen.Framework.Wellezo.Eos.Response
{
    class EosBaseResponse
    {
        public EosBaseResponse()
        {
        }
    }

    class EosErrorResponse : EosBaseResponse
    {
        [JsonProperty(PropertyName = "errorCode")]
        public int ErrorCode;

        [JsonProperty(PropertyName = "errorMessage")]
        public string ErrorMessage;

        public EosErrorResponse()
        {
        }
    }
}
