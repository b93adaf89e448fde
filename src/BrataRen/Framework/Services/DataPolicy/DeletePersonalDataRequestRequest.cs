/*
 * Request body asking for personal data deletion, carrying the language and the email address
 * under the JSON keys language and email.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
    public class DeletePersonalDataRequestRequest : GGBaseAPIRequest
    {
        //========================================
        //  Members
        //========================================

        [JsonProperty(PropertyName = "language")]
        public string Language;

        [JsonProperty(PropertyName = "email")]
        public string Email;

        //========================================
        //  Methods
        //========================================
        public DeletePersonalDataRequestRequest() { }

        /// <summary>
        /// Valid only when the base checks pass and neither Language nor Email is null or empty.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate() && !string.IsNullOrEmpty(Language) && !string.IsNullOrEmpty(Email);
        }
    }
}
