/*
 * Response bodies for the data-policy service, checked in two steps after Newtonsoft.Json fills
 * them. Validate confirms that the needed fields are present. CreateValidationString joins
 * selected fields, the inherited ResponseTimestamp and a caller-supplied shared string with '-'
 * separators. Seven of the nine classes carry the same userdata dictionary and build the same
 * seven-part string from it. The two text responses build their strings from their own fields
 * instead.
 */
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.Database;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.DataPolicy
{
    /// <summary>
    /// Each of the seven userdata classes keeps its own copy of this code, so changing the field
    /// list or the order in one leaves the others as they were.
    /// </summary>
    public class AcceptConsentResponse : GGBaseAPIResponse
    {
        /// <summary>
        /// Values arrive as whatever objects Newtonsoft.Json creates for each JSON value.
        /// StringBuilder.Append(object) writes their ToString form, and a null value adds nothing
        /// between its dashes.
        /// </summary>
        [JsonProperty(PropertyName = "userdata")]
        public Dictionary<string, object> userdata;

        public AcceptConsentResponse() : base()
        {
        }


        /// <summary>
        /// The order is appId, appVersion, language, platform, timestamp, sdkVersion, userId, then
        /// the shared string. For example, A, 2, en, ios, 100, 5, 7 and s give
        /// A-2-en-ios-100-5-7-s. Reordering or changing a separator changes the result for
        /// identical data.
        /// </summary>
        public override string CreateValidationString(string i_sharedS)
        {
            // A null or empty dictionary returns null. A non-empty one that lacks any of the six
            // keys makes the indexer throw KeyNotFoundException, so Validate should pass before
            // this is called.
            if (userdata != null && userdata.Count > 0)
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                return stringBuilder.Append(userdata["appId"]).Append("-")
                    .Append(userdata["appVersion"]).Append("-")
                    .Append(userdata["language"]).Append("-")
                    .Append(userdata["platform"]).Append("-")
                    .Append(ResponseTimestamp).Append("-")
                    .Append(userdata["sdkVersion"]).Append("-")
                    .Append(userdata["userId"]).Append("-")
                    .Append(i_sharedS)
                    .ToString();
            }
            return null;
        }

        /// <summary>
        /// Checks for exactly the six keys that CreateValidationString reads. Only key presence is
        /// tested, so a key whose value is null still passes.
        /// </summary>
        public override bool Validate() =>
            base.Validate()
            && userdata != null
            && userdata.Count > 0
            && userdata.ContainsKey("appId")
            && userdata.ContainsKey("appVersion")
            && userdata.ContainsKey("language")
            && userdata.ContainsKey("platform")
            && userdata.ContainsKey("sdkVersion")
            && userdata.ContainsKey("userId")
            ;
    }

    /// <summary>
    /// Same userdata field, seven-part validation string and key checks as AcceptConsentResponse.
    /// </summary>
    public class AcceptToSResponse : GGBaseAPIResponse
    {
        [JsonProperty(PropertyName = "userdata")]
        public Dictionary<string, object> userdata;

        public AcceptToSResponse() : base()
        {
        }


        /// <summary>
        /// Same order as AcceptConsentResponse. An empty dictionary gives null rather than a string
        /// of bare dashes.
        /// </summary>
        public override string CreateValidationString(string i_sharedS)
        {
            if (userdata != null && userdata.Count > 0)
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                return stringBuilder.Append(userdata["appId"]).Append("-")
                    .Append(userdata["appVersion"]).Append("-")
                    .Append(userdata["language"]).Append("-")
                    .Append(userdata["platform"]).Append("-")
                    .Append(ResponseTimestamp).Append("-")
                    .Append(userdata["sdkVersion"]).Append("-")
                    .Append(userdata["userId"]).Append("-")
                    .Append(i_sharedS)
                    .ToString();
            }
            return null;
        }

        /// <summary>
        /// Run this before building the string, because a missing key would otherwise throw inside
        /// the indexer there.
        /// </summary>
        public override bool Validate() =>
            base.Validate()
            && userdata != null
            && userdata.Count > 0
            && userdata.ContainsKey("appId")
            && userdata.ContainsKey("appVersion")
            && userdata.ContainsKey("language")
            && userdata.ContainsKey("platform")
            && userdata.ContainsKey("sdkVersion")
            && userdata.ContainsKey("userId")
            ;
    }

    /// <summary>
    /// Shares the userdata layout and both checks with the consent responses.
    /// </summary>
    public class DeletePersonalDataRequestResponse : GGBaseAPIResponse
    {
        [JsonProperty(PropertyName = "userdata")]
        public Dictionary<string, object> userdata;

        public DeletePersonalDataRequestResponse() : base()
        {
        }


        /// <summary>
        /// Builds the same seven-part string, e.g. A-2-en-ios-100-5-7-s for the sample values
        /// above.
        /// </summary>
        public override string CreateValidationString(string i_sharedS)
        {
            if (userdata != null && userdata.Count > 0)
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                return stringBuilder.Append(userdata["appId"]).Append("-")
                    .Append(userdata["appVersion"]).Append("-")
                    .Append(userdata["language"]).Append("-")
                    .Append(userdata["platform"]).Append("-")
                    .Append(ResponseTimestamp).Append("-")
                    .Append(userdata["sdkVersion"]).Append("-")
                    .Append(userdata["userId"]).Append("-")
                    .Append(i_sharedS)
                    .ToString();
            }
            return null;
        }

        /// <summary>
        /// Passes only when base.Validate holds and all six keys exist, whatever their values.
        /// </summary>
        public override bool Validate() =>
            base.Validate()
            && userdata != null
            && userdata.Count > 0
            && userdata.ContainsKey("appId")
            && userdata.ContainsKey("appVersion")
            && userdata.ContainsKey("language")
            && userdata.ContainsKey("platform")
            && userdata.ContainsKey("sdkVersion")
            && userdata.ContainsKey("userId")
            ;
    }

    /// <summary>
    /// Same userdata layout, string order and key checks as AcceptConsentResponse.
    /// </summary>
    public class DenyConsentResponse : GGBaseAPIResponse
    {
        [JsonProperty(PropertyName = "userdata")]
        public Dictionary<string, object> userdata;

        public DenyConsentResponse() : base()
        {
        }


        /// <summary>
        /// Returns null for a null or empty dictionary. It throws on a missing key, as in the other
        /// userdata responses.
        /// </summary>
        public override string CreateValidationString(string i_sharedS)
        {
            if (userdata != null && userdata.Count > 0)
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                return stringBuilder.Append(userdata["appId"]).Append("-")
                    .Append(userdata["appVersion"]).Append("-")
                    .Append(userdata["language"]).Append("-")
                    .Append(userdata["platform"]).Append("-")
                    .Append(ResponseTimestamp).Append("-")
                    .Append(userdata["sdkVersion"]).Append("-")
                    .Append(userdata["userId"]).Append("-")
                    .Append(i_sharedS)
                    .ToString();
            }
            return null;
        }

        public override bool Validate() =>
            base.Validate()
            && userdata != null
            && userdata.Count > 0
            && userdata.ContainsKey("appId")
            && userdata.ContainsKey("appVersion")
            && userdata.ContainsKey("language")
            && userdata.ContainsKey("platform")
            && userdata.ContainsKey("sdkVersion")
            && userdata.ContainsKey("userId")
            ;
    }

    /// <summary>
    /// Unlike the userdata responses, validation here rests on the raw language text rather than on
    /// identity fields.
    /// </summary>
    public class GetLanguageContentResponse : GGBaseAPIResponse
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        /// <summary>
        /// Typed as object, so any JSON shape deserializes. A JSON object becomes a JObject here,
        /// and its ToString is the JSON text that both properties below start from.
        /// </summary>
        [JsonProperty(PropertyName = "languageText")]
        public object LanguageText;

        Dictionary<string, string> _languageTextDict;
        string _languageTextStr;

        public GetLanguageContentResponse() : base()
        {

        }

        /// <summary>
        /// Lazily parsed view of LanguageText as pairs of strings.
        /// </summary>
        public Dictionary<string, string> LanguageTextDict
        {
            get
            {
                // Parses only on the first read with LanguageText set, and later reads return that
                // cached dictionary even if LanguageText is replaced. A null LanguageText yields
                // null. Parsing throws a Newtonsoft.Json exception unless the text is a JSON
                // object it can map to string keys and values.
                if (LanguageText != null && _languageTextDict == null)
                {
                    _languageTextDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(LanguageText.ToString());
                }
                return _languageTextDict;
            }
        }

        public string LanguageTextStr
        {
            get
            {
                // Rebuilds while the cache is null or empty, so text that converts to an empty
                // string is recomputed on every read. Once a non-empty string is cached, it
                // sticks.
                if (LanguageText != null && string.IsNullOrEmpty(_languageTextStr))
                {
                    _languageTextStr = LanguageText.ToString();
                }
                return _languageTextStr;
            }
        }

        /// <summary>
        /// Joins the language text, ResponseTimestamp and the shared string, e.g. text T, timestamp
        /// 100 and shared s give T-100-s. The text comes from ToString, so any change in how
        /// LanguageText is stored or formatted changes the result. A null LanguageText gives
        /// -100-s.
        /// </summary>
        public override string CreateValidationString(string i_sharedS)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            return stringBuilder
                   .Append(LanguageTextStr).Append("-")
                   .Append(ResponseTimestamp).Append("-")
                   .Append(i_sharedS)
                   .ToString();
        }

        /// <summary>
        /// Only LanguageText is required, so Language may be missing.
        /// </summary>
        public override bool Validate() => base.Validate()
            && LanguageText != null
            ;
    }

    public class GetTextResponse : GGBaseAPIResponse
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        [JsonProperty(PropertyName = "textKey")]
        public string TextKey;

        [JsonProperty(PropertyName = "textValue")]
        public string TextValue;

        public GetTextResponse() : base()
        {
        }


        /// <summary>
        /// The order is language, key, value, timestamp, then the shared string. For example, en,
        /// title, Hello, 100 and s give en-title-Hello-100-s.
        /// </summary>
        public override string CreateValidationString(string i_sharedS)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            return stringBuilder
                    .Append(Language).Append("-")
                    .Append(TextKey).Append("-")
                    .Append(TextValue).Append("-")
                    .Append(ResponseTimestamp).Append("-")
                   .Append(i_sharedS)
                   .ToString();
        }

        /// <summary>
        /// All three strings that feed the validation string must be non-empty.
        /// </summary>
        public override bool Validate() => base.Validate()
            && !string.IsNullOrEmpty(Language)
            && !string.IsNullOrEmpty(TextKey)
            && !string.IsNullOrEmpty(TextValue)
            ;
    }

    /// <summary>
    /// Same userdata layout, seven-part string and key checks as AcceptConsentResponse.
    /// </summary>
    public class GetUserDataResponse : GGBaseAPIResponse
    {
        [JsonProperty(PropertyName = "userdata")]
        public Dictionary<string, object> userdata;

        public GetUserDataResponse() : base()
        {
        }


        /// <summary>
        /// An empty or null dictionary gives null, and a missing key throws, as in the other
        /// userdata responses.
        /// </summary>
        public override string CreateValidationString(string i_sharedS)
        {
            if (userdata != null && userdata.Count > 0)
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                return stringBuilder.Append(userdata["appId"]).Append("-")
                    .Append(userdata["appVersion"]).Append("-")
                    .Append(userdata["language"]).Append("-")
                    .Append(userdata["platform"]).Append("-")
                    .Append(ResponseTimestamp).Append("-")
                    .Append(userdata["sdkVersion"]).Append("-")
                    .Append(userdata["userId"]).Append("-")
                    .Append(i_sharedS)
                    .ToString();
            }
            return null;
        }

        public override bool Validate() =>
            base.Validate()
            && userdata != null
            && userdata.Count > 0
            && userdata.ContainsKey("appId")
            && userdata.ContainsKey("appVersion")
            && userdata.ContainsKey("language")
            && userdata.ContainsKey("platform")
            && userdata.ContainsKey("sdkVersion")
            && userdata.ContainsKey("userId")
            ;
    }

    /// <summary>
    /// Same userdata layout and checks as the other userdata responses.
    /// </summary>
    public class ShowPersonalDataRequestResponse : GGBaseAPIResponse
    {
        [JsonProperty(PropertyName = "userdata")]
        public Dictionary<string, object> userdata;

        public ShowPersonalDataRequestResponse() : base()
        {
        }


        /// <summary>
        /// Builds the appId-to-userId string with the timestamp fifth and the shared string last.
        /// </summary>
        public override string CreateValidationString(string i_sharedS)
        {
            if (userdata != null && userdata.Count > 0)
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                return stringBuilder.Append(userdata["appId"]).Append("-")
                    .Append(userdata["appVersion"]).Append("-")
                    .Append(userdata["language"]).Append("-")
                    .Append(userdata["platform"]).Append("-")
                    .Append(ResponseTimestamp).Append("-")
                    .Append(userdata["sdkVersion"]).Append("-")
                    .Append(userdata["userId"]).Append("-")
                    .Append(i_sharedS)
                    .ToString();
            }
            return null;
        }

        public override bool Validate() =>
            base.Validate()
            && userdata != null
            && userdata.Count > 0
            && userdata.ContainsKey("appId")
            && userdata.ContainsKey("appVersion")
            && userdata.ContainsKey("language")
            && userdata.ContainsKey("platform")
            && userdata.ContainsKey("sdkVersion")
            && userdata.ContainsKey("userId")
            ;
    }

    /// <summary>
    /// Same userdata layout, string order and key checks as AcceptConsentResponse.
    /// </summary>
    public class VerifyEmailForShowPersonalDataResponse : GGBaseAPIResponse
    {
        [JsonProperty(PropertyName = "userdata")]
        public Dictionary<string, object> userdata;

        public VerifyEmailForShowPersonalDataResponse() : base()
        {
        }


        public override string CreateValidationString(string i_sharedS)
        {
            if (userdata != null && userdata.Count > 0)
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                return stringBuilder.Append(userdata["appId"]).Append("-")
                    .Append(userdata["appVersion"]).Append("-")
                    .Append(userdata["language"]).Append("-")
                    .Append(userdata["platform"]).Append("-")
                    .Append(ResponseTimestamp).Append("-")
                    .Append(userdata["sdkVersion"]).Append("-")
                    .Append(userdata["userId"]).Append("-")
                    .Append(i_sharedS)
                    .ToString();
            }
            return null;
        }

        /// <summary>
        /// All six keys must be present for the string to be built without throwing.
        /// </summary>
        public override bool Validate() =>
            base.Validate()
            && userdata != null
            && userdata.Count > 0
            && userdata.ContainsKey("appId")
            && userdata.ContainsKey("appVersion")
            && userdata.ContainsKey("language")
            && userdata.ContainsKey("platform")
            && userdata.ContainsKey("sdkVersion")
            && userdata.ContainsKey("userId")
            ;
    }
}
