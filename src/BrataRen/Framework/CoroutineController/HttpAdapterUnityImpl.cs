using System.Collections;
using BrataRen.Framework.Http;

namespace BrataRen.Framework.CoroutineController
{
    /// <summary>
    /// Runs coroutines for classes that are not MonoBehaviours.
    /// </summary>
    public interface ICoroutineController
    {
        void Start(IEnumerator i_routine);
    }

    /// <summary>
    /// Base of the engine's HTTP adapters: built with the coroutine runner and the timeout.
    /// </summary>
    public class HttpAdapterUnityImpl : IHttpAdapter
    {
        public HttpAdapterUnityImpl(ICoroutineController i_coroutineController, float i_timeoutSeconds = 5.0f)
        {
        }
    }
}
