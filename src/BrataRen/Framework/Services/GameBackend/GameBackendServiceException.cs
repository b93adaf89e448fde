using System;

namespace BrataRen.Framework.Services.GameBackend
{
    /// <summary>
    /// A failed call to the game backend or one of its modules; rawAsJSON holds the backend's answer
    /// when there was one.
    /// </summary>
    public class GameBackendServiceException : Exception
    {
        public string rawAsJSON { get; private set; }

        public GameBackendServiceException(string i_message) : base(i_message)
        {
        }

        public GameBackendServiceException(string i_message, string i_rawAsJSON) : base(i_message)
        {
            rawAsJSON = i_rawAsJSON;
        }
    }
}
