/*
 * Body of an EOS get-assignments call, adding the attributes and assignments JSON keys to the base
 * request fields.
 */
using System.Collections.Generic;
using System;
using Newtonsoft.Json;


namespace BrataRen.MergeDragons.BrataRen.Framework.Wellezo.Eos.Request
{
    internal class EosGetAssignmetsRequest : EosBaseRequest
    {
        //========================================
        //  Members
        //========================================
        
        [JsonProperty(PropertyName = "attributes")]
        public Dictionary<string, System.Object> Attributes;

        /// <summary>
        /// Each entry is a dictionary naming one experiment under the key experiment, as the offer
        /// service builds it.
        /// </summary>
        [JsonProperty(PropertyName = "assignments")]
        public List<Dictionary<string, System.Object>> Assignments;
        
        //========================================
        //  Methods
        //========================================

        public EosGetAssignmetsRequest()
        {
        }

        /// <summary>
        /// Values pass straight to the fields without copying, so later changes to the caller's
        /// dictionary or list show up in the serialized body.
        /// </summary>
        public EosGetAssignmetsRequest(string i_appID, string i_environment, string i_clientId, string i_playerID, string i_ZID ,Dictionary<string, object> i_attributes, List<Dictionary<string, object>> i_assignment) : base(i_appID, i_environment, i_clientId, i_playerID, i_ZID)
        {
            Attributes = i_attributes;
            Assignments = i_assignment;
        }
    }
}
