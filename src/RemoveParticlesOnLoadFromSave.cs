using UnityEngine;

//Mainly used to remove the rock dying particles. To show the particles only when the player discovers the item.

public class RemoveParticlesOnLoadFromSave : MonoBehaviour
{
    public GameObject ParticlesToRemove;  //Particles to destroy on spawn
    public DrawnObject Owner;             //Need to make sure this instance will cause the removal, otherwise anything else could (such as world chests for example!)

    void Start()
    {
        // A missing reference logs an error and removes only this component, never the particles.
        if (ParticlesToRemove == null)
        {
            GuiManager.ErrorMessage("RemoveParticlesOnLoadFromSave component did not have ParticlesToRemove reference set in editor.");
            Destroy(this);
            return;
        }

        if (Owner == null)
        {
            GuiManager.ErrorMessage("RemoveParticlesOnLoadFromSave component did not have DrawnObject Owner reference set in editor.");
            Destroy(this);
            return;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Runs on the first frame, after Start, to read the owner's LoadedFromSave state.
        if (Owner != null && ParticlesToRemove != null)
        {
            if (Owner.LoadedFromSave)
            {
                Destroy(ParticlesToRemove);
            }
        }

        // Removes itself after one check whatever the result, so particles on an object spawned
        // during play stay in place.
        Destroy(this);  //One and done only required!
    }
}
