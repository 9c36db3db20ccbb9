/*
 * Handles captured enemy ships after a battle. Setup keeps only captured ships and works out the
 * supplies each would yield if released. It then builds a shared pool of destinations (empty
 * escort slots, visited warehouse hangars with room, and let go) and gives each ship a default.
 * Pool entries are shared objects whose availableSpace falls as rows pick them and rises when rows
 * leave, so every dropdown sees the space that remains. ClosePanel applies each ship's final
 * choice. Per-ship lists line up by the same index throughout.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Amounts gained by releasing one captured ship. The let-go path in ClosePanel adds only fuel,
/// ammo and material to the player's fleet.
/// </summary>
public class SuppliesRequisition
{
    public int crew = 0;
    public int fuel = 0;
    public int morale = 0;
    public int ammo = 0;
    public int material = 0;
}

/// <summary>
/// One destination option. For hangars, sendLocation holds the port ID. availableSpace is the room
/// left after the current selections, and maxSpace is the full capacity.
/// </summary>
public class ShipCaptureActionDetail
{
    public ShipCaptureAction action = ShipCaptureAction.LetGo;
    public int sendLocation = 0;
    public int availableSpace = 0;
    public int maxSpace = 0;
    public string portName = "";
}

public class ShipCapturePanel : MonoBehaviour
{
    [SerializeField] private UiTransitionComponent uiTransitionComponent;
    [SerializeField] private Button nextButton;
    public Button NextButton
    {
        get
        {
            return nextButton;
        }
    }
    [SerializeField] private Transform shipCaptureRowGrp;
    [SerializeField] private ShipCaptureRow shipCaptureRowTemplate;

    private List<Airship> capturedShipList;
    private List<BattleRecordData> capturedShipBattleRecordList;
    public List<SuppliesRequisition> suppliesRequisitionList;
    private List<ShipCaptureActionDetail> availableActionList;     // Can Use Between Rows
    /// <summary>
    /// Holds references to entries of availableActionList, one per captured ship. ReloadAction
    /// finds them again with IndexOf, which compares these class instances by reference.
    /// </summary>
    private List<ShipCaptureActionDetail> selectedActionList;      // Each Rows
    private List<ShipCaptureRow> shipCaptureRowList;

    /// <summary>
    /// A percentage: 5 takes 5% of each estimated amount.
    /// </summary>
    private float SuppliesRequisitionRate = 5f;

    public void Setup(Dictionary<Airship, BattleRecordData> enemyShipBattleRecords, FleetResource enemyFleetResource)
    {
        capturedShipList = new List<Airship>();
        capturedShipBattleRecordList = new List<BattleRecordData>();
        suppliesRequisitionList = new List<SuppliesRequisition>();

        // A Dictionary's Keys and Values enumerate in matching order, so index i pairs each ship
        // with its own record.
        List<Airship> enemyShips = enemyShipBattleRecords.Keys.ToList();
        List<BattleRecordData> enemyShipBattleResults = enemyShipBattleRecords.Values.ToList();

        for (int i = 0; i < enemyShips.Count; i++)
        {
            if (enemyShipBattleResults[i].shipState == BattleResultShipState.Captured)
            {
                capturedShipList.Add(enemyShips[i]);
                capturedShipBattleRecordList.Add(enemyShipBattleResults[i]);
                // The three lists are appended together, so one index refers to the same captured
                // ship in each.
                suppliesRequisitionList.Add(CalculateSuppliesRequisition(enemyShips[i], enemyFleetResource));
            }
        }

        // Setup available action list
        availableActionList = new List<ShipCaptureActionDetail>();
        ShipCaptureActionDetail addToFleetAction = new ShipCaptureActionDetail();
        addToFleetAction.action = ShipCaptureAction.AddToFleet;
        addToFleetAction.availableSpace = 0;
        // An escort index of -1 counts as an empty slot, so availableSpace ends as 0, 1 or 2. At 0
        // the fleet option is left out.
        if (PlayerManager.Inst.Profile.FirstEscortShipIndex == -1)
        {
            addToFleetAction.availableSpace++;
        }
        if (PlayerManager.Inst.Profile.SecondEscortShipIndex == -1)
        {
            addToFleetAction.availableSpace++;
        }
        if (addToFleetAction.availableSpace != 0)
        {
            availableActionList.Add(addToFleetAction);
        }

        foreach (int visitedPort in PlayerManager.Inst.Profile.SaveVisitedWarehousePortIDList)
        {
            ShipCaptureActionDetail sendToWarehouseAction = new ShipCaptureActionDetail();
            sendToWarehouseAction.action = ShipCaptureAction.SendToHangar;
            sendToWarehouseAction.sendLocation = visitedPort;
            // The display name is the port prefix plus a space, when a prefix exists, followed by
            // the short name. Without a prefix it is the short name alone.
            sendToWarehouseAction.portName = (string.IsNullOrEmpty(PortsTravelDataManager.Inst.GetPrefixByID(visitedPort)) ? "" : PortsTravelDataManager.Inst.GetPrefixByID(visitedPort) + " ") + PortsTravelDataManager.Inst.GetShortNameByID(visitedPort);
            string streamingAssetsName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(visitedPort);
            Facilities.PortFacilities portFacilities = Facilities.PortFacilities.GetPortFacilitie(streamingAssetsName);

            // GetHangarSpace returns the number of ships stored and puts the capacity in
            // maxStorage. For example, capacity 5 with 3 stored leaves 2 free, and only ports with
            // free space are offered.
            int currentStored = FacilitiesExtension.GetHangarSpace(streamingAssetsName, visitedPort, portFacilities, out int maxStorage);
            sendToWarehouseAction.availableSpace = maxStorage - currentStored;
            sendToWarehouseAction.maxSpace = maxStorage;
            if (sendToWarehouseAction.availableSpace > 0)
            {
                availableActionList.Add(sendToWarehouseAction);
            }
        }

        ShipCaptureActionDetail letGoAction = new ShipCaptureActionDetail();
        letGoAction.action = ShipCaptureAction.LetGo;
        // Let go is always appended last, so the default loop below always finds a fallback for
        // every ship.
        availableActionList.Add(letGoAction);

        // Setup selected action list
        selectedActionList = new List<ShipCaptureActionDetail>();
        // Each ship takes the first entry in pool order that has room: fleet, then hangars in
        // visited order, then let go. Each pick uses up one space before the next ship is handled.
        // For example, 3 ships with 2 escort slots and one hangar with 1 free get fleet, fleet,
        // hangar.
        for (int i = 0; i < capturedShipList.Count; i++)
        {
            for (int j = 0; j < availableActionList.Count; j++)
            {
                if (availableActionList[j].action == ShipCaptureAction.AddToFleet
                    && availableActionList[j].availableSpace > 0)
                {
                    availableActionList[j].availableSpace -= 1;
                    selectedActionList.Add(availableActionList[j]);
                    break;
                }
                else if (availableActionList[j].action == ShipCaptureAction.SendToHangar
                    && availableActionList[j].availableSpace > 0)
                {
                    availableActionList[j].availableSpace -= 1;
                    selectedActionList.Add(availableActionList[j]);
                    break;
                }
                else if(availableActionList[j].action == ShipCaptureAction.LetGo)
                {
                    // Nothing to do with LetGo
                    selectedActionList.Add(availableActionList[j]);
                    break;
                }
            }
        }

        // Rows must exist before ReloadAvailabelAction, because it iterates shipCaptureRowList.
        GenerateShipCapturedRow();
        ReloadAvailabelAction();
    }

    /// <summary>
    /// Estimates this ship's share of each fleet-wide resource in proportion to its capacity, then
    /// takes SuppliesRequisitionRate percent of it. The share uses integer maths, multiplying
    /// before dividing, so it truncates. For example, crew capacity 40 with fleet crew 300 of 600
    /// gives 40*300/600 = 20, and 20*5/100 = 1.
    /// </summary>
    private SuppliesRequisition CalculateSuppliesRequisition(Airship enemyAirship, FleetResource enemyFleetResource)
    {
        SuppliesRequisition suppliesRequisition = new SuppliesRequisition();

        // Enemy Fleet Resource
        int enemyShipCrew = enemyAirship.PerformanceSystem.TotalCrewCapacity * enemyFleetResource.CurrentFleetCrew / enemyFleetResource.TotalFleetCrewCapacity;
        int enemyShipFuel = enemyAirship.PerformanceSystem.TotalFuelStorage * enemyFleetResource.CurrentFleetFuel / enemyFleetResource.CurrentFleetFuelCapacity;

        // Calculate Supplies Requisition
        suppliesRequisition.crew = Mathf.RoundToInt(enemyShipCrew * SuppliesRequisitionRate / 100);
        suppliesRequisition.fuel = Mathf.RoundToInt(enemyShipFuel * SuppliesRequisitionRate / 100);
        // Morale is taken straight from the ship's current value, not scaled by a fleet share.
        suppliesRequisition.morale = Mathf.RoundToInt(enemyAirship.ResourceSystem.GetCurrentMorale() * SuppliesRequisitionRate / 100);
        int enemyShipAmmo = enemyAirship.PerformanceSystem.CurrentAmmoStorage * enemyFleetResource.CurrentFleetAmmo / enemyFleetResource.CurrentFleetAmmoCapacity;
        suppliesRequisition.ammo = Mathf.RoundToInt(enemyShipAmmo * SuppliesRequisitionRate / 100);
        int enemyShipMaterial = enemyAirship.PerformanceSystem.TotalMaterialStorage * enemyFleetResource.CurrentFleetMaterial / enemyFleetResource.CurrentFleetMaterialCapacity;
        suppliesRequisition.material = Mathf.RoundToInt(enemyShipMaterial * SuppliesRequisitionRate / 100);

        return suppliesRequisition;
    }

    /// <summary>
    /// Moves one row's reservation from its old action to the new one. The old action gets a space
    /// back and the new one loses a space, while let go keeps no counter. It then updates that
    /// row's button and rebuilds every dropdown. Both details must be entries of
    /// availableActionList, because they are found by reference.
    /// </summary>
    public void ReloadAction(ShipCaptureActionDetail oldActionDetail, ShipCaptureActionDetail newActionDetail, int rowIndex)
    {
        int oldActionIndex = availableActionList.IndexOf(oldActionDetail);
        int newActionIndex = availableActionList.IndexOf(newActionDetail);

        if (availableActionList[oldActionIndex].action == ShipCaptureAction.AddToFleet)
        {
            availableActionList[oldActionIndex].availableSpace += 1;
        }
        else if (availableActionList[oldActionIndex].action == ShipCaptureAction.SendToHangar)
        {
            availableActionList[oldActionIndex].availableSpace += 1;
        }

        if (availableActionList[newActionIndex].action == ShipCaptureAction.AddToFleet)
        {
            availableActionList[newActionIndex].availableSpace -= 1;
        }
        else if (availableActionList[newActionIndex].action == ShipCaptureAction.SendToHangar)
        {
            availableActionList[newActionIndex].availableSpace -= 1;
        }

        // The row's slot now points at the shared pool entry, so ClosePanel later reads its action
        // and sendLocation from it.
        selectedActionList[rowIndex] = availableActionList[newActionIndex];
        shipCaptureRowList[rowIndex].ReloadSelection(selectedActionList[rowIndex]);
        ReloadAvailabelAction();
    }

    /// <summary>
    /// Every dropdown is rebuilt so that all rows show the new space counts and hide destinations
    /// that are now full. The back-reference is set first because the rebuilt click handlers use
    /// it.
    /// </summary>
    public void ReloadAvailabelAction()
    {
        for(int i = 0; i < shipCaptureRowList.Count; i++)
        {
            shipCaptureRowList[i].ActionDropdown.shipCaptureRow = shipCaptureRowList[i];
            shipCaptureRowList[i].ActionDropdown.ReloadActionRow(availableActionList);
        }
    }

    public void OpenPanel()
    {
        uiTransitionComponent.PlayTransitionIn();
    }

    /// <summary>
    /// Applies each ship's final choice by index, matching selectedActionList to
    /// capturedShipBattleRecordList, before playing the closing transition.
    /// </summary>
    public void ClosePanel()
    {
        for(int i = 0; i < selectedActionList.Count; i++)
        {
            if (selectedActionList[i].action == ShipCaptureAction.AddToFleet)
            {
                PlayerManager.Inst.Airship.AddCapturedShipToFeet(capturedShipBattleRecordList[i].shipID);
            }
            else if (selectedActionList[i].action == ShipCaptureAction.SendToHangar)
            {
                PlayerManager.Inst.Airship.AddCapturedShipToHangar(capturedShipBattleRecordList[i].shipID, selectedActionList[i].sendLocation);
            }
            else if (selectedActionList[i].action == ShipCaptureAction.LetGo)
            {
                // Only released ships give supplies; ships kept in the fleet or sent to a hangar
                // give none.
                SuppliesRequisition(i);
            }
        }
        uiTransitionComponent.PlayTransitionOut();
    }

    /// <summary>
    /// Adds fuel, ammo and material from the precomputed amounts; crew and morale are not applied
    /// here.
    /// </summary>
    private void SuppliesRequisition(int shipIndex)
    {
        SuppliesRequisition suppliesRequisitionData = suppliesRequisitionList[shipIndex];
        PlayerManager.Inst.Airship.FleetResource.AddFuel(suppliesRequisitionData.fuel);
        PlayerManager.Inst.Airship.FleetResource.AddAmmo(suppliesRequisitionData.ammo);
        PlayerManager.Inst.Airship.FleetResource.AddMaterial(suppliesRequisitionData.material);
    }

    private ShipCaptureRow CloneRow()
    {
        ShipCaptureRow newRow = GameObject.Instantiate(shipCaptureRowTemplate);
        newRow.transform.SetParent(shipCaptureRowGrp, false);
        newRow.gameObject.SetActive(true);
        // As with the dropdown's rows, removing "*" lets ClearRows destroy this clone on the next
        // rebuild.
        newRow.name = newRow.name.Replace("*", ""); // For clear
        return newRow;
    }

    /// <summary>
    /// Each row receives its list index, which it later uses to look up supplies and to report
    /// changes. shipCapturePanel is assigned before ReloadSelection because the let-go branch reads
    /// the panel's supplies list.
    /// </summary>
    private void GenerateShipCapturedRow()
    {
        ClearRows();
        for (int i = 0; i < capturedShipList.Count; i++)
        {
            ShipCaptureRow newRow = CloneRow();
            int preIndex = i;
            newRow.shipCapturePanel = this;
            newRow.Setup(capturedShipList[i], preIndex);
            newRow.ReloadSelection(selectedActionList[i]);
            shipCaptureRowList.Add(newRow);
        }
    }

    private void ClearRows()
    {
        Transform tmpChild = null;
        for (int i = 0; i < shipCaptureRowGrp.childCount; i++)
        {
            tmpChild = shipCaptureRowGrp.GetChild(i);
            if (!tmpChild.name.StartsWith("*")) // For not destroy if not being created
            {
                Destroy(tmpChild.gameObject);
            }
        }
        // shipCaptureRowList is created here, so GenerateShipCapturedRow depends on ClearRows
        // running first.
        shipCaptureRowList = new List<ShipCaptureRow>();
    }
}
