/*
 * Turns one definition row into the spawn settings the spawner reads. Required columns are cast
 * straight from the row, while optional ones fall back to defaults when they are absent or empty.
 * The references are resolved only when their properties are read.
 */
using UnityEngine;

/// <summary>
/// Spawn settings for an object, read from its definition row.
/// </summary>
public class SpawnBehaviorDefinition
{
    //Members: references
    private LootTableRef _spawnNearby_LootTableRef;
    private AudioClipRef _sfxSpawnItemRef;

    //Members: settings
    public RangeI SpawnCountPerPulse;
    public RangeF SpawnPulseSecondsRange;
    public bool SuppressSpawnSwoop;
    public bool ShowProgressBar;
    public int SpawnRadius;
    /// <summary>
    /// A negative value makes HasInfiniteSpawns true, so the spawner never uses up or runs out of
    /// charges.
    /// </summary>
    public int SpawnCycleCharges = -1; //negative means infinite

    //====================================
    //Functions
    //====================================
    public SpawnBehaviorDefinition(ExcelRow row)
    {
        _spawnNearby_LootTableRef = new LootTableRef((string)row["Loot Spawn Nearby"]);
        SpawnPulseSecondsRange = (RangeF)row["Loot Spawn Pulse Time Range"];
        SpawnRadius = (int)row["Loot Spawn Radius"];
        SuppressSpawnSwoop = (bool)row["Loot Spawn Suppress Swoop"];

        // Both the column and its value are checked, so a row without this column leaves
        // SFX_SpawnItem null and the spawner plays its general sound.
        if (row.HasColumn("Loot Spawn SFX") && row["Loot Spawn SFX"].HasValue)
            _sfxSpawnItemRef = new AudioClipRef((string)row["Loot Spawn SFX"]);

        // An empty cell gives exactly one spawn per pulse.
        if (row["Loot Spawn Count Range"].HasValue)
            SpawnCountPerPulse = (RangeI)row["Loot Spawn Count Range"];
        else
            SpawnCountPerPulse = new RangeI(1, 1);

        // An empty cell keeps the default of -1, which means infinite.
        if (row["Loot Spawn Cycle Charges"].HasValue)
            SpawnCycleCharges = (int)row["Loot Spawn Cycle Charges"];

        // A row without this column leaves ShowProgressBar false.
        if (row.HasColumn("Loot Spawn Show Progress Bar"))
            ShowProgressBar = (bool)row["Loot Spawn Show Progress Bar"];
    }

    public LootTable SpawnNearby_LootTable
    {
        get { return _spawnNearby_LootTableRef != null ? _spawnNearby_LootTableRef.LootTable : null; }
    }

    public AudioClip SFX_SpawnItem
    {
        get { return _sfxSpawnItemRef != null ? _sfxSpawnItemRef.AudioClip : null; }
    }

    public bool HasInfiniteSpawns
    {
        get { return SpawnCycleCharges < 0; }
    }
}
