/*
 * Holds a ship part's stats at three levels: base values set from outside, final values rebuilt
 * from officer skill bonuses and then item condition, and current integrity. Init must run first,
 * because it fetches the skill system that the recalculation reads. Damage, repair and the
 * CurrentIntegrity setter all pass through UpdatePartState. That method turns integrity into a
 * percentage, picks the part state and enables or disables the collider to match. Subclasses
 * extend the skill and condition passes and call the base pass first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class GenericPart : GridItem
{
    public string ID { get; set; }
    public int UUID { get; set; }
    public string Name { get; set; }
    public PartTypes PartType { get; set; }
    public GridTypes GridType { get; set; }
    // Mass of the part because i don't know where else to put this
    public int Mass { get; set; }

    // Skill Modifier
    protected OfficerSkillSystem skillSystem;

    // Stats
    protected int basePowerConsumption;
    protected int basePowerGeneration;
    protected int baseIntegrity;
    // Damage negation and resist
    protected int baseDamageNegation;
    protected int baseDamageResistance;

    public int BaseIntegrity { get => baseIntegrity; set => baseIntegrity = value; }
    public int BasePowerGeneration { get => basePowerGeneration; set => basePowerGeneration = value; }
    public int BasePowerConsumption { get => basePowerConsumption; set => basePowerConsumption = value; }

    public int BaseDamageNegation { get => baseDamageNegation; set => baseDamageNegation = value; }
    public int BaseDamageResistance { get => baseDamageResistance; set => baseDamageResistance = value; }

    // After bonus stats
    protected int finalPowerGeneration;
    protected int finalPowerConsumption;
    protected int finalIntegrity;
    protected int finalDamageResistance;
    protected int finalDamageNegation;
    public int FinalPowerGeneration { get => finalPowerGeneration; set => finalPowerGeneration = value; }
    public int FinalPowerConsumption { get => finalPowerConsumption; set => finalPowerConsumption = value; }
    public int FinalIntegrity { get => finalIntegrity; set => finalIntegrity = value; }
    public int FinalDamageResistance { get => finalDamageResistance; }
    public int FinalDamageNegation { get => finalDamageNegation; }
    /// <summary>
    /// This value is set only by the skill pass, from the crew-lost skill amount.
    /// </summary>
    public int PartDestructionCrewLostBonus { get => partDestructionCrewLostBonus; }


    // Additional Stats
    protected int currentIntegrity;
    protected int currentIntegrityPercentage;
    /// <summary>
    /// Assigning through this property refreshes the state and the collider. Writing the field
    /// directly does not.
    /// </summary>
    public int CurrentIntegrity
    {
        get { return currentIntegrity; }
        set
        {
            currentIntegrity = value;
            UpdatePartState();
        }
    }
    private List<OrientationTypes> partSection;
    private int partDestructionCrewLostBonus;
    private PartStates state;

    // Aditional setting
    public BoxCollider PartCollider { get; set; }
    protected Airship currentAirship;
    protected bool isPowered = true;

    /// <summary>
    /// This is virtual so a subclass can report a value other than the stored flag.
    /// </summary>
    public virtual bool IsPowered
    {
        get { return isPowered; }
        set { isPowered = value; }
    }
    public PartStates State { get => state; set => state = value; }
    /// <summary>
    /// The setter rescales currentIntegrity from finalIntegrity but does not call UpdatePartState.
    /// Example: final 266 and value 50 give 133, and state and collider keep their old values.
    /// </summary>
    public int IntegrityPercentage
    {
        get => currentIntegrityPercentage; set
        {
            currentIntegrityPercentage = value;
            currentIntegrity = finalIntegrity * value / 100;
        }
    }
    public List<PartAndProjectileTag> Tags { get; set; }

    /// <summary>
    /// The airship's skill system is stored before recalculating, since both passes read it.
    /// </summary>
    public virtual void Init(Airship airship)
    {
        currentAirship = airship;
        skillSystem = airship.OfficerSkillSystem;
        CalculateAllModification();
    }
    /// <summary>
    /// Condition runs after skill, so condition percentages apply to the skill-boosted integrity.
    /// </summary>
    public void CalculateAllModification()
    {
        CalculateSkillModification();
        CalculateConditionModification();
    }

    public virtual void CalculateSkillModification()
    {
        // General base stats
        finalPowerGeneration = basePowerGeneration;
        finalPowerConsumption = basePowerConsumption;
        // Apply skill bonus
        finalIntegrity = baseIntegrity + (int)skillSystem.AllPartIntegrityAmount;
        // The flat bonus is added before the percent. Example: base 200 plus amount 20 gives 220,
        // and 10 percent adds 22, for 242.
        finalIntegrity += (int)(finalIntegrity * skillSystem.AllPartIntegrityPercent / 100.0f);

        // Damage negation and resist
        finalDamageNegation = baseDamageNegation + (int)skillSystem.AllPartDamageResistanceAmount;
        finalDamageResistance = baseDamageResistance + (int)skillSystem.AllPartDamageResistancePercent;

        // Extra
        partDestructionCrewLostBonus = (int)skillSystem.PartDestructionCrewLostAmount;
    }

    // Default condition modify, can be override for more advance or extra modification
    public virtual void CalculateConditionModification()
    {
        // Pristine adds 10 percent and Worn takes off 10 percent. Broken takes off 20 percent, and
        // any other condition changes nothing. Example: Pristine on 242 adds 24, giving 266.
        ItemCondition condition = ItemWorldManager.Inst.GetItemCondition(UUID);
        switch (condition)
        {
            case ItemCondition.Pristine:
                finalIntegrity += (int)(finalIntegrity * 0.1f);
                break;
            case ItemCondition.Worn:
                finalIntegrity -= (int)(finalIntegrity * 0.1f);
                break;
            case ItemCondition.Broken:
                finalIntegrity -= (int)(finalIntegrity * 0.2f);
                break;
        }
    }

    /// <summary>
    /// The state is set to Perfect before UpdatePartState runs, so the Destroyed branch is not
    /// taken. A full-integrity part therefore comes back Perfect with its collider enabled.
    /// </summary>
    public virtual void ResetPart()
    {
        currentIntegrity = finalIntegrity;

        State = PartStates.Perfect;
        isPowered = true;
        isTargetAble = true;
        UpdatePartState();
    }

    public List<OrientationTypes> GetPartSection()
    {
        return partSection;
    }

    /// <summary>
    /// Integrity is clamped at 0, which leads UpdatePartState to Destroyed unless the part is
    /// already in that state.
    /// </summary>
    public void ApplyDamage(int damage)
    {
        currentIntegrity -= damage;
        if (currentIntegrity < 0)
        {
            currentIntegrity = 0;
        }
        UpdatePartState();
    }

    /// <summary>
    /// Integrity is capped at finalIntegrity, so repairs never push the percentage above 100.
    /// </summary>
    public void RepairPart(int health)
    {
        currentIntegrity += health;
        if (currentIntegrity > finalIntegrity)
        {
            currentIntegrity = finalIntegrity;
        }
        UpdatePartState();
    }

    /// <summary>
    /// Coordinates on an axis count for both sides when they are zero. A part at (-1, 0, 2) gets
    /// Port and Bow, and a part at the origin gets all four sections. Until this runs,
    /// GetPartSection returns null.
    /// </summary>
    public void SetupPartSection()
    {
        partSection = new List<OrientationTypes>();
        if (transform.localPosition.x <= 0)
        {
            partSection.Add(OrientationTypes.Port);
        }
        if (transform.localPosition.z >= 0)
        {
            partSection.Add(OrientationTypes.Bow);
        }
        if (transform.localPosition.z <= 0)
        {
            partSection.Add(OrientationTypes.Stern);
        }
        if (transform.localPosition.x >= 0)
        {
            partSection.Add(OrientationTypes.Starboard);
        }
    }

    public bool IsDestroyedOrReboot()
    {
        return state == PartStates.Rebooting || state == PartStates.Destroyed;
    }

    private void UpdatePartState()
    {
        // The percentage is rounded to the nearest whole number, not truncated. Example: 149 of
        // 150 gives 99.33, which becomes 99.
        currentIntegrityPercentage = System.Convert.ToInt32((((float)currentIntegrity / (float)finalIntegrity) * 100));
        if (state != PartStates.Destroyed)
        {
            if (currentIntegrityPercentage >= 100)
            {
                state = PartStates.Perfect;
            }
            else if (currentIntegrityPercentage <= 0)
            {
                state = PartStates.Destroyed;
            }
            else if (currentIntegrityPercentage >= 30)
            {
                state = PartStates.Damaged;
            }
            else if (currentIntegrityPercentage < 30 && state != PartStates.Rebooting)
            {
                state = PartStates.Critical;
            }
        }
        else
        {
            // A destroyed part stays Destroyed at 0 percent. Repairing it to 1 through 29 percent
            // moves it to Rebooting, 30 through 99 to Damaged, and 100 to Perfect.
            if (currentIntegrityPercentage > 0)
            {
                if (currentIntegrityPercentage >= 30)
                {
                    if (currentIntegrityPercentage >= 100)
                    {
                        state = PartStates.Perfect;
                    }
                    else
                    {
                        state = PartStates.Damaged;
                    }
                }
                else
                {
                    state = PartStates.Rebooting;
                }
            }
        }

        // Destroyed and Rebooting parts lose their collider, so hits can pass to other parts.
        // PartCollider must be assigned before any integrity change.
        switch (state)
        {
            case PartStates.Perfect:
            case PartStates.Damaged:
            case PartStates.Critical:
                if (!PartCollider.enabled)
                {
                    PartCollider.enabled = true;
                }
                break;
            case PartStates.Destroyed:
            case PartStates.Rebooting:
                if (PartCollider.enabled)
                {
                    PartCollider.enabled = false;
                }
                break;
        }
    }

    /// <summary>
    /// Both conditions must hold: the part is neither destroyed nor rebooting, and the targetable
    /// flag is still set.
    /// </summary>
    public override bool IsTargetAvailable()
    {
        return !IsDestroyedOrReboot() && isTargetAble;
    }

    public bool IsContainTag(PartAndProjectileTag tag)
    {
        return Tags.Contains(tag);
    }

    /// <summary>
    /// The part reports its airship's rigidbody velocity. Before Init has set the airship, it
    /// reports zero.
    /// </summary>
    public override Vector3 GetVelocity()
    {
        if (currentAirship != null)
        {
            return currentAirship.ShipRigidbody.velocity;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Remove this part.
    /// Depending on the implementation, this part might be destroyed directly or go to the "disable" pool.
    /// </summary>
    public abstract void DestroyPart();
}
