/*
 * Fills a hover panel that describes one officer: portrait, name with alias, level bar, type,
 * short description, current location, and up to five passive and five active skills.
 * DisplayOfficerDetail does all of this in one pass using the StringBuilder created in Awake, so
 * Awake must run before the first call. The location line combines a localized status with a ship
 * name, a port name or facility details decoded from the location id. Skills are collected level
 * by level so that an upgraded skill replaces the one it came from, then placed in fixed icon
 * slots. SetupPriceDetail and SetRenderPanel control the price tag and tooltip separately from the
 * officer data.
 */
using System.Collections.Generic;
using System.Text;
using GameData.Officers;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

#pragma warning disable 649
public class OfficerHoverDetailPanel : MonoBehaviour
{
    [SerializeField] protected Image portraitImage;
    [SerializeField] protected TextMeshProUGUI nameText;
    [SerializeField] protected TextMeshProUGUI typeText;
    [SerializeField] protected TextMeshProUGUI levelText;
    [SerializeField] protected TextMeshProUGUI locationText;
    [SerializeField] protected Image facilityIcon;
    /// <summary>
    /// These colors tint the location text: resting for a warehouse, onboard for a ship, and
    /// assigned for facilities and any other location type.
    /// </summary>
    [SerializeField] protected Color resting;
    [SerializeField] protected Color onboard; 
    [SerializeField] protected Color assigned;

    [SerializeField] protected TextMeshProUGUI descriptionText;

    [SerializeField] protected GameObject skillGrp;

    [Header("Passive Icon Skill")]
    [SerializeField] protected SkillLevelIcon[] passiveSkillIcons;
    [SerializeField] protected GameObject[] passiveSkillGrp;

    [Header("Active Icon Skill")]
    [SerializeField] protected SkillLevelIcon[] activeSkillIcons;
    [SerializeField] protected GameObject[] activeSkillGrp;
    [SerializeField] private DelayedTooltip tooltip;

    [SerializeField] protected OfficerProgressElement officerLv;
    [SerializeField] protected Sprite maxLvSprite;
    [SerializeField] protected Sprite lvSprite;

    [SerializeField] private TradingItemPriceTagRow priceTag;

    /// <summary>
    /// When true, an onboard officer's location shows only the status prefix, without looking up a
    /// ship list or scene controller.
    /// </summary>
    [SerializeField] private bool isStandalone;
    protected StringBuilder stringBuilder;
    /// <summary>
    /// These flags record whether each skill group is currently shown, so the slot loop enables a
    /// group only once.
    /// </summary>
    protected bool passiveIsEnabled;
    protected bool activeIsEnabled;

    public void Awake()
    {
        // One builder is reused for every text; it starts with a capacity of 50 characters and
        // grows when needed.
        stringBuilder = new StringBuilder(50);
    }

    public virtual void DisplayOfficerDetail(OfficerSaveData officerSaveData, OfficersData officerData)
    {
        portraitImage.sprite = OfficersManager.Inst.GetOfficerBadgeSprite(officerData);

        stringBuilder.Clear();
        stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue(officerData.Name));
        if (officerData.Alias != string.Empty)
        {
            stringBuilder.Append(", ");
            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue(officerData.Alias));
        }
        nameText.SetText(stringBuilder.ToString());

        stringBuilder.Clear();

        // The clamp writes back into the passed save data: at a requirement of 500, an EXP of 620
        // becomes 500, and SetOfficerLv then shows the full-bar sprite.
        if (officerSaveData.CurrentEXP > OfficersManager.EXPRequire[officerSaveData.CurrentLevel])
            officerSaveData.CurrentEXP = OfficersManager.EXPRequire[officerSaveData.CurrentLevel];
        SetOfficerLv(officerSaveData.CurrentLevel, officerSaveData.CurrentEXP, OfficersManager.EXPRequire[officerSaveData.CurrentLevel]);
        stringBuilder.Clear();
        // The type key is "officer_type_" followed by the enum name; typeText is set from its own
        // lookup.
        stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("officer_type_" + officerData.OFFICERTYPES.ToString()));
        typeText.SetText(LocalizationManager.Inst.GetLocalizedValue("officer_type_" + officerData.OFFICERTYPES.ToString()));

        stringBuilder.Clear();
        stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue(officerData.Shortdescription));
        descriptionText.text = stringBuilder.ToString();

        stringBuilder.Clear();
        // Assigned is the default color, and facility and unmatched location types keep it.
        locationText.color = assigned;
        Sprite iconSprite = null;
        if (officerSaveData.Location.LocationType == PlayerData.Inventory.LOCATION_TYPES.Ship)
        {
            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("officer_status_onboard"));
            stringBuilder.Append(" - ");
            if(!isStandalone)
            {
                // For a ship, LocationId indexes the player's ship list. If it is out of range,
                // the ship comes from the active tutorial shipyard. If there is neither, only
                // "onboard - " is shown.
                if(PlayerManager.Inst.Airship.AllShipsData().Count > officerSaveData.Location.LocationId)
                {
                    ShipData shipData = PlayerManager.Inst.Airship.AllShipsData()[officerSaveData.Location.LocationId];
                    stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue(shipData.GetShipName()));
                }
                else
                {
                    TutorialShipyardController tutorialShipyardController = SceneController.Inst.GetCurrentActiveController() as TutorialShipyardController;
                    if(tutorialShipyardController != null)
                    {
                        ShipData shipData = tutorialShipyardController.GetShipTutorialData();
                        stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue(shipData.GetShipName()));
                    }
                }
            }
            locationText.color = onboard;
        }
        else if (officerSaveData.Location.LocationType == PlayerData.Inventory.LOCATION_TYPES.Warehouse)
        {
            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("officer_status_resting"));
            stringBuilder.Append(" - ");
            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(officerSaveData.Location.LocationId)));
            locationText.color = resting;
        }
        else if (officerSaveData.Location.LocationType == PlayerData.Inventory.LOCATION_TYPES.Facility)
        {
            // A facility id packs the port and the slot as port*100 + index, so 1203 means port
            // 12, facility 3.
            int portId = officerSaveData.Location.LocationId / 100;
            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(portId)));
            string portFacilitiesName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portId);
            Facilities.PortFacilities portFacilities = Facilities.PortFacilities.GetPortFacilitie(portFacilitiesName);
            int facilityIndex = officerSaveData.Location.LocationId % 100;
            FacilityData facilityAssigned = portFacilities.GetFacilityDataByIndex(facilityIndex);
            // Arrivalconnectiontypes and Arrivalconnectionids are read as parallel lists: the
            // index of the first Factory entry selects its id. The text then gains the factory
            // name and the upgrade time as a raw integer, and the factory icon is used.
            if (facilityAssigned.Arrivalconnectiontypes.Contains(Facilities.FacilityConnectionTypes.Factory))
            {
                string factoryAssignedId = facilityAssigned.Arrivalconnectionids[facilityAssigned.Arrivalconnectiontypes.IndexOf(Facilities.FacilityConnectionTypes.Factory)];
                FactoryType factoryAssigned = ProductionFacilityDataManager.Inst.GetFactoryTypeByID(factoryAssignedId);
                iconSprite = ProductionFacilityDataManager.Inst.GetFactoryTypeIconSpriteByID(factoryAssigned);
                int timeRemaing = PlayerManager.Inst.PortFacilities.GetUpgradableFacilityUpgradeTimeByFacilityId(portFacilitiesName, facilityIndex);
                stringBuilder.Append(" - ");
                stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue(factoryAssigned.ToString()));
                stringBuilder.Append(" ");
                stringBuilder.Append(timeRemaing.ToString());
            }
        }
        // The facility icon appears only in the factory case; every other location hides it.
        SetLocation(stringBuilder.ToString(), iconSprite);

        List<int> passiveSkillIds = new List<int>();
        List<int> activeSkillIds = new List<int>();
        // Levels 1 through CurrentLevel are scanned in order, so later grants can remove earlier
        // ones: a skill 10 from level 2 and a skill 11 with Upgradefrom 10 at level 4 leave just
        // [11]. A value of -1 marks an empty grant slot.
        for (int i = 1; i <= officerSaveData.CurrentLevel; i++)
        {
            List<int> skillIds = officerData.GetActiveSkillIDFromLevel(i);
            for (int j = 0; j < skillIds.Count; j++)
            {
                if (skillIds[j] != -1)
                {
                    ActiveSkillsData skill = OfficerSkillManager.Inst.GetActiveSkill(skillIds[j]);
                    activeSkillIds.Add(skill.ID);
                    if (skill.Upgradefrom != -1)
                        activeSkillIds.Remove(skill.Upgradefrom);
                }
            }

            List<int> passiveSkillsIds = officerData.GetPassiveSkillIDFromLevel(i);
            for (int j = 0; j < passiveSkillsIds.Count; j++)
            {
                if (passiveSkillsIds[j] != -1)
                {
                    PassiveSkillsData skill = OfficerSkillManager.Inst.GetPassiveSkill(passiveSkillsIds[j]);
                    passiveSkillIds.Add(skill.ID);
                    if (skill.Upgradefrom != -1)
                        passiveSkillIds.Remove(skill.Upgradefrom);
                }
            }
        }
        // With no skills at all, the whole group is hidden and the method returns, leaving the
        // icon slots as the previous officer left them.
        if (passiveSkillIds.Count <= 0 && activeSkillIds.Count <= 0)
        {
            if (skillGrp)
                skillGrp.SetActive(false);
            return;
        }
        else
        {
            if (!skillGrp.activeInHierarchy)
                skillGrp.SetActive(true);
        }
        // There are five fixed slots, so both icon arrays need at least five entries, and skills
        // beyond the fifth are not shown.
        for (int i = 0; i < 5; i++)
        {
            if (passiveSkillIds.Count > 0)
            {
                if (!passiveIsEnabled)
                    EnablePassiveGrp(true);
                // A slot past the end of the list is cleared with ResetIcon(false) so no earlier
                // officer's skill stays visible.
                if (passiveSkillIds.Count > i && passiveSkillIds[i] != -1)
                {
                    PassiveSkillsData skill = OfficerSkillManager.Inst.GetPassiveSkill(passiveSkillIds[i]);
                    passiveSkillIcons[i].SetPassiveSkill(skill);
                }
                else
                    passiveSkillIcons[i].ResetIcon(false);
            }
            else
                EnablePassiveGrp(false);

            if (activeSkillIds.Count > 0)
            {
                if (!activeIsEnabled)
                    EnableActiveGrp(true);
                if (activeSkillIds.Count > i && activeSkillIds[i] != -1)
                {
                    ActiveSkillsData skill = OfficerSkillManager.Inst.GetActiveSkill(activeSkillIds[i]);
                    activeSkillIcons[i].SetupSkillDetail(skill);
                }
                else
                    activeSkillIcons[i].ResetIcon(false);
            }
            else
                EnableActiveGrp(false);
        }
    }

    public void SetupPriceDetail(TradingItemButtonMode tradingMode, float offsetPrice, int price, bool isAvailable)
    {
        priceTag.SetupDetail(tradingMode, offsetPrice, price, isAvailable);
    }

    protected void SetLocation(string location, Sprite facilityIconSprite)
    {
        locationText.SetText(location);
        if (facilityIconSprite != null)
        {
            facilityIcon.gameObject.SetActive(true);
            facilityIcon.sprite = facilityIconSprite;
        }
        else
        {
            facilityIcon.gameObject.SetActive(false);
        }
    }

    protected void EnablePassiveGrp(bool enable)
    {
        passiveIsEnabled = enable;
        foreach (GameObject passiveSkillIcon in passiveSkillGrp)
            passiveSkillIcon.SetActive(enable);
    }

    protected void EnableActiveGrp(bool enable)
    {
        activeIsEnabled = enable;
        foreach (GameObject passiveSkillIcon in activeSkillGrp)
            passiveSkillIcon.SetActive(enable);
    }

    /// <summary>
    /// The full-bar sprite is used only when currentXP equals max. The last argument tells the bar
    /// whether the officer is at OfficersManager.MaxLevel.
    /// </summary>
    public void SetOfficerLv(int currentLv, int currentXP, int max)
    {
        officerLv.SetTitleText(string.Format("{0}", currentLv));
        if (currentXP == max)
        {
            officerLv.ChangeSliderSprite(maxLvSprite);
        }
        else
        {
            officerLv.ChangeSliderSprite(lvSprite);
        }
        officerLv.SetValue(currentXP, max, currentLv == OfficersManager.MaxLevel);
    }

    /// <summary>
    /// The price tag is hidden unless showPriceTag is passed, and the tooltip's rendering follows
    /// active.
    /// </summary>
    public void SetRenderPanel(bool active, bool showPriceTag = false)
    {
        priceTag.gameObject.SetActive(showPriceTag);
        tooltip.SetRender(active);
    }
}
