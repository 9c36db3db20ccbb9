/*
 * Holds the per-ship record that PlayerShipDetail saves: launch date, battle counters, status,
 * firing-chain presets, fighter and escort settings, current and transfer locations, and supply
 * levels. Field initializers give a fresh record its defaults. PlayerShipDetail relies on them,
 * including the presets, when it creates a record for a missing ship. ToString serializes the
 * record to JSON, and DrawEditor shows its fields as labels in the Databox editor.
 */
using Databox;
using JsonFx.Json;
using PlayerData.Inventory;
using System;
using UnityEngine;

[Serializable]
[DataboxType(Name = "Ship Detail Data")]
public class ShipDetailData : DataboxType
{
    /// <summary>
    /// Values stored in Status. A new record starts at Availiable, the first member.
    /// </summary>
    public enum ShipStatus
    {
        Availiable,
        Destroyed,
        TemporyRemoved,
        Sold,
    }

    [SerializeField] public DateTime LaunchedTime;
    [SerializeField] public int Battle;
    [SerializeField] public int Win;
    [SerializeField] public int Retreat;
    [SerializeField] public int Kill;
    [SerializeField] public int Capsize;
    [SerializeField] public ShipStatus Status;
    /// <summary>
    /// Defaults to 0, the first entry of Presets.
    /// </summary>
    [SerializeField] public int SelectingPresetIndex = 0;
    [SerializeField] public bool DeployFighter = true;
    /// <summary>
    /// Five presets, each with four FiringChainTypes slots all set to All. PlayerShipDetail reads
    /// and replaces them by preset index, so on a default record the valid indices are 0 to 4.
    /// </summary>
    [SerializeField] public PluggableAI.FiringChainTypes[][] Presets = {
        new PluggableAI.FiringChainTypes[]
        {
            PluggableAI.FiringChainTypes.All,
            PluggableAI.FiringChainTypes.All,
            PluggableAI.FiringChainTypes.All,
            PluggableAI.FiringChainTypes.All,
        },
        new PluggableAI.FiringChainTypes[]
        {
            PluggableAI.FiringChainTypes.All,
            PluggableAI.FiringChainTypes.All,
            PluggableAI.FiringChainTypes.All,
            PluggableAI.FiringChainTypes.All,
        },
        new PluggableAI.FiringChainTypes[]
        {
            PluggableAI.FiringChainTypes.All,
            PluggableAI.FiringChainTypes.All,
            PluggableAI.FiringChainTypes.All,
            PluggableAI.FiringChainTypes.All,
        },
        new PluggableAI.FiringChainTypes[]
        {
            PluggableAI.FiringChainTypes.All,
            PluggableAI.FiringChainTypes.All,
            PluggableAI.FiringChainTypes.All,
            PluggableAI.FiringChainTypes.All,
        },
        new PluggableAI.FiringChainTypes[]
        {
            PluggableAI.FiringChainTypes.All,
            PluggableAI.FiringChainTypes.All,
            PluggableAI.FiringChainTypes.All,
            PluggableAI.FiringChainTypes.All,
        }};
    [SerializeField] public int EscortCommandId = 388;
    [SerializeField] public ItemLocation Location = new ItemLocation(LOCATION_TYPES.Warehouse, 0);
    /// <summary>
    /// Fuel, Ammo, Material, Crew and Morale default to -1, the same value PlayerShipDetail sets
    /// when it builds a record for a missing ship.
    /// </summary>
    [SerializeField] public int Fuel = -1;
    [SerializeField] public int Ammo = -1;
    [SerializeField] public int Material = -1;
    [SerializeField] public int Crew = -1;
    [SerializeField] public int Morale = -1;
    /// <summary>
    /// -1 is also what SetTransferLocation writes when it is called without a time.
    /// </summary>
    [SerializeField] public long TimeTransferred = -1;
    [SerializeField] public ItemLocation ToLocation = new ItemLocation(LOCATION_TYPES.Warehouse, 0);


    public override string ToString() => JsonWriter.Serialize(this);

    public override void DrawEditor(DataboxObject _databox)
    {
        using (new GUILayout.VerticalScope())
        {
            // Day and month names come from the current culture.
            GUILayout.Label($"LaunchedTime : {LaunchedTime.ToString("dddd, dd MMMM yyyy HH:mm:ss")}");
            GUILayout.Label($"Battle : {Battle}");
            GUILayout.Label($"Win : {Win}");
            GUILayout.Label($"Retreat : {Retreat}");
            GUILayout.Label($"Kill : {Kill}");
            GUILayout.Label($"Capsize : {Capsize}");
            GUILayout.Label($"Status : {Status}");
            GUILayout.Label($"SelectingPresetIndex : {SelectingPresetIndex}");
            GUILayout.Label($"Presets : {Presets.ToString()}");
            GUILayout.Label($"Fighter : {DeployFighter}");
            GUILayout.Label($"Escort Command : {EscortCommandId}");
            GUILayout.Label($"Location : {Location.LocationString()}");
            GUILayout.Label($"Fuel : {Fuel}");
            GUILayout.Label($"Ammo : {Ammo}");
            GUILayout.Label($"Material : {Material}");
            GUILayout.Label($"Crew : {Crew}");
            GUILayout.Label($"Morale : {Morale}");
        }
    }
}
