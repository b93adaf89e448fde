using System;
using BrataRen.Framework.Services.User;
using GameSparks.Api.Requests;
using GameSparks.Core;

namespace BrataRen.Framework.Services.GameBackend.Authentication
{
    /// <summary>
    /// Signs this device in to the game backend, and asks whether it still holds the player's cloud
    /// save.
    /// </summary>
    public class AuthenticationGBSModule : AbstractGameBackendServiceModule
    {
        public bool IsAuthenticated { get { return GS.Authenticated; } }

        /// <summary>
        /// The player that this device signed in as; a sign-in with Facebook may switch the session
        /// to another.
        /// </summary>
        public string DeviceAuthPlayerID { get; private set; }

        /// <summary>
        /// Signs in as the player that this game's user id belongs to.
        /// </summary>
        public void Authenticate(Action i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            new DeviceAuthenticationRequest()
                .SetDeviceId(ServiceLocator.Instance.GetService<IUserService>().GetUserID())
                .Send(response =>
                {
                    if (response.HasErrors)
                    {
                        i_onError?.Invoke(new GameBackendServiceException("Could not authenticate to the game backend: " + response.Errors.JSON, response.Errors.JSON));
                    }
                    else
                    {
                        DeviceAuthPlayerID = response.UserId;
                        i_onSuccess?.Invoke();
                    }
                });
        }

        /// <summary>
        /// Answers whether this device is still the one that holds the player's cloud save, and why
        /// not.
        /// </summary>
        public void IsPlayerActive(Action<bool, string> i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            Send(new LogEventRequest().SetEventKey("isPlayerActive"),
                data => i_onSuccess?.Invoke(data.GetBoolean("isActive") == true, data.GetString("reason")),
                i_onError);
        }
    }
}
