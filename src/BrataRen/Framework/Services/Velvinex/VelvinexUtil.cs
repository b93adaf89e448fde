/*
 * Coroutine helpers that wait and then call a callback. delayedAction waits in real time,
 * unaffected by Time.timeScale. The two delayedActionWithRegularWait overloads wait in scaled game
 * time, so a timeScale of zero holds the callback back until time resumes.
 */
using System.Collections;
using UnityEngine;

namespace BrataRen.Framework.Services.Velvinex
{
    internal static class VelvinexUtil
    {
        internal static IEnumerator delayedAction(float i_delay, System.Action i_action)
        {
            yield return new WaitForSecondsRealtime(i_delay);
            i_action();
        }

        internal static IEnumerator delayedActionWithRegularWait(float i_delay, System.Action i_action)
        {
            yield return new WaitForSeconds(i_delay);
            i_action();
        }

        /// <summary>
        /// Passes i_input to the callback unchanged. This lets a retry target one specific incident
        /// tag.
        /// </summary>
        internal static IEnumerator delayedActionWithRegularWait(float i_delay, System.Action<string> i_action, string i_input)
        {
            yield return new WaitForSeconds(i_delay);
            i_action(i_input);
        }
    }
}
