/*
 * Request types for the EOS assignments call. The base type holds the app, environment, client,
 * player and WellezoId fields sent as JSON. It also holds a per-request key and timestamp that are
 * excluded from the JSON. The assignments request adds an attributes map and a list of assignment
 * maps, passed through from its constructor.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.CRMService.WellezoEOS.Request
{
    public abstract class EOSBaseRequest
    {
        [JsonProperty(PropertyName = "appId")]
        public string AppID;
        
        [JsonProperty(PropertyName = "environment")]
        public string Environment;
        
        [JsonProperty(PropertyName = "clientId")]
        public string ClientId;
        
        [JsonProperty(PropertyName = "playerId")]
        public string PlayerId;
        
        [JsonProperty(PropertyName = "zid")]
        public string WellezoId;
        
        /// <summary>
        /// Excluded from the JSON body, so the key and timestamp exist only on the client object.
        /// </summary>
        [JsonIgnore] 
        public string RequestKey;
        
        [JsonIgnore] 
        public long RequestTimestamp;
        
        /// <summary>
        /// Leaves RequestKey null and RequestTimestamp 0, unlike the parameterised constructor.
        /// </summary>
        protected EOSBaseRequest() { }
        
        protected EOSBaseRequest(string i_appID, string i_environment, string i_clientId, 
            string i_playerID, string i_ZID)
        {
            AppID = i_appID;
            Environment = i_environment;
            ClientId = i_clientId;
            PlayerId = i_playerID;
            WellezoId = i_ZID;
            // A new GUID per instance, so two requests with identical fields still get different
            // keys.
            RequestKey = Guid.NewGuid().ToString();
            // Records when the instance was built, not when it is sent.
            RequestTimestamp = TimeUtils.GetEpochTimestamp();
        }
    }
    
    public class EOSGetAssignmetsRequest : EOSBaseRequest
    {
        [JsonProperty(PropertyName = "attributes")]
        public Dictionary<string,object> Attributes;
        
        [JsonProperty(PropertyName = "assignments")]
        public List<Dictionary<string,object>> Assignments;
        
        public EOSGetAssignmetsRequest() { }

        /// <summary>
        /// Stores both collections by reference, so changing them after construction changes what
        /// is serialized.
        /// </summary>
        public EOSGetAssignmetsRequest(string i_appID, string i_environment, string i_clientId, 
            string i_playerID, string i_ZID, Dictionary<string,object> i_attributes,List<Dictionary<string,object>> i_assignment)
            : base(i_appID, i_environment, i_clientId, i_playerID, i_ZID)
        {
            Attributes = i_attributes;
            Assignments = i_assignment;
        }

    }
}
