/*
 * Request body for denying consent, shaped like the accept-consent request with the keys language
 * and locale.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
    public class DenyConsentRequest : GGBaseAPIRequest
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
        public DenyConsentRequest() { }

        /// <summary>
        /// Fails when either Language or Locale is null or empty, after the base checks.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate() && !string.IsNullOrEmpty(Language) && !string.IsNullOrEmpty(Locale);
        }
    }
}
