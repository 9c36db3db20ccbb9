/*
 * Contract for an AI ship controller. It holds waypoints, surrender and retreat status, engaged
 * target, flagship, destination and the current State. It keeps BattleOfficerActiveStates and
 * ObstacleFlags sets and exposes steering values for turning, acceleration, port-starboard motion
 * and circular motion.
 */
using System.Collections.Generic;
using UnityEngine;
using PluggableAI;

public interface IStateController
{
    public CustomTransform[] ActionWaypoints { get; set; }

    public bool IsSurrender { get; set; }
    public bool IsRetreating { get; set; }
    public bool IsRetreated { get; set; }
    public bool IsPlayerBlocking { get; set; }
    /// <summary>
    /// Nullable, so implementations must handle the case with no value.
    /// </summary>
    public OrientationTypes? FixedEngageSide { get; set; }
    public int WaypointProgress { get; set; }
    public float NodeDistance { get; set; }

    public List<Airship> GetEnemyShips();
    public List<Airship> GetAllyShips();
    public void SetupEnemyShip(List<Airship> enemyAirships);
    public void SetupFleetShip(List<Airship> airships);
    public WorldCoords? GetDestinationPos();
    public void SetTargetRotation(Quaternion quaternion);
    public Airship GetEngagedTarget();
    public Airship GetFlagShip();
    public float GetTargetDistance(Airship targetShip);
    /// <summary>
    /// Takes nullable coordinates, so null is an accepted argument as well as a position.
    /// </summary>
    public void SetDestinationPos(WorldCoords? destinationCoords);
    public void SetEngagedTarget(Airship targetShip);
    public void SetFlagship(Airship airship);
    public void InitBattleOfficerActiveState();
    public void OverrideFlag(BattleOfficerActiveStates flag);
    public void SetFlag(BattleOfficerActiveStates flag);
    public void UnsetFlag(BattleOfficerActiveStates flag);
    public bool HasFlag(BattleOfficerActiveStates flag);
    public void ToogleFlag(BattleOfficerActiveStates flag);
    /// <summary>
    /// ObstacleFlags is a [Flags] enum, so one call can pass several kinds, for example
    /// HostileShips | Mines, which is 2 | 16 = 18.
    /// </summary>
    public void OverrideAllObstacleFlags(ObstacleFlags flags);
    public bool HasObstacleFlag(ObstacleFlags flags);
    public void SetAirshipState(AirshipState state);
    public State GetCurrentState();
    public void SetCurrentState(State currentState);
    /// <summary>
    /// Overload of GetTargetDistance(Airship) that takes no ship argument.
    /// </summary>
    public float GetTargetDistance();
    public void CalculateTurningFromManualDirection();
    public float GetCurrentForwardAcceleration();
    public float GetCurrentTurning();
    public float GetCurrentPortStarboardAcceleration();
    public void SetCurrentAxis(float turningAxis);
    public int GetFinalAccuracy();
    public float CalculateDistanceFromCircleWhileTurning(float targetDistance, float turningRadius);
    public bool GetIsApproachingCircle();
    public void SetIsApproachingCircle(bool isApproachingCircle);
    public void SetCurrentAcceleration(float acceleration);
    public void SetCurrentPortStarboard(float portStarboard);
    public void SetCurrentTurning(float turning);
    public ManualControlModes GetManualControlMode();
    public float GetRelativeAngleFromTarget();
    public void SetManualTurnEnable(bool isEnable);
    public void SetManualDirectionEnable(bool isEnable);
    public void SetManualFireEnable(bool isEnable);
    /// <summary>
    /// Takes nullable WorldCoords, like SetDestinationPos.
    /// </summary>
    public void SetAIAbsoluteNavCoord(WorldCoords? destination);
    public void FixedUpdateState();
    public PIDController GetTurningPIDColtroller();
    /// <summary>
    /// isBowOrStern is optional and is false when omitted; the results come back as a float array.
    /// </summary>
    public float[] CalculateShipParameterForCircularMotion(float radius, bool isBowOrStern = false);
    public Quaternion GetTargetRotation();
    public void CalculateDirectionToTarget();
    public void FindRelativeAngleFromTarget();
}
