/*
 * Holds a ship part's storage, generation and crew values, and works out its final stats.
 * CalculateSkillModification copies the base storage values into the final fields. It then adds
 * the skill system's storage bonuses to power use and integrity: first a flat amount, then a
 * percent. RegenerateIntegrity repairs the part a little on each call, at its per-second rate.
 */
using UnityEngine;

public class StoragePart : BaseExplosionPart
{
    private int baseAmmoStorage;
    private int basePowerStorage;
    private int baseSupplyGeneration;
    private int baseSupplyStorage;
    private int baseMaterialStorage;
    private int baseAmmoGeneration;

    private int finalAmmoStorage;
    private int finalPowerStorage;
    private int _finalFuelStorage;
    private int finalAmmoGeneration;
    private int baseCargoSpace;
    private int baseCrewCapacity;
    private float baseCrewRecoveryRate;
    private int maximumMorale;
    private int protectedCrew;
    private int boardingDefense;
    private int integrityRegenerationPerSecond;
    private int repairTeam;
    
    /// <summary>
    /// Repair that has built up but not yet been applied. It keeps the fractional points between
    /// calls.
    /// </summary>
    private float refillIntegrityRegeneration;

    public int BaseAmmoStorage
    {
        get => baseAmmoStorage;
        set => baseAmmoStorage = value;
    }

    public int BasePowerStorage
    {
        get => basePowerStorage;
        set => basePowerStorage = value;
    }

    public int BaseSupplyStorage
    {
        get => baseSupplyStorage;
        set => baseSupplyStorage = value;
    }

    public int BaseMaterialStorage
    {
        get => baseMaterialStorage;
        set => baseMaterialStorage = value;
    }

    public int BaseSupplyGeneration
    {
        get => baseSupplyGeneration;
        set => baseSupplyGeneration = value;
    }

    public int BaseAmmoGeneration
    {
        get => baseAmmoGeneration;
        set => baseAmmoGeneration = value;
    }

    public int BaseCrewCapacity
    {
        get => baseCrewCapacity;
        set => baseCrewCapacity = value;
    }

    public float BaseCrewRecoveryRate
    {
        get => baseCrewRecoveryRate;
        set => baseCrewRecoveryRate = value;
    }

    public int MaximumMorale
    {
        get => maximumMorale;
        set => maximumMorale = value;
    }

    public int ProtectedCrew
    {
        get => protectedCrew;
        set => protectedCrew = value;
    }

    public int BoardingDefense
    {
        get => boardingDefense;
        set => boardingDefense = value;
    }

    public int IntegrityRegenerationPerSecond
    {
        get => integrityRegenerationPerSecond;
        set => integrityRegenerationPerSecond = value;
    }

    public int RepairTeam
    {
        get => repairTeam;
        set => repairTeam = value;
    }

    public int FinalAmmoStorage
    {
        get => finalAmmoStorage;
        set => finalAmmoStorage = value;
    }

    public int FinalFuelStorage
    {
        get => _finalFuelStorage;
        set => _finalFuelStorage = value;
    }

    public int FinalPowerStorage
    {
        get => finalPowerStorage;
        set => finalPowerStorage = value;
    }

    public int FinalAmmoGeneration
    {
        get => finalAmmoGeneration;
        set => finalAmmoGeneration = value;
    }

    public int BaseCargoSpace
    {
        get => baseCargoSpace;
        set => baseCargoSpace = value;
    }

    public override void CalculateSkillModification()
    {
        base.CalculateSkillModification();

        finalAmmoStorage = baseAmmoStorage;
        finalPowerStorage = basePowerStorage;
        // The final fuel value comes from baseSupplyStorage.
        _finalFuelStorage = baseSupplyStorage;
        finalAmmoGeneration = baseAmmoGeneration;

        finalPowerConsumption += (int)skillSystem.PartStorageEnergyConsumptionAmount;
        // The percent applies after the flat amount has been added. For example, with 20
        // consumption, +5 flat and +10 percent, the flat step gives 25. Then 25 × 10 / 100 = 2.5,
        // cut to 2, gives 27. Integrity works the same way.
        finalPowerConsumption += (int)(finalPowerConsumption * skillSystem.PartStorageEnergyConsumptionPercent / 100f);
        finalIntegrity += (int)skillSystem.PartStorageIntegrityAmount;
        finalIntegrity += (int)(finalIntegrity * skillSystem.PartStorageIntegrityPercent / 100f);
    }

    public void RegenerateIntegrity()
    {
        if (integrityRegenerationPerSecond > 0)
        {
            // Each call adds the rate times the frame time. Only whole points are repaired, and
            // the fraction is kept. For example, 3 per second at 0.02 seconds per frame adds 0.06
            // each call. After 17 calls the total is 1.02: 1 point is repaired and 0.02 remains.
            // The check is strictly greater than 1, so a total of exactly 1.0 waits until a later
            // call.
            refillIntegrityRegeneration += integrityRegenerationPerSecond * Time.deltaTime;
            if (refillIntegrityRegeneration > 1)
            {
                int amount = (int)refillIntegrityRegeneration;
                RepairPart(amount);
                refillIntegrityRegeneration -= amount;
            }
        }
    }


}
