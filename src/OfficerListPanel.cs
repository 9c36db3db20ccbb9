/*
 * Shows the player's officers six per page as toggle labels and passes the chosen officer to an
 * OfficerDetailPanel. The roster panel calls Initialize once, then calls SetupOfficerLabelTab each
 * time it rebuilds its sorted list. SetupOfficerLabelTab stores the list, the lookup dictionary
 * and the selected UUID in fields that the page buttons reuse later. Each page fill first hides
 * every label. SetupOfficerLabel then binds one officer to each slot: it clamps stored EXP, raises
 * promote and XP notifications, writes a location line and wires the toggle that opens that
 * officer in the detail panel.
 */
using Facilities;
using GameData.Officers;
using PlayerData;
using Inventory = PlayerData.Inventory;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class OfficerListPanel : MonoBehaviour
{
    /// <summary>
    /// Slot labels reused on every page, filled in list order starting at list index currentPageNum
    /// * 6.
    /// </summary>
    public List<OfficerLabelTemplate> OfficerLabels = new List<OfficerLabelTemplate>();
    /// <summary>
    /// Maps each save entry to its base data and is replaced by the caller's dictionary in
    /// SetupOfficerLabelTab; every listed officer must be a key, or the page fill throws
    /// KeyNotFoundException.
    /// </summary>
    Dictionary<OfficerSaveData, OfficersData> officersDict = new Dictionary<OfficerSaveData, OfficersData>();

    [SerializeField] private Button nextBtn = null;
    [SerializeField] private Button prevBtn = null;
    [SerializeField] private TextMeshProUGUI numTxt = null;
    /// <summary>
    /// Zero-based page index; the counter text shows it plus one.
    /// </summary>
    [SerializeField] private int currentPageNum = 0;
    [SerializeField] private int maxPage;
    private OfficerDetailPanel officerDetailPanel = null;
    /// <summary>
    /// UUID whose label is also switched on when its slot is built; a null or empty value skips
    /// that branch.
    /// </summary>
    private string overrideSlotOfficer = null;
    private List<OfficerSaveData> _allOfficer = null;

    public void Initialize(OfficerDetailPanel detailPanel)
    {
        officerDetailPanel = detailPanel;
        prevBtn.onClick.AddListener(PrevPage);
        nextBtn.onClick.AddListener(NextPage);
    }

    public void SetupOfficerLabelTab(string selectOfficer, int OfficerIndex, List<OfficerSaveData> allOfficer, Dictionary<OfficerSaveData, OfficersData> officerdict)
    {
        overrideSlotOfficer = selectOfficer;
        _allOfficer = allOfficer;
        officersDict = officerdict;

        // Dividing by 6f keeps the fraction, so a partial page counts: 13 officers give about
        // 2.17, which rounds up to 3 pages.
        maxPage = Mathf.CeilToInt(allOfficer.Count / 6f);
        // OfficerIndex / 6 is integer division and truncates toward zero, so index 7 gives page 1
        // and -1 (the roster's result when no officer matches) gives page 0.
        currentPageNum = Mathf.FloorToInt(OfficerIndex / 6);

        numTxt.SetText(string.Format("{0}/{1}", currentPageNum + 1, maxPage));
        // Both page buttons are hidden when every officer fits on one page.
        EnablePageButtons(maxPage > 1);


        // Passes the stored fields, which are the same list and dictionary the page buttons use
        // later.
        PopulateOfficerLabelTab(_allOfficer, officersDict);
    }

    private void PopulateOfficerLabelTab(List<OfficerSaveData> allOfficer, Dictionary<OfficerSaveData, OfficersData> officerdict)
    {
        int officerIndex = 0;
        // First list index of the current page; for example, page 2 starts at officer 12.
        officerIndex += currentPageNum * 6;
        // Hiding every slot first keeps labels from the previous page off when the last page has
        // fewer than six officers.
        for (int i = 0; i < OfficerLabels.Count; i++)
        {
            OfficerLabels[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < OfficerLabels.Count; i++)
        {
            // Stops at the end of the list and leaves the remaining slots hidden.
            if (officerIndex >= _allOfficer.Count)
                break;

            SetupOfficerLabel(allOfficer[officerIndex], officerdict[allOfficer[officerIndex]], i, OfficerLabels[i]);
            officerIndex++;
        }
    }

    private void EnablePageButtons(bool enable)
    {
        nextBtn.gameObject.SetActive(enable);
        prevBtn.gameObject.SetActive(enable);
    }

    /// <summary>
    /// Called from a label's toggle callback so that only one label stays on; hidden labels are
    /// skipped.
    /// </summary>
    public void ToggleOffAllOtherLabel(OfficerLabelTemplate exception)
    {
        foreach (OfficerLabelTemplate allLabel in OfficerLabels)
        {
            if (allLabel != exception && allLabel.gameObject.activeInHierarchy)
            {
                allLabel.SetToggleOn(false);
            }
        }
    }

    private void NextPage()
    {
        // Returns on the last page: with 3 pages, index 2 is greater than 1 and returns, while
        // index 1 advances to 2.
        if (currentPageNum > maxPage - 2)
            return;

        currentPageNum++;
        if (currentPageNum > maxPage)
            currentPageNum = maxPage - 1;

        // Refills the slots before updating the counter; which label is selected on the new page
        // follows SetupOfficerLabel's rules.
        PopulateOfficerLabelTab(_allOfficer, officersDict);
        numTxt.SetText(string.Format("{0}/{1}", currentPageNum + 1, maxPage));
    }

    private void PrevPage()
    {
        // Page 0 is the first page, so there is nothing to go back to.
        if (currentPageNum == 0)
            return;

        currentPageNum--;
        if (currentPageNum < 0)
            currentPageNum = 0;

        PopulateOfficerLabelTab(_allOfficer, officersDict);
        numTxt.SetText(string.Format("{0}/{1}", currentPageNum + 1, maxPage));
    }


    private void SetupOfficerLabel(OfficerSaveData officerSaveData, OfficersData officerData, int index, OfficerLabelTemplate label)
    {
        label.gameObject.SetActive(true);
        // Renames the label's GameObject by slot, so the same names repeat on every page.
        label.name = "Portrait " + index;

        string name = LocalizationManager.Inst.GetLocalizedValue(officerData.Name) + ", " + LocalizationManager.Inst.GetLocalizedValue(officerData.Alias);

        // Clamps stored EXP to the current level's requirement and writes it back to the save
        // object; for example, 130 EXP against a requirement of 100 becomes 100.
        if (officerSaveData.CurrentEXP > OfficersManager.EXPRequire[officerSaveData.CurrentLevel])
            officerSaveData.CurrentEXP = OfficersManager.EXPRequire[officerSaveData.CurrentLevel];
        label.SetOfficerLv(officerSaveData.CurrentLevel, officerSaveData.CurrentEXP, OfficersManager.EXPRequire[officerSaveData.CurrentLevel]);

        // Setup Notify for Promote and Level Up
        label.NotifyableUI.SetNotifyKey(officerSaveData.UUID);

        // Only at the cap: a promotable officer gets both the promote and XP notifications
        // registered, and any other officer gets the XP one alone; each callback adds this label's
        // notify keys to the profile notification.
        if (officerSaveData.CurrentEXP >= OfficersManager.EXPRequire[officerSaveData.CurrentLevel])
        {
            if (PlayerManager.Inst.Officers.CheckAllPromoteRequirementMet(officerSaveData))
            {
                PlayerManager.Inst.Notification.CheckAndSetOfficerPromoteNotification(officerSaveData, () =>
                {
                    GUINotificationManager.Inst.AddOfficerProfileNotify(label.NotifyableUI.NotifyKeys);
                });

                PlayerManager.Inst.Notification.CheckAndSetOfficerXPNotification(officerSaveData, () =>
                {
                    GUINotificationManager.Inst.AddOfficerProfileNotify(label.NotifyableUI.NotifyKeys);
                });
            }
            else
            {
                PlayerManager.Inst.Notification.CheckAndSetOfficerXPNotification(officerSaveData, () =>
                {
                    GUINotificationManager.Inst.AddOfficerProfileNotify(label.NotifyableUI.NotifyKeys);
                });
            }
        }
        // Runs after both checks so the display reflects any notification just set.
        label.NotifyableUI.TriggerDisplayNotify();

        // The toggle callback acts only when switched on; other labels are switched off through
        // ToggleOffAllOtherLabel.
        label.SetupOfficerEntry(name,
                                officerData.OFFICERTYPES.ToString(),
                                OfficersManager.Inst.GetOfficerBadgeSprite(officerData),
                                isOn =>
        {
            if (isOn)
            {
                // Points the detail panel, its quest panel's root notification and the profile
                // view at this officer, then switches the other labels off.
                label.NotifyableUI.OverrideChildNotifyKeys(officerSaveData.UUID);
                label.NotifyableUI.TriggerNotifyChild();

                officerDetailPanel.currentFocusLabel = label;
                officerDetailPanel.QuestPanel.SetupRootNotification(label.NotifyableUI);
                officerDetailPanel.SetOfficerDetail(officerSaveData, officerData);
                officerDetailPanel.SwitchProfileTab(true);
                ToggleOffAllOtherLabel(label);
            }
        });


        // Slot 0 of every filled page is switched on and opens the quest tab and then the profile
        // tab; because slots are filled in order, an override officer in a later slot is switched
        // on afterwards and opens only the quest tab.
        if (index == 0)
        {
            label.SetToggleOn(true);
            officerDetailPanel.OpenQuestTab();
            officerDetailPanel.SwitchProfileTab(true);
        }
        else if (!string.IsNullOrEmpty(overrideSlotOfficer) && overrideSlotOfficer == officerSaveData.UUID)
        {
            label.SetToggleOn(true);
            officerDetailPanel.OpenQuestTab();
        }

        SetOfficerLocationText(officerSaveData, label);
    }

    /// <summary>
    /// Text and icon depend on the location type; any type other than Ship, Warehouse or Facility
    /// leaves empty text with the Assigned color.
    /// </summary>
    private static void SetOfficerLocationText(OfficerSaveData officer, OfficerLabelTemplate label)
    {
        Sprite alertIconSprite = null;
        StringBuilder sb = new StringBuilder();
        label.SetLocationColor(OfficerLabelTemplate.LocationColorType.Assigned);

        if (officer.Location.LocationType == Inventory.LOCATION_TYPES.Ship)
        {
            sb.Append(LocalizationManager.Inst.GetLocalizedValue("officer_status_onboard"));
            sb.Append(" - ");

            // For a ship, LocationId is used as the key into the data of all ships.
            ShipData data = PlayerManager.Inst.Airship.AllShipsData()[officer.Location.LocationId];
            sb.Append(LocalizationManager.Inst.GetLocalizedValue(data.GetShipName()));

            label.SetLocationColor(OfficerLabelTemplate.LocationColorType.OnBoard);
        }
        else if (officer.Location.LocationType == Inventory.LOCATION_TYPES.Warehouse)
        {
            sb.Append(LocalizationManager.Inst.GetLocalizedValue("ship_status_standby"));
            label.SetLocationColor(OfficerLabelTemplate.LocationColorType.Resting);
        }
        else if (officer.Location.LocationType == Inventory.LOCATION_TYPES.Facility)
        {
            // Facility ids pack the port and facility as port * 100 + index, so 1203 gives port 12
            // and facility 3; the color stays Assigned.
            int portId = officer.Location.LocationId / 100;
            sb.Append(LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(portId)));

            string portName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portId);
            PortFacilities portFacilities = PortFacilities.GetPortFacilitie(portName);
            int facilityIndex = officer.Location.LocationId % 100;
            FacilityData fData = portFacilities.GetFacilityDataByIndex(facilityIndex);

            if (fData.Arrivalconnectiontypes.Contains(FacilityConnectionTypes.Factory))
            {
                // Arrival connection ids and types are parallel lists, so the factory's id sits at
                // the same position as the Factory type.
                string factoryGuid = fData.Arrivalconnectionids[fData.Arrivalconnectiontypes.IndexOf(FacilityConnectionTypes.Factory)];
                FactoryType factoryType = ProductionFacilityDataManager.Inst.GetFactoryTypeByID(factoryGuid);

                alertIconSprite = ProductionFacilityDataManager.Inst.GetFactoryTypeIconSpriteByID(factoryType);
                int travelTime = PlayerManager.Inst.PortFacilities.GetUpgradableFacilityUpgradeTimeByFacilityId(portName, facilityIndex);
                // Appends " - <localized factory type> <travelTime>", where travelTime holds the
                // facility's upgrade time.
                sb.Append(" - " + LocalizationManager.Inst.GetLocalizedValue(factoryType.ToString()) + " " + travelTime);
            }
        }
        label.SetLocation(sb.ToString(), alertIconSprite);
    }
}
