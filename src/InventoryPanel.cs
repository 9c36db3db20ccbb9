/*
 * Shows a paged grid of inventory buttons for either items or officers, reusing one fixed pool of
 * cloned toggle buttons built in Awake. A caller first picks the data set with SetItemsData or
 * SetOfficerData, which sorts it and gives the paging row the last page index. Each page change
 * calls back into OnUpdatePage, which refills the pool for the current page and rebuilds
 * inventoryButtonDict so it maps only the visible identifiers to their buttons. In item mode,
 * empty and filled slots are also marked by which ship's cargo range their overall index falls
 * into.
 */
using UnityEngine;
using UnityEngine.Events;
using Databox;
using System;
using System.Linq;
using UnityEngine.UI;
using System.Collections.Generic;
using GameData.Officers;
using GameData.Item;

public class InventoryPanel : MonoBehaviour
{
    /// <summary>
    /// Every pooled button is an Instantiate copy of this template, parented under the
    /// ToggleGroup's transform.
    /// </summary>
    [SerializeField] private PartInventoryButton partButtonTemplate;
    [SerializeField] private ToggleGroup partGrpParent;
    [SerializeField] private PagingRow pagingRow;

    /// <summary>
    /// Buttons per page, size of the pool, and the divisor in every page and index calculation, so
    /// changing it in the inspector changes all three.
    /// </summary>
    [SerializeField] private int MAX_PAGE_INVENTORY = 30;

    /// <summary>
    /// Rebuilt on every render, so it holds only the current page: item or officer UUID mapped to
    /// the button showing it.
    /// </summary>
    private Dictionary<int, PartInventoryButton> inventoryButtonDict = new Dictionary<int, PartInventoryButton>();
    /// <summary>
    /// Fixed pool filled once; pool slot i shows entry i of the current page, except where officer
    /// rendering shifts buttons past skipped entries.
    /// </summary>
    private List<PartInventoryButton> baseInventoryButtonList = new List<PartInventoryButton>();

    //current data add paging
    private Dictionary<int, OfficersData> currentOfficerData = null;
    /// <summary>
    /// Sorted map from a representative item UUID to its base item ID; display order follows the
    /// order its Keys enumerate in.
    /// </summary>
    private Dictionary<int, string> currentItemsData = null;
    /// <summary>
    /// Must hold every key of currentItemsData, because rendering indexes it by those keys; each
    /// value lists all UUIDs stacked under that key.
    /// </summary>
    private Dictionary<int, List<int>> currentItemStackList = null;

    /// <summary>
    /// Read when a toggle fires rather than at clone time, so SetDelegate still reaches buttons
    /// cloned before it was called.
    /// </summary>
    private UnityAction<PartInventoryButton> onClickAction;
    private UnityAction<PartInventoryButton> onDiselectAction;
    private UnityAction onEnterAction;

    /// <summary>
    /// -1 means no ship is chosen; cargo ranges are only computed for a chosen active or escort
    /// ship.
    /// </summary>
    private int selectingShipId = -1;

    private int maxPage;
    private PanelMode mode;
    /// <summary>
    /// Total cargo slots: indices past the item list but below this show as empty slots, indices at
    /// or above it are hidden.
    /// </summary>
    private int maxSpace = 0;
    /// <summary>
    /// Last flag passed to item rendering, replayed by OnUpdatePage so page changes keep it.
    /// </summary>
    bool tmpIsTransferMode;

    //Check for ship with escort slot inventory
    int flagshipOrSelectionShipTotalSlot = 0;
    /// <summary>
    /// The three counts lay out consecutive index ranges: flagship first, then first escort, then
    /// second escort; a flagship count of zero means not yet computed.
    /// </summary>
    int firstEscortTotalSlot = 0;
    int secondEscortTotalSlot = 0;

    /// <summary>
    /// When true, the counts are not computed here and stay as SetShipSlot set them, or zero.
    /// </summary>
    private bool isPVPLoadout;

    private void Awake()
    {
        // The pool is built before the paging callback is hooked, so a page change always finds
        // buttons to fill.
        GenerateInventoryItems();    
        pagingRow.SetupOnUpdatePage(OnUpdatePage);
    }

    private void Start() 
    {
        // Only the template is hidden; clones activate themselves in CloneButton, so this does not
        // affect the pool.
        partButtonTemplate.gameObject.SetActive(false);
    }

    public void GenerateInventoryItems()
    {
        // Keeps the pool at a fixed size; once any button exists, later calls do nothing.
        if (baseInventoryButtonList.Count > 0) return;

		for (int i = 0; i < MAX_PAGE_INVENTORY; i++)
		{
			PartInventoryButton newinventoryButton = CloneButton();
			baseInventoryButtonList.Add(newinventoryButton);
		}
	}

    public void SetDelegate(UnityAction<PartInventoryButton> call) 
    {
        onClickAction = call;
	}

    /// <summary>
    /// This delegate is passed to each button when it is cloned, so a value set after the pool
    /// exists reaches none of the existing buttons.
    /// </summary>
    public void SetDelegateEnter(UnityAction call) 
    {
        onEnterAction = call;
	}

    public void SetDelegateDiselect(UnityAction<PartInventoryButton> call)
    {
        onDiselectAction = call;
    }

    #region Setup Data

    public void SetOfficerData(Dictionary<int, OfficersData> data)
    {
        mode = PanelMode.Officers;
        // Officer mode has no ship context, so any earlier ship selection is cleared.
        selectingShipId = -1;
        currentOfficerData = data.GetSortedOfficersDataDict();
        // Example: 65 officers give (65 - 1) / 30 = 2, the last page index needed for indices 0 to
        // 64; an empty set gives 0 because -1 / 30 truncates to zero.
        maxPage = (currentOfficerData.Count - 1) / MAX_PAGE_INVENTORY;
        pagingRow.ReloadMaxpage(maxPage, false);
    }

    public void SetItemsData(Dictionary<int, string> data, int maxSpaceIn, int selectingShipIdIn = -1
        , bool isPVPLoadoutIn = false)
    {
        mode = PanelMode.Items;
        maxSpace = maxSpaceIn;
        selectingShipId = selectingShipIdIn;
        isPVPLoadout = isPVPLoadoutIn;

        //Reset ship slots
        flagshipOrSelectionShipTotalSlot = 0;
        // Zeroing forces the next item render to recompute the counts; if the counts come from
        // SetShipSlot, call it after this method, not before.
        firstEscortTotalSlot = 0;
        secondEscortTotalSlot = 0;

        currentItemsData = data.GetSortedItemsDataDict(out currentItemStackList, false);
        // With 10 items and maxSpace 45 the else branch gives 45 / 30 = 1, so pages 0 and 1 cover
        // indices 0 to 59 and 45 to 59 render hidden; with 70 items over 45 slots the list length
        // wins, (70 - 1) / 30 = 2.
        if (currentItemsData.Count > maxSpace)
        {
            maxPage = (currentItemsData.Count - 1) / MAX_PAGE_INVENTORY;
        }
        else
        {
            maxPage = maxSpace / MAX_PAGE_INVENTORY;
        }
        
        pagingRow.ReloadMaxpage(maxPage, false);
    }

    /// <summary>
    /// A nonzero flagship count supplied here also stops GenerateItemsButton from recomputing the
    /// counts.
    /// </summary>
    public void SetShipSlot(int flagshipOrSelectionShipTotalSlotIn, int firstEscortTotalSlotIn, int secondEscortTotalSlotIn)
    {
        flagshipOrSelectionShipTotalSlot = flagshipOrSelectionShipTotalSlotIn;
        firstEscortTotalSlot = firstEscortTotalSlotIn;
        secondEscortTotalSlot = secondEscortTotalSlotIn;
    }

    /// <summary>
    /// Searches only the current page's buttons, since the dictionary is rebuilt per render;
    /// returns the first match in enumeration order, or null.
    /// </summary>
    public PartInventoryButton CheckIsNextPartAvailable(string partId) 
    {
        foreach (var inventoryButton in inventoryButtonDict)
        {
            if (inventoryButton.Value.ItemId == partId) 
            {
                return inventoryButton.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// Called by the paging row after its page changes, replaying the last transfer flag.
    /// </summary>
    public void OnUpdatePage()
    {
        GenerateInventoryItems(tmpIsTransferMode);
	}
	#endregion

	/// <summary>
	/// Dispatches on the mode set by the last SetItemsData or SetOfficerData call; the flag only
	/// reaches item rendering.
	/// </summary>
	public void GenerateInventoryItems(bool isCanDisableSelect)
    {
        switch (mode)
        {
            case PanelMode.Items:
                GenerateItemsButton(isCanDisableSelect);
                break;
            case PanelMode.Officers:
                GenerateOfficerButton();
                break;
		}   
    }

	#region Setup/Reset
	public void SetToggleGrpEnable(bool isOn)
    {
        partGrpParent.enabled = isOn;
    }

    /// <summary>
    /// Only ship-part item buttons are touched; the property pattern also skips buttons whose
    /// ItemData is null, and each match costs one part-data lookup by ItemId.
    /// </summary>
    public void SetInventoryInteractionByType(PartTypes type, bool isInteractable) 
    {
        foreach (var button in inventoryButtonDict.Values)
        {
            if (button.ItemData is { Type: ItemTypes.ShipPart } && 
                PartManager.Inst.GetPartData(button.ItemId).PartType == type)
            {
                button.Toggle.interactable = isInteractable;
            }
        }
    }

    public void SetOfficerInventoryInteraction(bool isInteractable)
    {
        // Any button currently holding an officer is switched, whatever page rendering filled it.
        foreach (var button in inventoryButtonDict.Values)
		{
			if (button.Officer != null)
            {
                button.Toggle.interactable = isInteractable;
            }
        }
    }

    public void CancelSelect() 
    {
        // Passing true sends the toggles' change callbacks, so the selected button reports off and
        // the deselect delegate runs.
        partGrpParent.SetAllTogglesOff(true);
    }
	#endregion

	#region Instantiate Inventory Stuff
	private PartInventoryButton CloneButton()
    {
        PartInventoryButton clone = Instantiate(partButtonTemplate);
        clone.transform.SetParent(partGrpParent.transform, false);
        clone.gameObject.SetActive(true);
        clone.name = clone.name.Replace("*", "");

		clone.AddOnEnterListener(onEnterAction);
		// The lambda captures its own clone, so each delegate receives the button whose toggle
		// changed; on means selected, off means deselected.
		clone.Toggle.onValueChanged.AddListener((bool b) => 
        {
            if (b)
                onClickAction?.Invoke(clone);
            else
                onDiselectAction?.Invoke(clone);
        });
        return clone;
	}

    /// <summary>
    /// VIP officers are skipped without using a button: hideCount shifts later entries back onto
    /// the freed pool slot. Example: if the third entry on a page is VIP, the fourth officer lands
    /// in pool slot 2 and slot 29 is hidden at the end. The page still spans the same 30 data
    /// indices, so it shows fewer officers.
    /// </summary>
    private void GenerateOfficerButton()
    {
        inventoryButtonDict.Clear();

        List<int> uuidList = currentOfficerData.Keys.ToList();

        int hideCount = 0;

        for (int i = 0; i < MAX_PAGE_INVENTORY; i++)
        {
            var button = baseInventoryButtonList[i - hideCount];

            int index = i + pagingRow.CurrentPage * MAX_PAGE_INVENTORY;

            // Past the end of the data, the remaining pool buttons are hidden.
            if (index > uuidList.Count - 1)
            {
                button.SetToHidden();
                continue;
            }

			var data = currentOfficerData[uuidList[index]];

            if (data.OFFICERTYPES == OfficerTypes.VIP)
            {
                hideCount++;
                continue;//don't display player officerType
            }

			button.Officer = data;
            button.UUID = uuidList[index];
            button.SetSprite();
            inventoryButtonDict.Add(uuidList[index], button);

            var clearAbleNotify = button.ClearAbleNotify;
            if (clearAbleNotify != null)
            {
                clearAbleNotify.SetNotifyKey(button.Officer.ID.ToString());
                clearAbleNotify.TriggerDisplayNotify(null);
			}

			// Stays a fresh save when there is no player manager or the UUID is -1, and the
			// location check below then reads that fresh save.
			OfficerSaveData save = new OfficerSaveData();

			if (PlayerManager.Inst != null)
            {
                if (uuidList[index] != -1)
                    save = PlayerManager.Inst.Officers.GetOfficerSaveByUUID(uuidList[index].ToString());
            }

            // Only officers placed on a ship or in a facility get an assignment marker.
            if (save.Location.LocationType == PlayerData.Inventory.LOCATION_TYPES.Ship || save.Location.LocationType == PlayerData.Inventory.LOCATION_TYPES.Facility)
            {
                button.SetOfficerAssignment(save.Location);
            }
        }
        // Hides the pool tail left free by shifting; those buttons may still hold data from an
        // earlier render.
        if (hideCount > 0)
        {
            for (int i = MAX_PAGE_INVENTORY - hideCount; i < MAX_PAGE_INVENTORY; i++)
            { 
                var button = baseInventoryButtonList[i];
                button.SetToHidden();
			}
		}
	}

	private void GenerateItemsButton(bool isTransferMode) 
    {
        tmpIsTransferMode = isTransferMode;

		inventoryButtonDict.Clear();

        List<int> uuidList = currentItemsData.Keys.ToList();

        //Setup ship slot by selecting id
        if (!isPVPLoadout) 
        {
            // Runs only while the flagship count is zero, so once a nonzero count is found it is
            // kept across page changes until the next SetItemsData.
            if (flagshipOrSelectionShipTotalSlot == 0 && PlayerManager.Inst != null) 
            {
                // Only for the active ship or an escort (no ship selected is not an empty escort slot). The
                // flagship count always comes from the active ship, even when an escort is the one selected.
                if (selectingShipId != -1 && (selectingShipId == PlayerManager.Inst.Profile.ActiveShip || selectingShipId == PlayerManager.Inst.Profile.FirstEscortShipIndex || selectingShipId == PlayerManager.Inst.Profile.SecondEscortShipIndex))
                {
                    flagshipOrSelectionShipTotalSlot = PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.GetTotalCargoSpace();

                    // Each escort's capacity is its frame's base cargo plus the CargoSpace of
                    // every Storage and Protection part on it; an index of -1 means that escort
                    // slot is empty and its count stays zero.
                    if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
                    {
                        List<GameData.ShipParts.PartSaveData> firstEscortPartSave = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.FirstEscortShipIndex, false);
                        firstEscortTotalSlot = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.FirstEscortShipIndex].FrameId);
                        foreach (var partSave in firstEscortPartSave)
                        {
                            var partData = PartManager.Inst.GetPartData(partSave.Type, partSave.PartID);
                            if (partSave.Type == PartTypes.Storage)
                            {
                                firstEscortTotalSlot += (partData as StoragePartData).CargoSpace;
                            }
                            else if (partSave.Type == PartTypes.Protection)
                            { // Ada beberapa tipe Protection Part yang punya additional cargo space
                                firstEscortTotalSlot += (partData as ProtectionPartData).CargoSpace;
                            }
                        }
                    }
                    // Same summation for the second escort, whose range starts right after the
                    // first escort's.
                    if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
                    {
                        List<GameData.ShipParts.PartSaveData> secondEscortPartSave = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.SecondEscortShipIndex, false);
                        secondEscortTotalSlot = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.SecondEscortShipIndex].FrameId);

                        foreach (var partSave in secondEscortPartSave)
                        {
                            var partData = PartManager.Inst.GetPartData(partSave.Type, partSave.PartID);
                            if (partSave.Type == PartTypes.Storage)
                            {
                                secondEscortTotalSlot += (partData as StoragePartData).CargoSpace;
                            }
                            else if (partSave.Type == PartTypes.Protection)
                            { // Ada beberapa tipe Protection Part yang punya additional cargo space
                                secondEscortTotalSlot += (partData as ProtectionPartData).CargoSpace;
                            }
                        }
                    }
                }
            }
        }

        for (int i = 0; i < MAX_PAGE_INVENTORY; i++) 
        {
            int index = i + pagingRow.CurrentPage * MAX_PAGE_INVENTORY;

            // Indices past the item list are either empty capacity below maxSpace or hidden beyond
            // it.
            if (index > uuidList.Count - 1)
            {
                var button = baseInventoryButtonList[i];

                if (index < maxSpace)
                {
                    button.SetToEmptySlot();

                    // Example with flagship 20, first escort 10, second escort 5: index 25 marks
                    // first escort, 32 marks second escort, and index 10 gets neither call; with
                    // both escort counts zero every slot is marked flagship.
                    if (firstEscortTotalSlot > 0 || secondEscortTotalSlot > 0)
                    {
                        if (index >= flagshipOrSelectionShipTotalSlot && index < flagshipOrSelectionShipTotalSlot + firstEscortTotalSlot)
                        {
                            button.SetFisrtEscort();
                        }
                        else if (index >= flagshipOrSelectionShipTotalSlot + firstEscortTotalSlot && index < flagshipOrSelectionShipTotalSlot + firstEscortTotalSlot + secondEscortTotalSlot)
                        {
                            button.SetSecondEscort();
                        }
                    }
                    else
                    {
                        button.SetFlagShip();
                    }
                }
                else
                { 
                    button.SetToHidden();
                }
            }
            else
            {
                // Each entry is one stack: TransferUUIDS receives every UUID in it, and the shown
                // count is how many there are.
                var baseId = currentItemsData[uuidList[index]];
                var button = baseInventoryButtonList[i];
                button.ItemId = baseId;
                button.UUID = uuidList[index];
                button.TransferUUIDS = currentItemStackList[uuidList[index]];
                button.SetSprite();
                button.SetItemStackCount(currentItemStackList[uuidList[index]].Count);
                inventoryButtonDict.Add(uuidList[index], button);

                var clearAbleNotify = button.ClearAbleNotify;
                if (clearAbleNotify != null)
                {
                    clearAbleNotify.SetNotifyKey(button.ItemId);
                    clearAbleNotify.TriggerDisplayNotify(null);
                }

                // Same range test as for empty slots, so filled and empty slots are marked by
                // index in one consistent way.
                if (firstEscortTotalSlot > 0 || secondEscortTotalSlot > 0)
                {
                    if (index >= flagshipOrSelectionShipTotalSlot && index < flagshipOrSelectionShipTotalSlot + firstEscortTotalSlot)
                    {
                        button.SetFisrtEscort();
                    }
                    else if (index >= flagshipOrSelectionShipTotalSlot + firstEscortTotalSlot && index < flagshipOrSelectionShipTotalSlot + firstEscortTotalSlot + secondEscortTotalSlot)
                    {
                        button.SetSecondEscort();
                    }
                }
                else
                {
                    button.SetFlagShip();
                }
            }
        }
	}

	#endregion

	#region EnumState

	/// <summary>
	/// Chooses the renderer; as the first member, Items is the value before any Set call.
	/// </summary>
	private enum PanelMode
    {
        Items, Officers
    }
	#endregion
}
