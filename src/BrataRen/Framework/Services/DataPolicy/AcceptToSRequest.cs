/*
 * Request body for accepting the terms of service, sending the chosen language under the JSON key
 * language.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
    public class AcceptToSRequest : GGBaseAPIRequest
    {
        //========================================
        //  Members
        //========================================

        [JsonProperty(PropertyName = "language")]
        public string Language;

        //========================================
        //  Methods
        //========================================
        public AcceptToSRequest() { }

        /// <summary>
        /// Adds to the base checks that Language is non-empty; null and empty strings both fail.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate() && !string.IsNullOrEmpty(Language);
        }
    }
}
