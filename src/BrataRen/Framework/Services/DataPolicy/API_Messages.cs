/*
 * Request bodies for the data-policy service, each serialized by Newtonsoft.Json under the key its
 * JsonProperty attribute names. Every Validate first runs the GGBaseAPIRequest check and then
 * requires the class's own strings to be non-null and non-empty. A caller should therefore fill
 * the fields before validating and sending. Hash is serialized where present but is never checked,
 * so a request with a null Hash still validates.
 */
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.Database;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.Framework.Services.DataPolicy
{
    public class GetLanguageContentRequest : GGBaseAPIRequest
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        [JsonProperty(PropertyName = "hash")]
        public string Hash;

        public GetLanguageContentRequest()
        {
        }


        /// <summary>
        /// Only Language is required, so a null or empty Hash still passes.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate()
                && !string.IsNullOrEmpty(Language);

        }
    }

    public class GetTextRequest : GGBaseAPIRequest
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        [JsonProperty(PropertyName = "textKey")]
        public string TextKey;

        [JsonProperty(PropertyName = "hash")]
        public string Hash;

        public GetTextRequest()
        {
        }


        /// <summary>
        /// Both Language and TextKey must be non-empty. Hash stays optional, as in the
        /// language-content request.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate()
                && !string.IsNullOrEmpty(Language)
                && !string.IsNullOrEmpty(TextKey);

        }
    }

    public class GetUserDataRequest : GGBaseAPIRequest
    {

        [JsonProperty(PropertyName = "language")]
        public string Language;

        [JsonProperty(PropertyName = "email")]
        public string Email;

        public GetUserDataRequest() : base()
        {
        }


        /// <summary>
        /// Requires Language and Email. The &amp;&amp; chain runs base.Validate first and stops at
        /// the first false, so later fields are not examined once one fails.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate()
                && !string.IsNullOrEmpty(Language)
                && !string.IsNullOrEmpty(Email)
                ;
        }
    }

    public class ShowPersonalDataRequestRequest : GGBaseAPIRequest
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        [JsonProperty(PropertyName = "email")]
        public string Email;

        public ShowPersonalDataRequestRequest() : base()
        {
        }


        public override bool Validate()
        {
            return base.Validate()
                && !string.IsNullOrEmpty(Language)
                && !string.IsNullOrEmpty(Email)
                ;
        }
    }

    public class VerifyEmailForShowPersonalDataRequest : GGBaseAPIRequest
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        [JsonProperty(PropertyName = "email")]
        public string Email;

        [JsonProperty(PropertyName = "emailVerificationCode")]
        public string EmailVerificationCode;

        public VerifyEmailForShowPersonalDataRequest() : base()
        {
        }


        /// <summary>
        /// Needs all three strings, so a request that carries Language and Email but no
        /// verification code fails.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate()
                && !string.IsNullOrEmpty(Language)
                && !string.IsNullOrEmpty(Email)
                && !string.IsNullOrEmpty(EmailVerificationCode)
                ;
        }
    }
}
