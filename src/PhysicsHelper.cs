using UnityEngine;

/// <summary>
/// Control inputs in -1..1 for ships, fighters and missiles. Each input is the fraction of full
/// thrust or torque that brings the body to its target as fast as it can still stop there.
/// </summary>
public static class PhysicsHelper
{
    // Fighter torque is stored in thousandths, as in ParasiteFighter.
    private const float FIGHTER_SCALE_FACTOR = 1000f;

    /// <summary>
    /// Turns toward the state controller's destination; no destination gives no turning.
    /// </summary>
    public static float CalculateShipTurning(Airship airship, float angleOffset)
    {
        WorldCoords? destination = airship.StateController.GetDestinationPos();
        if (destination == null)
        {
            return 0f;
        }

        Vector3 direction = WorldOriginManager.GetScenePosFromWorldCoords(destination.Value) - airship.CacheTransform.position;
        direction.y = 0f;
        if (direction == Vector3.zero)
        {
            return 0f;
        }

        return CalculateShipTurning(airship, Quaternion.LookRotation(direction), angleOffset);
    }

    /// <summary>
    /// angleOffset (degrees) is added to the heading error, so a ship can hold a side toward the
    /// target. The ship's turning PID smooths the answer.
    /// </summary>
    public static float CalculateShipTurning(Airship airship, Quaternion targetRotation, float angleOffset = 0f)
    {
        return CalculateTurning(airship.CacheTransform, airship.ShipRigidbody, targetRotation, angleOffset,
            airship.PerformanceSystem.CurrentTurnRate, airship.PerformanceSystem.GetMaxTurn(), airship.StateController.GetTurningPIDColtroller());
    }

    public static float CalculateFighterTurning(ParasiteFighter fighter)
    {
        return CalculateFighterTurning(fighter, fighter.StateController.GetTargetRotation(), 0f);
    }

    public static float CalculateFighterTurning(ParasiteFighter fighter, Quaternion targetRotation, float angleOffset)
    {
        return CalculateTurning(fighter.CacheTransform, fighter.Rigid, targetRotation, angleOffset,
            fighter.Torque / FIGHTER_SCALE_FACTOR, fighter.MaxTurnSpeed, null);
    }

    /// <summary>
    /// Local x is port-starboard input, z is forward input, toward the state controller's
    /// destination; no destination gives zero.
    /// </summary>
    public static Vector3 CalculateShipAcceleration(Airship airship)
    {
        WorldCoords? destination = airship.StateController.GetDestinationPos();
        if (destination == null)
        {
            return Vector3.zero;
        }

        return CalculateShipAcceleration(airship, WorldOriginManager.GetScenePosFromWorldCoords(destination.Value));
    }

    public static Vector3 CalculateShipAcceleration(Airship airship, Vector3 targetPosition)
    {
        Transform shipTransform = airship.CacheTransform;
        Vector3 localOffset = shipTransform.InverseTransformDirection(targetPosition - shipTransform.position);
        Vector3 localVelocity = airship.MovementSystem.GetShipLocalVelocity();
        float mass = Mathf.Max(airship.ShipRigidbody.mass, 0.0001f);
        PerformanceSystem performance = airship.PerformanceSystem;

        // Reverse and sideways thrust both come from the manoeuvring engines.
        float forwardAcceleration = (localOffset.z >= 0 ? performance.CurrentPropulsion : performance.CurrentManeuverPropulsion) / mass;
        float sideAcceleration = performance.CurrentManeuverPropulsion / mass;

        return new Vector3(
            AxisInput(localOffset.x, localVelocity.x, sideAcceleration, performance.GetMaxSideSpeed()),
            0f,
            AxisInput(localOffset.z, localVelocity.z, forwardAcceleration, performance.GetMaxForwardSpeed()));
    }

    /// <summary>
    /// Side thrust for a missile without turn rate: it steers its sideways speed so that it
    /// closes the sideways gap to the target by the time it gets there.
    /// </summary>
    public static float CalculateMissileManoeuvring(HomingProjectile missile)
    {
        if (missile.CurrentTarget == null)
        {
            return 0f;
        }

        Transform missileTransform = missile.CacheTransform;
        Vector3 localOffset = missileTransform.InverseTransformDirection(missile.CurrentTarget.CacheTransform.position - missileTransform.position);
        Vector3 localVelocity = missileTransform.InverseTransformDirection(missile.Rigid.velocity);
        float sideAcceleration = MissileSideAcceleration(missile);
        if (sideAcceleration <= 0f)
        {
            return 0f;
        }

        // Time left before the missile passes the target; at least one step.
        float timeToTarget = Mathf.Max(localOffset.z / Mathf.Max(localVelocity.z, 1f), Time.fixedDeltaTime);
        float desiredSideSpeed = localOffset.x / timeToTarget;
        return Mathf.Clamp((desiredSideSpeed - localVelocity.x) / (sideAcceleration * Time.fixedDeltaTime), -1f, 1f);
    }

    /// <summary>
    /// Side thrust for a missile that already turns toward its target: it only cancels the
    /// sideways drift left over from turning.
    /// </summary>
    public static float CalculateMissileManoeuvringForTurnRate(HomingProjectile missile)
    {
        float sideAcceleration = MissileSideAcceleration(missile);
        if (sideAcceleration <= 0f)
        {
            return 0f;
        }

        float sideSpeed = missile.CacheTransform.InverseTransformDirection(missile.Rigid.velocity).x;
        return Mathf.Clamp(-sideSpeed / (sideAcceleration * Time.fixedDeltaTime), -1f, 1f);
    }

    private static float MissileSideAcceleration(HomingProjectile missile)
    {
        return (missile.ManoeuvringThrust + missile.BonusManoeuvringThrust) / Mathf.Max(missile.Rigid.mass, 0.0001f);
    }

    /// <summary>
    /// Heading error in degrees (positive to starboard) against the fastest spin that can still
    /// stop on the target heading, given torque over the y inertia. The spin error goes through
    /// the PID when there is one, and the answer is the torque fraction that closes it in one step.
    /// </summary>
    private static float CalculateTurning(Transform bodyTransform, Rigidbody rigid, Quaternion targetRotation, float angleOffset, float torque, float maxTurnSpeed, PIDController pid)
    {
        Vector3 targetForward = targetRotation * Vector3.forward;
        targetForward.y = 0f;
        Vector3 forward = bodyTransform.forward;
        forward.y = 0f;
        float angle = Vector3.SignedAngle(forward, targetForward, Vector3.up) + angleOffset;
        float angularSpeed = rigid.angularVelocity.y * Mathf.Rad2Deg;
        float inertia = rigid.inertiaTensor.y;
        if (torque <= 0f || inertia <= 0f)
        {
            return 0f;
        }

        float angularAcceleration = torque / inertia * Mathf.Rad2Deg;
        float desiredSpeed = Mathf.Sign(angle) * Mathf.Sqrt(2f * angularAcceleration * Mathf.Abs(angle));
        if (maxTurnSpeed > 0f)
        {
            desiredSpeed = Mathf.Clamp(desiredSpeed, -maxTurnSpeed, maxTurnSpeed);
        }

        float speedError = desiredSpeed - angularSpeed;
        if (pid != null)
        {
            speedError = pid.UpdateController(speedError, Time.deltaTime);
        }

        return Mathf.Clamp(speedError / (angularAcceleration * Time.fixedDeltaTime), -1f, 1f);
    }

    /// <summary>
    /// One axis of CalculateShipAcceleration: the speed that still stops on the target, capped
    /// at the top speed, and the thrust fraction that reaches it in one step.
    /// </summary>
    private static float AxisInput(float offset, float velocity, float acceleration, float maxSpeed)
    {
        if (acceleration <= 0f)
        {
            return 0f;
        }

        float desiredSpeed = Mathf.Sign(offset) * Mathf.Sqrt(2f * acceleration * Mathf.Abs(offset));
        if (maxSpeed > 0f)
        {
            desiredSpeed = Mathf.Clamp(desiredSpeed, -maxSpeed, maxSpeed);
        }

        return Mathf.Clamp((desiredSpeed - velocity) / (acceleration * Time.fixedDeltaTime), -1f, 1f);
    }
}
