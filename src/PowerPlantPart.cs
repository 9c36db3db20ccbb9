using UnityEngine;

public class PowerPlantPart : BaseExplosionPart
{
    // Power Plant stats 
    int basePowerStorage;
    int finalPowerStorage;

    // Repair stats
    int repairTeam;
    int bonusRepairPerSec;
    int baseBonusRepairPerSec;
    // What the skill pass last added to the explosion damage; the next pass takes it off first.
    int skillExplosionDamage;
    // This can be affected by skill
    protected int integrityRegeneration;
    float pendingRegeneration;

    public int FinalPowerStorage { get => finalPowerStorage; set => finalPowerStorage = value; }
    public int BasePowerStorage { get => basePowerStorage; set => basePowerStorage = value; }
    public int RepairTeam { get => repairTeam; set => repairTeam = value; }
    public int BonusRepairPerSec { get => bonusRepairPerSec; set { bonusRepairPerSec = value; baseBonusRepairPerSec = value; } }
    public int IntegrityRegeneration { get => integrityRegeneration; set => integrityRegeneration = value; }
    /// <summary>
    /// Always reports powered; the setter stores the value but the getter ignores it.
    /// </summary>
    public override bool IsPowered { get => true; set => isPowered = value; }

    /// <summary>
    /// Runs after the generic pass, so these flat and percent bonuses stack on the shared integrity
    /// bonuses.
    /// </summary>
    public override void CalculateSkillModification()
    {
        base.CalculateSkillModification();
        // Auxillary modification here
        finalPowerConsumption += (int)skillSystem.PartPowerPlantEnergyConsumptionAmount;
        finalPowerConsumption += (int)(finalPowerConsumption * skillSystem.PartPowerPlantEnergyConsumptionPercent / 100);

        finalIntegrity += (int)skillSystem.PartPowerPlantIntegrityAmount;
        finalIntegrity += (int)(finalIntegrity * skillSystem.PartPowerPlantIntegrityPercent / 100);

        // If part has exploadable, the bonus should only apply on PP
        finalPowerStorage = basePowerStorage + (int)skillSystem.PartPowerPlantCapacityAmount;
        finalPowerStorage += (int)(finalPowerStorage * skillSystem.PartPowerPlantCapacityPercent / 100);

        finalPowerGeneration += (int)skillSystem.PartPowerPlantEnergyGenerationAmount;
        finalPowerGeneration += (int)(finalPowerGeneration * skillSystem.PartPowerPlantEnergyGenerationPercent / 100);

        // Exploadable part for PP, never a bad thing
        explosionDamage -= skillExplosionDamage;
        skillExplosionDamage = 0;
        if (explosionDamage > 0)
        {
            finalPowerGeneration += (int)((skillSystem.PartExplodablePowerPlantEnergyGenPercent / 100) * finalPowerGeneration);
            skillExplosionDamage = (int)((skillSystem.PartExplodablePowerPlantExplosiveDamagePercent / 100) * explosionDamage);
            explosionDamage += skillExplosionDamage;
        }

        // Integrity Regeneration, restarting from the value last set through its property
        bonusRepairPerSec = baseBonusRepairPerSec;
        bonusRepairPerSec += (int)skillSystem.PartPowerPlantRepairPerSecAmount;
        bonusRepairPerSec += (int)((skillSystem.PartPowerPlantRepairPerSecPercent / 100) * bonusRepairPerSec);

        // Damage resist and negation, on the final figure the generic pass set
        finalDamageNegation += (int)skillSystem.PartPowerPlantResistantAmount;
        finalDamageNegation += (int)((skillSystem.PartPowerPlantResistantPercent / 100) * finalDamageNegation);
    }

    // Override condition for PP
    public override void CalculateConditionModification()
    {
        base.CalculateConditionModification();
        ItemCondition condition = ItemWorldManager.Inst.GetItemCondition(UUID);
        switch (condition)
        {
            case ItemCondition.Pristine:
                finalPowerStorage += (int)(finalPowerStorage * 0.1f);
                break;
            case ItemCondition.Worn:
                finalPowerStorage -= (int)(finalPowerStorage * 0.1f);
                break;
            case ItemCondition.Broken:
                finalPowerStorage -= (int)(finalPowerStorage * 0.2f);
                break;
        }
    }

    /// <summary>
    /// Scales by Time.deltaTime, so call it once per frame. The fractional part of the heal is
    /// carried over to later calls.
    /// </summary>
    public void RegenerateIntegrity()
    {
        if (integrityRegeneration > 0)
        {
            pendingRegeneration += integrityRegeneration * Time.deltaTime;
            int heal = (int)pendingRegeneration;
            pendingRegeneration -= heal;
            RepairPart(heal);
        }
    }
}
