/*
 * Response model holding a module name and a version, read from the JSON keys module and version.
 * Its validation string override ignores the shared value and returns string.Empty.
 */
using System;
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Velvinex
{
    internal class PublicInfoResponse : GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "module")]
        public string Module;

        // This field validation is optional
        [JsonProperty(PropertyName = "version")]
        public string Version;

        #region Constructors

        public PublicInfoResponse() : base() { }

        #endregion

        public override string CreateValidationString(string i_sharedS)
        {
            return string.Empty;
        }
    }
}
