/*
 * Holds an engine part's propulsion, torque and manoeuvre values in base and final forms, along
 * with drive timing and a repair bonus. CalculateSkillModification rebuilds the final and working
 * values from the base ones and then adds skill bonuses. CalculateConditionModification then
 * scales final torque by item condition. It must run after the skill pass, because the skill pass
 * resets final torque to base and would wipe the condition change.
 */
using Databox;
using UnityEngine;

public class EnginePart : BaseExplosionPart
{
    private float driveReadyingTime;
    private float drivePrimingTime;
    private float accelerationFactor;
    private float maxCruisingDriveFactor;

    private int basePropulsion;
    private int baseTorque;
    private int baseManeuverPropulsion;

    private int finalPropulsion;
    private int finalTorque;
    private int finalManeuverPropulsion;
    
    private int bonusRepairPerSec;
    /// <summary>
    /// These two copies are written by the property setters and read back at the start of each
    /// skill pass, so repeated passes start from the set value and do not compound.
    /// </summary>
    private int baseBonusRepairPerSec;
    private float baseDrivePrimingTime;

    public int BasePropulsion { get { return basePropulsion; } set { basePropulsion = value; } }
    public int BaseTorque { get { return baseTorque; } set { baseTorque = value; } }
    public int BaseManeuverPropulsion { get { return baseManeuverPropulsion; } set { baseManeuverPropulsion = value; } }

    public int FinalPropulsion { get { return finalPropulsion; } set { finalPropulsion = value; } }
    public int FinalTorque { get { return finalTorque; } set { finalTorque = value; } }
    public int FinalManeuverPropulsion { get { return finalManeuverPropulsion; } set { finalManeuverPropulsion = value; } }

    /// <summary>
    /// The setter writes both the working value and its base copy. The skill pass later overwrites
    /// only the working value.
    /// </summary>
    public int BonusRepairPerSec { get { return bonusRepairPerSec; } set { bonusRepairPerSec = value; baseBonusRepairPerSec = value; } }

    public float DriveReadyingTime { get { return driveReadyingTime; } set { driveReadyingTime = value; } }
    public float DrivePrimingTime { get { return drivePrimingTime; } set { drivePrimingTime = value; baseDrivePrimingTime = value; } }
    public float AccelerationFactor { get { return accelerationFactor; } set { accelerationFactor = value; } }
    public float MaxCruisingDriveFactor { get { return maxCruisingDriveFactor; } set { maxCruisingDriveFactor = value; } }

    public override void DestroyPart()
    {
        Destroy(gameObject);
    }

    public override void CalculateSkillModification()
    {
        base.CalculateSkillModification();

        // The flat bonus goes first, then the percent of the new total, truncated to int. Example:
        // 100 power with +10 flat and 20% gives 110, then 110 + 22 = 132. Integrity follows the
        // same pattern.
        finalPowerConsumption += (int)skillSystem.PartEngineEnergyConsumptionAmount;
        finalPowerConsumption += (int)(finalPowerConsumption * skillSystem.PartEngineEnergyConsumptionPercent / 100);

        finalIntegrity += (int)skillSystem.PartEngineIntegrityAmount;
        finalIntegrity += (int)(finalIntegrity * skillSystem.PartEngineIntegrityPercent / 100);

        // The final propulsion, manoeuvre and torque values restart from base here, so repeat
        // calls do not stack. This pass adds no skill bonus to them.
        finalPropulsion = basePropulsion;
        finalManeuverPropulsion = baseManeuverPropulsion;
        finalTorque = baseTorque;

        // Repair and priming time restart from the values last set through their properties. If
        // repair starts at 0 and the flat bonus is 0, the percent bonus adds nothing.
        bonusRepairPerSec = baseBonusRepairPerSec;
        drivePrimingTime = baseDrivePrimingTime;
        bonusRepairPerSec += (int)skillSystem.PartActiveDriveRepairPerSecAmount;
        bonusRepairPerSec += (int)(skillSystem.PartActiveDriveRepairPerSecPercent / 100 * bonusRepairPerSec);

        // Priming time stays a float: flat seconds first, then the percent of the result. Example:
        // 4 s with +1 s and -20% gives 5, then 4.
        drivePrimingTime += skillSystem.ShipPrimingTimeAmount;
        drivePrimingTime += skillSystem.ShipPrimingTimePercent / 100 * drivePrimingTime;
    }

    public override void CalculateConditionModification()
    {
        base.CalculateConditionModification();

        // Condition changes only torque: Pristine +5%, Worn -5%, Broken -10%, each truncated
        // toward zero. Any other condition leaves it as it is. Example: 250 torque when Broken
        // loses 25 and ends at 225.
        switch (ItemWorldManager.Inst.GetItemCondition(UUID))
        {
            case (ItemCondition.Pristine):
                // Example: 130 torque when Pristine adds (int)6.5 = 6, giving 136.
                finalTorque += (int)(finalTorque * 0.05f);
                break;
            case (ItemCondition.Worn):
                finalTorque -= (int)(finalTorque * 0.05f);
                break;
            case (ItemCondition.Broken):
                finalTorque -= (int)(finalTorque * 0.1f);
                break;
        }
    }
}
