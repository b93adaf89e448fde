/*
 * On enable, switches off emission on every particle system on this object and its children, then
 * after a short delay re-enables emission and restarts them.
 */
using System.Collections;
using UnityEngine;

public class CFX_ShurikenThreadFix : MonoBehaviour
{
    private ParticleSystem[] systems;

    private void OnEnable()
    {
        systems = GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem ps in systems)
        {
            ParticleSystem.EmissionModule em = ps.emission;
            em.enabled = false;
        }

        StartCoroutine("WaitFrame");
    }

    private IEnumerator WaitFrame()
    {
        // Waits 0.04 seconds of scaled game time, not exactly one frame.
        yield return new WaitForSeconds(0.04f);

        foreach (ParticleSystem ps in systems)
        {
            ParticleSystem.EmissionModule em = ps.emission;
            em.enabled = true;
            // Passing true also plays each system's child systems.
            ps.Play(true);
        }
    }
}
