using System;

namespace BrataRen.Framework.Services.GameBackend.LiveEvent
{
    /// <summary>
    /// Live events from the game backend. The backend that served them is gone; live events come
    /// from EOS (GGEventApi), so a request here always ends in onError.
    /// </summary>
    public class LiveEventModule
    {
        public void GetActiveLiveEvent(Action<LiveEventRO> onSuccess, Action<GameBackendServiceException> onError)
        {
            onError?.Invoke(new GameBackendServiceException("Live events are not served by the game backend."));
        }
    }
}
