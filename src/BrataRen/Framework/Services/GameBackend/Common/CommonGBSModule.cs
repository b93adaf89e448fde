using System;

namespace BrataRen.Framework.Services.GameBackend.Common
{
    /// <summary>
    /// Game backend module for calls that no single feature owns, such as the server clock.
    /// </summary>
    public class CommonGBSModule
    {
        /// <summary>
        /// Answers with the caller's payload and the UTC time in seconds and in milliseconds since
        /// the Unix epoch. No backend server is present here, so the time is read from the local
        /// clock and i_onError is not called.
        /// </summary>
        public void GetCurrentServerUTC(string i_callbackPayload, Action<string, double?, long?> i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            long utcAsMS = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            i_onSuccess?.Invoke(i_callbackPayload, utcAsMS / 1000.0, utcAsMS);
        }
    }
}
