using BrataRen.Framework.Services.GameBackend.LiveEvent;

namespace BrataRen.Framework.Services.GameBackend
{
    /// <summary>
    /// The game backend's modules.
    /// </summary>
    public static class GameBackend
    {
        public static readonly LiveEventModule LiveEventModule = new LiveEventModule();
    }
}
