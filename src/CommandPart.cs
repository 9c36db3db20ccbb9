/*
 * Models a ship part that holds officers and carries crew, repair, resource, movement and boarding
 * stats, with power storage and ammo generation recalculated from base values. Init stores the
 * owning airship before the base setup runs. Officers are accepted only when their type appears in
 * the allowed type array, and are removed by UUID or all at once. CalculateSkillModification
 * extends the base calculation by resetting the final storage and ammo values and adding
 * command-part skill bonuses to power consumption and integrity. DestroyPart clears the officers
 * and destroys the GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CommandPart : GenericPart
{
	#region Fields
	/// <summary>
	/// Starts empty and changes only through AddOfficer, RemoveOfficer, RemoveAllOfficer,
	/// DestroyPart or the Officers setter.
	/// </summary>
	protected List<BaseOfficer> officers = new List<BaseOfficer>();
	/// <summary>
	/// Must be set before AddOfficer is called, since Array.FindIndex throws on a null array.
	/// </summary>
	protected OfficerTypes[] officerTypeAllow;
	int baseCrewCapacity;
	float baseCrewRegenerate;

	int basePowerStorage;
	int baseAmmoGeneration;

	/// <summary>
	/// These stats are only stored here and exposed through setters; nothing in this class computes
	/// them.
	/// </summary>
	int observation;
	int repairTeam;
	int ammoStorage;
	int protectedCrew;
	int crewRecovery;
	int activeRepair;
	int passiveRepair;
	int shipBattleMoralePerSec;
	int shipTravelMoralePerSec;
	int turnRatePercent;
	int shipCruisingSpeed;
	int maneuveringThrustPercent;
	int shipAccuracy;
	int partWeaponsReloadTime;
	int rangeBonus;
	int materialGeneration;
	int materialStorage;
	int fuelGeneration;
	int fuelStorage;
	int boardingDamage;
	int boardingDefense;
	int boardingRange;
	int manaWeaponDamage;
	int weaponExplosiveRadius;

	/// <summary>
	/// Rebuilt from the base values each time CalculateSkillModification runs.
	/// </summary>
	int finalPowerStorage;
	int finalAmmoGeneration;

    public OfficerTypes[] OfficerTypeAllow { get { return officerTypeAllow; } set { officerTypeAllow = value; } }
	public List<BaseOfficer> Officers { get { return officers; } set { officers =  value; } }
	public int AmmoStorage { get { return ammoStorage; } set { ammoStorage = value; } }
	public int RepairTeam { get { return repairTeam; } set { repairTeam = value; } }
	public int Observation { get { return observation; } set { observation = value; } }
	public int BaseCrewCapacity { get { return baseCrewCapacity; } set { baseCrewCapacity = value; } }
	public float BaseCrewRegenerate { get { return baseCrewRegenerate; } set { baseCrewRegenerate = value; } }
	public int BasePowerStorage { get { return basePowerStorage; } set { basePowerStorage = value; } }
	public int BaseAmmoGeneration { get { return baseAmmoGeneration; } set { baseAmmoGeneration = value; } }
	public int FinalPowerStorage { get { return finalPowerStorage; } set { finalPowerStorage = value; } }
	public int FinalAmmoGeneration { get { return finalAmmoGeneration; } set { finalAmmoGeneration = value; } }

	public int ProtectedCrew { get { return protectedCrew; } set { protectedCrew = value; } }
	public int CrewRecovery { get { return crewRecovery; } set { crewRecovery = value; } }
	public int ActiveRepair { get { return activeRepair; } set { activeRepair = value; } }
	public int PassiveRepair { get { return passiveRepair; } set { passiveRepair = value; } }
	public int ShipBattleMoralePerSec { get { return shipBattleMoralePerSec; } set { shipBattleMoralePerSec = value; } }
	public int ShipTravelMoralePerSec { get { return shipTravelMoralePerSec; } set { shipTravelMoralePerSec = value; } }
	public int TurnRatePercent { get { return turnRatePercent; } set { turnRatePercent = value; } }
	public int ShipCruisingSpeed { get { return shipCruisingSpeed; } set { shipCruisingSpeed = value; } }
	public int ManeuveringThrustPercent { get { return maneuveringThrustPercent; } set { maneuveringThrustPercent = value; } }
	public int ShipAccuracy { get { return shipAccuracy; } set { shipAccuracy = value; } }
	public int PartWeaponsReloadTime { get { return partWeaponsReloadTime; } set { partWeaponsReloadTime = value; } }
	public int RangeBonus { get { return rangeBonus; } set { rangeBonus = value; } }
	public int MaterialGeneration { get { return materialGeneration; } set { materialGeneration = value; } }
	public int MaterialStorage { get { return materialStorage; } set { materialStorage = value; } }
	public int FuelGeneration { get { return fuelGeneration; } set { fuelGeneration = value; } }
	public int FuelStorage { get { return fuelStorage; } set { fuelStorage = value; } }
	public int BoardingDamage { get { return boardingDamage; } set { boardingDamage = value; } }
	public int BoardingDefense { get { return boardingDefense; } set { boardingDefense = value; } }
	public int BoardingRange { get { return boardingRange; } set { boardingRange = value; } }
	public int ManaWeaponDamage { get { return manaWeaponDamage; } set { manaWeaponDamage = value; } }
	public int WeaponExplosiveRadius { get { return weaponExplosiveRadius; } set { weaponExplosiveRadius = value; } }
    #endregion
    #region Public and Private Methods
    public Airship CurrentAirship { get; set; }

	public override void Init(Airship airship)
	{
		// Set before base.Init so the property is already filled if anything reached from
		// base.Init reads it.
		CurrentAirship = airship;
		base.Init(airship);
	}

	public bool AddOfficer(BaseOfficer officer)
	{
		// Only the type is checked, so the same officer can be added twice.
		if(Array.FindIndex(officerTypeAllow, t => t == officer.OfficerType) != -1)
		{
			officers.Add(officer);
            return true;
		}
        return false;
	}

    public bool RemoveOfficer(string uuid)
	{
        // Only the first officer with a matching UUID is removed; the return value tells whether
        // one was found.
        int index = officers.FindIndex(c => c.UUID == uuid);
        if (index != -1)
        {
            officers.RemoveAt(index);
            return true;
        }
        return false;
    }

    public void RemoveAllOfficer()
    {
        officers.Clear();
    }

	public override void CalculateSkillModification()
	{
		base.CalculateSkillModification();

        // Copying from the base values first means repeated recalculation does not stack earlier
        // bonuses.
        finalPowerStorage = basePowerStorage;
        finalAmmoGeneration = baseAmmoGeneration;

        // Power Consumption
        finalPowerConsumption += (int)skillSystem.PartCommandEnergyConsumptionAmount;
        // The percent applies to consumption that already includes the flat bonus: 10 with +2 and
        // 50% gives 12, then 18.
        finalPowerConsumption += (int)(finalPowerConsumption * (skillSystem.PartCommandEnergyConsumptionPercent / 100f));

        // Integrity
        finalIntegrity += (int)skillSystem.PartCommandIntegrityAmount;
        // Integrity follows the same order: 200 with +50 and 10% gives 250, then 275.
        finalIntegrity += (int)(finalIntegrity * (skillSystem.PartCommandIntegrityPercent / 100f));
    }

	public override void ResetPart()
	{
		// Adds nothing to the base reset.
		base.ResetPart();
	}

	public override void DestroyPart()
	{
        // Does not call base.DestroyPart; it empties the officer list and destroys the whole
        // GameObject.
        officers.Clear();
        Destroy(gameObject);
	}
    #endregion
}
