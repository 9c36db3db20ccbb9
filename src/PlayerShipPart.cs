/*
 * Keeps each ship's part list in a table named by the ship index. Each part is one entry keyed by
 * its UUID under the value name Part, and the list is cached in memory per index. Reads fill the
 * cache on first use, writes replace the table and the cached list together, and Load and
 * CreateDefault drop the cache.
 */
using GameData.ShipParts;
using System.Collections.Generic;
using UnityEngine;
using PlayerData.Inventory;

public class PlayerShipPart : BasePlayerSaveObject
{

    private readonly string shipPartValueName = "Part";
    private readonly Dictionary<int, List<PartSaveData>> cachePartSaveData = new Dictionary<int, List<PartSaveData>>();

    public override void Load(string path)
    {
        cachePartSaveData.Clear();
        base.Load(path);
    }

    public List<PartSaveData> GetPartSaveDataList(int shipIndex, bool forceDirty = false)
    {
        // The non-short-circuit | still yields true when either side is true. forceDirty rebuilds
        // from the store even when a cached list exists.
        if (!cachePartSaveData.ContainsKey(shipIndex) | forceDirty)
        {
            string tableNameUsed = shipIndex.ToString();

            List<PartSaveData> partSaveDataList = new List<PartSaveData>();
            if (IsDatabaseContainTable(tableNameUsed))
            {
                var entriesIndex = GetEntryList(tableNameUsed);
                foreach (string entryIndex in entriesIndex)
                {
                    var partSaveData = GetPartSaveData(tableNameUsed, entryIndex, shipPartValueName);
                    partSaveDataList.Add(partSaveData);
                }
            }
            cachePartSaveData[shipIndex] = partSaveDataList;
        }

        return cachePartSaveData[shipIndex];

    }

    public void SetPartSaveDataList(int shipIndex, List<PartSaveData> partSaveDataList)
    {
        // Removing the table first deletes parts that are absent from the new list. Parts sharing
        // a UUID collapse into one stored entry, while the cache keeps both.
        RemoveTable(shipIndex.ToString());

        foreach (var part in partSaveDataList)
        {
            SetPartSaveData(shipIndex.ToString(), part.UUID.ToString(), shipPartValueName, part);
        }

        // The caller's list instance is cached as is, so later edits to it show in
        // GetPartSaveDataList without being written to the store.
        cachePartSaveData[shipIndex] = partSaveDataList;

    }

    public override void CreateDefault()
    {
        Clear();
        cachePartSaveData.Clear();
    }


}
