using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the runtime copy of every act's progress, built from the default table and the player's
/// save, and keeps the save in step whenever an unlock changes.
/// </summary>
public class StoryLineManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; the last instance to wake wins.
    /// </summary>
    public static StoryLineManager Inst;

    public static string TableName = "StoryLineProgressTable";
    private readonly string dataCenterRefName = "storyline";

    [Header("Debug")] [SerializeField] 
    private List<StoryLineData> runTimeStorylineDataList = new List<StoryLineData>();

    public StoryLineData currentAct = null;

    private void Awake()
    {
        Inst = this; 
    }
    

    public List<StoryLineData> GetStoryline()
    {
        return runTimeStorylineDataList;
    }
    
    /// <summary>
    /// New session: every act starts from the default table, and the first entry in table order
    /// becomes the current act.
    /// </summary>
    public void CreateDefault()
    {
        //Initial setup; Populate a session
        runTimeStorylineDataList.Clear();
        currentAct = null;
        GameDataCenter.Inst.Load(dataCenterRefName);

        ICollection<string> dataEntries = GameDataCenter.Inst.GetEntryList(dataCenterRefName, TableName);
        foreach (var entry in dataEntries)
        {

            StoryLineData data = new StoryLineData(dataCenterRefName, entry, TableName);
            // Each default act is written into the session save, so the save holds an entry per
            // act from the start.
            PlayerManager.Inst.GameSession.SetStorylineSaveData(data);
            
            runTimeStorylineDataList.Add(data);
            if (currentAct == null)
            {
                currentAct = data;
            }
        }
    }

    //When we load a session; we load the progress over and appeased new modifications according to design.
    //In case some game progress data is missing (from old save data)
    public void UpdateStorylineDataOnSessionLoaded()
    {
        //Setup default data reference
        currentAct = null;
        // Table is reloaded so defaults reflect the current design, not whatever was loaded
        // earlier.
        GameDataCenter.Inst.Load(dataCenterRefName);
        runTimeStorylineDataList.Clear();
        ICollection<string> dataEntries = GameDataCenter.Inst.GetEntryList(dataCenterRefName, TableName);
        //For every data entry listed as default
        foreach (var entry in dataEntries)
        {
            StoryLineData defaultData = new StoryLineData(dataCenterRefName, entry, TableName);
            
            StoryLineData perPlayerSaveData = PlayerManager.Inst.GameSession.GetStoryLineProgressViaActID(defaultData.ActID);
            //crosscheck with player's individual storyline progress and if exist, we replace it.
            if (perPlayerSaveData != null)
            {
                // Unlock conditions are merged first, so the act-unlock check further down sees
                // the current design's conditions.
                CrossCheckSaveDataWithDefaultForMissingItems(ref perPlayerSaveData.ActUnlockItemIDList, defaultData.ActUnlockItemIDList);
                //Replace the display name if changed from old log
                if (perPlayerSaveData.ActNameLocID != defaultData.ActNameLocID)
                {
                    perPlayerSaveData.ActNameLocID = defaultData.ActNameLocID;
                }

                if (perPlayerSaveData.ActImageID != defaultData.ActImageID)
                {
                    perPlayerSaveData.ActImageID = defaultData.ActImageID;
                }

                if (perPlayerSaveData.ActDesLocalized != defaultData.ActDesLocalized)
                {
                    perPlayerSaveData.ActDesLocalized = defaultData.ActDesLocalized;
                }
                
                //Replace the function list if changed from old log
                CrossCheckSaveDataWithDefaultForMissingItems(ref perPlayerSaveData.FunctionList, defaultData.FunctionList);
                //Replace the function highlighted items ID list if changed from old log
                CrossCheckSaveDataWithDefaultForMissingItems(ref perPlayerSaveData.FunctionHighlightedItemIDList, defaultData.FunctionHighlightedItemIDList);
                //Replace the hostile loc id if changed
                if (perPlayerSaveData.HostileLocID != defaultData.HostileLocID)
                {
                    perPlayerSaveData.HostileLocID = defaultData.HostileLocID;
                }
                
                //Replace the hostile list if changed from old log
                CrossCheckSaveDataWithDefaultForMissingItems(ref perPlayerSaveData.HostileUnlockItemIDList, defaultData.HostileUnlockItemIDList);
                //Replace the officer list if changed from old log
                CrossCheckSaveDataWithDefaultForMissingItems(ref perPlayerSaveData.OfficersIDs, defaultData.OfficersIDs);
                //Replace the permit list if changed from old log
                CrossCheckSaveDataWithDefaultForMissingItems(ref perPlayerSaveData.PermitsList, defaultData.PermitsList);
                //Replace the permit highlighted items ID list if changed from old log
                CrossCheckSaveDataWithDefaultForMissingItems(ref perPlayerSaveData.PermitsHighlightedItemIDList, defaultData.PermitsHighlightedItemIDList);
                //Replace the commission list if changed from old log
                CrossCheckSaveDataWithDefaultForMissingItems(ref perPlayerSaveData.CommissionQuestList, defaultData.CommissionQuestList);
                //Replace the commission highlighted items ID list if changed from old log
                CrossCheckSaveDataWithDefaultForMissingItems(ref perPlayerSaveData.CommissionQHighlightItemIDList, defaultData.CommissionQHighlightItemIDList);

                // Only ever clears IsUnlockedAct: if the design added a condition the player
                // lacks, a formerly unlocked act relocks. It never sets it true.
                foreach (var item in perPlayerSaveData.ActUnlockItemIDList)
                {
                    if (item.Unlocked == false)
                    {
                        perPlayerSaveData.IsUnlockedAct = false;
                        break;
                    }
                }
                //Transfer the replaced version
                defaultData = perPlayerSaveData;
            }
            
            //Record the updated result to progress save. Save it.
            PlayerManager.Inst.GameSession.SetStorylineSaveData(defaultData);
            runTimeStorylineDataList.Add(defaultData);
            
            // Current act comes from the saved flag; if no act has it set, currentAct stays null
            // until FindCurrentActWhenNull runs.
            if (defaultData.IsCurrentAct)
            {
                currentAct = defaultData;
            }
        }
    }

    /// <summary>
    /// Makes itemPairList match defaultList in membership while keeping saved entries (and their
    /// Unlocked state) that the default also contains. Matching uses Contains, so it depends on the
    /// pair type's equality.
    /// </summary>
    public void CrossCheckSaveDataWithDefaultForMissingItems(ref List<StorylineItemPair> itemPairList,
        List<StorylineItemPair> defaultList)
    {
        //First, remove not needed items.
        List<StorylineItemPair> cullList = new List<StorylineItemPair>();
        foreach (var listItem in itemPairList)
        {
            if (defaultList.Contains(listItem) == false)
            {
                cullList.Add(listItem);
            }
        }

        foreach (var item in cullList)
        {
            itemPairList.Remove(item);
        }
        
        //Second, Add missing items.
        foreach (var listItem in defaultList)
        {
            if (itemPairList.Contains(listItem) == false)
            {
                itemPairList.Add(listItem);
            }
        }
    }

    /// <summary>
    /// Merges per index: a missing or null slot takes the whole default list; otherwise that slot
    /// is merged like a flat list. Slots past the default's count are left as they are.
    /// </summary>
    public void CrossCheckSaveDataWithDefaultForMissingItems(ref List<List<StorylineItemPair>> listOfItemIDList, List<List<StorylineItemPair>> defaultList)
    {
        for (int i = 0; i < defaultList.Count; i++)
        {
            if (i >= listOfItemIDList.Count)
            {
                listOfItemIDList.Add(defaultList[i]);
                continue;
            }
            if (listOfItemIDList[i] == null)
            {
                listOfItemIDList[i] = defaultList[i];
                continue;
            }
            //First, remove not needed items.
            List<StorylineItemPair> cullList = new List<StorylineItemPair>();
            foreach (var listItem in listOfItemIDList[i])
            {
                if (defaultList[i].Contains(listItem) == false)
                {
                    cullList.Add(listItem);
                }
            }

            foreach (var item in cullList)
            {
                listOfItemIDList[i].Remove(item);
            }
        
            //Second, Add missing items.
            foreach (var listItem in defaultList[i])
            {
                if (listOfItemIDList[i].Contains(listItem) == false)
                {
                    listOfItemIDList[i].Add(listItem);
                }
            }
        }

    }
    
    public void CrossCheckSaveDataWithDefaultForMissingItems(ref List<StoryLineStringPair> stringPairList,
        List<StoryLineStringPair> defaultList)
    {
        //First, remove not needed items.
        List<StoryLineStringPair> cullList = new List<StoryLineStringPair>();
        foreach (var listItem in stringPairList)
        {
            if (defaultList.Contains(listItem) == false)
            {
                cullList.Add(listItem);
            }
        }

        foreach (var item in cullList)
        {
            stringPairList.Remove(item);
        }
        
        //Second, Add missing items.
        foreach (var listItem in defaultList)
        {
            if (stringPairList.Contains(listItem) == false)
            {
                stringPairList.Add(listItem);
            }
        }
    }

    public void CrossCheckSaveDataWithDefaultForMissingItems(ref List<StoryLineIntPair> intPairList,
        List<StoryLineIntPair> defaultList)
    {
        //First, remove not needed items.
        List<StoryLineIntPair> cullList = new List<StoryLineIntPair>();
        foreach (var listItem in intPairList)
        {
            if (defaultList.Contains(listItem) == false)
            {
                cullList.Add(listItem);
            }
        }

        foreach (var item in cullList)
        {
            intPairList.Remove(item);
        }
        
        //Second, Add missing items.
        foreach (var listItem in defaultList)
        {
            if (intPairList.Contains(listItem) == false)
            {
                intPairList.Add(listItem);
            }
        }
    }
    
    /// <summary>
    /// Replays unlocks for every item already in the inventory on load; UUIDs with no save entry or
    /// item data are skipped.
    /// </summary>
    public void CheckUpdateStoryLineItemOnInventoryLoaded(List<string> AllItemUUID)
    {
        //When load a session, all inventory items are created by uuid. We cross check the function here to see if we have unlocked something already.
        foreach (var uuid in AllItemUUID)
        {
            PlayerData.Inventory.ItemSaveData inven = ItemWorldManager.Inst.GetItemSaveByUUID(uuid);
            if( inven != null)
            {
                GameData.Item.ItemData item = GameItemManager.Inst.GetItemData(inven.Id);
                if (item != null)
                {
                    //Unlock Story line progress relevant to the item.
                    CheckUpdateStoryLineItem(item.Id);
                }
            }
          
        }
    }

    /// <summary>
    /// Marks every unlock entry matching itemID as unlocked across all acts and all categories, and
    /// saves only the acts that changed.
    /// </summary>
    public void CheckUpdateStoryLineItem(string itemID)
    {
        bool dirty = false;
        
        // found is not reset per act, so once any act matches, the act-unlock check in Step 2 also
        // runs for every act after it.
        bool found = false;
        
        foreach (var actStartSave in runTimeStorylineDataList)
        {
            // dirty is per act so that each act is saved only if it changed.
            dirty = false;
            
            
            //Step 1: Search through acts's unlock conditions and update if found id and set unlocked true.
            foreach (var pair in actStartSave.ActUnlockItemIDList)
            {
                if (pair.Unlocked == false && pair.ItemID == itemID)
                {
                    pair.Unlocked = true;
                    
                    if (dirty == false)
                    {
                        dirty = true;
                    }

                    if (found == false)
                    {
                        found = true;
                    }
                }
            }
            
            //If isUnlockedAct is found to be false; crosscheck if everything is unlocked.
            if ( found == true)
            {
                //Step 2: Set IsUnlockedAct dirty
                if (actStartSave.IsUnlockedAct == false)
                {
                    // An act unlocks only when every condition is met; an act with no conditions
                    // counts as met.
                    bool unlockedAct = true;
                    foreach (var pair in actStartSave.ActUnlockItemIDList)
                    {
                        if (pair.Unlocked == false)
                        {
                            unlockedAct = false;
                            break;
                        }
                    }

                    if (unlockedAct == true)
                    {
                        actStartSave.IsUnlockedAct = true;
                        
                        // A newly unlocked act stops being current; FindCurrentActWhenNull at the
                        // end picks the next one.
                        actStartSave.IsCurrentAct = false;
                        if (actStartSave == currentAct)
                        {
                            currentAct = null;
                        }
                        
                    }
                }
                else
                {
                    foreach (var pair in actStartSave.ActUnlockItemIDList)
                    {
                        if (pair.Unlocked == false)
                        {
                            actStartSave.IsUnlockedAct = false;
                            break;
                        }
                    }
                }
            }
            
            //Step 3: Search through functions's itemStatus list and if found id and having it as unlocked item update the parent item.
            foreach (var function in actStartSave.FunctionList)
            {
                foreach (var pair in function.ItemStatusList)
                {
                    if (pair.Unlocked == false && pair.ItemID == itemID)
                    {
                        pair.Unlocked = true;
                        //record dirty.
                        if (dirty == false)
                        {
                            dirty = true;
                        }
                    }
                }

                // A parent function unlocks once all its item statuses are; an empty status list
                // counts as all unlocked.
                if (function.Unlocked == false)
                {
                    if (function.ItemStatusList.All(x => x.Unlocked == true))
                    {
                        function.Unlocked = true;
                        //record dirty.
                        if (dirty == false)
                        {
                            dirty = true;
                        }
                    }
                }
            }
            
            //Search through functions's highlighted items and update if found id.
            foreach (var highlighted in actStartSave.FunctionHighlightedItemIDList)
            {
                foreach (var pair in highlighted)
                {
                    if (pair.Unlocked == false && pair.ItemID == itemID)
                    {
                        pair.Unlocked = true;
                        
                        if (dirty == false)
                        {
                            dirty = true;
                        }
                    }
                }
            }
            
            //Step 4: Search through Hostiles's itemStatus list and update if found id.
            foreach (var pair in actStartSave.HostileUnlockItemIDList)
            {
                if (pair.Unlocked == false && pair.ItemID == itemID )
                {
                    pair.Unlocked = true;
                    if (dirty == false)
                    {
                        dirty = true;
                    }
                }
            } 
            
            //Step 5: Search through permits's itemStatus list and if found id and having it as unlocked item update the parent item.
            foreach (var permit in actStartSave.PermitsList)
            {
                foreach (var pair in permit.ItemStatusList)
                {
                    if (pair.Unlocked == false && pair.ItemID == itemID)
                    {
                        pair.Unlocked = true;
                        if (dirty == false)
                        {
                            dirty = true;
                        }
                    }
                }

                if (permit.Unlocked == false)
                {
                    if (permit.ItemStatusList.All(x => x.Unlocked == true))
                    {
                        permit.Unlocked = true;
                        //record dirty.
                        if (dirty == false)
                        {
                            dirty = true;
                        }
                    }
                }
            }
            
            //Search through permits's highlighted items and update if found id.
            foreach (var highlighted in actStartSave.PermitsHighlightedItemIDList)
            {
                foreach (var pair in highlighted)
                {
                    if (pair.Unlocked == false && pair.ItemID == itemID)
                    {
                        pair.Unlocked = true;
                        
                        if (dirty == false)
                        {
                            dirty = true;
                        }
                    }
                }
            }
            
            //Step 6: Search through commissions's itemStatus list and if found id and having it as unlocked item update the parent item.
            foreach (var commission in actStartSave.CommissionQuestList)
            {
                foreach (var pair in commission.ItemStatusList)
                {
                    if (pair.Unlocked == false && pair.ItemID == itemID)
                    {
                        pair.Unlocked = true;
                        
                        if (dirty == false)
                        {
                            dirty = true;
                        }
                    }
                }

                if (commission.Unlocked == false)
                {
                    if (commission.ItemStatusList.All(x => x.Unlocked == true))
                    {
                        commission.Unlocked = true;
                        //record dirty.
                        if (dirty == false)
                        {
                            dirty = true;
                        }
                    }
                }
            }
            
            //Search through commissions's highlighted items and update if found id.
            foreach (var highlighted in actStartSave.CommissionQHighlightItemIDList)
            {
                foreach (var pair in highlighted)
                {
                    if (pair.Unlocked == false && pair.ItemID == itemID)
                    {
                        pair.Unlocked = true;
                        
                        if (dirty == false)
                        {
                            dirty = true;
                        }
                    }
                }
            }
            
            //Save to source.
            if (dirty == true)
            {
                PlayerManager.Inst.GameSession.SetStorylineSaveData(actStartSave);
            }
        }
        
        // Runs after all acts are updated, so the choice of current act sees every unlock from
        // this item.
        FindCurrentActWhenNull();
    }

    /// <summary>
    /// Runs when currentAct is null or more than one act is flagged current. It clears every
    /// IsCurrentAct flag, then, if needed, picks the first still-locked act in table order.
    /// </summary>
    private void FindCurrentActWhenNull()
    {
        if (runTimeStorylineDataList.FindAll(x => x.IsCurrentAct == true).Count > 1 || currentAct == null)
        {
            bool changed = false;
            
            if (runTimeStorylineDataList.FindAll(x => x.IsCurrentAct == true).Count > 1 && currentAct != null)
            {
                currentAct = null;
            }
        
            for (int i = 0; i < runTimeStorylineDataList.Count; i++)
            {
                changed = false;
                // Both branches clear the flag; any act flagged current is reset here.
                if (runTimeStorylineDataList[i].IsUnlockedAct == true && runTimeStorylineDataList[i].IsCurrentAct == true)
                {
                    runTimeStorylineDataList[i].IsCurrentAct = false;
                    if (changed == false)
                    {
                        changed = true;
                    }
                }
                else if(runTimeStorylineDataList[i].IsCurrentAct == true)
                {
                    runTimeStorylineDataList[i].IsCurrentAct = false;
                    if (changed == false)
                    {
                        changed = true;
                    }
                }
            
                if(changed)
                {
                    PlayerManager.Inst.GameSession.SetStorylineSaveData(runTimeStorylineDataList[i]);
                }
            }

            if (currentAct == null)
            {
                for (int i = 0; i < runTimeStorylineDataList.Count; i++)
                {
                    // If every act is unlocked, currentAct stays null.
                    if (runTimeStorylineDataList[i].IsUnlockedAct == false)
                    {
                        currentAct = runTimeStorylineDataList[i];
                        PlayerManager.Inst.GameSession.SetStorylineSaveData(runTimeStorylineDataList[i]);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marks officer entries matching baseID as unlocked in every act. Only the runtime data
    /// changes here; nothing is written to the session save.
    /// </summary>
    public void CheckUpdateStorylineOfficer(int baseID)
    {
        bool dirty = false;
        foreach (var actStartSave in runTimeStorylineDataList)
        {

            foreach (var pair in actStartSave.OfficersIDs)
            {
                if (pair.Main == baseID && pair.Unlocked == false)
                {
                    pair.Unlocked = true;
                    
                    if (dirty == false)
                    {
                        dirty = true;
                    }
                }
            }
            
        }
    }
    
    /// <summary>
    /// Ship entries are IDs of the form "Tship_&lt;number&gt;"; the number is a ship ID whose frame
    /// is compared with frameID.
    /// </summary>
    public void CheckUpdateStorylineShipAcquire(int frameID)
    {
        bool dirty = false;
        bool found = false;
        foreach (var actStartSave in runTimeStorylineDataList)
        {
            dirty = false;
            //Step 1: Search through acts's unlock conditions and update if found id and set unlocked true.
            foreach (var pair in actStartSave.ActUnlockItemIDList)
            {
                if (pair.Unlocked == false && pair.ItemID.Contains("Tship_"))
                {
                    // int.Parse throws if the text after the prefix is not a number, e.g.
                    // "Tship_12" gives 12.
                    int shipID = int.Parse(pair.ItemID.Substring("Tship_".Length));
                    ShipData shipDate = AirshipManager.Inst.GetShipDataByShipId(shipID);
                    // Assigns rather than sets true, so a non-matching frame leaves it false;
                    // dirty is still recorded even then.
                    pair.Unlocked = ( shipDate.FrameId == frameID);
                    
                    if (dirty == false)
                    {
                        dirty = true;
                    }

                    if (found == false)
                    {
                        found = true;
                    }
                }
            }
            
            //If isUnlockedAct is found to be false; crosscheck if everything is unlocked.
            if ( found == true)
            {
                //Step 2: Set IsUnlockedAct dirty
                if (actStartSave.IsUnlockedAct == false)
                {
                    if (actStartSave.ActUnlockItemIDList.All(x => x.Unlocked == true))
                    {
                        actStartSave.IsUnlockedAct = true;
                        
                        actStartSave.IsCurrentAct = false;
                    }
                    else if (currentAct == null || currentAct.IsUnlockedAct)
                    {
                        // Only the first act still locked once found is set takes over as current,
                        // and only when no locked act is current yet. Unlike the item path,
                        // FindCurrentActWhenNull is not called here.
                        actStartSave.IsCurrentAct = true;
                        currentAct = actStartSave;
                    }
                }
            }
            
            //Step 3: Search through function's itemStatus list and if found id and having it as unlocked item update the parent item.
            foreach (var function in actStartSave.FunctionList)
            {
                foreach (var pair in function.ItemStatusList)
                {
                    if (pair.Unlocked == false && pair.ItemID.Contains("Tship_"))
                    {
                        int shipID = int.Parse(pair.ItemID.Substring("Tship_".Length));
                        ShipData shipDate = AirshipManager.Inst.GetShipDataByShipId(shipID);
                        pair.Unlocked = ( shipDate.FrameId == frameID);
                        
                        //record dirty.
                        if (dirty == false)
                        {
                            dirty = true;
                        }
                    }
                }

                if (function.Unlocked == false)
                {
                    if (function.ItemStatusList.All(x => x.Unlocked == true))
                    {
                        function.Unlocked = true;
                        //record dirty.
                        if (dirty == false)
                        {
                            dirty = true;
                        }
                        
                    }
                }
            }
            
            //Search through function's highlighted items and update if found id.
            foreach (var highlighted in actStartSave.FunctionHighlightedItemIDList)
            {
                foreach (var pair in highlighted)
                {
                    if (pair.Unlocked == false && pair.ItemID.Contains("Tship_"))
                    {
                        int shipID = int.Parse(pair.ItemID.Substring("Tship_".Length));
                        ShipData shipDate = AirshipManager.Inst.GetShipDataByShipId(shipID);
                        pair.Unlocked = ( shipDate.FrameId == frameID);
                        
                        
                        if (dirty == false)
                        {
                            dirty = true;
                        }
                    }
                }
            }
            
            //Step 4: Search through hostile's itemStatus list and update if found id.
            foreach (var pair in actStartSave.HostileUnlockItemIDList)
            {
                if (pair.Unlocked == false && pair.ItemID.Contains("Tship_") )
                {
                    int shipID = int.Parse(pair.ItemID.Substring("Tship_".Length));
                    ShipData shipDate = AirshipManager.Inst.GetShipDataByShipId(shipID);
                    pair.Unlocked = ( shipDate.FrameId == frameID);

                    if (dirty == false)
                    {
                        dirty = true;
                    }
                }
            } 
            
            //Step 5: Search through permits's itemStatus list and if found id and having it as unlocked item update the parent item.
            foreach (var function in actStartSave.PermitsList)
            {
                foreach (var pair in function.ItemStatusList)
                {
                    if (pair.Unlocked == false && pair.ItemID.Contains("Tship_"))
                    {
                        int shipID = int.Parse(pair.ItemID.Substring("Tship_".Length));
                        ShipData shipDate = AirshipManager.Inst.GetShipDataByShipId(shipID);
                        pair.Unlocked = ( shipDate.FrameId == frameID);

                        if (dirty == false)
                        {
                            dirty = true;
                        }
                    }
                }

                if (function.Unlocked == false)
                {
                    if (function.ItemStatusList.All(x => x.Unlocked == true))
                    {
                        function.Unlocked = true;
                        //record dirty.
                        if (dirty == false)
                        {
                            dirty = true;
                        }
                    }
                }
            }
            
            //Search through permits's highlighted items and update if found id.
            foreach (var highlighted in actStartSave.PermitsHighlightedItemIDList)
            {
                foreach (var pair in highlighted)
                {
                    if (pair.Unlocked == false && pair.ItemID.Contains("Tship_"))
                    {
                        int shipID = int.Parse(pair.ItemID.Substring("Tship_".Length));
                        ShipData shipDate = AirshipManager.Inst.GetShipDataByShipId(shipID);
                        pair.Unlocked = ( shipDate.FrameId == frameID);

                        if (dirty == false)
                        {
                            dirty = true;
                        }
                    }
                }
            }
            
            //Step 6: Search through commissions's itemStatus list and if found id and having it as unlocked item update the parent item.
            foreach (var commission in actStartSave.CommissionQuestList)
            {
                foreach (var pair in commission.ItemStatusList)
                {
                    if (pair.Unlocked == false && pair.ItemID.Contains("Tship_"))
                    {
                        int shipID = int.Parse(pair.ItemID.Substring("Tship_".Length));
                        ShipData shipDate = AirshipManager.Inst.GetShipDataByShipId(shipID);
                        pair.Unlocked = ( shipDate.FrameId == frameID);
                        
                        
                        if (dirty == false)
                        {
                            dirty = true;
                        }
                    }
                }

                if (commission.Unlocked == false)
                {
                    if (commission.ItemStatusList.All(x => x.Unlocked == true))
                    {
                        commission.Unlocked = true;
                        //record dirty.
                        if (dirty == false)
                        {
                            dirty = true;
                        }
                        
                    }
                }
            }
            
            //Search through commissions's highlighted items and update if found id.
            foreach (var highlighted in actStartSave.CommissionQHighlightItemIDList)
            {
                foreach (var pair in highlighted)
                {
                    if (pair.Unlocked == false && pair.ItemID.Contains("Tship_"))
                    {
                        int shipID = int.Parse(pair.ItemID.Substring("Tship_".Length));
                        ShipData shipDate = AirshipManager.Inst.GetShipDataByShipId(shipID);
                        pair.Unlocked = ( shipDate.FrameId == frameID);

                        if (dirty == false)
                        {
                            dirty = true;
                        }
                    }
                }
            }
            
            //Save to source.
            if (dirty == true)
            {
                PlayerManager.Inst.GameSession.SetStorylineSaveData(actStartSave);
            }
        }
    }
}
