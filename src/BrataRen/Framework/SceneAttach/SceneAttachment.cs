using System.Collections;
using UnityEngine;

namespace BrataRen.Framework.SceneAttach
{
    /// <summary>
    /// A lasting object in the scene that runs coroutines for classes that are not MonoBehaviours.
    /// </summary>
    public class SceneAttachment : MonoBehaviour
    {
        private static SceneAttachment instance;

        public static Coroutine AttachCoroutine(IEnumerator i_routine)
        {
            if (instance == null)
            {
                var holder = new GameObject("SceneAttachment");
                DontDestroyOnLoad(holder);
                instance = holder.AddComponent<SceneAttachment>();
            }
            return instance.StartCoroutine(i_routine);
        }
    }
}
