/*
 * Builds enemy definitions from a text database resource and registers each one in a shared
 * definition dictionary. LoadEnemyDefs calls LoadSheet, which makes one EnemyDefinition per row
 * that has a Prefab value. It fills that definition's base fields first, then its enemy fields,
 * and passes it to MatchObjectDefinition.AddDefinitionToDictionary. Breaking, killing tiles and
 * stealing are each switched on only when that action's weight column holds a value.
 */
using System;
using UnityEngine;

public class EnemyDefinition : BeingDefinition
{
    private const string k_DataResourceFileName = "_Data_Enemy Definitions";
    private const string k_DataTabName = "Enemy Definitions";
    
    //
    // Properties
    //
    public RangeF IdleTimeRange;
    public float Chance_EvilAction;
    public float AttackObjectRange;
    public float Weight_Break;
    public float Weight_KillTile;
    public float Weight_Steal;
    public bool Breaks;
    public bool KillsTiles;
    public bool Steals;
    public int Break_UpToLevel;
    public RangeF SecondsToAttackForRange;
    public int KillTile_UpToLevel;
    public float KillTile_Seconds;
    public int Steal_UpToLevel;
    public float Steal_SecondsPerLevel;
    public string ChannelSpellPrefabEffectName;
    

    //
    // Main API
    //


    public static void LoadEnemyDefs()
    {
        LoadSheet();
    }


    //
    // Loading Database
    //


    private static void LoadSheet()
    {
        var db = new ExcelTextDatabase( k_DataResourceFileName );

        EnemyDefinition newMod = null;

        foreach(var row in db.Rows)
        {
            // Rows with an empty Prefab cell are skipped, so blank rows produce no definition.
            if (( (string)row[ "Prefab" ] ) == string.Empty)
                continue;
            
            newMod = new EnemyDefinition();
            // LoadRowEnemyData runs after this, so anything it assigns, such as Type, replaces
            // what base loading set.
            newMod.LoadRowBaseData( row );
            newMod.LoadRowEnemyData( row );
            
            MatchObjectDefinition.AddDefinitionToDictionary( newMod );
        }
    }

    private void LoadRowEnemyData(ExcelRow row)
    {
        Type = MatchObjectDefinitionTypeID.Enemy;
        WalkSpeed = (float) row[ "Move Speed (Normal)" ];
        FastSpeed = (float) row[ "Move Speed (Fast)" ];
        IdleTimeRange = (RangeF) row[ "Idle Time Range Seconds" ];
        Chance_EvilAction = (float)row[ "Evil Action Chance" ];
        AttackObjectRange = (float) row[ "Attack Object Range" ];
        ChannelSpellPrefabEffectName = (string) row[ "Channel Spell Particle Prefab" ];

        // When the weight cell is empty, the other break columns are not read, Breaks stays false
        // and these fields keep their defaults; the kill-tile and steal blocks below behave the
        // same way.
        if( row[ "Break Obj: Weight" ].HasValue )
        {
            Weight_Break = (float) row[ "Break Obj: Weight" ];
            Break_UpToLevel = (int) row[ "Break Obj: Up to Level" ];
            SecondsToAttackForRange = (RangeF) row[ "Break Obj: Seconds to Attack For" ];

            Breaks = true;
        }
        if( row[ "Kill Tile: Weight" ].HasValue )
        {
            Weight_KillTile = (float) row[ "Kill Tile: Weight" ];
            // The up-to-level value comes from the "Death Level" column.
            KillTile_UpToLevel = (int) row[ "Kill Tile: Death Level" ];
            KillTile_Seconds = (float) row[ "Kill Tile: Seconds" ];
            
            KillsTiles = true;
        }
        if( row[ "Steal: Weight" ].HasValue )
        {
            Weight_Steal = (float) row[ "Steal: Weight" ];
            Steal_UpToLevel = (int) row[ "Steal: Up To Level" ];
            Steal_SecondsPerLevel = (float) row[ "Steal: Secs per Item Level" ];
        
            Steals = true;
        }

        // These two flags are set the same way for every enemy row, whatever the sheet contains.
        RequiresCellPlacement = false;
        ImmuneToDeathComponent = true;
    }
}
