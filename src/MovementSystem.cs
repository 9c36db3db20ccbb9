/*
 * Moves an airship's Rigidbody from three stored control inputs (forward, lateral and yaw) and
 * reports its motion. The Control methods only store a signed percent. UpdateMovement turns the
 * stored values into force and torque each time it is called, then caches speed ratios against the
 * performance limits. Forward force for player-controlled ships without test rigging goes through
 * HandlePlayerShipMovement, which applies a resource-based thrust penalty. Most velocity getters
 * read the NetworkRigidbody when the ship is networked and one was given through
 * SetNetworkRigidBody, and otherwise read the local Rigidbody.
 */
using Fusion;
using UnityEngine;

public class MovementSystem
{
    private Rigidbody shipRigidbody;
    private NetworkRigidbody networkRigidbody;
    private PerformanceSystem performanceSystem;
    private ResourceSystem resourceSystem;
    /// <summary>
    /// These ratios are refreshed only by UpdateMovement, so their getters return the values from
    /// its last call.
    /// </summary>
    private float forwardSpeedRatio;
    private float turnSpeedRatio;
    private Airship _airship;
    /// <summary>
    /// These hold signed control percents, where the sign sets the direction. They stay in force
    /// until they are overwritten or ResetAcceleration zeroes them.
    /// </summary>
    private float currentAcceleration;
    private float currentTurning;
    private float currentPortStarboardSpeed;

    public MovementSystem(Airship airship)
    {
        _airship = airship;
        shipRigidbody = airship.ShipRigidbody;
        performanceSystem = airship.PerformanceSystem;
        resourceSystem = airship.ResourceSystem;
    }

    public void SetNetworkRigidBody(NetworkRigidbody nrb)
    {
        networkRigidbody = nrb;
    }

    public void UpdateMovement()
    {
        if (currentAcceleration != 0)
        {
            // Test rigging, or any control mode other than Player or PlayerEscortAI, applies
            // forward force directly with no thrust penalty.
            if (_airship.testAirshipRigging != null || (_airship.controlMode != AirshipControlMode.Player && _airship.controlMode != AirshipControlMode.PlayerEscortAI))
            {
                if (currentAcceleration > 0)
                {
                    shipRigidbody.AddForce(shipRigidbody.transform.forward * GetCurrentTotalShipAcceleration());
                }
                else
                {
                    // A negative percent uses maneuver propulsion, so the force points backward.
                    // For example, -0.5 with a maneuver propulsion of 100 gives -50 along forward.
                    shipRigidbody.AddForce(shipRigidbody.transform.forward * (performanceSystem.CurrentManeuverPropulsion * currentAcceleration));
                }
            }
            else
            {
                HandlePlayerShipMovement();
            }
        }

        if (currentPortStarboardSpeed != 0)
            shipRigidbody.AddForce(shipRigidbody.transform.right * (performanceSystem.CurrentManeuverPropulsion * currentPortStarboardSpeed));

        if (currentTurning != 0)
            shipRigidbody.AddTorque(shipRigidbody.transform.up * (performanceSystem.CurrentTurnRate * currentTurning));

        // This uses the full velocity magnitude, not just its forward part. For example, a speed
        // of 15 with a maximum of 30 gives 0.5.
        forwardSpeedRatio = shipRigidbody.velocity.magnitude / performanceSystem.GetMaxForwardSpeed();
        // The maximum turn is converted from degrees to radians to match angularVelocity. For
        // example, a maximum of 90° is about 1.571 rad/s, so a yaw of 0.785 gives 0.5.
        turnSpeedRatio = Mathf.Abs(shipRigidbody.angularVelocity.y) / (performanceSystem.GetMaxTurn() * Mathf.Deg2Rad);
    }

    void HandlePlayerShipMovement()
    {
        Vector3 totalForce = Vector3.zero;

        // When there is no manual direction, GetCurrentTotalShipAcceleration is used even for a
        // negative percent. That lets its travel-mode branches apply.
        if (_airship.StateController.GetManualDirection() != Vector3.zero)
        {
            if (currentAcceleration > 0)
            {
                totalForce = shipRigidbody.transform.forward * GetCurrentTotalShipAcceleration();
            }
            else
            {
                totalForce = shipRigidbody.transform.forward * (performanceSystem.CurrentManeuverPropulsion * currentAcceleration);
            }
        }
        else
        {
            totalForce = shipRigidbody.transform.forward * GetCurrentTotalShipAcceleration();
        }

        // This removes a fraction of the force. For example, a penalty ratio of 0.25 turns 100
        // into 75.
        totalForce -= totalForce * resourceSystem.forwardThrustPenaltyRatio;
        shipRigidbody.AddForce(totalForce);
    }

    public void ResetAcceleration() => currentAcceleration = currentPortStarboardSpeed = currentTurning = 0;

    public void ControlAcceleration(float percent) => currentAcceleration = percent;

    /// <summary>
    /// Picks the propulsion source and scales it by the signed percent. In TRAVEL mode, an active
    /// drive outside cinematics uses the cruising factor. A ship faster than fleet speed uses fleet
    /// propulsion. Any other case uses normal propulsion, even in reverse. Outside TRAVEL mode, an
    /// active cruising action uses the total factor; otherwise the sign chooses normal or maneuver
    /// propulsion.
    /// </summary>
    public float GetCurrentTotalShipAcceleration()
    {
        if (_airship.CruisingProcesser != null)
        {
            if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.TRAVEL)
            {
                if (_airship.CruisingProcesser.DriveIsActivated && TimelineManager.Inst.isInCinematicSequence == false)
                {
                    return _airship.CruisingProcesser.GetCurrentAccelerateFactor(_airship) * currentAcceleration;
                }
                else if (_airship.MovementSystem.GetVelocity().magnitude > _airship.StateController.CurrentFleetSpeed)
                {
                    return _airship.StateController.PropulsionForFleet * currentAcceleration;
                }
                else
                {
                    return performanceSystem.CurrentPropulsion * currentAcceleration;
                }
            }
            else
            {
                if (_airship.CruisingProcesser.CruisingActionActivate)
                {
                    return _airship.CruisingProcesser.GetTotalAccelerateFactor(_airship) * currentAcceleration;
                }
                else if (currentAcceleration > 0)
                {
                    return performanceSystem.CurrentPropulsion * currentAcceleration;
                }
                else
                {
                    return performanceSystem.CurrentManeuverPropulsion * currentAcceleration;
                }
            }
        }
        else
        {
            if (currentAcceleration > 0)
            {
                return performanceSystem.CurrentPropulsion * currentAcceleration;
            }
            else
            {
                return performanceSystem.CurrentManeuverPropulsion * currentAcceleration;
            }
        }
    }

    public float GetCurrentAcceleration() => currentAcceleration;

    public void ControlTurning(float percent) => currentTurning = percent;

    public float GetCurrentTurning() => currentTurning;

    public void ControlPortStarboard(float percent) => currentPortStarboardSpeed = percent;

    public float GetCurrentPortStarboard() => currentPortStarboardSpeed;

    public Vector3 GetVelocity()
    {

        if (_airship.IsNetwork && networkRigidbody != null)
            return networkRigidbody.ReadVelocity();
        else
            return shipRigidbody.velocity;
    }

    public float GetCurrentForwardSpeedRatio() => forwardSpeedRatio;

    /// <summary>
    /// Unlike the other getters, this always reads the local Rigidbody.
    /// </summary>
    public Vector3 GetAngularVelocity() => shipRigidbody.angularVelocity;

    public float GetAngularMagnitude()
    {
        if (_airship.IsNetwork && networkRigidbody != null)
            return networkRigidbody.ReadAngularVelocity().magnitude;
        else
            return shipRigidbody.angularVelocity.magnitude;
    }

    public float GetCurrentTurnSpeedRatio() => turnSpeedRatio;

    public float GetMagnitude()
    {
        if (_airship.IsNetwork && networkRigidbody != null)
            return networkRigidbody.ReadVelocity().magnitude;
        else
            return shipRigidbody.velocity.magnitude;
    }

    public Vector3 GetShipLocalVelocity()
    {
        if (_airship.IsNetwork && networkRigidbody != null)
            return shipRigidbody.transform.InverseTransformDirection(networkRigidbody.ReadVelocity());
        else
            return shipRigidbody.transform.InverseTransformDirection(shipRigidbody.velocity);
    }

    public Vector3 GetShipLocalAngularVelocity()
    {
        if (_airship.IsNetwork && networkRigidbody != null)
            return shipRigidbody.transform.InverseTransformDirection(networkRigidbody.ReadAngularVelocity());
        else
            return shipRigidbody.transform.InverseTransformDirection(shipRigidbody.angularVelocity);
    }

    /// <summary>
    /// Applies one forward impulse of FinalForwardPropulsion on top of the current velocity.
    /// </summary>
    public void SetToMaxSpeed() => shipRigidbody.AddForce(shipRigidbody.transform.forward * performanceSystem.FinalForwardPropulsion, ForceMode.Impulse);

    /// <summary>
    /// Sets the transform directly instead of applying torque through physics.
    /// </summary>
    public void SetRotation(Quaternion quaternion) => shipRigidbody.transform.rotation = quaternion;

}
