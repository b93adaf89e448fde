/*
 * Response to the EOS assignments call, holding the list of assignment entries read from "data".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.CRMService.WellezoEOS.Response
{
    public class EOSGetAssignmentsResponse : EOSBaseResponse
    {
        [JsonProperty(PropertyName = "data")]
        public List<EOSAssignmentsData> Data;
    }
}
