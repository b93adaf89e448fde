/*
 * Talks to the GameSparks backend for the player profile: it renames the player and fetches the
 * profile by sending custom log events whose results come back through callbacks. Both public
 * operations first check that the GameSparks session is authenticated, then look up the Servogram
 * user ID through the service locator. A failure at either step calls onError at once and sends
 * nothing. Results arrive asynchronously in the Send callback. There, a response with errors
 * becomes a GameBackendServiceException carrying the raw error JSON, and a good response calls
 * onSuccess.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using BrataRen.Framework.Services.User;

namespace BrataRen.Framework.Services.GameBackend.PlayerProfile
{
    public class GameSparksPlayerProfileRemoteAdapter : IPlayerProfileRemoteAdapter
    {
        /// <summary>
        /// Shorter overload that asks for a non-unique name, the same as passing false for
        /// shouldBeUnique.
        /// </summary>
        public void SetDisplayName(string displayName, Action onSuccess, Action<GameBackendServiceException> onError)
        {
            SetDisplayName(displayName, false, onSuccess, onError);
        }

        public void SetDisplayName(string displayName, bool shouldBeUnique, Action onSuccess, Action<GameBackendServiceException> onError)
        {
            if(!GS.Authenticated)
            {
                onError(new GameBackendServiceException("You are not authenticated to the GameSparks service. You must complete the authentication to continue."));
                return;
            }

            // The ID is fetched before the request is built; a null here means the user service
            // lookup threw, which _getServogramUserID has already logged.
            string servogramUserID = _getServogramUserID();
            if(servogramUserID == null)
            {
                onError(new GameBackendServiceException("Failed to set display name " + displayName + ", because Servogram User ID could not be get from the user service."));
                return;
            }

            // The flag travels as the integer 1 or 0 rather than as a bool, so the backend script
            // receives a number.
            new LogEventRequest()
                .SetEventKey("setDisplayName")
                .SetEventAttribute("servogramUserID", servogramUserID)
                .SetEventAttribute("displayName", displayName)
                .SetEventAttribute("shouldBeUnique", (shouldBeUnique ? 1 : 0))
                .Send((response) => {
                    if(!response.HasErrors)
                    {
                        onSuccess();
                    }
                    else
                    {
                        onError(new GameBackendServiceException("Could not set display name " + displayName + ". Error details: " + response.Errors.JSON, response.Errors.JSON));
                    }
                });
        }

        public void GetPlayerProfileData(Action<PlayerProfileData> onSuccess, Action<GameBackendServiceException> onError)
        {                        
            if(!GS.Authenticated)
            {
                onError(new GameBackendServiceException("You are not authenticated to the GameSparks service. You must complete the authentication to continue."));
                return;
            }

            string servogramUserID = _getServogramUserID();
            if(servogramUserID == null)
            {
                onError(new GameBackendServiceException("Failed to get profile data, because Servogram User ID could not be get from the user service."));
                return;
            }
            
            new LogEventRequest()
                .SetEventKey("getData")
                .SetEventAttribute("servogramUserID", servogramUserID)
                .Send((response) => {
                    if(!response.HasErrors)
                    {
                        // The profile sits three levels deep in the script data, under result,
                        // then data, then playerData.
                        GSData playerDataBlock = response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("playerData");

                        // A player without an idMappings or segments block, such as a new player
                        // with no segments, gets an empty map for it.
                        var idMappings = new Dictionary<string, string>();
                        foreach(var item in playerDataBlock.GetGSData("idMappings")?.BaseData ?? new Dictionary<string, object>())
                        {
                            // Every value is stored as its ToString() text, so numbers or nested
                            // data in these blocks arrive as strings. Keys come from a source
                            // dictionary, so Add never meets a duplicate.
                            idMappings.Add(item.Key, item.Value.ToString());
                        }

                        var segments = new Dictionary<string, string>();
                        foreach(var item in playerDataBlock.GetGSData("segments")?.BaseData ?? new Dictionary<string, object>())
                        {
                            segments.Add(item.Key, item.Value.ToString());
                        }

                        // displayName and country are read straight from the block and passed
                        // through as given.
                        onSuccess(
                            new PlayerProfileData(
                                playerDataBlock.GetString("displayName"),
                                playerDataBlock.GetString("country"),
                                idMappings,
                                segments
                            )
                        );
                    }
                    else
                    {
                        onError(new GameBackendServiceException(
                            "Could not get data from the backend. Error details: " + response.Errors.JSON, response.Errors.JSON));
                    }
                }
            );
        }

        /// <summary>
        /// Wraps the user service lookup so that any exception, whether from the locator or from
        /// GetUserID, is logged and turned into a null return instead of escaping to the caller.
        /// </summary>
        private string _getServogramUserID()
        {
            try
            {
                return ServiceLocator.Instance.GetService<IUserService>().GetUserID();
            }
            catch(Exception exception)
            {
                GameBackendService.Log("Could not get the Servogram User ID from the UserService. Error details: " + exception.Message);
            }

            return null;
        }
    }
}
