using UnityEngine;

/// <summary>
/// This component is attached to objects that are capable of spawning stuff near them occasionally.
/// It requires a SpawnBehaviorDefinition be set on the object's ObjectDefinition.
/// </summary>
public class Component_Spawner : MonoBehaviour
{
    //Set by Init()
    [HideInInspector] public SpawnBehaviorDefinition m_spawnDef;

    //Members: initialization
    private DrawnObject m_drawnObject;

    //Members: runtime state
    private float m_timeToNextSpawn;
    private float m_initialTimeToNextSpawn;

    //Members: sub components
    private Component_ProgressMeter m_progressMeter;

    //====================================
    //Functions
    //====================================
    public void Init(DrawnObject drawnObject)
    {
        m_drawnObject = drawnObject;
        m_spawnDef = drawnObject.Definition.SpawnDefinition;
    }

    /// <summary>
    /// Init must run before Start. ResetSpawnTimer reads m_spawnDef and TryAddProgressMeter reads
    /// m_drawnObject, both of which Init sets.
    /// </summary>
    void Start()
    {
        ResetSpawnTimer();
        TryAddProgressMeter();
    }

    private void ResetSpawnTimer()
    {
        m_timeToNextSpawn = m_spawnDef.SpawnPulseSecondsRange.Random();
        m_initialTimeToNextSpawn = m_timeToNextSpawn;
    }

    private void TryAddProgressMeter()
    {
        if (!Game.InLevelOrHome) return;

        if (m_spawnDef.ShowProgressBar)
        {
            if (m_drawnObject.HasProgressMeter)
                GuiManager.ErrorMessage("Trying to attach a Spawner Progress Meter to an object that already has a progress meter.");
            else
                m_progressMeter = m_drawnObject.AttachProgressBar("NGUI_InWorld_ProgressMeter_Emit", false, 0f, null);
        }
    }

    void Update()
    {
        // While paused the countdown is frozen rather than skipped.
        if (Game.IsSimulationPaused() || !Game.InLevelOrHome) return;
        if (Game.InAnEventArea_Type2_ScorePuzzle) return; //don't go off doing your thing when super zoomed out!

        //Self-disable when out of spawns
        if (!m_spawnDef.HasInfiniteSpawns && m_drawnObject.m_spawnChargesLeft <= 0)
        {
            // Nothing in this class re-enables the component, so an exhausted spawner stays idle.
            enabled = false;
            return;
        }

        //Wait while spawning is not possible
        if (!m_drawnObject.CanSpawnObjectsRightNow()) return;

        //Progress toward next spawn
        m_timeToNextSpawn -= Time.deltaTime;

        if (m_timeToNextSpawn <= 0.0f)
            TrySpawn();

        UpdateSpawnProgressMeter();
    }

    private void UpdateSpawnProgressMeter()
    {
        if (m_progressMeter == null) return;

        // Fraction of the current interval elapsed. With a 4s interval and 1s left, (4-1)/4 =
        // 0.75. TrySpawn resets the timer before this runs, so an overshoot below zero never shows
        // as more than full.
        var value = (m_initialTimeToNextSpawn - m_timeToNextSpawn) / m_initialTimeToNextSpawn;
        // Skip writing the slider when the value has not visibly changed.
        if (!Mathf.Approximately(m_progressMeter.ProgressBarSlider.value, value))
        {
            m_progressMeter.ProgressBarSlider.value = value;
        }
    }

    private void TrySpawn()
    {
        var numObjectsToSpawn = m_spawnDef.SpawnCountPerPulse.Random();

        bool somethingSpawned = false;
        // A count of zero or less runs no iterations, so no charge is used but the timer still
        // resets.
        for (int i = 0; i < numObjectsToSpawn; ++i)
        {
            //Spawn one object. If it didn't work, either nothing can spawn or there's no room: stop
            //the cycle; what spawned before it still counts.
            if (!SpawnSomething()) break;
            somethingSpawned = true;
        }

        // One charge is spent per pulse, however many objects it spawned.
        if (somethingSpawned)
        {
            ObjectAnim.PlaySpawnedSomething(m_drawnObject);

            //Consume a charge (only has one if it's not infinite)
            if (!m_spawnDef.HasInfiniteSpawns)
                m_drawnObject.m_spawnChargesLeft--;
        }

        // The timer resets even after a failed pulse, so a retry waits a full new interval.
        ResetSpawnTimer();
    }

    private bool SpawnSomething()
    {
        // Without a loot table every pulse fails and no charge is ever consumed.
        if (m_spawnDef.SpawnNearby_LootTable == null) return false;
        var spawnedObject = m_spawnDef.SpawnNearby_LootTable.TryDropWithinRadius(m_drawnObject, m_spawnDef.SpawnRadius, !m_spawnDef.SuppressSpawnSwoop);

        if (spawnedObject != null)
        {
            if (m_spawnDef.SFX_SpawnItem != null)
                Singleton<AudioManager>.Instance.PlayAt(m_spawnDef.SFX_SpawnItem, spawnedObject.gameObject);
            else
                Singleton<AudioManager>.Instance.PlayAt(Singleton<AudioManager>.Instance.SFX_ObjectGrowsOrMiscAppears, spawnedObject.gameObject);
        }

        return spawnedObject != null;
    }

}
