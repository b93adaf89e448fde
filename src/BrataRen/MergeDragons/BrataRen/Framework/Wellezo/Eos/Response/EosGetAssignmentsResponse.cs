/*
 * Successful get-assignments answer, whose data key is read into a list of EOSAssignmentsData.
 */
using BrataRen.MergeDragons.BrataRen.Framework.Wellezo.Eos;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrataRen.MergeDragons.BrataRen.Framework.Wellezo.Eos.Response
{
    class EosGetAssignmentsResponse : EosBaseResponse
    {
        [JsonProperty(PropertyName = "data")]
        public List<EOSAssignmentsData> Data;

        public EosGetAssignmentsResponse() : base()
        {
        }
    }
}
