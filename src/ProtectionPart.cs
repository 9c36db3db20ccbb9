/*
 * Models a shield or protection part. Its skill pass adds shield energy and integrity bonuses to
 * the generic ones and copies shield capacity and recharge rate from their base values. Its
 * condition pass then scales those values after the generic integrity change. RegenerateIntegrity
 * heals a little each frame and keeps the fractional remainder. The special-ability and cargo
 * fields are stored values with no logic here.
 */
using UnityEngine;

public class ProtectionPart : GenericPart
{
    // Shield Stats
    protected int shieldPowerModifier;
    protected int integrityRegeneration;
    /// <summary>
    /// This holds the fraction of a repair point carried from one frame to the next.
    /// </summary>
    private float healRemainder;

    protected bool isShieldActivate;
    protected int baseShieldCapacity;
    protected int baseRechargeRate;

    // Final stats
    protected int finalShieldCapacity;
    protected int finalRechargeRate;

    // Special Ability
    protected bool explosionDampening;
    protected bool denyPenetration;
    protected int selfHardening;

    // Extra

    protected int baseCargoSpace;


    public bool IsShieldActivate { get => isShieldActivate; set => isShieldActivate = value; }
    public int BaseShieldCapacity { get => baseShieldCapacity; set => baseShieldCapacity = value; }
    public int FinalShieldCapacity { get => finalShieldCapacity; }
    public int BaseRechargeRate { get => baseRechargeRate; set => baseRechargeRate = value; }
    public int FinalRechargeRate { get => finalRechargeRate; }
    public int ShieldPowerModifier { get => shieldPowerModifier; set => shieldPowerModifier = value; }
    public int IntegrityRegeneration { get => integrityRegeneration; set => integrityRegeneration = value; }
    public bool ExplosionDampening { get => explosionDampening; set => explosionDampening = value; }
    public bool DenyPenetration { get => denyPenetration; set => denyPenetration = value; }
    public int SelfHardening { get => selfHardening; set => selfHardening = value; }
    public int BaseCargoSpace { get => baseCargoSpace; set => baseCargoSpace = value; }

    /// <summary>
    /// The GameObject is destroyed outright. It is not returned to a pool.
    /// </summary>
    public override void DestroyPart()
    {
        Destroy(gameObject);
    }


    public override void CalculateSkillModification()
    {
        // General base stats
        base.CalculateSkillModification();

        // Auxillary modification here
        finalPowerConsumption += (int)skillSystem.PartShieldEnergyConsumptionAmount;
        finalPowerConsumption += (int)(finalPowerConsumption * skillSystem.PartShieldEnergyConsumptionPercent / 100);

        finalIntegrity += (int)skillSystem.PartShieldIntegrityAmount;
        finalIntegrity += (int)(finalIntegrity * skillSystem.PartShieldIntegrityPercent / 100);

        // Capacity and recharge restart from their base values each pass, so running
        // CalculateAllModification again does not compound condition modifiers.
        finalShieldCapacity = baseShieldCapacity;
        finalRechargeRate = baseRechargeRate;
    }

    public override void CalculateConditionModification()
    {
        base.CalculateConditionModification();
        // Condition Modification Here
        ItemCondition condition = ItemWorldManager.Inst.GetItemCondition(UUID);
        // These modifiers are applied after the generic condition change to integrity. Example:
        // Worn takes recharge 40 down by 2 to 38 and capacity 200 down by 20 to 180.
        switch (condition)
        {
            case ItemCondition.Pristine:
                finalRechargeRate += (int)(finalRechargeRate * 0.05f);
                finalShieldCapacity += (int)(finalShieldCapacity * 0.05f);
                break;
            case ItemCondition.Worn:
                finalRechargeRate -= (int)(finalRechargeRate * 0.05f);
                finalShieldCapacity -= (int)(finalShieldCapacity * 0.1f);
                break;
            case ItemCondition.Broken:
                finalRechargeRate -= (int)(finalRechargeRate * 0.20f);
                finalShieldCapacity -= (int)(finalShieldCapacity * 0.2f);
                break;
        }
    }

    /// <summary>
    /// Fractional heal is carried over between frames, so small per-frame amounts still add up to
    /// whole repair points.
    /// </summary>
    public void RegenerateIntegrity()
    {
        if (integrityRegeneration > 0)
        {
            // Example: a rate of 5 at a frame time of 0.016 adds 0.08 per frame. About 13 frames
            // pass before a whole point is repaired. RepairPart(0) still refreshes the state on
            // the frames in between.
            float heal = integrityRegeneration * Time.deltaTime + healRemainder;
            int wholeHeal = (int)heal;
            healRemainder = heal - wholeHeal;
            RepairPart(wholeHeal);
        }
    }
}
