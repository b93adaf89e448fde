/*
 * Connects the signed-in GameSparks player with a Facebook account and fetches the player's game
 * friends through GameSparks. Connect runs in two asynchronous stages. First comes a Facebook
 * connect request using the token from the injected Facebook service. Only if that succeeds does a
 * connectWithFacebook log event follow, tying the device player, the Servogram user and the
 * Facebook token together on the backend. IsConnected is set only in the second stage. Error
 * callbacks are invoked inside try blocks, so an exception thrown by a caller's handler is logged
 * rather than escaping into the GameSparks response handler.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using BrataRen.Framework.Services.SocialNetwork.Facebook;

namespace BrataRen.Framework.Services.GameBackend.Social.Adapter.Facebook.GameSparks
{
    public class GameSparksFacebookRemoteAdapter : ISocialRemoteAdapter
    {
        /// <summary>
        /// Source of the current access token and profile picture; set once in the constructor.
        /// </summary>
        private readonly IFacebook _facebook;

        public GameSparksFacebookRemoteAdapter(IFacebook facebook)
        {
            _facebook = facebook;
        }

        #region Public Properties

        /// <summary>
        /// Starts false and changes only when the connectWithFacebook event answers: true on
        /// success, false on error. A failed first stage leaves the previous value.
        /// </summary>
        public bool IsConnected { get; private set; }

        #endregion

        #region ISocialRemoteAdapter implementation
        
        public void Connect(Action<ISocialUser> onSuccess, Action<GameBackendServiceException> onError)
        {                                                   
            // Connect checks four preconditions in order: an authenticated session, the device
            // player ID, the Servogram user ID and a Facebook token. It stops at the first one
            // missing and reports it through onError before any request is sent.
            if(!GS.Authenticated)
            {
                onError(new GameBackendServiceException("You are not authenticated to the GameSparks service. You must complete the authentication to continue."));
                return;
            }

            // The device player ID is read here, before the connect request. The later event
            // therefore still carries the device player's ID even if the session switches to the
            // Facebook identity.
            string deviceAuthPlayerID = GameBackendServiceUtils.GetGameSparksDeviceAuthPlayerID();
            if(string.IsNullOrEmpty(deviceAuthPlayerID))
            {
                onError(new GameBackendServiceException("Could not get the GameSparks player ID that is assigned to the device, so won't try to connect with Facebook."));
                return;
            }

            string servogramUserID = GameBackendServiceUtils.GetServogramUserID();
            if(string.IsNullOrEmpty(servogramUserID))
            {
                onError(new GameBackendServiceException("Could not get the Servogram User ID, so won't try to connect with Facebook."));
                return;
            }

            // A null or empty token stops Connect; a present token is reused unchanged in the
            // second-stage event.
            string facebookUserAccessToken = _facebook.GetCurrentAccessToken();
            if(string.IsNullOrEmpty(facebookUserAccessToken))
            {
                onError(new GameBackendServiceException("Facebook user access token does not exist. Are you sure that Facebook is initialized properly?"));
                return;
            }
            
            // Together these flags tell GameSparks not to link the Facebook identity to the
            // current player, to switch to it instead when possible, not to treat the switch as an
            // error, and to sync the display name.
            new FacebookConnectRequest()
                .SetAccessToken(facebookUserAccessToken)
                .SetDoNotLinkToCurrentPlayer(true)
                .SetErrorOnSwitch(false)
                .SetSwitchIfPossible(true) // Switch authenticated player to the other identity instead of linking the identities together
                .SetSyncDisplayName(true)
                .Send((response) => {
                    
                    // Error on GameSparks connect with Facebook account
                    if(response.HasErrors)
                    {
                        // Returns after reporting, so the connectWithFacebook event is never sent
                        // when the first stage fails.
                        try
                        {
                            onError(new GameBackendServiceException(
                                "Could not authenticate GameSparks with Facebook. Error details: " + response.Errors.JSON, response.Errors.JSON));
                        }
                        catch(Exception exception)
                        {
                            GameBackendService.Log("Could not run the onError method that is called after GameSparks Facebook authentication failed. Error details: " + exception.Message);
                        }

                        return;
                    }
                
                    // After GameSparks successfully connect with Facebook account, now connect Facebook account to logical account,
                    // which consists of GameSparks player ID, Servogram user ID
                    new LogEventRequest()
                        .SetEventKey("connectWithFacebook")
                        .SetEventAttribute("deviceAuthPlayerID", deviceAuthPlayerID)
                        .SetEventAttribute("servogramUserID", servogramUserID)
                        .SetEventAttribute("facebookUserAccessToken", facebookUserAccessToken)
                        .Send((innerResponse) => {                            
                            
                            // A failure here marks the adapter as not connected, even though the
                            // Facebook connect itself succeeded.
                            if(innerResponse.HasErrors)
                            {
                                IsConnected = false;
                                
                                try
                                {
                                    onError(new GameBackendServiceException(
                                        "Could not connect Facebook account to GameSparks account. Error details: " + innerResponse.Errors.JSON, innerResponse.Errors.JSON));
                                }
                                catch(Exception exception)
                                {
                                    GameBackendService.Log("Could not run the onError method that is called after LogEventRequest for connectWithFacebook event failed. Error details: " + exception.Message);
                                }

                                return;
                            }
                            
                            IsConnected = true;
                            
                            // The user ID and display name come from the first-stage Facebook
                            // response, not from the event result; the picture comes from the
                            // Facebook service.
                            ISocialUser socialUser = 
                                new SocialUser(response.UserId, response.DisplayName, 
                                    true, _facebook.fbPicture.ToString()
                                    , false);

                            // The two optional fields are read in separate try blocks. A missing
                            // socialConnectionType or socialUserID therefore leaves only that
                            // property unset, and onSuccess still runs.
                            try
                            {
                                socialUser.SocialNetworkType = innerResponse.ScriptData.GetGSData("result").GetGSData("data").GetGSData("socialUserData").GetString("socialConnectionType");
                            }
                            catch(Exception exception)
                            {
                                GameBackendService.Log("Could not get the social connection type from the 'connectWithFacebookRequest' response. Error details: " + exception.Message);
                            }

                            try
                            {
                                socialUser.SocialNetworkUserId = innerResponse.ScriptData.GetGSData("result").GetGSData("data").GetGSData("socialUserData").GetString("socialUserID");
                            }
                            catch(Exception exception)
                            {
                                GameBackendService.Log("Could not get the social user ID from the 'connectWithFacebookRequest' response. Error details: " + exception.Message);
                            }                            

                            onSuccess.Invoke(socialUser);
                        });
                });
        }


        public void RequestGameFriendList(Action<ISocialUser[]> onSuccess, Action<GameBackendServiceException> onError)
        {
            if(!GS.Authenticated)
            {
                onError(new GameBackendServiceException("You are not authenticated to the GameSparks service. You must complete the authentication to continue."));
                return;
            }

            // The event carries no attributes; the friend list comes entirely from the event's
            // script data.
            new LogEventRequest()
                .SetEventKey("getGameFriends")
                .Send((response) => {
                    if(response.HasErrors)
                    {
                        try
                        {
                            onError(new GameBackendServiceException(
                                "Could not get the list of game friends. Error details: " + response.Errors.JSON, response.Errors.JSON));
                        }
                        catch(Exception exception)
                        {
                            GameBackendService.Log("Could not run the onError method that is called after LogEventRequest for getGameFriends event failed. Error details: " + exception.Message);
                        }

                        return;
                    }

                    // Friends are read from result, then data, then the friends list in the script
                    // data.
                    List<GSData> rawFriends = response.ScriptData.GetGSData("result").GetGSData("data").GetGSDataList("friends");
                    List<ISocialUser> friends = new List<ISocialUser>();

                    // Each entry is converted on its own and an entry that throws is dropped. The
                    // array passed to onSuccess can therefore be shorter than the raw list, and it
                    // is empty when none convert.
                    foreach(GSData rawFriend in rawFriends)
                    {
                        try
                        {
                            ISocialUser friend = SocialUser.GetSocialUserFromFriendData(rawFriend);
                            friends.Add(friend);
                        }
                        catch(Exception)
                        {
                            // Ignore this friend data and continue
                        }
                    }

                    onSuccess.Invoke(friends.ToArray());
                });
        }

        /// <summary>
        /// This adapter throws NotSupportedException for invites instead of calling either
        /// callback.
        /// </summary>
        public void AppInvite(Dictionary<string, object> options, Action<string[]> onSuccess, Action<GameBackendServiceException> onError)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
