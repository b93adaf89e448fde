namespace BrataRen.Framework.Services.GameBackend.Authentication
{
    /// <summary>
    /// The game's backend as the screens see it: whether it can be reached now, and its modules.
    /// </summary>
    public interface IGameBackendService
    {
        bool IsAvailable { get; }

        /// <summary>
        /// Whether this device is signed in to the backend.
        /// </summary>
        bool IsAuthenticated { get; }

        /// <summary>
        /// The module of the given type that the service holds.
        /// </summary>
        T GetModule<T>();
    }
}
