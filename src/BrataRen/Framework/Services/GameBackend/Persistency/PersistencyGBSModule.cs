using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.SocialNetwork.Facebook;
using GameSparks.Api.Requests;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.GameBackend.Persistency
{
    /// <summary>
    /// The player's cloud save on the game backend, linked to their Facebook account.
    /// </summary>
    public class PersistencyGBSModule : AbstractGameBackendServiceModule
    {
        /// <summary>
        /// Links the signed-in Facebook user's cloud save to this device. Answers with the save that
        /// another device wrote there ("save_data", "save_metadata"), or with nothing.
        /// </summary>
        public void SyncDataWithFacebookAuth(string i_accessToken, Action<Dictionary<string, string>> i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            Send(new LogEventRequest()
                    .SetEventKey("syncDataWithFacebookAuth")
                    .SetEventAttribute("accessToken", i_accessToken)
                    .SetEventAttribute("facebookId", ServiceLocator.Instance.GetService<IFacebook>().GetMe().Id),
                data => i_onSuccess?.Invoke(JsonConvert.DeserializeObject<Dictionary<string, string>>(data.JSON)),
                i_onError);
        }

        /// <summary>
        /// Stores the files (file id to data) and the save's metadata; with isPartial the files not
        /// sent stay as they are.
        /// </summary>
        public void UploadSaveData(Dictionary<string, string> i_data, bool i_isPartial, string i_metadata, Action i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            Send(new LogEventRequest()
                    .SetEventKey("uploadSaveData")
                    .SetEventAttribute("data", JsonConvert.SerializeObject(i_data))
                    .SetEventAttribute("isPartial", i_isPartial ? 1 : 0)
                    .SetEventAttribute("metadata", i_metadata),
                data => i_onSuccess?.Invoke(),
                i_onError);
        }
    }
}
