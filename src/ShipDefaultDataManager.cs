/*
 * Keeps the editable default-ship lists, Ships and ShipDetails, matched to the "ship_default"
 * database. Awake loads the database and fills each list from its table only when that table
 * exists. SaveShipDefault works the other way: it removes each table, writes one entry per list
 * element with keys "0", "1" and so on, then saves the database once.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ShipDefaultDataManager : MonoBehaviour
{
    //Static Inst
    public static ShipDefaultDataManager Inst;

    //Database
    private readonly string refName = "ship_default";

    //Table Name
    private string shipTableName = "Ships";

    //Value Name
    private string shipValueName = "Ship";

    //Table Name
    private string shipDetailTableName = "ShipDetails";

    //Value Name
    private string shipDetailValueName = "ShipDetail";

    /// <summary>
    /// Public and filled in Awake, so edits made through these lists are what SaveShipDefault
    /// writes back.
    /// </summary>
    public List<ShipData> Ships;
    public List<ShipDetailData> ShipDetails;

    private void Awake()
    {
        Inst = this;
        GameDataCenter.Inst.Load(refName);
        Ships = new List<ShipData>();
        ShipDetails = new List<ShipDetailData>();

        // When a table is absent, its list is left empty and no lookup is made against that table.
        if (GameDataCenter.Inst.IsDatabaseContainTable(refName, shipTableName))
        {
            var idShips = GameDataCenter.Inst.GetEntryList(refName, shipTableName).ToArray();
            for (int i = 0; i < idShips.Length; i++)
            {
                // Each entry's ShipData is read from the single "Ship" column, so one column holds
                // the whole ship record.
                Ships.Add(GameDataCenter.Inst.GetShipData(refName, idShips[i], shipTableName, shipValueName));
            }
        }

        if (GameDataCenter.Inst.IsDatabaseContainTable(refName, shipDetailTableName))
        {
            var idShipDetails = GameDataCenter.Inst.GetEntryList(refName, shipDetailTableName).ToArray();
            for (int i = 0; i < idShipDetails.Length; i++)
            {
                ShipDetails.Add(GameDataCenter.Inst.GetShipDetailData(refName, idShipDetails[i], shipDetailTableName, shipDetailValueName));
            }
        }
    }

    public void SaveShipDefault()
    {
        //Ship Save
        GameDataCenter.Inst.RemoveTable(refName, shipTableName);
        // Entry IDs are rewritten from list positions, so the IDs loaded earlier are discarded. A
        // ship loaded under ID "7" at index 0 is saved as "0".
        for (int i = 0; i < Ships.Count; i++)
        {
            GameDataCenter.Inst.SetShipData(refName, i.ToString(), shipTableName, shipValueName, Ships[i]);
        }
        //Ship Detail Save
        GameDataCenter.Inst.RemoveTable(refName, shipDetailTableName);
        // Ship details are rekeyed in the same way, and a detail keeps no link to a ship except
        // its position.
        for (int i = 0; i < ShipDetails.Count; i++)
        {
            GameDataCenter.Inst.SetShipDetailData(refName, i.ToString(), shipDetailTableName, shipDetailValueName, ShipDetails[i]);
        }
        // The save comes after both tables are rewritten, so this one call stores both tables.
        GameDataCenter.Inst.Save(refName);
    }
}
