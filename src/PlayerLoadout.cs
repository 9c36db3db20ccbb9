/*
 * Keeps the player's loadout ships, a parallel list of ship details, and a sorted whitelist of
 * airframe IDs in the account store. The same index i identifies the ship entry, the detail entry
 * and a part table named i.ToString(). Load rebuilds the lists from the store, derives the
 * whitelist from the ships if its table is absent, and fills in missing ship costs. OnBeforeSave
 * writes the lists back under their indices. Removal marks a ship obsolete rather than deleting
 * it, so the indices stay aligned.
 */
using System.Collections.Generic;
using UnityEngine;
using GameData.ShipParts;

public class PlayerLoadout : BaseAccountManager
{
    private readonly string loadoutShipTableName = "LoadoutShips";
    private readonly string loadoutShipValueName = "LoadoutShip";

    private readonly string loadoutShipDetailTableName = "LoadoutShipDetails";
    private readonly string loadoutShipDetailValueName = "LoadoutShipDetail";

    private readonly string loadoutShipPartValueName = "LoadoutPart";

    private readonly string loadoutWhitelistTableName = "WhiteListAirframeIDs";
    private readonly string whilteListValueName = "AirframeID";
    private readonly string whilteListEntryName = "PVPWhiteList";

    /// <summary>
    /// Index-aligned with loadoutShipDetails and with the part tables named by index.
    /// </summary>
    private List<ShipData> loadoutShips;
    private List<ShipDetailData> loadoutShipDetails;

    private int currentSelectedIndex;
    /// <summary>
    /// Load resets both escort indices to -1.
    /// </summary>
    private int firstEscortSelectedIndex;
    private int secondEscortSelectedIndex;

    /// <summary>
    /// Used by the preset methods whenever the ship ID passed in is -1.
    /// </summary>
    private ShipData currentLoadoutData;
    private ShipDetailData currentLoadoutDetailData;

    private List<int> whiteListAirframeIDs; //equal to a shipID

    #region Get & Set
    public int CurrentSelectedIndex
    {
        get { return currentSelectedIndex; }
        set { currentSelectedIndex = value; }
    }

    public ShipData CurrentLoadoutData
    {
        get { return currentLoadoutData; }
        set { currentLoadoutData = value; }
    }

    public ShipDetailData CurrentLoadoutDetailData
    {
        get { return currentLoadoutDetailData; }
        set { currentLoadoutDetailData = value; }
    }

    public int FirstEscortSelectedIndex
    {
        get { return firstEscortSelectedIndex; }
        set { firstEscortSelectedIndex = value;  }
    }

    public int SecondEscortSelectedIndex
    {
        get { return secondEscortSelectedIndex; }
        set { secondEscortSelectedIndex = value; }
    }

    #endregion


    #region Utility

    /// <summary>
    /// Adds the frame only if it is absent, keeps the list sorted, and saves immediately.
    /// </summary>
    public void AddAirframeToWhitelist(int frameID)
    {
        if (whiteListAirframeIDs.Contains(frameID) == false)
        {
            this.whiteListAirframeIDs.Add(frameID);
            this.whiteListAirframeIDs.Sort();

            AutoSave(false);
        }
    }

    /// <summary>
    /// Returns the live list rather than a copy, so changes made by callers alter what is saved.
    /// </summary>
    public List<ShipData> AllLoadoutData()
    {
        return loadoutShips;
    }

    public List<ShipDetailData> AllLoadoutDeatilData()
    {
        return loadoutShipDetails;
    }

    public List<int> AllWhitelistedAirframes()
    {
        return whiteListAirframeIDs;
    }

    #endregion

    /// <summary>
    /// Each list is appended in the order GetEntryList yields. A missing table leaves that list
    /// empty.
    /// </summary>
    public override void Load(string path)
    {
        base.Load(path);

        this.firstEscortSelectedIndex = this.secondEscortSelectedIndex = -1;

        this.loadoutShips = new List<ShipData>();
        if (this.IsDatabaseContainTable(loadoutShipTableName))
        {
            foreach (string initIndex in this.GetEntryList(loadoutShipTableName))
            {
                this.loadoutShips.Add(this.GetShipData(loadoutShipTableName, initIndex, loadoutShipValueName));
            }
        }

        this.loadoutShipDetails = new List<ShipDetailData>();
        if (this.IsDatabaseContainTable(loadoutShipDetailTableName))
        {
            foreach (string initIndex in this.GetEntryList(loadoutShipDetailTableName))
            {
                this.loadoutShipDetails.Add(this.GetShipDetailData(loadoutShipDetailTableName, initIndex, loadoutShipDetailValueName));
            }
        }

        this.whiteListAirframeIDs = new List<int>();
        if (this.IsDatabaseContainTable(loadoutWhitelistTableName))
        {
            // When the table is absent, the whitelist is built from the distinct frame IDs of the
            // loaded ships and saved. For example, frames 7, 3, 7 become [3, 7].
            this.whiteListAirframeIDs = this.GetIntList(loadoutWhitelistTableName, whilteListEntryName, whilteListValueName);
        }
        else
        {
            for (int i = 0; i < this.loadoutShips.Count; i++)
            {
                if (whiteListAirframeIDs.Contains(this.loadoutShips[i].FrameId) == false)
                {
                    this.whiteListAirframeIDs.Add(this.loadoutShips[i].FrameId);
                }
            }
            this.whiteListAirframeIDs.Sort();

            SetIntList(loadoutWhitelistTableName, whilteListEntryName, whilteListValueName,whiteListAirframeIDs);
        }

        //Check if the shipData contains correct money values
        this.VerifyShipCost();
        
    }

    /// <summary>
    /// Clears the store before adding three default ships with fixed origin IDs, so they take
    /// indices 0 to 2, then saves.
    /// </summary>
    public override void CreateDefault()
    {
        this.Clear();

        this.loadoutShips = new List<ShipData>();
        this.loadoutShipDetails = new List<ShipDetailData>();
        this.whiteListAirframeIDs = new List<int>();

        AddNewLoadoutToPlayer(HomeNationPanel.Inst.homeNationData.defaultShipId_AK, "default_1");
        AddNewLoadoutToPlayer(HomeNationPanel.Inst.homeNationData.defaultShipId_NVR, "default_2");
        AddNewLoadoutToPlayer(HomeNationPanel.Inst.homeNationData.defaultShipId_TC, "default_3");

        this.AutoSave(false);
    }

    /// <summary>
    /// Part rows come from the table named by the ship index. If there is no such table, the result
    /// is an empty list.
    /// </summary>
    public List<PartSaveData> GetPartSaveDataList(int shipIndex)
    {
        List<PartSaveData> data = new List<PartSaveData>();
        if (this.IsDatabaseContainTable(shipIndex.ToString()))
        {
            foreach (string initIndex in this.GetEntryList(shipIndex.ToString()))
            {
                data.Add(this.GetPartSaveData(shipIndex.ToString(), initIndex, loadoutShipPartValueName));
            }
        }
        return data;
    }

    /// <summary>
    /// Drops the whole table first, so a shorter list leaves no stale rows. For example, 5 old
    /// parts replaced by 3 new ones leaves only rows 0 to 2.
    /// </summary>
    public void SetPartSaveDataList(int shipIndex, List<PartSaveData> partSaveDataList)
    {
        this.RemoveTable(shipIndex.ToString());
        int tableIndex = 0;
        foreach (PartSaveData data in partSaveDataList)
        {
            this.SetPartSaveData(shipIndex.ToString(), tableIndex.ToString(), loadoutShipPartValueName, data);
            tableIndex++;
        }
    }

    /// <summary>
    /// Copies the name and frame from the catalog ship. It uses the given origin ID, or generates a
    /// "loadout_" name when the ID is empty.
    /// </summary>
    public void AddNewLoadoutToPlayer(int shipID, string originId = "")
    {
        //Add shipData
        ShipData originShipData = AirshipManager.Inst.GetShipDataByShipId(shipID);
        ShipData newData = new ShipData
        {
            ShipName = originShipData.GetShipName(),
            FrameId = originShipData.FrameId,
            OriginId = originId != "" ? originId : GenerateShipOriginName("loadout_"),
            ShipColor1 = Color.white,
            ShipColor2 = Color.white
        };

        //Record the whitelisted airframe
        whiteListAirframeIDs.Add(newData.FrameId);

        loadoutShips.Add(newData);

        //Add shipDetail
        ShipDetailData newDeatailData = new ShipDetailData
        {
            LaunchedTime = System.DateTime.Now.Date
        };
        loadoutShipDetails.Add(newDeatailData);

        //Add partSaveData
        List<PartSaveData> newPartSaveData = ShipPartLayoutDataManager.Inst.GetShipPartLayout(shipID);
        // The new ship is last in the list, so its part table is named by Count - 1. This must run
        // after the Add above.
        int shipDataIndex = loadoutShips.Count - 1;
        this.SetPartSaveDataList(shipDataIndex, newPartSaveData);

        // Marks the data as changed without saving. CreateDefault saves after its three additions.
        this.isDataChanged = true;
    }

    /// <summary>
    /// shipID is used as a list index. The entry stays in the lists so that later indices keep
    /// matching their details and part tables. Only its part table is dropped, and the change is
    /// saved at once.
    /// </summary>
    public void RemoveLoadoutByShipID(int shipID)
    {
        //Make sure the loadout is NOT removed, only set the obsolete to true
        loadoutShips[shipID].isObsolete = true;

        this.RemoveTable(shipID.ToString());

        this.isDataChanged = true;
        this.AutoSave(false);
    }

    /// <summary>
    /// Appends the ship and its details at the same index, and writes its parts under that index.
    /// The whitelist grows only for a new frame.
    /// </summary>
    public void CreateNewLoadoutFromAirframeData(ShipData shipData, ShipDetailData shipDetail, List<PartSaveData> shipPartSaveData)
    {
        loadoutShips.Add(shipData);

        //Record the whitelisted airframe
        if (whiteListAirframeIDs.Contains(shipData.FrameId) == false)
        {
            whiteListAirframeIDs.Add(shipData.FrameId);
        }
        loadoutShipDetails.Add(shipDetail);
        int index = loadoutShips.Count - 1;
        SetPartSaveDataList(index, shipPartSaveData);
        this.isDataChanged = true;
    }

    /// <summary>
    /// Tries originName followed by 0, 1, and so on. On any match it increments and rescans from
    /// the first ship. For example, with loadout_0 and loadout_1 taken, it returns loadout_2.
    /// </summary>
    public string GenerateShipOriginName(string originName)
    {
        int index = 0;
        string newName = "";

        bool nameTaken;
        do
        {
            nameTaken = false;
            foreach (ShipData data in this.loadoutShips)
            {
                newName = originName + index.ToString();
                if (data.OriginId == newName)
                {
                    nameTaken = true;
                    index++;
                    break;
                }
            }
        } while (nameTaken);

        return newName;
    }

    public PluggableAI.FiringChainTypes[] GetPresetByShipID(int shipID, int presetIndex)
    {
        // A shipID of -1 reads the presets of currentLoadoutDetailData instead of a list entry.
        if (shipID != -1)
        {
            return loadoutShipDetails[shipID].Presets[presetIndex];
        }
        else
        {
            return this.currentLoadoutDetailData.Presets[presetIndex];
        }
    }

    public void SetFiringChainPresetDataByShipID(int shipID, int index, PluggableAI.FiringChainTypes[] preset)
    {
        if (shipID != -1)
        {
            loadoutShipDetails[shipID].Presets[index] = preset;
        }
        else
        {
            this.currentLoadoutDetailData.Presets[index] = preset;
        }   
    }

    /// <summary>
    /// Replaces all presets at once. A shipID of -1 changes nothing here.
    /// </summary>
    public void SetFiringChainPresetDataByShipID(int shipID, PluggableAI.FiringChainTypes[][] preset)
    {
        if (shipID != -1)
        {
            loadoutShipDetails[shipID].Presets = preset;
        }
    }

    protected override void OnBeforeSave()
    {
        // Entry names are the list indices, matching how Load and the part tables are keyed.
        // Obsolete ships are written too.
        for (int i = 0; i < this.loadoutShips.Count; i++)
        {
            this.SetShipData(loadoutShipTableName, i.ToString(), loadoutShipValueName, loadoutShips[i]);
        }

        for (int i = 0; i < this.loadoutShipDetails.Count; i++)
        {
            this.SetShipDetailData(loadoutShipDetailTableName, i.ToString(), loadoutShipDetailValueName, loadoutShipDetails[i]);
        }

        this.SetIntList(loadoutWhitelistTableName, whilteListEntryName, whilteListValueName, whiteListAirframeIDs);
    }

    /// <summary>
    /// A ShipCost of 0 is treated as unset. It is replaced by the sum of each part's MedianPrice
    /// and saved straight away; for example, parts priced 100 and 250 give 350. A ship with no part
    /// table stays at 0 and is checked again on the next load.
    /// </summary>
    private void VerifyShipCost()
    {
        //Check if the shipData contains correct money values
        //since the price of the ship is sum of different part, so its easier to find it using the GameItem and Airframe DB
        for (int i = 0; i < loadoutShips.Count; i++)
        {
            if (loadoutShips[i].ShipCost == 0)
            {
                List<PartSaveData> saveData = GetPartSaveDataList(i);
                int priceSum = 0;

                foreach (PartSaveData eachPart in saveData)
                {
                    int medianCost = GameItemManager.Inst.GetItemData(eachPart.PartID).MedianPrice;
                    priceSum += medianCost;
                }

                loadoutShips[i].ShipCost = priceSum;
                SetShipData(loadoutShipTableName, i.ToString(), loadoutShipValueName, loadoutShips[i]);
            }
        }
    }
}
