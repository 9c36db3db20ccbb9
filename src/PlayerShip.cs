/*
 * Stores ships by index in a Ships table. GetAllShips serves a cached list, rebuilt only after a
 * load, a SetShip call or a reset marks it dirty.
 */
using Databox;
using System.Collections.Generic;

public class PlayerShip : BasePlayerSaveObject
{
    readonly string shipTableName = "Ships";
    readonly string shipValueName = "Ship";
    bool isDataDirty = false;
    /// <summary>
    /// The same list instance is returned every time and refilled in place, so a held reference
    /// changes on the next rebuild.
    /// </summary>
    readonly List<ShipData> output = new List<ShipData>();

    public override void Load(string path)
    {
        isDataDirty = true;
        base.Load(path);
    }

    public override void LoadRuntime(string path, string refNameReal)
    {
        isDataDirty = true;
        base.LoadRuntime(path, refNameReal);
    }

    public ShipData GetShip(int shipIndex)
    {
        // The index becomes the entry name as its decimal string.
        return GetShipData(shipTableName, shipIndex.ToString(), shipValueName);
    }

    public void SetShip(int shipIndex, ShipData shipData)
    {
        isDataDirty = true;
        SetShipData(shipTableName, shipIndex.ToString(), shipValueName, shipData);
    }

    public List<ShipData> GetAllShips()
    {
        if(isDataDirty)
        {
            output.Clear();

            if(IsDatabaseContainTable(shipTableName))
            {
                foreach (var entry in GetEntryList(shipTableName))
                {
                    output.Add(GetShipData(shipTableName, entry, shipValueName));
                }
            }

            isDataDirty = false;
        }

        return output;
    }

    public override void CreateDefault()
    {
        Clear();
        isDataDirty = true;
    }
}
