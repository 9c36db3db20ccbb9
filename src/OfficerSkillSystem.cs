/*
 * Keeps one airship's officers, their passive skills and the active skills now in force, and turns
 * them into per-stat bonus totals that the ship's parts and systems read. Crew changes come
 * through the AssignShipOfficer and RemoveShipOfficer calls, which add or remove each officer's
 * passive skills and end any of the officer's skills still in force. ActivateSkill checks and pays
 * the activation cost, starts a cooldown, replaces any current skill of the same type and attaches
 * the skill's talent action to the ship's current AI state. Every change to the passive list or
 * the current skills rebuilds both bonus tables and then makes each part recompute its
 * modifications. Cooldowns only fall when UpdateSkillCooldown is called with elapsed time.
 */
using System.Collections.Generic;
using GameData.Officers;
using PluggableAI;
using UnityEngine;

/// <summary>
/// The ship's officers and their skills. Passive skills count while their officer is aboard and
/// awake; an active skill counts while it is the current skill of its tree. Each stat modifier is
/// the sum of the matching bonuses of those skills: *Amount are flat, *Percent are percents.
/// </summary>
public class OfficerSkillSystem
{
    /// <summary>
    /// Must not be null: the constructor's first RecalculateBonuses already reads its PartSystem,
    /// and the cost and skill calls read its ResourceSystem, PerformanceSystem and StateController.
    /// </summary>
    private Airship currentAirship;
    /// <summary>
    /// The order here is the order in which GetSkillOwner searches and GetActiveSkills lists.
    /// </summary>
    private List<BaseOfficer> officers;
    /// <summary>
    /// May hold the same skill more than once: two officers with one passive both add it, so it
    /// counts twice. RemovePassiveSkill takes out one copy per skill, so each officer's removal
    /// takes only its own share.
    /// </summary>
    private List<PassiveSkillsData> passiveSkills;
    // One current skill per skill tree; a new skill of the same tree replaces the old one.
    private List<ActiveSkillsData> currentSkills;
    /// <summary>
    /// Time left per officer type, where the type comes from the skill type, so every skill mapped
    /// to one officer type shares a single cooldown. A type with no key has 0.
    /// </summary>
    private Dictionary<OfficerTypes, float> officerCooldowns;
    // NPC officers keep their own cooldown, by base id.
    private Dictionary<int, float> vipCooldowns;
    /// <summary>
    /// Indexed [(int)PerformanceTypes, (int)ModTypes] and sized by the number of values of each
    /// enum, so every enum value must lie between 0 and its count minus one or the index throws.
    /// </summary>
    private float[,] bonuses;
    /// <summary>
    /// Holds only the bonuses of the skills now current, so the Active* properties ignore passive
    /// skills.
    /// </summary>
    private float[,] activeBonuses;

    public List<BaseOfficer> Officers => officers;
    /// <summary>
    /// DeactivateAllCurrentSkills puts a new empty list here, so a reference to the old list taken
    /// earlier keeps its items.
    /// </summary>
    public List<ActiveSkillsData> WaitingCooldown { get; set; }

    /// <summary>
    /// RecalculateBonuses runs at once so the tables exist and every stat property reads 0 before
    /// any officer is assigned.
    /// </summary>
    public OfficerSkillSystem(Airship airship)
    {
        currentAirship = airship;
        officers = new List<BaseOfficer>();
        passiveSkills = new List<PassiveSkillsData>();
        currentSkills = new List<ActiveSkillsData>();
        officerCooldowns = new Dictionary<OfficerTypes, float>();
        vipCooldowns = new Dictionary<int, float>();
        WaitingCooldown = new List<ActiveSkillsData>();
        RecalculateBonuses();
    }

    #region Officers

    public void AssignShipOfficer(List<OfficerSaveData> officersSave)
    {
        // The list replaces the whole crew of officers.
        foreach (var officer in officers.ToArray())
        {
            RemoveOfficer(officer);
        }

        foreach (var officerSave in officersSave)
        {
            AssignShipOfficer(officerSave);
        }
    }

    /// <summary>
    /// A BaseID of -1 is an empty slot and adds nobody.
    /// </summary>
    public void AssignShipOfficer(OfficerSaveData officerSave)
    {
        if (officerSave == null || officerSave.BaseID == -1)
        {
            return;
        }

        // Built from the base data for the save's BaseID plus the save itself. Only its passive
        // skills take effect here; none of its active skills is activated.
        BaseOfficer officer = OfficersManager.CreateShipOfficer(OfficersManager.Inst.GetOfficerData(officerSave.BaseID), officerSave);
        officers.Add(officer);
        AddPassiveSkill(officer.PassiveSkillsList);
    }

    public void RemoveShipOfficer(OfficerSaveData officerSave)
    {
        // Matched by UUID, not by reference, so a new save object for the same officer still finds
        // it; an unknown UUID changes nothing.
        BaseOfficer officer = officers.Find(o => o.UUID == officerSave.UUID);
        if (officer != null)
        {
            RemoveOfficer(officer);
        }
    }

    private void RemoveOfficer(BaseOfficer officer)
    {
        // The skills are ended while the officer is still in the list: GetSkillOwner only finds
        // owners in officers, so removing the officer first would leave its skills in force. Each
        // step rebuilds the bonuses.
        RemovePassiveSkill(officer.PassiveSkillsList);
        foreach (var skill in currentSkills.ToArray())
        {
            if (GetSkillOwner(skill) == officer)
            {
                DeactivateSkill(skill);
            }
        }
        officers.Remove(officer);
    }

    /// <summary>
    /// The officer who has the skill, or whose default skill it is; null for skills no officer
    /// aboard has (ship commands).
    /// </summary>
    public BaseOfficer GetSkillOwner(ActiveSkillsData skill)
    {
        // If two officers list the same skill, the first in list order is the owner; the
        // default-skill match is tried only when no officer lists it.
        return officers.Find(o => o.ActiveSkillsList != null && o.ActiveSkillsList.Contains(skill))
            ?? officers.Find(o => o.DefaultActiveSkill() == skill);
    }

    /// <summary>
    /// Every active skill the officers aboard can use, in officer order.
    /// </summary>
    public List<ActiveSkillsData> GetActiveSkills()
    {
        List<ActiveSkillsData> skills = new List<ActiveSkillsData>();
        foreach (var officer in officers)
        {
            if (officer.ActiveSkillsList != null)
            {
                // An officer's default active skill is not added here unless its own list contains
                // it.
                skills.AddRange(officer.ActiveSkillsList);
            }
        }
        return skills;
    }

    #endregion

    #region Skills

    /// <summary>
    /// With isConsumeCost the skill must be off cooldown and its activation cost affordable; the
    /// cost is then paid and the owner's cooldown starts, scaled by the ship's reactivation ratio.
    /// The skill's talent action joins the ship's current AI state.
    /// </summary>
    public bool ActivateSkill(ActiveSkillsData skill, bool isConsumeCost = false)
    {
        if (skill == null)
        {
            return false;
        }

        // Null for a skill no officer aboard has; its cooldown is then kept under the officer type
        // mapped from the skill type.
        BaseOfficer owner = GetSkillOwner(skill);
        if (isConsumeCost)
        {
            // Any time left blocks the skill, including time started by another skill of the same
            // officer type.
            if (GetSkillCooldown(skill, owner) > 0)
            {
                return false;
            }

            // All costs are checked before any is paid, so one cost that cannot be met leaves
            // every resource untouched. ActivationCostList is read at the same index as
            // ActivationCostTypeList, so it must be at least as long.
            for (int i = 0; i < skill.ActivationCostTypeList.Count; i++)
            {
                if (!IsCanConsumeCost(skill.ActivationCostTypeList[i], skill.ActivationCostList[i]))
                {
                    return false;
                }
            }

            ConsumeCost(skill.ActivationCostTypeList, skill.ActivationCostList);
            // The cooldown is scaled by the ship's ratio: Cooldown 30 with a ratio of 0.8 starts
            // 24. Without isConsumeCost no cooldown starts and none is checked.
            SetSkillCooldown(skill, owner, skill.Cooldown * currentAirship.ResourceSystem.OfficerSkillReactivationRatio());
        }

        // Only one skill of each SKILLTYPE is in force. Activating a skill that is already current
        // finds itself here, so it is ended and then added again, its talent action removed and
        // attached anew.
        ActiveSkillsData previous = currentSkills.Find(s => s.SKILLTYPE == skill.SKILLTYPE);
        if (previous != null)
        {
            DeactivateSkill(previous);
        }

        currentSkills.Add(skill);
        // The talent's activation reads the one-shot amounts, so they are taken first.
        RecalculateBonuses();
        // The action is attached only when both it and a current state exist; without a current
        // state the skill still counts for the bonuses but has no action.
        BaseTalentAction action = OfficersManager.Inst.GetActiveSkillAction(skill.Scriptableobjectname);
        State state = currentAirship.StateController.GetCurrentState();
        if (action != null && state != null)
        {
            state.AddAction(action, currentAirship);
        }

        return true;
    }

    private void DeactivateSkill(ActiveSkillsData skill)
    {
        // The action is taken from the state current now, which need not be the one it was
        // attached to.
        currentSkills.Remove(skill);
        BaseTalentAction action = OfficersManager.Inst.GetActiveSkillAction(skill.Scriptableobjectname);
        State state = currentAirship.StateController.GetCurrentState();
        if (action != null && state != null)
        {
            state.RemoveAction(action, currentAirship);
        }

        // Rebuilt after the action is removed, so the bonuses no longer include this skill.
        RecalculateBonuses();
    }

    /// <summary>
    /// Ends every current skill and clears the cooldowns and the waiting queue, as at the end of
    /// a battle.
    /// </summary>
    public void DeactivateAllCurrentSkills()
    {
        // Copied because each DeactivateSkill removes from currentSkills.
        foreach (var skill in currentSkills.ToArray())
        {
            DeactivateSkill(skill);
        }

        // Passive skills and the officers stay; only what a battle started is reset.
        officerCooldowns.Clear();
        vipCooldowns.Clear();
        WaitingCooldown = new List<ActiveSkillsData>();
    }

    public void AddPassiveSkill(List<PassiveSkillsData> skills)
    {
        // A null list, as for an officer without passives, changes nothing and skips the rebuild.
        if (skills == null)
        {
            return;
        }

        // Appended whole, so duplicates stay and each counts in the totals.
        passiveSkills.AddRange(skills);
        RecalculateBonuses();
    }

    public void RemovePassiveSkill(List<PassiveSkillsData> skills)
    {
        if (skills == null)
        {
            return;
        }

        foreach (var skill in skills)
        {
            // Remove takes the first equal occurrence only, which keeps another officer's copy of
            // the same skill in force.
            passiveSkills.Remove(skill);
        }
        RecalculateBonuses();
    }

    #endregion

    #region Cooldown

    public void UpdateSkillCooldown(float deltaTime)
    {
        // The keys are copied first so the dictionary can be written during the loop. Each value
        // falls by deltaTime and stops at 0: 2.5 with a deltaTime of 1 becomes 1.5, and 0.4
        // becomes 0.
        foreach (var type in new List<OfficerTypes>(officerCooldowns.Keys))
        {
            officerCooldowns[type] = Mathf.Max(0, officerCooldowns[type] - deltaTime);
        }

        foreach (var id in new List<int>(vipCooldowns.Keys))
        {
            vipCooldowns[id] = Mathf.Max(0, vipCooldowns[id] - deltaTime);
        }
    }

    public float GetOfficerCooldown(OfficerTypes type)
    {
        // A type that never had a cooldown reads 0, so it is ready.
        return officerCooldowns.TryGetValue(type, out float cooldown) ? cooldown : 0;
    }

    public float GetVIPCooldown(int baseId)
    {
        // Likewise 0 for a base id that never had a cooldown.
        return vipCooldowns.TryGetValue(baseId, out float cooldown) ? cooldown : 0;
    }

    private float GetSkillCooldown(ActiveSkillsData skill, BaseOfficer owner)
    {
        // An NPC owner has its own cooldown by base id, so two NPC officers with one base id share
        // it; every other owner, or none, uses the officer type of the skill.
        if (owner != null && owner.OfficerType == OfficerTypes.NPC)
        {
            return GetVIPCooldown(owner.BaseID);
        }
        return GetOfficerCooldown(OfficerSkillManager.SkillTypeToOfficerType(skill.SKILLTYPE));
    }

    private void SetSkillCooldown(ActiveSkillsData skill, BaseOfficer owner, float cooldown)
    {
        if (owner != null && owner.OfficerType == OfficerTypes.NPC)
        {
            // Overwrites, it does not add to, time still left.
            vipCooldowns[owner.BaseID] = cooldown;
        }
        else
        {
            officerCooldowns[OfficerSkillManager.SkillTypeToOfficerType(skill.SKILLTYPE)] = cooldown;
        }
    }

    #endregion

    #region Cost

    /// <summary>
    /// Percent costs are percents of the matching capacity. Fleet pools (fuel, material, crates)
    /// are only checked for a ship that has a fleet; a ship without one is not held back by them.
    /// </summary>
    public bool IsCanConsumeCost(CostType type, int amount)
    {
        ResourceSystem resource = currentAirship.ResourceSystem;
        PerformanceSystem performance = currentAirship.PerformanceSystem;
        // Without a fleet, the fuel, material and crate costs below always pass.
        bool hasFleet = resource.FleetResource != null;
        switch (type)
        {
            case CostType.Morale:
                return resource.GetCurrentMorale() >= amount;
            case CostType.MoralePercent:
                // Percent costs are taken from the capacity, not from what is left: MoralePercent
                // 20 with a morale capacity of 150 needs 30 morale.
                return resource.GetCurrentMorale() >= Percent(resource.GetCurrentMoraleCapacity(), amount);
            case CostType.MoraleCrate:
                return !hasFleet || resource.GetFleetMoraleCrateAmount() >= amount;
            case CostType.Energy:
                return resource.GetCurrentPower() >= amount;
            case CostType.EnergyPercent:
                // Energy percent uses the PerformanceSystem's power capacity, while morale uses
                // the ResourceSystem's capacity.
                return resource.GetCurrentPower() >= Percent(performance.CurrentPowerCapacity, amount);
            case CostType.Fuel:
                return !hasFleet || resource.GetFleetFuel() >= amount;
            case CostType.FuelPercent:
                return !hasFleet || resource.GetFleetFuel() >= Percent(resource.GetFleetFuelCapacity(), amount);
            case CostType.FuelCrate:
                return !hasFleet || resource.GetFleetFuelCrateAmount() >= amount;
            case CostType.Crew:
                return resource.GetCurrentCrew() >= amount;
            case CostType.CrewCrate:
                return !hasFleet || resource.GetFleetCrewCrateAmount() >= amount;
            case CostType.Ammo:
                return resource.GetCurrentAmmo() >= amount;
            case CostType.AmmoPercent:
                // Ammo percent is a share of the total ammo storage, so 10 with storage 250 needs
                // 25 ammo.
                return resource.GetCurrentAmmo() >= Percent(performance.GetTotalAmmoStorage(), amount);
            case CostType.AmmoCrate:
                return !hasFleet || resource.GetFleetAmmoCrateAmount() >= amount;
            case CostType.Material:
                return !hasFleet || resource.GetFleetMaterial() >= amount;
            case CostType.MaterialPercent:
                return !hasFleet || resource.GetFleetMaterial() >= Percent(resource.GetFleetmaterialCapcacity(), amount);
            case CostType.MaterialCrate:
                return !hasFleet || resource.GetFleetMaterialCrateAmount() >= amount;
            default:
                // A cost type not listed never blocks a skill.
                return true;
        }
    }

    /// <summary>
    /// Costs and amounts are parallel lists.
    /// </summary>
    public void ConsumeCost(List<CostType> types, List<int> amounts)
    {
        ResourceSystem resource = currentAirship.ResourceSystem;
        PerformanceSystem performance = currentAirship.PerformanceSystem;
        // Null when the ship has no fleet; the fleet calls below are then skipped.
        FleetResource fleet = resource.FleetResource;
        // Loops over types only, so amounts must be at least as long. Costs are paid in list order
        // with no check here; ActivateSkill checks them first.
        for (int i = 0; i < types.Count; i++)
        {
            int amount = amounts[i];
            switch (types[i])
            {
                case CostType.Morale:
                    resource.ConsumeMorale(amount);
                    break;
                case CostType.MoralePercent:
                    resource.ConsumeMorale(Percent(resource.GetCurrentMoraleCapacity(), amount));
                    break;
                case CostType.MoraleCrate:
                    resource.ConsumeFleetMoraleCrate(amount);
                    break;
                case CostType.Energy:
                    resource.ConsumePower(amount);
                    break;
                case CostType.EnergyPercent:
                    resource.ConsumePower(Percent(performance.CurrentPowerCapacity, amount));
                    break;
                case CostType.Fuel:
                    // Fuel costs go straight to the fleet, so without one nothing is paid.
                    fleet?.ConsumeFuel(amount);
                    break;
                case CostType.FuelPercent:
                    fleet?.ConsumeFuel(Percent(resource.GetFleetFuelCapacity(), amount));
                    break;
                case CostType.FuelCrate:
                    fleet?.ConsumeFuelCrate(amount);
                    break;
                case CostType.Crew:
                    resource.RemoveCrew(amount);
                    break;
                case CostType.CrewCrate:
                    fleet?.ConsumeCrewCrate(amount);
                    break;
                case CostType.Ammo:
                    resource.ConsumeAmmo(amount);
                    break;
                case CostType.AmmoPercent:
                    resource.ConsumeAmmo(Percent(performance.GetTotalAmmoStorage(), amount));
                    break;
                case CostType.AmmoCrate:
                    // Each call takes one ammo crate, so an amount of 3 makes three calls; without
                    // a fleet none is made.
                    for (int crate = 0; crate < amount && fleet != null; crate++)
                    {
                        resource.ConsumeFleetAmmoCrate();
                    }
                    break;
                case CostType.Material:
                    // Material, its percent and its crates go through ResourceSystem with no fleet
                    // test here, unlike fuel.
                    resource.ConsumeFleetMaterial(amount);
                    break;
                case CostType.MaterialPercent:
                    resource.ConsumeFleetMaterial(Percent(resource.GetFleetmaterialCapcacity(), amount));
                    break;
                case CostType.MaterialCrate:
                    resource.ConsumeFleetMaterialCrate(amount);
                    break;
            }
        }
    }

    private static int Percent(int capacity, int percent)
    {
        // Integer arithmetic truncates: 15 percent of 150 is 2250 / 100 = 22, not 22.5; a percent
        // of 0 costs 0.
        return capacity * percent / 100;
    }

    #endregion

    #region Stat modifiers

    /// <summary>
    /// Sums every bonus of the passive skills and the current active skills into tables by stat
    /// and modifier kind; the active-only table feeds the one-shot Active* amounts.
    /// </summary>
    private void RecalculateBonuses()
    {
        // The tables are created anew on each call, so a skill that is no longer passive or
        // current leaves no trace.
        int performanceCount = System.Enum.GetValues(typeof(PerformanceTypes)).Length;
        int modCount = System.Enum.GetValues(typeof(ModTypes)).Length;
        bonuses = new float[performanceCount, modCount];
        activeBonuses = new float[performanceCount, modCount];

        foreach (var skill in passiveSkills)
        {
            // Passive skills carry their stat, kind and value lists under PERFORMANCETYPES,
            // MODTYPES and Bonus.
            AddBonuses(bonuses, skill.PERFORMANCETYPES, skill.MODTYPES, skill.Bonus);
        }

        foreach (var skill in currentSkills)
        {
            AddBonuses(bonuses, skill.PerformanceTypeList, skill.ModTypes, skill.BonusList);
            // Active skills go into both tables, so the ordinary properties include them too,
            // while activeBonuses holds them alone.
            AddBonuses(activeBonuses, skill.PerformanceTypeList, skill.ModTypes, skill.BonusList);
        }

        // The parts read their final stats from these bonuses, so they take them again.
        if (currentAirship.PartSystem?.PartList != null)
        {
            foreach (var part in currentAirship.PartSystem.PartList)
            {
                part.CalculateAllModification();
            }
        }
    }

    /// <summary>
    /// Null lists skip the skill. The three lists are read in parallel and the loop stops at the
    /// shortest: stats [ShipTorque, ShipTorque], kinds [Amount, Percent] and values [5, 10] add 5
    /// to the torque amount and 10 to its percent.
    /// </summary>
    private static void AddBonuses(float[,] table, List<PerformanceTypes> types, List<ModTypes> modTypes, List<float> values)
    {
        if (types == null || modTypes == null || values == null)
        {
            return;
        }

        for (int i = 0; i < types.Count && i < modTypes.Count && i < values.Count; i++)
        {
            table[(int)types[i], (int)modTypes[i]] += values[i];
        }
    }

    /// <summary>
    /// Sums of passive and current active skills.
    /// </summary>
    private float GetBonus(PerformanceTypes type, ModTypes modType) => bonuses[(int)type, (int)modType];

    /// <summary>
    /// Current active skills only.
    /// </summary>
    private float GetActiveBonus(PerformanceTypes type, ModTypes modType) => activeBonuses[(int)type, (int)modType];

    /// <summary>
    /// On when either total is above 0; a total of 0 or below, as from penalties that cancel a
    /// bonus, leaves it off.
    /// </summary>
    public bool IsPredictionAimimg => GetBonus(PerformanceTypes.PredictionAiming, ModTypes.Amount) > 0 || GetBonus(PerformanceTypes.PredictionAiming, ModTypes.Percent) > 0;

    /// <summary>
    /// Only a percent is read for active repair rate.
    /// </summary>
    public float ActiveRepairRatePercent => GetBonus(PerformanceTypes.ActiveRepairRate, ModTypes.Percent);
    /// <summary>
    /// These four read only the current active skills, so they are 0 whenever no skill giving them
    /// is in force.
    /// </summary>
    public float ActiveShipAmmoAmount => GetActiveBonus(PerformanceTypes.ShipCurrentAmmo, ModTypes.Amount);
    public float ActiveShipAmmoPercent => GetActiveBonus(PerformanceTypes.ShipCurrentAmmo, ModTypes.Percent);
    public float ActiveShipSupplyAmount => GetActiveBonus(PerformanceTypes.ShipCurrentSupply, ModTypes.Amount);
    public float ActiveShipSupplyPercent => GetActiveBonus(PerformanceTypes.ShipCurrentSupply, ModTypes.Percent);
    public float AllPartDamageResistanceAmount => GetBonus(PerformanceTypes.AllPartDamageResistance, ModTypes.Amount);
    public float AllPartDamageResistancePercent => GetBonus(PerformanceTypes.AllPartDamageResistance, ModTypes.Percent);
    public float AllPartIntegrityAmount => GetBonus(PerformanceTypes.AllPartIntegrity, ModTypes.Amount);
    public float AllPartIntegrityPercent => GetBonus(PerformanceTypes.AllPartIntegrity, ModTypes.Percent);
    public float BoardingDamageAmount => GetBonus(PerformanceTypes.BoardingDamage, ModTypes.Amount);
    public float BoardingDamagePercent => GetBonus(PerformanceTypes.BoardingDamage, ModTypes.Percent);
    /// <summary>
    /// Reads the BoardingDefense totals.
    /// </summary>
    public float BoardingDefendAmount => GetBonus(PerformanceTypes.BoardingDefense, ModTypes.Amount);
    public float BoardingDefendPercent => GetBonus(PerformanceTypes.BoardingDefense, ModTypes.Percent);
    public float BoardingSpeedAmount => GetBonus(PerformanceTypes.BoardingSpeed, ModTypes.Amount);
    public float BoardingSpeedPercent => GetBonus(PerformanceTypes.BoardingSpeed, ModTypes.Percent);
    public float BulletAccuracyAmount => GetBonus(PerformanceTypes.BulletAccuracy, ModTypes.Amount);
    public float BulletAccuracyPercent => GetBonus(PerformanceTypes.BulletAccuracy, ModTypes.Percent);
    public float CrewCapacityAmount => GetBonus(PerformanceTypes.CrewCapacity, ModTypes.Amount);
    public float CrewCapacityPercent => GetBonus(PerformanceTypes.CrewCapacity, ModTypes.Percent);
    /// <summary>
    /// Crew recovery rate is read as a percent only.
    /// </summary>
    public float CrewRecoveryRatePercent => GetBonus(PerformanceTypes.CrewRecoveryRate, ModTypes.Percent);
    public float MaximumProtectedCrewAmount => GetBonus(PerformanceTypes.MaximumProtectedCrew, ModTypes.Amount);
    public float MaximumProtectedCrewPercent => GetBonus(PerformanceTypes.MaximumProtectedCrew, ModTypes.Percent);
    public float PartActiveDriveRepairPerSecAmount => GetBonus(PerformanceTypes.PartActiveDriveRepairPerSec, ModTypes.Amount);
    public float PartActiveDriveRepairPerSecPercent => GetBonus(PerformanceTypes.PartActiveDriveRepairPerSec, ModTypes.Percent);
    public float PartCommandEnergyConsumptionAmount => GetBonus(PerformanceTypes.PartCommandEnergyConsumption, ModTypes.Amount);
    public float PartCommandEnergyConsumptionPercent => GetBonus(PerformanceTypes.PartCommandEnergyConsumption, ModTypes.Percent);
    public float PartCommandIntegrityAmount => GetBonus(PerformanceTypes.PartCommandIntegrity, ModTypes.Amount);
    public float PartCommandIntegrityPercent => GetBonus(PerformanceTypes.PartCommandIntegrity, ModTypes.Percent);
    /// <summary>
    /// Read as an amount only.
    /// </summary>
    public float PartDestructionCrewLostAmount => GetBonus(PerformanceTypes.PartDestructionCrewLost, ModTypes.Amount);
    public float PartEngineEnergyConsumptionAmount => GetBonus(PerformanceTypes.PartEngineEnergyConsumption, ModTypes.Amount);
    public float PartEngineEnergyConsumptionPercent => GetBonus(PerformanceTypes.PartEngineEnergyConsumption, ModTypes.Percent);
    public float PartEngineIntegrityAmount => GetBonus(PerformanceTypes.PartEngineIntegrity, ModTypes.Amount);
    public float PartEngineIntegrityPercent => GetBonus(PerformanceTypes.PartEngineIntegrity, ModTypes.Percent);
    /// <summary>
    /// The explodable power plant stats are read as percents only.
    /// </summary>
    public float PartExplodablePowerPlantEnergyGenPercent => GetBonus(PerformanceTypes.PartExplodablePowerPlantEnergyGeneration, ModTypes.Percent);
    public float PartExplodablePowerPlantExplosiveDamagePercent => GetBonus(PerformanceTypes.PartExplodablePowerPlantExplosiveDamage, ModTypes.Percent);
    public float PartInterceptorWeaponsReloadTimeAmount => GetBonus(PerformanceTypes.PartInterceptorWeaponsReloadTime, ModTypes.Amount);
    public float PartInterceptorWeaponsReloadTimePercent => GetBonus(PerformanceTypes.PartInterceptorWeaponsReloadTime, ModTypes.Percent);
    /// <summary>
    /// Read as a percent only.
    /// </summary>
    public float PartManaWeaponPowerPerVolleyPercent => GetBonus(PerformanceTypes.PartManaWeaponPowerPerVolley, ModTypes.Percent);
    public float PartPowerPlantCapacityAmount => GetBonus(PerformanceTypes.PartPowerPlantCapacity, ModTypes.Amount);
    public float PartPowerPlantCapacityPercent => GetBonus(PerformanceTypes.PartPowerPlantCapacity, ModTypes.Percent);
    public float PartPowerPlantEnergyConsumptionAmount => GetBonus(PerformanceTypes.PartPowerPlantEnergyConsumption, ModTypes.Amount);
    public float PartPowerPlantEnergyConsumptionPercent => GetBonus(PerformanceTypes.PartPowerPlantEnergyConsumption, ModTypes.Percent);
    public float PartPowerPlantEnergyGenerationAmount => GetBonus(PerformanceTypes.PartPowerPlantEnergyGeneration, ModTypes.Amount);
    public float PartPowerPlantEnergyGenerationPercent => GetBonus(PerformanceTypes.PartPowerPlantEnergyGeneration, ModTypes.Percent);
    public float PartPowerPlantIntegrityAmount => GetBonus(PerformanceTypes.PartPowerPlantIntegrity, ModTypes.Amount);
    public float PartPowerPlantIntegrityPercent => GetBonus(PerformanceTypes.PartPowerPlantIntegrity, ModTypes.Percent);
    public float PartPowerPlantRepairPerSecAmount => GetBonus(PerformanceTypes.PartPowerPlantRepairPerSec, ModTypes.Amount);
    public float PartPowerPlantRepairPerSecPercent => GetBonus(PerformanceTypes.PartPowerPlantRepairPerSec, ModTypes.Percent);
    public float PartPowerPlantResistantAmount => GetBonus(PerformanceTypes.PartPowerPlantResistant, ModTypes.Amount);
    public float PartPowerPlantResistantPercent => GetBonus(PerformanceTypes.PartPowerPlantResistant, ModTypes.Percent);
    public float PartShieldDamageResistanceAmount => GetBonus(PerformanceTypes.PartShieldDamageResistance, ModTypes.Amount);
    public float PartShieldDamageResistancePercent => GetBonus(PerformanceTypes.PartShieldDamageResistance, ModTypes.Percent);
    public float PartShieldEnergyConsumptionAmount => GetBonus(PerformanceTypes.PartShieldEnergyConsumption, ModTypes.Amount);
    public float PartShieldEnergyConsumptionPercent => GetBonus(PerformanceTypes.PartShieldEnergyConsumption, ModTypes.Percent);
    public float PartShieldIntegrityAmount => GetBonus(PerformanceTypes.PartShieldIntegrity, ModTypes.Amount);
    public float PartShieldIntegrityPercent => GetBonus(PerformanceTypes.PartShieldIntegrity, ModTypes.Percent);
    public float PartStorageEnergyConsumptionAmount => GetBonus(PerformanceTypes.PartStorageEnergyConsumption, ModTypes.Amount);
    public float PartStorageEnergyConsumptionPercent => GetBonus(PerformanceTypes.PartStorageEnergyConsumption, ModTypes.Percent);
    public float PartStorageIntegrityAmount => GetBonus(PerformanceTypes.PartStorageIntegrity, ModTypes.Amount);
    public float PartStorageIntegrityPercent => GetBonus(PerformanceTypes.PartStorageIntegrity, ModTypes.Percent);
    public float PartWeaponAmmoPerVolleyAmount => GetBonus(PerformanceTypes.PartWeaponAmmoPerVolley, ModTypes.Amount);
    public float PartWeaponAmmoPerVolleyPercent => GetBonus(PerformanceTypes.PartWeaponAmmoPerVolley, ModTypes.Percent);
    public float PartWeaponEnergyConsumptionAmount => GetBonus(PerformanceTypes.PartWeaponEnergyConsumption, ModTypes.Amount);
    public float PartWeaponEnergyConsumptionPercent => GetBonus(PerformanceTypes.PartWeaponEnergyConsumption, ModTypes.Percent);
    public float PartWeaponIntegrityAmount => GetBonus(PerformanceTypes.PartWeaponIntegrity, ModTypes.Amount);
    public float PartWeaponIntegrityPercent => GetBonus(PerformanceTypes.PartWeaponIntegrity, ModTypes.Percent);
    public float PartWeaponsReloadTimeAmount => GetBonus(PerformanceTypes.PartWeaponsReloadTime, ModTypes.Amount);
    public float PartWeaponsReloadTimePercent => GetBonus(PerformanceTypes.PartWeaponsReloadTime, ModTypes.Percent);
    /// <summary>
    /// Passive repair rate is read as a percent only.
    /// </summary>
    public float PassiveRepairRatePercent => GetBonus(PerformanceTypes.PassiveRepairRate, ModTypes.Percent);
    public float ProjectileSpeedAmount => GetBonus(PerformanceTypes.ProjectileSpeed, ModTypes.Amount);
    public float ProjectileSpeedPercent => GetBonus(PerformanceTypes.ProjectileSpeed, ModTypes.Percent);
    /// <summary>
    /// RepairTeam has both kinds, its percent is read further down.
    /// </summary>
    public float RepairTeamAmount => GetBonus(PerformanceTypes.RepairTeam, ModTypes.Amount);
    public float RepairTeamMaterialConsumptionAmount => GetBonus(PerformanceTypes.RepairTeamMaterialConsumption, ModTypes.Amount);
    public float RepairTeamMaterialConsumptionPercent => GetBonus(PerformanceTypes.RepairTeamMaterialConsumption, ModTypes.Percent);
    public float RepairTeamPercent => GetBonus(PerformanceTypes.RepairTeam, ModTypes.Percent);
    public float RepairTeamRepairPerSecAmount => GetBonus(PerformanceTypes.RepairTeamRepairPerSec, ModTypes.Amount);
    public float RepairTeamRepairPerSecPercent => GetBonus(PerformanceTypes.RepairTeamRepairPerSec, ModTypes.Percent);
    public float ShipAccuracyAmount => GetBonus(PerformanceTypes.ShipAccuracy, ModTypes.Amount);
    public float ShipAccuracyPercent => GetBonus(PerformanceTypes.ShipAccuracy, ModTypes.Percent);
    public float ShipAmmoGenerationPerSecAmount => GetBonus(PerformanceTypes.ShipAmmoGenerationPerSec, ModTypes.Amount);
    public float ShipAmmoGenerationPerSecPercent => GetBonus(PerformanceTypes.ShipAmmoGenerationPerSec, ModTypes.Percent);
    public float ShipBattleMoralePerSecAmount => GetBonus(PerformanceTypes.ShipBattleMoralePerSec, ModTypes.Amount);
    public float ShipBattleMoralePerSecPercent => GetBonus(PerformanceTypes.ShipBattleMoralePerSec, ModTypes.Percent);
    public float ShipCruisingSpeedAmount => GetBonus(PerformanceTypes.ShipCruisingSpeed, ModTypes.Amount);
    public float ShipCruisingSpeedPercent => GetBonus(PerformanceTypes.ShipCruisingSpeed, ModTypes.Percent);
    public float ShipEnergyCapacityAmount => GetBonus(PerformanceTypes.ShipEnergyCapacity, ModTypes.Amount);
    public float ShipEnergyCapacityPercent => GetBonus(PerformanceTypes.ShipEnergyCapacity, ModTypes.Percent);
    public float ShipEnergyConsumptionAmount => GetBonus(PerformanceTypes.ShipEnergyConsumption, ModTypes.Amount);
    public float ShipEnergyConsumptionPercent => GetBonus(PerformanceTypes.ShipEnergyConsumption, ModTypes.Percent);
    public float ShipEnergyGenerationAmount => GetBonus(PerformanceTypes.ShipEnergyGeneration, ModTypes.Amount);
    public float ShipEnergyGenerationPercent => GetBonus(PerformanceTypes.ShipEnergyGeneration, ModTypes.Percent);
    /// <summary>
    /// Reads the ShipSupplyConsumption totals.
    /// </summary>
    public float ShipFuelConsumptionAmount => GetBonus(PerformanceTypes.ShipSupplyConsumption, ModTypes.Amount);
    public float ShipFuelConsumptionPercent => GetBonus(PerformanceTypes.ShipSupplyConsumption, ModTypes.Percent);
    public float ShipMainThrustAmount => GetBonus(PerformanceTypes.ShipMainThrust, ModTypes.Amount);
    public float ShipMainThrustPercent => GetBonus(PerformanceTypes.ShipMainThrust, ModTypes.Percent);
    public float ShipManeuveringThrustAmount => GetBonus(PerformanceTypes.ShipManeuveringThrust, ModTypes.Amount);
    public float ShipManeuveringThrustPercent => GetBonus(PerformanceTypes.ShipManeuveringThrust, ModTypes.Percent);
    public float ShipMaximumMoraleAmount => GetBonus(PerformanceTypes.ShipMaximumMorale, ModTypes.Amount);
    public float ShipMaximumMoralePercent => GetBonus(PerformanceTypes.ShipMaximumMorale, ModTypes.Percent);
    public float ShipPrimingTimeAmount => GetBonus(PerformanceTypes.ShipPrimingTime, ModTypes.Amount);
    public float ShipPrimingTimePercent => GetBonus(PerformanceTypes.ShipPrimingTime, ModTypes.Percent);
    public float ShipShieldCapacityAmount => GetBonus(PerformanceTypes.ShipShieldCapacity, ModTypes.Amount);
    public float ShipShieldCapacityPercent => GetBonus(PerformanceTypes.ShipShieldCapacity, ModTypes.Percent);
    public float ShipShieldGenerationAmount => GetBonus(PerformanceTypes.ShipShieldGeneration, ModTypes.Amount);
    public float ShipShieldGenerationPercent => GetBonus(PerformanceTypes.ShipShieldGeneration, ModTypes.Percent);
    public float ShipTorqueAmount => GetBonus(PerformanceTypes.ShipTorque, ModTypes.Amount);
    public float ShipTorquePercent => GetBonus(PerformanceTypes.ShipTorque, ModTypes.Percent);
    /// <summary>
    /// Reads the ShipSupplyGeneration percent; there is no amount for it.
    /// </summary>
    public float ShipTravelFuelGenerationPercent => GetBonus(PerformanceTypes.ShipSupplyGeneration, ModTypes.Percent);
    public float ShipTravelMoralePerSecAmount => GetBonus(PerformanceTypes.ShipTravelMoralePerSec, ModTypes.Amount);
    public float ShipTravelMoralePerSecPercent => GetBonus(PerformanceTypes.ShipTravelMoralePerSec, ModTypes.Percent);
    public float ShipWeaponDamageAmount => GetBonus(PerformanceTypes.ShipWeaponDamage, ModTypes.Amount);
    public float ShipWeaponDamagePercent => GetBonus(PerformanceTypes.ShipWeaponDamage, ModTypes.Percent);
    public float ShipWeaponRangeAmount => GetBonus(PerformanceTypes.ShipWeaponRange, ModTypes.Amount);
    public float ShipWeaponRangePercent => GetBonus(PerformanceTypes.ShipWeaponRange, ModTypes.Percent);
    public float WeaponBeamDamageAmount => GetBonus(PerformanceTypes.WeaponBeamDamage, ModTypes.Amount);
    public float WeaponBeamDamagePercent => GetBonus(PerformanceTypes.WeaponBeamDamage, ModTypes.Percent);
    public float WeaponBeamRangeAmount => GetBonus(PerformanceTypes.WeaponBeamRange, ModTypes.Amount);
    public float WeaponBeamRangePercent => GetBonus(PerformanceTypes.WeaponBeamRange, ModTypes.Percent);
    public float WeaponBeamReloadSpeedAmount => GetBonus(PerformanceTypes.WeaponBeamReloadSpeed, ModTypes.Amount);
    public float WeaponBeamReloadSpeedPercent => GetBonus(PerformanceTypes.WeaponBeamReloadSpeed, ModTypes.Percent);
    public float WeaponBulletBlastRadiusAmount => GetBonus(PerformanceTypes.WeaponBulletBlastRadius, ModTypes.Amount);
    public float WeaponBulletBlastRadiusPercent => GetBonus(PerformanceTypes.WeaponBulletBlastRadius, ModTypes.Percent);
    public float WeaponBulletDamageAmount => GetBonus(PerformanceTypes.WeaponBulletDamage, ModTypes.Amount);
    public float WeaponBulletDamagePercent => GetBonus(PerformanceTypes.WeaponBulletDamage, ModTypes.Percent);
    public float WeaponBulletRangeAmount => GetBonus(PerformanceTypes.WeaponBulletRange, ModTypes.Amount);
    public float WeaponBulletRangePercent => GetBonus(PerformanceTypes.WeaponBulletRange, ModTypes.Percent);
    public float WeaponBulletReloadSpeedAmount => GetBonus(PerformanceTypes.WeaponBulletReloadSpeed, ModTypes.Amount);
    public float WeaponBulletReloadSpeedPercent => GetBonus(PerformanceTypes.WeaponBulletReloadSpeed, ModTypes.Percent);
    /// <summary>
    /// Only a percent is read.
    /// </summary>
    public float WeaponDamageOnShieldPercent => GetBonus(PerformanceTypes.WeaponDamageOnShield, ModTypes.Percent);
    /// <summary>
    /// The interceptor properties read the WeaponInterceptorPart totals.
    /// </summary>
    public float WeaponInterceptorDamageAmount => GetBonus(PerformanceTypes.WeaponInterceptorPartDamage, ModTypes.Amount);
    public float WeaponInterceptorDamageOnShieldAmount => GetBonus(PerformanceTypes.WeaponInterceptorPartDamageOnShield, ModTypes.Amount);
    public float WeaponInterceptorDamageOnShieldPercent => GetBonus(PerformanceTypes.WeaponInterceptorPartDamageOnShield, ModTypes.Percent);
    public float WeaponInterceptorDamagePercent => GetBonus(PerformanceTypes.WeaponInterceptorPartDamage, ModTypes.Percent);
    public float WeaponInterceptorIntegrityAmount => GetBonus(PerformanceTypes.WeaponInterceptorPartIntegrity, ModTypes.Amount);
    public float WeaponInterceptorIntegrityPercent => GetBonus(PerformanceTypes.WeaponInterceptorPartIntegrity, ModTypes.Percent);
    public float WeaponInterceptorPartAccuracyAmount => GetBonus(PerformanceTypes.WeaponInterceptorPartAccuracy, ModTypes.Amount);
    public float WeaponInterceptorPartAccuracyPercent => GetBonus(PerformanceTypes.WeaponInterceptorPartAccuracy, ModTypes.Percent);
    public float WeaponInterceptorRangeAmount => GetBonus(PerformanceTypes.WeaponInterceptorPartRange, ModTypes.Amount);
    public float WeaponInterceptorRangePercent => GetBonus(PerformanceTypes.WeaponInterceptorPartRange, ModTypes.Percent);
    public float WeaponLanceDamageAmount => GetBonus(PerformanceTypes.WeaponLanceDamage, ModTypes.Amount);
    public float WeaponLanceDamagePercent => GetBonus(PerformanceTypes.WeaponLanceDamage, ModTypes.Percent);
    public float WeaponLanceRangeAmount => GetBonus(PerformanceTypes.WeaponLanceRange, ModTypes.Amount);
    public float WeaponLanceRangePercent => GetBonus(PerformanceTypes.WeaponLanceRange, ModTypes.Percent);
    public float WeaponLanceReloadSpeedAmount => GetBonus(PerformanceTypes.WeaponLanceReloadSpeed, ModTypes.Amount);
    public float WeaponLanceReloadSpeedPercent => GetBonus(PerformanceTypes.WeaponLanceReloadSpeed, ModTypes.Percent);
    public float WeaponManaAccuracyAmount => GetBonus(PerformanceTypes.WeaponManaAccuracy, ModTypes.Amount);
    public float WeaponManaAccuracyPercent => GetBonus(PerformanceTypes.WeaponManaAccuracy, ModTypes.Percent);
    public float WeaponManaDamageAmount => GetBonus(PerformanceTypes.WeaponManaDamage, ModTypes.Amount);
    public float WeaponManaDamageOnShieldAmount => GetBonus(PerformanceTypes.WeaponManaDamageOnShield, ModTypes.Amount);
    public float WeaponManaDamageOnShieldPercent => GetBonus(PerformanceTypes.WeaponManaDamageOnShield, ModTypes.Percent);
    public float WeaponManaDamagePercent => GetBonus(PerformanceTypes.WeaponManaDamage, ModTypes.Percent);
    public float WeaponManaIntegrityAmount => GetBonus(PerformanceTypes.WeaponManaIntegrity, ModTypes.Amount);
    public float WeaponManaIntegrityPercent => GetBonus(PerformanceTypes.WeaponManaIntegrity, ModTypes.Percent);
    public float WeaponManaRangeAmount => GetBonus(PerformanceTypes.WeaponManaRange, ModTypes.Amount);
    public float WeaponManaRangePercent => GetBonus(PerformanceTypes.WeaponManaRange, ModTypes.Percent);
    public float WeaponManaReloadAmount => GetBonus(PerformanceTypes.WeaponManaReload, ModTypes.Amount);
    public float WeaponManaReloadPercent => GetBonus(PerformanceTypes.WeaponManaReload, ModTypes.Percent);
    public float WeaponMineBlastRadiusAmount => GetBonus(PerformanceTypes.WeaponMineBlastRadius, ModTypes.Amount);
    public float WeaponMineBlastRadiusPercent => GetBonus(PerformanceTypes.WeaponMineBlastRadius, ModTypes.Percent);
    public float WeaponMineDamageAmount => GetBonus(PerformanceTypes.WeaponMineDamage, ModTypes.Amount);
    public float WeaponMineDamagePercent => GetBonus(PerformanceTypes.WeaponMineDamage, ModTypes.Percent);
    public float WeaponMissileBlastRadiusAmount => GetBonus(PerformanceTypes.WeaponMissileBlastRadius, ModTypes.Amount);
    public float WeaponMissileBlastRadiusPercent => GetBonus(PerformanceTypes.WeaponMissileBlastRadius, ModTypes.Percent);
    public float WeaponMissileDamageAmount => GetBonus(PerformanceTypes.WeaponMissileDamage, ModTypes.Amount);
    public float WeaponMissileDamagePercent => GetBonus(PerformanceTypes.WeaponMissileDamage, ModTypes.Percent);
    public float WeaponMissileManeuveringAmount => GetBonus(PerformanceTypes.WeaponMissileManeuvering, ModTypes.Amount);
    public float WeaponMissileManeuveringPercent => GetBonus(PerformanceTypes.WeaponMissileManeuvering, ModTypes.Percent);
    public float WeaponMissileRangeAmount => GetBonus(PerformanceTypes.WeaponMissileRange, ModTypes.Amount);
    public float WeaponMissileRangePercent => GetBonus(PerformanceTypes.WeaponMissileRange, ModTypes.Percent);
    public float WeaponMissileReloadSpeedAmount => GetBonus(PerformanceTypes.WeaponMissileReloadSpeed, ModTypes.Amount);
    public float WeaponMissileReloadSpeedPercent => GetBonus(PerformanceTypes.WeaponMissileReloadSpeed, ModTypes.Percent);
    public float WeaponMissileTurnRateAmount => GetBonus(PerformanceTypes.WeaponMissileTurnRate, ModTypes.Amount);
    public float WeaponMissileTurnRatePercent => GetBonus(PerformanceTypes.WeaponMissileTurnRate, ModTypes.Percent);
    public float WeaponTorpedoBlastRadiusAmount => GetBonus(PerformanceTypes.WeaponTorpedoBlastRadius, ModTypes.Amount);
    public float WeaponTorpedoBlastRadiusPercent => GetBonus(PerformanceTypes.WeaponTorpedoBlastRadius, ModTypes.Percent);
    public float WeaponTorpedoDamageAmount => GetBonus(PerformanceTypes.WeaponTorpedoDamage, ModTypes.Amount);
    public float WeaponTorpedoDamagePercent => GetBonus(PerformanceTypes.WeaponTorpedoDamage, ModTypes.Percent);
    /// <summary>
    /// Torpedo speed is read as a percent only.
    /// </summary>
    public float WeaponTorpedoSpeedPercent => GetBonus(PerformanceTypes.WeaponTorpedoSpeed, ModTypes.Percent);

    #endregion
}
