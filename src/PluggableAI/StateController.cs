/*
 * Runs an Airship through pluggable State objects and stores the steering, firing, fleet and
 * targeting data that its actions and decisions share. Each UpdateState first runs navigation
 * sensor checks chosen by battle status, routine status and player ownership, some of them
 * throttled by a tick counter. It then executes the current state's actions, evaluates the state's
 * transitions, and refreshes the hull-to-hull distance cache for enemy and ally ships last.
 * FixedUpdateState runs the physics-step actions. Setup methods fill the ship lists and derive
 * fleet speed and formation spacing, and several setters raise ShipEventSystem events for target,
 * engage side, firing chain, retreat and surrender changes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using Random = UnityEngine.Random;



namespace PluggableAI
{
    [System.Serializable]
    public partial class StateController
    {
        /// <summary>
        /// Desired heading from SetCurrentManualDirection; a zero vector makes
        /// CalculateTurningFromManualDirection set turning to 0.
        /// </summary>
        private Vector3 manualDirection;
        /// <summary>
        /// Vector from the engaged target to this airship, refreshed only when
        /// CalculateDirectionToTarget runs.
        /// </summary>
        private Vector3 directionFromTarget;
        #region Class Fields
        // Private Fields
        private readonly Airship currentAirship;
        private Airship engagedTarget;
        /// <summary>
        /// SerializeField makes Unity serialize this private field; its actions run and its
        /// transitions are checked on each UpdateState.
        /// </summary>
        [SerializeField] private State currentState;
        /// <summary>
        /// Sentinel state: a transition that resolves to this object leaves the current state in
        /// place.
        /// </summary>
        private State remainState;
        private BattleOfficerActiveStates officersActiveState;
        private WorldCoords? destinationPos;
        private Quaternion targetRotation;
        private OrientationTypes? fixedEngageSide;
        private CustomTransform[] actionWaypoints;
        private float nodeDistance;
        private ObstacleFlags obstacleFlags;
        private bool isFiringPressed;
        private float currentAcceleration;
        private float currentPortStarboardSpeed;
        private float currentTurning;
        private float currentTurningAxis; // this value only affected by [A] and [D], will change to 0 when no input from W/S
        private bool isMouseControl;
        /// <summary>
        /// Bearing of this airship around the engaged target, in degrees from 0 up to 360, written
        /// by FindRelativeAngleFromTarget.
        /// </summary>
        private float relativeAngleFromTarget;
        private bool isApproachingCircle;
        private int waypointProgress;
        private bool isRetreating;
        private bool isFullEvasion;
        private bool isRetreated;
        private bool isSurrender;
        /// <summary>
        /// Lowest max forward speed among this ship and its allies, computed in SetupFleetShip.
        /// </summary>
        private float currentFleetSpeed;
        private float propulsionForFleet;
        private bool isShipHasLeftBehind;
        private bool isInFrontFlagShip;
        private float fleetFormationDistance;
        private Airship flagShip;
        private List<Airship> enemyAirships;
        private List<Airship> allyAirships;
        /// <summary>
        /// Hull-to-hull distances keyed by ship, rebuilt at the end of each UpdateState and emptied
        /// when a ship list is replaced.
        /// </summary>
        private Dictionary<Airship,float> shipsDistance;
        private bool isPlayerBlocking;
        /// <summary>
        /// Four slots indexed by the integer value of OrientationTypes, each a bit mask of firing
        /// chain flags.
        /// </summary>
        private FiringChainTypes[] firingChains;
        private bool[] quickFiring;
        private PIDController turningPIDController;
        private HeadingDestination headingDestination;
        private ManualControlModes manualControlMode;
        /// <summary>
        /// Signed result of the last circle-distance calculation, kept before its absolute value is
        /// returned.
        /// </summary>
        private float retDistance;
        /// <summary>
        /// Seconds accumulated toward the next throttled navigation check in UpdateState.
        /// </summary>
        private float tempAiNavCounter;
        private bool currentNavCoordIsKept;

        // Public Getter Setter
        public bool IsRegrouping { get; private set; }
        /// <summary>
        /// Stays null until SetAIAbsoluteNavCoord latches a value, and returns to null on
        /// RemoveCurrentNavCoord.
        /// </summary>
        public WorldCoords? CurrentTravelNavCoord { get; private set; }
        
        #endregion
        
        #region Initialiation

        public StateController(Airship airship)
        {
            // Every orientation starts with all firing chains enabled.
            firingChains = new FiringChainTypes[]
            { 
                FiringChainTypes.All,
                FiringChainTypes.All,
                FiringChainTypes.All,
                FiringChainTypes.All
            };
            currentAirship = airship;
            directionFromTarget = Vector3.zero;
            isApproachingCircle = false;
            headingDestination = HeadingDestination.None;
            turningPIDController = new PIDController();
            shipsDistance = new Dictionary<Airship, float>();
            enemyAirships = new List<Airship>();
            allyAirships = new List<Airship>();
            quickFiring = new []{false,false,false,false};

            // In the named editor scene, or without a nav manager or navData, the counter stays at
            // 0; otherwise it starts at the tick value, so the first throttled check runs without
            // waiting when the same tick applies.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "UserShipEditorStandAlone" && AINavManager.Inst && currentAirship.navData != null)
            {
                tempAiNavCounter = AINavManager.Inst.GetAiNavTick(currentAirship.navData.IsPlayer);
            }
        }
        
        
        #endregion

        public void InitBattleOfficerActiveState()
        {
            officersActiveState = BattleOfficerActiveStates.All;
        }

        /// <summary>
        /// Fleet speed becomes the slowest max forward speed, and formation spacing uses the
        /// longest ally. For example, allies 50 and 30 long with a 40-long flagship give 50 + 40 *
        /// 2 = 130.
        /// </summary>
        public void SetupFleetShip(List<Airship> airships)
        {
            currentFleetSpeed = currentAirship.PerformanceSystem.GetMaxForwardSpeed();
            shipsDistance.Clear();
            allyAirships = airships;
            
            float length = 0;
            foreach (var ship in allyAirships)
            {
                if(ship.PerformanceSystem.GetMaxForwardSpeed() < currentFleetSpeed) currentFleetSpeed = ship.PerformanceSystem.GetMaxForwardSpeed();
                if(ship.GetShipLength() > length) length = ship.GetShipLength();
            }

            // Finds the propulsion this ship needs to hold the shared fleet speed.
            propulsionForFleet = currentAirship.PerformanceSystem.FindFleetPropulsion(currentFleetSpeed);
            // The flagship must be set before this call; otherwise fleetFormationDistance keeps
            // its earlier value.
            if (flagShip != null)
            {
                fleetFormationDistance = length + flagShip.GetShipLength() * 2;
            }
        }
        
        public void SetupEnemyShip(List<Airship> airships)
        {
            shipsDistance.Clear();
            enemyAirships = airships;
        }

        /// <summary>
        /// The airship and its navData must be non-null, since the flagship mark is written on them
        /// straight away.
        /// </summary>
        public void SetFlagship(Airship airship)
        {
            this.flagShip = airship;
            this.flagShip.navData.SetIsFlagShip(true);
        }

        
        #region Update State
        
        /// <summary>
        /// Requires a non-null engaged target; the result points from the target toward this ship.
        /// </summary>
        public void CalculateDirectionToTarget()
        {
            directionFromTarget = this.currentAirship.transform.position - this.engagedTarget.transform.position;
        }
        
        /// <summary>
        /// Vector3.Angle gives 0 to 180 from the target's forward, and the left side is mapped to
        /// 180 to 360. For example, a ship directly off the target's left has angle 90, a negative
        /// dot with right, and ends at 270.
        /// </summary>
        public void FindRelativeAngleFromTarget()
        {
            Vector3 v = this.currentAirship.transform.position - this.engagedTarget.transform.position;
            float angle = Vector3.Angle(v, this.engagedTarget.transform.forward);
            if (Vector3.Dot(this.engagedTarget.transform.right, v) < 0f)
            {
                angle = 360 - angle;
            }

            relativeAngleFromTarget = angle;
        }
        
        /// <summary>
        /// Returns two rates, each capped at 1, where the uncapped one is the ratio of turn speed
        /// times radius to max speed, or its inverse. Example: 10 deg/s is 0.1745 rad/s; with
        /// radius 100 and speed 10 the ratio is 1.745, so the result is {1, 0.573}.
        /// </summary>
        public float[] CalculateShipParameterForCircularMotion(float radius, bool isBowOrStern = false)
        {
            float forwardToTurnAccelerationrate;
            float turnToForwardAccelerationRate;
            
            // Bow or stern engagements use the side speed in place of forward speed.
            float maxForwardSpeed = isBowOrStern ? currentAirship.PerformanceSystem.GetMaxSideSpeed() : currentAirship.PerformanceSystem.GetMaxForwardSpeed();
            float maxTurn = currentAirship.PerformanceSystem.GetMaxTurn() * Mathf.Deg2Rad; // ship max turn is in deg/s
            float timeToCircumference = maxTurn * radius / maxForwardSpeed;
            float timeToTurn360 = maxForwardSpeed / (maxTurn * radius);
            if (timeToCircumference > 1f)
            {
                forwardToTurnAccelerationrate = 1f;
                turnToForwardAccelerationRate = timeToTurn360;
            }
            else
            {
                forwardToTurnAccelerationrate = timeToCircumference;
                turnToForwardAccelerationRate = 1f;
            }
            return new[] { forwardToTurnAccelerationrate, turnToForwardAccelerationRate };
        }
        
        public float CalculateDistanceFromCircleWhileTurning(float targetDistance, float turningRadius)
        {
            // Stern engagement uses the turning radius directly; other sides use the chord formula
            // below.
            if (fixedEngageSide == OrientationTypes.Stern)
            {
                retDistance = turningRadius;
            }
            else
            {
                // Example: targetDistance 100, turningRadius 20 gives sqrt(10000 - 4000) - 100 =
                // -22.54, and 22.54 is returned. When targetDistance is below twice the radius the
                // square root argument is negative and Mathf.Sqrt yields NaN.
                retDistance = Mathf.Sqrt(targetDistance * targetDistance - 2 * targetDistance * turningRadius) - targetDistance;
            }

            
            
            return Mathf.Abs(retDistance);
        }
        
        public void CalculateTurningFromManualDirection()
        {

            // Classic keyboard control without the mouse uses the A/D axis value directly as
            // turning.
            if (InputSystemManager.Inst.IsClassicControl && !isMouseControl)
            {
                currentTurning = currentTurningAxis;
                return;
            }
            
            // Fix problem when targetPosition on player ship (where player control to zero)
            if (manualDirection == Vector3.zero)
            {
                currentTurning = 0f;
                return;
            }
            // Unity's Vector3 equality allows a small tolerance; when the heading already matches
            // forward, the earlier turning value is kept, not reset to 0.
            if (manualDirection == currentAirship.transform.forward)
            {
                return;
            }
            
            targetRotation = Quaternion.identity;
            if(manualDirection != Vector3.zero) targetRotation = Quaternion.LookRotation(manualDirection);
            
            
            currentTurning = PhysicsHelper.CalculateShipTurning(currentAirship, targetRotation, 0f);

        }
        
        /// <summary>
        /// Null or inactive ships are skipped, so their cached entry, if any, keeps its last value
        /// instead of being removed.
        /// </summary>
        private void UpdateAirshipDistance()
        {
            if (enemyAirships != null)
            {
                foreach (var ship in enemyAirships)
                {
                    // droneship in cinematic has no valid bounds
                    if((ship == null) || !ship.isActiveAndEnabled) continue;
                    shipsDistance[ship] = CalculateDistanceFromBound(ship);
                }
            }
            
            if (allyAirships != null)
            {
                foreach (var ship in allyAirships)
                {
                    // droneship in cinematic has no valid bounds
                    if(ship == null || !ship.isActiveAndEnabled) continue;
                    shipsDistance[ship] = CalculateDistanceFromBound(ship);
                }
            }
        }

        
        /// <summary>
        /// Each ClosestPoint finds the point on one hull collider nearest the other ship's
        /// position, so the distance between those two points approximates the gap between hulls
        /// rather than between centers.
        /// </summary>
        private float CalculateDistanceFromBound(Airship ship)
        {
            Vector3 boundPoint1 = currentAirship.BodyCollider.ClosestPoint(ship.Position());
            Vector3 boundPoint2 = ship.BodyCollider.ClosestPoint(currentAirship.Position());
            
            return Vector3.Distance(boundPoint1, boundPoint2);
        }
        

        #endregion

        #region BattleOfficerFlags

        public void OverrideFlag(BattleOfficerActiveStates b)
        {
            officersActiveState = b;
        }
        public void SetFlag(BattleOfficerActiveStates b)
        {
            officersActiveState |= b;
        }

        public void UnsetFlag(BattleOfficerActiveStates b)
        {
            officersActiveState &= ~b;
        }
        /// <summary>
        /// True only when every bit of b is set; a zero mask always returns true.
        /// </summary>
        public bool HasFlag(BattleOfficerActiveStates b)
        {
            return (officersActiveState & b) == b;
        }

        /// <summary>
        /// XOR flips each bit in b, turning set officer states off and unset ones on.
        /// </summary>
        public void ToogleFlag(BattleOfficerActiveStates b)
        {
            officersActiveState ^= b;
        }

        #endregion BattleOfficerFlags
        
        #region ObstacleFlags

        public void ToggleOnAllObstacleFlags()
        {
            obstacleFlags = ObstacleFlags.All;
        }
        public void OverrideAllObstacleFlags(ObstacleFlags b)
        {
            obstacleFlags = b;
        }
        
        public void UnsetObstacleFlag(ObstacleFlags b)
        {
            obstacleFlags &= ~b;
        }
        public void SetObstacleFlag(ObstacleFlags b)
        {
            obstacleFlags |= b;
        }

        public bool HasObstacleFlag(ObstacleFlags b)
        {
            return (obstacleFlags & b) == b;

        }
        

        #endregion

        /// <summary>
        /// Sensor checks run before the state's actions, and the distance cache is refreshed after
        /// transitions are checked.
        /// </summary>
        public void UpdateState(float deltaTime)
        {
                    
            // Environment airships, ships without navData, and scenes without a nav manager skip
            // every sensor check.
            if(currentAirship!= null && currentAirship.navData!=null && !currentAirship.navData.IsEnvironmentAirship && AINavManager.Inst)
            {
                if (AINavManager.Inst.IsInNeedAINavGameMode())
                {
                    if (currentAirship.navData.IsInBattle)
                    {
                        // In battle, the front check runs on every update without throttling.
                        AINavigationSensors.FrontCheckDrawAllWithAccelSideCheck(currentAirship);
                    }
                    else if (currentAirship.navData.IsBackToNormalRoutine)
                    {
                        // This need check counter to avoid deadlock, since checker is running every fixedupdate (0.02s) --> 0.1/0.02=5;
                        if (tempAiNavCounter < AINavManager.Inst.GetAiNavTick(currentAirship.navData.IsPlayer ||
                            (GetFlagShip() != null && GetFlagShip().navData.IsPlayer)))
                        {
                            // Below the tick, only elapsed time is added; the tick used is the
                            // player one when this ship or its flagship is player-controlled.
                            tempAiNavCounter += deltaTime;

                        }
                        else
                        {
                            // Once the tick is reached, the counter restarts from 0 and exactly
                            // one sensor branch runs.
                            tempAiNavCounter = 0;

                            if (currentAirship.navData.IsPlayer)
                            {
                                // Player ships run the ray check while the voyage is not paused or
                                // cancelled, or when the debug or cruising-countdown switches are
                                // on.
                                if (!WorldMap.IsPauseOrCancelVoyage || AINavManager.Inst.DebugDrawAllPlayer || AINavManager.Inst.AllowManualCruisingCountdown)
                                {
                                    AINavigationSensors.RayCheckUsingAccelDraw(currentAirship);
                                }
                                else if (!currentAirship.navData.IsBackToNormalRoutine && !isShipHasLeftBehind)
                                {
                                    currentAirship.navData.Reset(currentAirship);
                                    tempAiNavCounter = AINavManager.Inst.GetAiNavTick(currentAirship.navData.IsPlayer);

                                }
                                else if (!isShipHasLeftBehind)
                                {
                                    AINavigationSensors.DrawFrontAndSide(currentAirship);
                                }
                                else
                                {
                                    AINavigationSensors.RayCheckUsingAccelDraw(currentAirship);
                                }

                            }
                            else if (!currentAirship.navData.IsPlayerEscort())
                            {
                                // Ships that are neither the player's nor player escorts check
                                // front, side and back together; player escorts run no check here.
                                AINavigationSensors.DrawFrontAndSideUnconditioned(currentAirship);
                                AINavigationSensors.DrawBackUsingAccel(currentAirship);
                            }

                        }
                    }
                    else // checking enemy, outside battle
                    {
                        // Ships that are out of battle and not back to normal routine run the ray
                        // check on every update.
                        AINavigationSensors.RayCheckUsingAccelDraw(currentAirship);
                    }
                }
                else if (!AINavManager.Inst.IsInNeedAINavGameMode())
                {
                    // Outside the nav game modes, only the player's ship and ships led by a player
                    // flagship are reset, and only when they are off their normal routine and the
                    // routine check fails; the counter is then reloaded with the tick.
                    if (currentAirship.navData.IsPlayer || (GetFlagShip() != null && GetFlagShip().navData.IsPlayer))
                    {
                        if (!currentAirship.navData.IsBackToNormalRoutine && !currentAirship.navData.CheckBackToNormalRoutine())
                        {
                            currentAirship.navData.Reset(currentAirship);
                            tempAiNavCounter = AINavManager.Inst.GetAiNavTick(currentAirship.navData.IsPlayer);
                        }
                    }
                }
                
            }
            if (currentState != null)
            {
                currentState.DoActions(currentAirship);
                // Transitions are checked after actions, so a state change takes effect from the
                // next update.
                CheckTransitions(currentState);
            }
            // Because this runs last, actions and decisions in an update read distances from the
            // previous update.
            UpdateAirshipDistance();
        }
        
        public void FixedUpdateState()
        {
            if (currentState != null)
            {
                currentState.ActionsFixedUpdate(currentAirship);
            }
        }
        
        private void CheckTransitions(State currentState)
        {
            // Every transition is evaluated and can switch state; the loop keeps using the state
            // passed in, so when several transitions resolve to non-remain states, the last one
            // wins.
            for (int i = 0; i < currentState.transitions.Length; i++)
            {
                if (currentState.transitions[i].decision.Decide(currentAirship))
                {
                    TransitionToState(currentState.transitions[i].trueState);
                }
                else
                {
                    TransitionToState(currentState.transitions[i].falseState);
                }
            }
        }

        private void TransitionToState(State nextState)
        {
            // Re-entering the current state is allowed and simply reassigns it; only the remain
            // sentinel is skipped.
            if (nextState != remainState)
            {
                SetCurrentState(nextState);
            }
        }

        #region Mutator Methods

        /// <summary>
        /// Sets the start state and the remain sentinel together; until this or SetCurrentState
        /// runs, the current state is null and updates only run sensors and distances.
        /// </summary>
        public void SetAirshipState(AirshipState airshipState)
        {
            SetCurrentState(airshipState.defaultState);
            SetRemainState(airshipState.remainState);
        }

        public void SetEngagedTarget(Airship engagedTarget)
        {
            this.engagedTarget = engagedTarget;
            // Listeners are notified even when the same target is set again, and also when it is
            // set to null.
            currentAirship.ShipEventSystem.onSetEngagedTarget?.Invoke();
        }

        public void SetDestinationPos(WorldCoords? destinationPos)
        {
            this.destinationPos = destinationPos;
        }
        
        public void SetDestinationPos(Vector3 destinationPos)
        {
            WorldCoords worldcoordsVersion = WorldOriginManager.worldCoords;
            worldcoordsVersion = worldcoordsVersion + destinationPos;
            worldcoordsVersion.ValidateTilePosition();
            this.destinationPos = worldcoordsVersion;
        }

        public void SetAIAbsoluteNavCoord(WorldCoords? destination)
        {
            // Only the first destination after RemoveCurrentNavCoord is kept; later calls are
            // ignored until it is cleared.
            if(!currentNavCoordIsKept)
            {
                CurrentTravelNavCoord = destination;
                currentNavCoordIsKept = true;
            }
        }
        public void RemoveCurrentNavCoord()
        {
            currentNavCoordIsKept = false;
            CurrentTravelNavCoord = null;
        }

        public void SetTargetRotation(Quaternion quaternion)
        {
            targetRotation = quaternion;
        }
        
        public void SetCurrentState(State currentState)
        {
            // Only swaps the reference; no Action activation or deactivation hooks run here.
            this.currentState = currentState;
        }

        public void SetRemainState(State remainState)
        {
            this.remainState = remainState;
        }

        public void SetIsApproachingCircle(bool isApproachingCircle)
        {
            this.isApproachingCircle = isApproachingCircle;
        }

        public void SetManualTurnEnable(bool isEnable)
        {
            // Turning, Direction and Firing are independent bits, so enabling one leaves the
            // others as they were.
            if (isEnable)
                manualControlMode |= ManualControlModes.Turning;
            else
                manualControlMode &= ~ManualControlModes.Turning;
        }
        
        public void SetManualDirectionEnable(bool isEnable)
        {
            if (isEnable)
                manualControlMode |= ManualControlModes.Direction;
            else
                manualControlMode &= ~(ManualControlModes.Direction);
        }
        
        public void SetManualFireEnable(bool isEnable)
        {
            // The event fires before the mode bit changes, so a listener reading
            // GetManualControlMode during it sees the previous mode.
            currentAirship.ShipEventSystem.onFiringEngageControlSchemeChanged?.Invoke(isEnable);
            
            if (isEnable)
                manualControlMode |= ManualControlModes.Firing;
            else
                manualControlMode &= ~ManualControlModes.Firing;
        }

        public void SetCurrentAcceleration(float acceleration)
        {
            currentAcceleration = acceleration;
        }

        public void SetCurrentPortStarboard(float portStarboard)
        {
            currentPortStarboardSpeed = portStarboard;
        }

        public void SetCurrentTurning(float turning)
        {
            currentTurning = turning;
        }
        
        public void SetCurrentAxis(float turning)
        {
            currentTurningAxis = turning;
        }
        
        public void SetCurrentManualDirection(Vector3 direction)
        {
            manualDirection = direction;
        }
        
        public void SetHeadingDestination(HeadingDestination headingDestination)
        {
            this.headingDestination = headingDestination;
        }

        public void SetFiringPressed(bool isFiring)
        {
            isFiringPressed = isFiring;
        }
        
        public void SetQuickFiring(OrientationTypes type, bool isFiring)
        {
            // The index is the integer value of type, and a value outside 0 to 3 throws
            // IndexOutOfRangeException.
            quickFiring[(int)type] = isFiring;
        }

        public void SetupFiringChain(FiringChainTypes[] firingChainPreset)
        {
            // The preset array is stored by reference, so later Set and Unset calls change the
            // caller's array, and a preset with fewer than four entries throws at the event call.
            firingChains = firingChainPreset;
            // The event receives the slots in the order 0, 3, 1, 2, not in array order.
            currentAirship.ShipEventSystem.onFiringChainUpdate?.Invoke(firingChains[0], firingChains[3], firingChains[1], firingChains[2]);
        }
        
        public void SetFiringChain(OrientationTypes orientationType, FiringChainTypes firingChainType)
        {
            // ORs the chain bits into that orientation's mask while keeping the bits already set.
            firingChains[(int)orientationType] |= firingChainType;
            currentAirship.ShipEventSystem.onFiringChainUpdate?.Invoke(firingChains[0], firingChains[3], firingChains[1], firingChains[2]);

        }

        public void UnsetFiringChain(OrientationTypes orientationType, FiringChainTypes firingChainType)
        {
            // Masks out only the given chain bits and leaves the rest.
            firingChains[(int)orientationType] &= ~firingChainType;
            currentAirship.ShipEventSystem.onFiringChainUpdate?.Invoke(firingChains[0], firingChains[3], firingChains[1], firingChains[2]);

        }

        public void SetIsRegrouping(bool set)
        {
            if (IsRegrouping != set)
            {
                IsRegrouping = set;
            }
        }

        #endregion

        #region Accessor Methods

        
        public Airship GetEngagedTarget() => engagedTarget;
        public WorldCoords? GetDestinationPos() => destinationPos;
        public Quaternion GetTargetRotation() => targetRotation;
        public State GetCurrentState() => currentState;
        public State GetRemainState() => remainState;

        public OrientationTypes? FixedEngageSide
        {
            get { return fixedEngageSide; }
            set
            {
                fixedEngageSide = value;
                // The event fires only for a non-null side; clearing the side is silent.
                if(value != null) currentAirship.ShipEventSystem.onSetEngageSide?.Invoke();
            }
        }

        public CustomTransform[] ActionWaypoints
        {
            get { return actionWaypoints; }
            set { actionWaypoints = value; }
        }

        public int WaypointProgress
        {
            get { return waypointProgress; }
            set { waypointProgress = value; }
        }
        public float NodeDistance
        {
            get { return nodeDistance; }
            set { nodeDistance = value; }
        }

        public bool IsRetreating
        {
            get { return isRetreating; }
            set
            {
                isRetreating = value;
                // The event fires on every set to true, including repeats, and never on false.
                if (isRetreating)
                {
                    currentAirship.ShipEventSystem.onRetreating?.Invoke();
                }
            }
        }
        public bool IsFullEvasion
        {
            get { return isFullEvasion; }
            set { isFullEvasion = value; }
        }

        public bool IsRetreated
        {
            get { return isRetreated; }
            set { isRetreated = value; }
        }

        public bool IsSurrender
        {
            get { return isSurrender; }
            set
            {
                isSurrender = value;
                // As with IsRetreating, each set to true raises the event again, and false is
                // silent.
                if (isSurrender)
                {
                    currentAirship.ShipEventSystem.onSurrender?.Invoke();
                }
            }
        }

        public bool IsMouseControl
        {
            get { return isMouseControl; }
            set { isMouseControl = value; }
        }

        public float CurrentFleetSpeed
        {
            get { return currentFleetSpeed; }
            set { currentFleetSpeed = value; }
        }
        
        public float PropulsionForFleet
        {
            get { return propulsionForFleet; }
            set { propulsionForFleet = value; }
        }

        public bool IsShipHasLeftBehind
        {
            get { return isShipHasLeftBehind; }
            set { isShipHasLeftBehind = value; }
        }
        public bool IsInFrontFlagShip
        {
            get { return isInFrontFlagShip; }
            set { isInFrontFlagShip = value; }
        }

        public float FleetFormationDistance
        {
            get { return fleetFormationDistance; }
            set { fleetFormationDistance = value; }
        }
        
        public Vector3 GetDirectionFromTarget() => directionFromTarget;
        public float GetRelativeAngleFromTarget() => relativeAngleFromTarget;

        public bool GetIsApproachingCircle() => isApproachingCircle;

        public float GetCurrentForwardAcceleration() => currentAcceleration;
        public float GetCurrentPortStarboardAcceleration() => currentPortStarboardSpeed;
        public float GetCurrentTurning() => currentTurning;
        public Vector3 GetManualDirection() => manualDirection;
        public ManualControlModes GetManualControlMode() => manualControlMode;
        public PIDController GetTurningPIDColtroller() => turningPIDController;
        public HeadingDestination GetHeadingDestination() => headingDestination;
        public bool GetFiringPressed() => isFiringPressed;
        public bool[] GetQuickFiring() => quickFiring;
        public FiringChainTypes[] GetCurrentFiringChain() => firingChains;
        /// <summary>
        /// Uses the same 0 to 3 index rule as the other firing chain accessors.
        /// </summary>
        public FiringChainTypes GetFiringChain(OrientationTypes orientationType) => firingChains[(int)orientationType];
        public List<Airship> GetEnemyShips() => enemyAirships;
        public List<Airship> GetAllyShips() => allyAirships;
        public Airship GetFlagShip()
        {
            return flagShip;
        }
        public float GetTargetDistance(Airship targetShip)
        {
            // An unknown ship returns 0, which looks the same as a cached zero gap.
            if (shipsDistance.ContainsKey(targetShip))
                return shipsDistance[targetShip];
            return 0;
        }
        public float GetTargetDistance()
        {
            // With no engaged target, the result comes from the first entry the Dictionary
            // enumerates, and Dictionary does not define that order.
            if (shipsDistance.Count > 0)
            {
                if (engagedTarget != null)
                    return GetTargetDistance(engagedTarget);
                
                return shipsDistance.First().Value;
            }
            return 0;
        }
        #endregion
    }
}
