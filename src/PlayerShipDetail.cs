/*
 * Stores one ShipDetailData record per ship in the player save, in the ShipDetails table, with the
 * ship index as the entry key and ShipDetail as the value name. Most writers follow one
 * read-modify-write pattern. Each fetches the record for an index, changes one field, writes the
 * whole record back and marks the cached list stale. GetAllShipDetails rebuilds a single reused
 * list only while that flag is set, and loading, resetting and every writer here set it. Before
 * each save it runs two fleet-resource updates after the base hook.
 */
using PlayerData.Inventory;
using System;
using System.Collections.Generic;
using UnityEngine;
using PluggableAI;

public class PlayerShipDetail : BasePlayerSaveObject
{
    private readonly string shipDetailTableName = "ShipDetails";
    private readonly string shipDetailValueName = "ShipDetail";
    /// <summary>
    /// Marks the list built by GetAllShipDetails as stale. It starts false, so on an object that
    /// was never loaded or reset the first call returns the empty list without reading the store.
    /// </summary>
    private bool isDetaDirty = false;

    /// <summary>
    /// One list reused by every GetAllShipDetails call. It is cleared and refilled in place, so a
    /// list a caller got earlier changes under them after the next rebuild.
    /// </summary>
    private readonly List<ShipDetailData> output = new List<ShipDetailData>();

    public override void Load(string path)
    {
        // Set before loading so the list built from the previous data is thrown away on the next
        // GetAllShipDetails.
        isDetaDirty = true;
        base.Load(path);
    }

    public override void LoadRuntime(string path, string refNameReal)
    {
        isDetaDirty = true;
        base.LoadRuntime(path, refNameReal);
    }

    protected override void OnBeforeSave()
    {
        // The base hook runs first, then the two fleet calls, so anything they change is in place
        // before the save goes on.
        base.OnBeforeSave();
        PlayerManager.Inst.Airship.FleetResource.UpdateFleetShipDetailMorale();
        PlayerManager.Inst.Airship.FleetResource.SpendResourceToFleetShipDetail(-1);
    }

    public ShipDetailData GetShipDetail(int shipIndex)
    {
        return GetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName);
    }
    public void SetShipDetail(int shipIndex, ShipDetailData shipDetailData)
    {
        SetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName, shipDetailData);
        isDetaDirty = true;
    }
    /// <summary>
    /// Same write as SetShipDetail plus SetDataChanged, which no other writer in this class calls.
    /// </summary>
    public void SetShipDetailAndSetDataChanged(int shipIndex, ShipDetailData shipDetailData)
    {
        SetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName, shipDetailData);
        isDetaDirty = true;
        SetDataChanged();
    }
    /// <summary>
    /// Records come back in the order GetEntryList yields entries, not sorted by ship index. A
    /// missing table gives an empty list.
    /// </summary>
    public List<ShipDetailData> GetAllShipDetails()
    {
        if (isDetaDirty)
        {
            output.Clear();
            if (IsDatabaseContainTable(shipDetailTableName))
            {
                foreach (string entry in GetEntryList(shipDetailTableName))
                {
                    output.Add(GetShipDetailData(shipDetailTableName, entry, shipDetailValueName));
                }
            }
            isDetaDirty = false;

        }
        return output;

    }
    /// <summary>
    /// Returns a position in the list from GetAllShipDetails, or -1 when the record is not in it.
    /// </summary>
    public int GetShipIndexByShipDetailData(ShipDetailData detailData)
    {
        return GetAllShipDetails().IndexOf(detailData);
    }
    /// <summary>
    /// A shipIndex of -1 logs an error and returns null. A missing record is logged, replaced by a
    /// new one with the era date, Ship location slot 0 and -1 supplies, and stored through
    /// SetShipDetail, so the default presets are returned.
    /// </summary>
    public FiringChainTypes[] GetFiringChainPreset(int shipIndex, int presetIndex)
    {
        if (shipIndex == -1)
        {
            Debug.LogError($"Tried GetFiringChainPreset from shipIndex: {shipIndex} | presetIndex: {presetIndex} failed".InColor(Color.red));
            return null;
        }
        var loadedData = GetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName);
        if (loadedData == null)
        {
            Debug.LogError($"Tried GetFiringChainPreset from shipIndex: {shipIndex} | presetIndex: {presetIndex} failed".InColor(Color.red));
            ShipDetailData temp = new ShipDetailData()
            {
                LaunchedTime = ServerTime.Inst.GetEraDateTime().Date,
                Location = new ItemLocation(LOCATION_TYPES.Ship, 0),
                Fuel = -1,
                Ammo = -1,
                Material = -1,
                Crew = -1,
                Morale = -1
            };
            SetShipDetail(shipIndex, temp);
            loadedData = temp;
        }
        // presetIndex must lie within Presets. A default record has five, so 0 to 4; for example,
        // 2 gives the third four-slot array.
        return loadedData.Presets[presetIndex];
    }
    /// <summary>
    /// Replaces one whole preset array, so the record for shipIndex must already exist.
    /// </summary>
    public void SetFiringChainPresetData(int shipIndex, int index, FiringChainTypes[] preset)
    {
        var loadedData = GetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName);
        loadedData.Presets[index] = preset;
        SetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName, loadedData);
        isDetaDirty = true;
    }
    /// <summary>
    /// Read-modify-write: a stored Battle of 3 becomes 4 and the full record is written back.
    /// IncreaseWin, IncreaseRetreat, IncreaseKill and IncreaseCapsize do the same to their own
    /// counter.
    /// </summary>
    public void IncreaseBattle(int shipIndex)
    {
        var loadedData = GetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName);
        loadedData.Battle++;
        SetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName, loadedData);
        isDetaDirty = true;
    }
    public void IncreaseWin(int shipIndex)
    {
        var loadedData = GetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName);
        loadedData.Win++;
        SetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName, loadedData);
        isDetaDirty = true;
    }
    public void IncreaseRetreat(int shipIndex)
    {
        var loadedData = GetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName);
        loadedData.Retreat++;
        SetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName, loadedData);
        isDetaDirty = true;
    }
    public void IncreaseKill(int shipIndex)
    {
        var loadedData = GetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName);
        loadedData.Kill++;
        SetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName, loadedData);
        isDetaDirty = true;
    }
    public void IncreaseCapsize(int shipIndex)
    {
        var loadedData = GetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName);
        loadedData.Capsize++;
        SetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName, loadedData);
        isDetaDirty = true;
    }
    public void SetLocation(int shipIndex, ItemLocation location)
    {
        var loadedData = GetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName);
        loadedData.Location = location;
        SetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName, loadedData);
        isDetaDirty = true;
    }
    public void SetStatus(int shipIndex, ShipDetailData.ShipStatus status)
    {
        var loadedData = GetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName);
        loadedData.Status = status;
        SetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName, loadedData);
        isDetaDirty = true;
    }
    public void SetShipDeployFighter(int shipIndex, bool isOn)
    {
        var loadedData = GetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName);
        loadedData.DeployFighter = isOn;
        SetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName, loadedData);
        isDetaDirty = true;
    }
    public void SetShipEscortCommandId(int shipIndex, int skillId)
    {
        var loadedData = GetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName);
        loadedData.EscortCommandId = skillId;
        SetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName, loadedData);
        isDetaDirty = true;
    }
    /// <summary>
    /// Called with no arguments, it writes the default ItemLocation and -1, which clears the
    /// transfer fields.
    /// </summary>
    public void SetTransferLocation(int shipIndex, ItemLocation toLocation = default, long timeTransferred = -1)
    {
        var loadedData = GetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName);
        loadedData.ToLocation = toLocation;
        loadedData.TimeTransferred = timeTransferred;
        SetShipDetailData(shipDetailTableName, shipIndex.ToString(), shipDetailValueName, loadedData);
        isDetaDirty = true;
    }
    /// <summary>
    /// Clear empties the store. The flag makes the next GetAllShipDetails return an empty list
    /// instead of old records.
    /// </summary>
    public override void CreateDefault()
    {
        Clear();
        isDetaDirty = true;
    }
}
