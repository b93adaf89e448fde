using System.Collections;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.SceneAttach;

namespace BrataRen.Framework.Wrappers
{
    /// <summary>
    /// Runs coroutines on the scene's attachment object.
    /// </summary>
    public class CoroutineContollerImpl : ICoroutineController
    {
        public void Start(IEnumerator i_routine)
        {
            SceneAttachment.AttachCoroutine(i_routine);
        }
    }
}
