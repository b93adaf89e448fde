using System;

namespace BrataRen.Framework.Services.GameBackend
{
    /// <summary>
    /// A failed call to the game backend or one of its modules.
    /// </summary>
    public class GameBackendServiceException : Exception
    {
        public GameBackendServiceException(string i_message) : base(i_message)
        {
        }
    }
}
