using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Limits how many effects of each kind stay alive in a scene. The lists and flags are static, so
/// all instances share one count per kind until SceneChangeCleanup runs.
/// </summary>
public class CriticalMassRemoval : MonoBehaviour
{
    public MassRemovalTypeID m_removalType;
    static List<GameObject> MiscParticles = new List<GameObject>();
    static List<GameObject> ChestParticles = new List<GameObject>();
    static List<Component> OrbFloatingAnims = new List<Component>();
    public Component m_componentToRemoveForOptimization;
    public GameObject m_objectToRemoveForOptimization;
    private static bool m_miscParticleLimitHit = false;
    private static bool m_chestParticleLimitHit = false;
    private static bool m_orbAnimLimitHit = false;
    /// <summary>
    /// The number of items needing removed after reaching the intended max.
    /// </summary>
    public const int K_REMOVE_AT_COUNT = 15;
    /// <summary>
    /// Clears the lists and limits when the scene changes.
    /// </summary>
    public static void SceneChangeCleanup()
    {
        // This must run on every scene change. Otherwise a limit reached earlier stays set, and
        // every new effect of that kind is destroyed as soon as it registers.
        MiscParticles.Clear();
        ChestParticles.Clear();
        OrbFloatingAnims.Clear();
        m_miscParticleLimitHit = false;
        m_chestParticleLimitHit = false;
        m_orbAnimLimitHit = false;
    }
    private void Start()
    {
        // Each instance registers once, when it starts.
        Register();
    }
    private void Register()
    {
        switch (m_removalType) // most common at the top
        {
            case MassRemovalTypeID.ChestParticles:
                Register_ChestParticles();
                break;
            case MassRemovalTypeID.OrbFloatingAnim:
                Register_OrbFloatingAnims();
                break;
            case MassRemovalTypeID.MiscParticles:
                Register_MiscParticles();
                break;
            // Default case
            default:
                // Only the unset value reports an error; any other unknown type is ignored.
                if (m_removalType == 0)
                {
                    GuiManager.ErrorMessage("Found a CriticalMassRemoval component on " + this.gameObject.name + " without having a removal type set on it.");
                }
                break;
        }
    }
    /// <summary>
    /// Registers the chest particle effect.
    /// </summary>
    private void Register_ChestParticles()
    {
        if (!VerifyObject())
        {
            return;
        }
        // Manage the removal
        if (m_chestParticleLimitHit)
        {
            // After the limit, each new chest effect is destroyed as soon as it registers.
            Destroy(m_objectToRemoveForOptimization);
            return;
        }
        ChestParticles.Add(m_objectToRemoveForOptimization);
        // The limit trips on the sixteenth registration, when the count first goes above 15.
        if (ChestParticles.Count > K_REMOVE_AT_COUNT)
        {
            m_chestParticleLimitHit = true;
        }
    }
    /// <summary>
    /// Registers the orb floating anims.
    /// </summary>
    private void Register_OrbFloatingAnims()
    {
        if (!VerifyComponent())
        {
            return;
        }
        // Manage the removal
        if (m_orbAnimLimitHit)
        {
            // Only the component is destroyed; its GameObject stays.
            Destroy(m_componentToRemoveForOptimization);
            return;
        }
        OrbFloatingAnims.Add(m_componentToRemoveForOptimization);
        if (OrbFloatingAnims.Count > K_REMOVE_AT_COUNT)
        {
            // On the sixteenth registration all sixteen animations are destroyed, the list is
            // emptied, and every later one is destroyed on arrival until cleanup.
            m_orbAnimLimitHit = true;
            // Handle all the existing anims
            foreach (var anim in OrbFloatingAnims)
            {
                Destroy(anim);
            }
            OrbFloatingAnims.Clear();
        }
    }
    /// <summary>
    /// Registers the misc particle effects.
    /// </summary>
    private void Register_MiscParticles()
    {
        if (!VerifyObject())
        {
            return;
        }
        // Manage the removal
        if (m_miscParticleLimitHit)
        {
            Destroy(m_objectToRemoveForOptimization);
            return;
        }
        MiscParticles.Add(m_objectToRemoveForOptimization);
        if (MiscParticles.Count > K_REMOVE_AT_COUNT)
        {
            // Same as the orb animations: the sixteenth registration destroys all sixteen, and
            // later ones are destroyed until cleanup.
            m_miscParticleLimitHit = true;
            // Handle all the existing particles
            foreach (var particles in MiscParticles)
            {
                Destroy(particles);
            }
            MiscParticles.Clear();
        }
    }
    /// <summary>
    /// Returns true if it is okay for the removal object to exist. If it's not there, report an error and returns false.
    /// </summary>
    /// <returns><c>true</c>, if object was verifyed, <c>false</c> otherwise.</returns>
    private bool VerifyObject()
    {
        if (m_objectToRemoveForOptimization == null)
        {
            GuiManager.ErrorMessage("Needed m_objectToRemoveForOptimization to be set for the CriticalMassRemoval component on " + this.gameObject.name);
            // Only this component is removed, and nothing is added to any list.
            Destroy(this);
            return false;
        }
        return true;
    }
    /// <summary>
    /// Returns true if it is okay for the removal component to exist. If it's not there, report an error and returns false.
    /// </summary>
    /// <returns><c>true</c>, if component was verifyed, <c>false</c> otherwise.</returns>
    private bool VerifyComponent()
    {
        if (m_componentToRemoveForOptimization == null)
        {
            GuiManager.ErrorMessage("Needed m_componentToRemoveForOptimization to be set for the CriticalMassRemoval component on " + this.gameObject.name);
            Destroy(this);
            return false;
        }
        return true;
    }
}
