/*
 * Tutorial variant of the officer hover panel. It fills the inherited portrait, name, level, type,
 * description and location fields from save data and static officer data, taking the ship name
 * from the tutorial shipyard controller. It then replays the officer's unlocks for every level up
 * to the current one to build the active and passive skill lists, replacing a skill with its
 * upgrade, and shows up to five icons per list.
 */
using System.Collections.Generic;
using GameData.Officers;
using UnityEngine;
using Facilities;
using PlayerData;
using PlayerData.Inventory;

public class TutorialOfficerHoverDetailPanel : OfficerHoverDetailPanel
{

    public override void DisplayOfficerDetail(OfficerSaveData officerSaveData, OfficersData officerData)
    {
        portraitImage.sprite = OfficersManager.Inst.GetOfficerBadgeSprite(officerData);

        stringBuilder.Clear();
        stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue(officerData.Name));

        // The alias is appended after a comma only when it is non-empty.
        if (officerData.Alias != string.Empty)
        {
            stringBuilder.Append(", ");
            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue(officerData.Alias));
        }

        nameText.SetText(stringBuilder.ToString());

        stringBuilder.Clear();

        // The level bar uses the EXP threshold stored at the current level's index in
        // OfficersManager.EXPRequire.
        SetOfficerLv(officerSaveData.CurrentLevel, officerSaveData.CurrentEXP, OfficersManager.EXPRequire[officerSaveData.CurrentLevel]);

        stringBuilder.Clear();

        // The type key is officer_type_ followed by the OFFICERTYPES value's text.
        typeText.SetText(LocalizationManager.Inst.GetLocalizedValue("officer_type_" + officerData.OFFICERTYPES));

        stringBuilder.Clear();
        stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue(officerData.Shortdescription));

        descriptionText.text = stringBuilder.ToString();
        stringBuilder.Clear();

        // The assigned colour is the default and stays for any location type not handled below.
        locationText.color = assigned;
        Sprite locationIconSprite = null;

        if (officerSaveData.Location.LocationType == LOCATION_TYPES.Ship)
        {
            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("officer_status_onboard"));
            stringBuilder.Append(" - ");

            // The ship name is appended only while the active controller is the tutorial shipyard;
            // otherwise the text ends after the dash.
            TutorialShipyardController currentShipyardController = SceneController.Inst.GetCurrentActiveController() as TutorialShipyardController;
            if (currentShipyardController != null)
            {
                ShipData tutorialShipData = currentShipyardController.GetShipTutorialData();
                stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue(tutorialShipData.GetShipName()));
            }

            locationText.color = onboard;
        }
        else if (officerSaveData.Location.LocationType == LOCATION_TYPES.Warehouse)
        {
            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue("officer_status_resting"));
            stringBuilder.Append(" - ");
            stringBuilder.Append(
                LocalizationManager.Inst.GetLocalizedValue(
                    PortsTravelDataManager.Inst.GetShortNameByID(officerSaveData.Location.LocationId)));

            locationText.color = resting;
        }
        else if (officerSaveData.Location.LocationType == LOCATION_TYPES.Facility)
        {
            // A facility location packs port and facility into one id: LocationId 1203 means port
            // 12 and facility index 3.
            int portId = officerSaveData.Location.LocationId / 100;

            stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue(
                PortsTravelDataManager.Inst.GetShortNameByID(portId)));

            string streamAssetsName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portId);
            PortFacilities portFacilities = PortFacilities.GetPortFacilitie(streamAssetsName);

            int facilityId = officerSaveData.Location.LocationId % 100;

            FacilityData facilityData = portFacilities.GetFacilityDataByIndex(facilityId);

            // Only a facility with a Factory arrival connection adds the factory type and upgrade
            // time; the factory id is read from Arrivalconnectionids at the same index as the
            // Factory entry.
            if (facilityData.Arrivalconnectiontypes.Contains(FacilityConnectionTypes.Factory))
            {
                string factoryID = facilityData.Arrivalconnectionids[
                    facilityData.Arrivalconnectiontypes.IndexOf(FacilityConnectionTypes.Factory)];

                FactoryType factoryType = ProductionFacilityDataManager.Inst.GetFactoryTypeByID(factoryID);
                locationIconSprite = ProductionFacilityDataManager.Inst.GetFactoryTypeIconSpriteByID(factoryType);


                int upgradeStopDay =
                    PlayerManager.Inst.PortFacilities.GetUpgradableFacilityUpgradeTimeByFacilityId(
                        streamAssetsName, facilityId);

                stringBuilder.Append(" - ");
                stringBuilder.Append(LocalizationManager.Inst.GetLocalizedValue(factoryType.ToString()));
                stringBuilder.Append(" ");
                stringBuilder.Append(upgradeStopDay);
            }
        }

        // Without a factory, the icon sprite stays null.
        SetLocation(stringBuilder.ToString(), locationIconSprite);

        List<int> passiveSkillList = new List<int>();
        List<int> activeSkillList = new List<int>();

        // Levels run from 1 up to and including CurrentLevel; -1 entries mark empty slots and are
        // skipped.
        for (int i = 1; i <= officerSaveData.CurrentLevel; i++)
        {
            List<int> activeSkillIDsInCurrentLevel;
            activeSkillIDsInCurrentLevel = officerData.GetActiveSkillIDFromLevel(i);

            for (int skillId = 0; skillId < activeSkillIDsInCurrentLevel.Count; skillId++)
            {
                if (activeSkillIDsInCurrentLevel[skillId] == -1)
                {
                    continue;
                }

                ActiveSkillsData skillsData =
                    OfficerSkillManager.Inst.GetActiveSkill(activeSkillIDsInCurrentLevel[skillId]);

                activeSkillList.Add(skillsData.ID);

                // An upgrade replaces its predecessor: the new id is added and the Upgradefrom id
                // removed, so if A upgrades to B at a later level, only B remains.
                if (skillsData.Upgradefrom != -1)
                {
                    activeSkillList.Remove(skillsData.Upgradefrom);
                }
            }

            List<int> passiveSkillIDsInCurrentLevel;
            passiveSkillIDsInCurrentLevel = officerData.GetPassiveSkillIDFromLevel(i);

            for (int skillId = 0; skillId < passiveSkillIDsInCurrentLevel.Count; skillId++)
            {
                if (passiveSkillIDsInCurrentLevel[skillId] == -1)
                {
                    continue;
                }

                PassiveSkillsData passiveSkillsData =
                    OfficerSkillManager.Inst.GetPassiveSkill(passiveSkillIDsInCurrentLevel[skillId]);

                passiveSkillList.Add(passiveSkillsData.ID);

                if (passiveSkillsData.Upgradefrom != -1)
                {
                    passiveSkillList.Remove(passiveSkillsData.Upgradefrom);
                }
            }
        }

        // With no skills learned, the whole skill group is hidden and icon setup is skipped.
        if (passiveSkillList.Count <= 0 && activeSkillList.Count <= 0)
        {
            if (skillGrp)
            {
                skillGrp.SetActive(false);
            }

            return;
        }

        if (!skillGrp.activeInHierarchy)
        {
            skillGrp.SetActive(true);
        }


        // Fills five icon slots per list, so both icon arrays need at least five entries. Slots
        // past a list's length are reset, an empty list disables its group, and skills beyond the
        // fifth are not shown.
        for (int i = 0; i < 5; i++)
        {
            if (passiveSkillList.Count > 0)
            {
                // The enabled flags stop a group from being re-enabled on every slot.
                if (!passiveIsEnabled)
                {
                    EnablePassiveGrp(true);
                }

                if (passiveSkillList.Count > i && passiveSkillList[i] != -1)
                {
                    PassiveSkillsData passiveSkillsData =
                        OfficerSkillManager.Inst.GetPassiveSkill(passiveSkillList[i]);
                    passiveSkillIcons[i].SetPassiveSkill(passiveSkillsData);
                }
                else
                {
                    passiveSkillIcons[i].ResetIcon(false);
                }
            }
            else
            {
                EnablePassiveGrp(false);
            }

            if (activeSkillList.Count > 0)
            {
                if (!activeIsEnabled)
                {
                    EnableActiveGrp(true);
                }

                if (activeSkillList.Count > i && activeSkillList[i] != -1)
                {
                    ActiveSkillsData activeSkillsData =
                        OfficerSkillManager.Inst.GetActiveSkill(activeSkillList[i]);
                    activeSkillIcons[i].SetupSkillDetail(activeSkillsData);
                }
                else
                {
                    activeSkillIcons[i].ResetIcon(false);
                }
            }
            else
            {
                EnableActiveGrp(false);
            }
        }
    }
}
