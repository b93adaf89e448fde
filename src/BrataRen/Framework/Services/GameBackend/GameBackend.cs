/*
 * Gives static access to the backend's modules: the live event module is one instance made with
 * this class, while the other three are looked up from the registered IGameBackendService on each
 * read.
 */
using BrataRen.Framework.Services.GameBackend.Authentication;
using BrataRen.Framework.Services.GameBackend.LiveEvent;
using BrataRen.Framework.Services.GameBackend.Persistency;

namespace BrataRen.Framework.Services.GameBackend
{
    /// <summary>
    /// The game backend's modules.
    /// </summary>
    public static class GameBackend
    {
        public static readonly LiveEventModule LiveEventModule = new LiveEventModule();

        public static AuthenticationGBSModule AuthenticationModule { get { return module<AuthenticationGBSModule>(); } }

        public static PersistencyGBSModule PersistencyModule { get { return module<PersistencyGBSModule>(); } }

        public static Social.MDSocialGBSModule MDSocialModule { get { return module<Social.MDSocialGBSModule>(); } }

        private static T module<T>()
        {
            // With GameBackendService this is the first held module of type T, or null when it
            // holds none.
            return ServiceLocator.Instance.GetService<IGameBackendService>().GetModule<T>();
        }
    }
}
