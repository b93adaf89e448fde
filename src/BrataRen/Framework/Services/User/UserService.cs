/*
 * Gives the player a lasting id. The first GetUserID call that finds nothing under "user_id" makes
 * a new GUID and stores it, and every later call reads the same value back. The store is filled in
 * by ServiceLocator.StartServices, so the service must be started before GetUserID is called.
 */
using System;
using BrataRen.Framework.Services.Database;

namespace BrataRen.Framework.Services.User
{
    public interface IUserService : IService
    {
        string GetUserID();
    }

    /// <summary>
    /// The player's id: generated at the first start and kept in the game's store.
    /// </summary>
    public class UserService : AbstractService, IUserService
    {
        private const string USER_ID_KEY = "user_id";

        [ServiceDependency(typeof(IPersistencyService))]
        private readonly IPersistencyService persistencyService;

        public UserService() : base(null)
        {
        }

        public string GetUserID()
        {
            string userId = persistencyService.GetString(USER_ID_KEY);
            // An empty string counts as no id, the same as null.
            if (string.IsNullOrEmpty(userId))
            {
                // Format "N" gives 32 hex digits with no hyphens.
                userId = Guid.NewGuid().ToString("N");
                persistencyService.SetString(USER_ID_KEY, userId, true);
            }
            return userId;
        }
    }
}
