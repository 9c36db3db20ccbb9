/*
 * Lookup and display helpers for officer skills, reached through the static Inst set in Awake.
 * Skill records come from OfficerActiveSkillsDataManager and OfficerPassiveSkillsDataManager by
 * id. The level walkers use those lookups to work out which skills an officer holds at a given
 * level, and the icon setup methods use them to fill a SkillLevelIcon. The static helpers need no
 * instance: one classifies performance types, one picks an up or down floating-text icon from the
 * sign of a bonus, and one maps a skill category to an officer role. Every instance lookup needs
 * the matching data manager's Inst already assigned.
 */
using UnityEngine;
using System.Collections.Generic;
using Databox;

public class OfficerSkillManager : MonoBehaviour
{
    /// <summary>
    /// Shared instance for callers elsewhere. It stays null until this component's Awake runs, so
    /// reading it earlier gives a null reference.
    /// </summary>
    public static OfficerSkillManager Inst;

    void Awake()
    {
        // Assigned without a check, so if two managers are in the scene, the one that wakes last
        // replaces the reference.
        Inst = this;
    }

    /// <summary>
    /// Hands the id straight to the passive data manager's indexer with no bounds or sentinel
    /// check. The -1 that marks an empty slot elsewhere must be filtered out before calling, as
    /// SetupPassiveSkillIcons does.
    /// </summary>
    public PassiveSkillsData GetPassiveSkill(int id)
    {
        return OfficerPassiveSkillsDataManager.Inst.passiveSkillsDataList[id];
    }

    /// <summary>
    /// Same direct indexing as GetPassiveSkill, but into the active skill collection.
    /// SetupActiveSkillIcons filters out -1 before reaching here, while AllActiveSkillFromLevel
    /// passes on whatever ids the officer data returns.
    /// </summary>
    public ActiveSkillsData GetActiveSkill(int id)
    {
        return OfficerActiveSkillsDataManager.Inst.activeSkillsDataList[id];
    }

    /// <summary>
    /// Pure membership test on a fixed set of types, independent of any bonus or instance state.
    /// The set is kept apart from the inverted cases in GetIconFromPerformanceType. Most types
    /// listed here show Down for a positive bonus there, but PartWeaponAmmoPerVolley and
    /// CargoLossFromSurrender are listed here while showing Up there. Several listed types, such as
    /// SurrenderPenalty, have no icon case at all, so editing one method does not update the other.
    /// </summary>
    public static bool IsNegativeBuffPerformance(PerformanceTypes type)
    {
        switch (type)
        {
            case PerformanceTypes.ShipSupplyConsumption:
            case PerformanceTypes.ShipEnergyConsumption:
            case PerformanceTypes.ShipDrag:
            case PerformanceTypes.WeaponBulletReloadSpeed:
            case PerformanceTypes.WeaponMissileReloadSpeed:
            case PerformanceTypes.WeaponLanceReloadSpeed:
            case PerformanceTypes.WeaponBeamReloadSpeed:
            case PerformanceTypes.PartWeaponsReloadTime:
            case PerformanceTypes.PartWeaponAmmoPerVolley:
            case PerformanceTypes.PartWeaponEnergyConsumption:
            case PerformanceTypes.PartPowerPlantEnergyConsumption:
            case PerformanceTypes.PartStorageEnergyConsumption:
            case PerformanceTypes.PartCommandEnergyConsumption:
            case PerformanceTypes.PartEngineEnergyConsumption:
            case PerformanceTypes.PartShieldEnergyConsumption:
            case PerformanceTypes.PartUtilityEnergyConsumption:
            case PerformanceTypes.CargoLossFromSurrender:
            case PerformanceTypes.SurrenderPenalty:
            case PerformanceTypes.PartInterceptorWeaponsReloadTime:
            case PerformanceTypes.RepairTeamMaterialConsumption:
            case PerformanceTypes.BoardingEnemyShipMainThrust:
            case PerformanceTypes.SupplyBuyingPrice:
            case PerformanceTypes.ShipPrimingTime:
            case PerformanceTypes.PartExplodablePowerPlantExplosiveDamage:
            case PerformanceTypes.PartDestructionCrewLost:
            case PerformanceTypes.PartDriveProductionCost:
            case PerformanceTypes.PartPowerPlantProductionCost:
            case PerformanceTypes.PartManaWeaponPowerPerVolley:
                // Every case label above falls through to this single return, so adding a type
                // means adding one more label.
                return true;
            // Any type not listed is treated as not negative.
            default:
                return false;
        }
    }

    /// <summary>
    /// Chooses between the floating-text icons keyed "Up" and "Down" from the sign of bonus for one
    /// performance type. Most cases show Up for a positive bonus. The consumption, drag, reload
    /// speed and reload time cases swap the keys, so a positive bonus shows Down. For example,
    /// ShipDrag with bonus 0.2 yields the Down sprite, while ShipWeaponDamage with 0.2 yields Up.
    /// </summary>
    public static Sprite GetIconFromPerformanceType(PerformanceTypes type, float bonus)
    {
        // Stays null for any type without a case, such as SurrenderPenalty or ShipPrimingTime, so
        // callers must handle a null sprite.
        Sprite result = null;

        switch (type)
        {
            case PerformanceTypes.ShipMainThrust:
                // The test is strictly greater than zero, so a bonus of exactly 0 takes the second
                // key: Down for ordinary types and Up for the inverted ones.
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipManeuveringThrust:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipTorque:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipCruisingSpeed:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipSupplyConsumption:
                // First of the inverted cases: the keys are swapped, so a positive bonus shows
                // Down and a zero or negative one shows Up.
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Down" : "Up");
                break;
            case PerformanceTypes.ShipCurrentSupply:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipShieldCapacity:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipShieldGeneration:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipEnergyGeneration:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipEnergyConsumption:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Down" : "Up");
                break;
            case PerformanceTypes.ShipEnergyCapacity:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipWeaponRange:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipWeaponDamage:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipMiningHarvest:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipLumberingHarvest:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipGatheringHarvest:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipSalvagingHarvest:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipMaximumMorale:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipAccuracy:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipBattleMoralePerSec:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipTravelMoralePerSec:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipCompensationFireRange:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipObservation:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipDrag:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Down" : "Up");
                break;
            case PerformanceTypes.ShipInterceptRange:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipShopOfferPrice:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.RepairTeam:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipBattleSupplyPerSec:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.WeaponBulletReloadSpeed:
                // The reload speed cases for all four weapon kinds are inverted the same way as
                // consumption, matching their entries in IsNegativeBuffPerformance.
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Down" : "Up");
                break;
            case PerformanceTypes.WeaponBulletRange:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.WeaponBulletDamage:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.WeaponMissileReloadSpeed:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Down" : "Up");
                break;
            case PerformanceTypes.WeaponMissileRange:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.WeaponMissileDamage:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.WeaponLanceReloadSpeed:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Down" : "Up");
                break;
            case PerformanceTypes.WeaponLanceRange:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.WeaponLanceDamage:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.WeaponBeamReloadSpeed:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Down" : "Up");
                break;
            case PerformanceTypes.WeaponBeamRange:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.WeaponBeamDamage:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.PartWeaponsReloadTime:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Down" : "Up");
                break;
            case PerformanceTypes.PartWeaponAmmoPerVolley:
                // Not inverted, although IsNegativeBuffPerformance lists this type, so a positive
                // bonus shows Up here while the type still counts as negative there.
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.PartWeaponEnergyConsumption:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Down" : "Up");
                break;
            case PerformanceTypes.PartWeaponIntegrity:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.PartPowerPlantEnergyConsumption:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Down" : "Up");
                break;
            case PerformanceTypes.PartPowerPlantEnergyGeneration:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.PartPowerPlantIntegrity:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.PartPowerPlantCapacity:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.PartStorageEnergyConsumption:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Down" : "Up");
                break;
            case PerformanceTypes.PartStorageIntegrity:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.PartCommandEnergyConsumption:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Down" : "Up");
                break;
            case PerformanceTypes.PartCommandIntegrity:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.PartEngineEnergyConsumption:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Down" : "Up");
                break;
            case PerformanceTypes.PartEngineIntegrity:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.PartShieldEnergyConsumption:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Down" : "Up");
                break;
            case PerformanceTypes.PartShieldIntegrity:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.PartShieldDamageResistance:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.PartUtilityEnergyConsumption:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Down" : "Up");
                break;
            case PerformanceTypes.PartUtilityIntegrity:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.AllPartIntegrity:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.AllPartDamageResistance:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.AllStoreDiscount:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.AllStoreeSell:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.AllMaterialHarvest:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.Foraging:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ForagingFrequency:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.DefeatNegotiation:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.VictoryModifier:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.AccessToConversations:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.AccessToPlaces:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.MaximumCruisingSpeed:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.RepairTeamRepairPerSec:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipAmmoGenerationPerSec:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.CargoLossFromSurrender:
                // Also not inverted despite being listed in IsNegativeBuffPerformance, so a
                // positive bonus shows Up.
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.ShipSupplyGeneration:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.BoardingDamage:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.BoardingDefense:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
            case PerformanceTypes.RammingDefense:
                result = IconSpriteManager.Inst.GetFloatingTextPerformanceIcon(bonus > 0 ? "Up" : "Down");
                break;
        }

        // Each case only picks a key. The sprite lookup itself goes through
        // IconSpriteManager.Inst, which must exist whenever a listed type is passed.
        return result;
    }


    /// <summary>
    /// Maps a skill category to the officer role that uses it. Several names differ between the two
    /// enums: Tactic gives Navigator, Gunnery gives Gunner and Logistic gives Quartermaster, while
    /// VIP and VIP2 both give VIP.
    /// </summary>
    public static OfficerTypes SkillTypeToOfficerType(SkillType skillType)
    {
        switch (skillType)
        {
            case SkillType.VIP:
            case SkillType.VIP2:
                return OfficerTypes.VIP;
            case SkillType.Captain:
                return OfficerTypes.Captain;
            case SkillType.Tactic:
                return OfficerTypes.Navigator;
            case SkillType.Gunnery:
                return OfficerTypes.Gunner;
            case SkillType.Engineer:
                return OfficerTypes.Engineer;
            case SkillType.Logistic:
                return OfficerTypes.Quartermaster;
            // Unmapped categories fall back to VIP, so the result cannot tell a real VIP skill
            // from an unknown category.
            default:
                return OfficerTypes.VIP;
        }
    }

    /// <summary>
    /// Builds the active skill ids an officer holds at a given level by replaying every level from
    /// 1 up to and including level, in ascending order. Each newly unlocked skill is added, and the
    /// skill it upgrades from is removed, so only the latest tier of a chain stays. For example, if
    /// level 2 unlocks skill 4 and level 5 unlocks skill 9 with Upgradefrom 4, then level 6 gives
    /// [9] and level 3 gives [4]. A level of 0 or below skips the loop and returns an empty list.
    /// </summary>
    public List<int> AllActiveSkillFromLevel(OfficersData targetOfficerData, int level)
    {
        List<int> resultSkillList = new List<int>();

        // Levels must be walked upward. An upgrade removes its base only if the base was added at
        // an earlier level, or earlier in the same level's list. If the base comes later, it is
        // added afterwards and both stay.
        for (int i = 1; i <= level; i++)
        {
            // The officer data is queried once per level, and its order within a level decides
            // which removals can take effect.
            foreach (int avaliableActiveSkillId in targetOfficerData.GetActiveSkillIDFromLevel(i))
            {
                ActiveSkillsData avaliableSkill = GetActiveSkill(avaliableActiveSkillId);
                // Adds the ID read back from the record rather than the id used to fetch it, so
                // the result holds whatever ID the stored record carries.
                resultSkillList.Add(avaliableSkill.ID);
                // -1 marks a skill that is not an upgrade, so nothing is removed for it.
                if (avaliableSkill.Upgradefrom != -1)
                {
                    // List.Remove deletes only the first matching entry and simply returns false
                    // when the base is absent, so a missing base is ignored rather than raising an
                    // error.
                    resultSkillList.Remove(avaliableSkill.Upgradefrom);
                }
            }
        }

        return resultSkillList;
    }

    /// <summary>
    /// Passive counterpart of AllActiveSkillFromLevel, with the same ascending walk, the same -1
    /// sentinel and the same first-match removal, so the same ordering and empty-level rules apply.
    /// </summary>
    public List<int> AllPassiveSkillFromLevel(OfficersData targetOfficerData, int level)
    {
        List<int> resultSkillList = new List<int>();

        for (int i = 1; i <= level; i++)
        {
            foreach (int avaliablePassiveSkill in targetOfficerData.GetPassiveSkillIDFromLevel(i))
            {
                PassiveSkillsData avaliableSkill = GetPassiveSkill(avaliablePassiveSkill);
                resultSkillList.Add(avaliableSkill.ID);
                if (avaliableSkill.Upgradefrom != -1)
                {
                    resultSkillList.Remove(avaliableSkill.Upgradefrom);
                }
            }
        }

        return resultSkillList;
    }

    /// <summary>
    /// Fills one SkillLevelIcon from an active skill id. An id of -1 stands for an empty slot and
    /// clears the icon instead of looking anything up. The level label is written only when
    /// setLvTxt is true, so by default the label is left as SetupSkillDetail leaves it.
    /// </summary>
    public void SetupActiveSkillIcons(SkillLevelIcon activeSkillIcon, int skillID, bool setLvTxt = false)
    {
        if (skillID != -1)
        {
            ActiveSkillsData activeSkillData = GetActiveSkill(skillID);

            activeSkillIcon.SetupSkillDetail(activeSkillData);

            if (setLvTxt)
            {
                activeSkillIcon.SetLevelText(activeSkillData.DisplayLvName);
            }
        }
        else
        {
            // The -1 branch resets the icon with argument true and never reaches GetActiveSkill,
            // whose direct indexing has no sentinel check.
            activeSkillIcon.ResetIcon(true);
        }
    }

    /// <summary>
    /// Passive version of SetupActiveSkillIcons, with the same -1 sentinel and optional level
    /// label, but the icon is filled through SetPassiveSkill rather than SetupSkillDetail.
    /// </summary>
    public void SetupPassiveSkillIcons(SkillLevelIcon passiveSkillIcons, int skillID, bool setLvTxt = false)
    {
        if (skillID != -1)
        {
            PassiveSkillsData passiveSkill = GetPassiveSkill(skillID);

            passiveSkillIcons.SetPassiveSkill(passiveSkill);

            if (setLvTxt)
            {
                passiveSkillIcons.SetLevelText(passiveSkill.DisplayLvName);
            }
        }
        else
        {
            // Reset with the same argument as the empty branch of the active path.
            passiveSkillIcons.ResetIcon(true);
        }
    }
}
