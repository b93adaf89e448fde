/*
 * Request body for accepting consent, serialized by Json.NET with the keys language and locale
 * added to the base request's fields.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
    public class AcceptConsentRequest : GGBaseAPIRequest
    {
        //========================================
        //  Members
        //========================================

        [JsonProperty(PropertyName = "language")]
        public string Language;

        [JsonProperty(PropertyName = "locale")]
        public string Locale;

        //========================================
        //  Methods
        //========================================
        public AcceptConsentRequest() { }

        /// <summary>
        /// Valid only when the base checks pass and both Language and Locale are non-empty.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate() && !string.IsNullOrEmpty(Language) && !string.IsNullOrEmpty(Locale);
        }
    }
}
