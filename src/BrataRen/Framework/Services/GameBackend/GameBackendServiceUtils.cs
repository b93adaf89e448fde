using BrataRen.Framework.Services.User;

namespace BrataRen.Framework.Services.GameBackend
{
    /// <summary>
    /// The ids that the backend's requests name the player by.
    /// </summary>
    public static class GameBackendServiceUtils
    {
        /// <summary>
        /// The game's user id, from the user service; null when there is no user service.
        /// </summary>
        public static string GetServogramUserID()
        {
            IUserService userService = ServiceLocator.Instance.GetService<IUserService>();
            return userService == null ? null : userService.GetUserID();
        }

        /// <summary>
        /// The GameSparks player that this device signed in as; null before it has signed in.
        /// </summary>
        public static string GetGameSparksDeviceAuthPlayerID()
        {
            return GameBackend.AuthenticationModule.DeviceAuthPlayerID;
        }
    }
}
