namespace BrataRen.Framework.Services.GameBackend.Authentication
{
    /// <summary>
    /// The game's backend as the screens see it: whether it can be reached now.
    /// </summary>
    public interface IGameBackendService
    {
        bool IsAvailable { get; }
    }
}
