/*
 * Drives a ParasiteFighter through pluggable ParasiteState objects and holds the targeting,
 * steering, fleet and obstacle data that its states and actions share. Each frame UpdateState
 * hands the current state the fighter plus TransitionToState as a callback, so the state itself
 * decides when to move on, and FixedUpdateState runs the state's physics-step actions. Every state
 * change goes through SetCurrentState, which calls OnDeactivate on each action of the outgoing
 * state and then OnActivate on each action of the incoming one. Until SetParasiteDefaultState or
 * SetCurrentState supplies a state, both update methods do nothing.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using UnityEngine.Events;

namespace PluggableAI
{
    [System.Serializable]
    public partial class ParasiteStateController
    {
        #region Class Fields
        // Private Fields
        private readonly ParasiteFighter currentFighter;
        private Airship engagedTarget;
        /// <summary>
        /// SerializeField makes Unity serialize this private field; it is the state whose actions
        /// run on each update.
        /// </summary>
        [SerializeField] private ParasiteState currentState;
        /// <summary>
        /// Sentinel state: a transition that resolves to this object means stay in the current
        /// state, so TransitionToState ignores it.
        /// </summary>
        private ParasiteState remainState;
        private BattleOfficerActiveStates officersActiveState;
        /// <summary>
        /// Nullable so that null can mean no destination is set.
        /// </summary>
        private WorldCoords? destinationPos;
        private Vector3 manualDirection;
        private Vector3 directionFromTarget;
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
        private float relativeAngleFromTarget;
        private bool isApproachingCircle;
        private int waypointProgress;
        private bool isRetreating;
        private bool isRetreated;
        private bool isSurrender;
        private Airship flagShip;
        private List<Airship> enemyAirships;
        private List<Airship> allyAirships;
        /// <summary>
        /// Distance cache keyed by ship; it is emptied whenever either ship list is replaced and is
        /// read by GetTargetDistance.
        /// </summary>
        private Dictionary<Airship,float> shipsDistance;
        private bool isPlayerBlocking;
        private HeadingDestination headingDestination;
        /// <summary>
        /// Latch for SetAIAbsoluteNavCoord; it stays true until RemoveCurrentNavCoord clears it.
        /// </summary>
        private bool currentNavCoordIsKept;
        
        #endregion
        
        #region Initialiation

        /// <summary>
        /// The ship lists and distance cache start empty rather than null, so the getters return
        /// empty collections before any setup call.
        /// </summary>
        public ParasiteStateController(ParasiteFighter fighter)
        {

            currentFighter = fighter;
            directionFromTarget = Vector3.zero;
            isApproachingCircle = false;
            headingDestination = HeadingDestination.None;
            shipsDistance = new Dictionary<Airship, float>();
            enemyAirships = new List<Airship>();
            allyAirships = new List<Airship>();
        }
        #endregion

        public void InitBattleOfficerActiveState()
        {
            officersActiveState = BattleOfficerActiveStates.All;
        }
        

        /// <summary>
        /// The list is stored by reference, so later changes the caller makes to it are seen here;
        /// the cache is cleared so entries for ships from an earlier list are not returned.
        /// </summary>
        public void SetupFleetShip(List<Airship> airships)
        {
            shipsDistance.Clear();
            allyAirships = airships;
        }
        
        public void SetupEnemyShip(List<Airship> airships)
        {
            shipsDistance.Clear();
            enemyAirships = airships;
        }

        public void SetFlagship(Airship airship)
        {
            flagShip = airship;
        }
        


        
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
        /// <summary>
        /// Flags combine bitwise: setting ORs bits in, unsetting masks them out, and other bits are
        /// left as they were.
        /// </summary>
        public void SetObstacleFlag(ObstacleFlags b)
        {
            obstacleFlags |= b;
        }

        /// <summary>
        /// True only when every bit of b is set, so a combined mask needs all of its flags; a zero
        /// mask always returns true.
        /// </summary>
        public bool HasObstacleFlag(ObstacleFlags b)
        {
            return (obstacleFlags & b) == b;
        }
        #endregion
        
        
        public void UpdateState()
        {
            if (currentState != null)
            {
                // The state receives TransitionToState as its callback, so any transition it picks
                // is applied within this same call.
                currentState.UpdateState(currentFighter, TransitionToState);
            }
        }
        
        public void FixedUpdateState()
        {
            if (currentState != null)
            {
                currentState.ActionsFixedUpdate(currentFighter);
            }
        }
        
        public void TransitionToState(ParasiteState nextState)
        {
            // Only the remain sentinel is filtered out; passing the current state itself still
            // goes through SetCurrentState and reruns the deactivate and activate hooks of its
            // actions.
            if (!(nextState == remainState))
            {
                SetCurrentState(nextState);
            }
        }
        
        /// <summary>
        /// Sets the starting state first, which activates its actions, then records which state
        /// object means stay.
        /// </summary>
        public void SetParasiteDefaultState(ParasiteDefaultState defaultState)
        {
            SetCurrentState(defaultState.defaultState);
            SetRemainState(defaultState.remainState);
        }

        public void SetEngagedTarget(Airship engagedTarget)
        {
            this.engagedTarget = engagedTarget;
        }

        public void SetDestinationPos(WorldCoords? destinationPos)
        {
            this.destinationPos = destinationPos;
        }
        
        /// <summary>
        /// The Vector3 is added as an offset to the current world origin coordinates, and the sum
        /// is passed through ValidateTilePosition before being stored.
        /// </summary>
        public void SetDestinationPos(Vector3 destinationPos)
        {
            WorldCoords worldcoordsVersion = WorldOriginManager.worldCoords;
            worldcoordsVersion = worldcoordsVersion + destinationPos;
            worldcoordsVersion.ValidateTilePosition();
            this.destinationPos = worldcoordsVersion;
        }

        public void SetAIAbsoluteNavCoord(WorldCoords? destination)
        {
            // Only the first call after RemoveCurrentNavCoord has an effect; later calls leave the
            // latch unchanged.
            if(!currentNavCoordIsKept)
            {
                currentNavCoordIsKept = true;
            }
        }
        public void RemoveCurrentNavCoord()
        {
            currentNavCoordIsKept = false;
        }

        public void SetTargetRotation(Quaternion quaternion)
        {
            targetRotation = quaternion;
        }
        
        public void SetCurrentState(ParasiteState currentState)
        {
            // On the first call there is no previous state, so only activation hooks run.
            if (this.currentState != null)
            {
                foreach (var action in this.currentState.actionList)
                {
                    action.OnDeactivate(currentFighter);
                }
            }
            
            this.currentState = currentState;

            // The new state must not be null, because its actionList is enumerated here.
            foreach (var action in this.currentState.actionList)
            {
                action.OnActivate(currentFighter);
            }
        }

        public void SetRemainState(ParasiteState remainState)
        {
            this.remainState = remainState;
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



        #region Accessor Methods
        
        public Airship GetEngagedTarget() => engagedTarget;
        public WorldCoords? GetDestinationPos() => destinationPos;
        public Quaternion GetTargetRotation() => targetRotation;
        public ParasiteState GetCurrentState() => currentState;
        public ParasiteState GetRemainState() => remainState;

        public OrientationTypes? FixedEngageSide
        {
            get { return fixedEngageSide; }
            set { fixedEngageSide = value; }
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
            set { isRetreating = value; }
        }

        public bool IsRetreated
        {
            get { return isRetreated; }
            set { isRetreated = value; }
        }

        public bool IsSurrender
        {
            get { return isSurrender; }
            set { isSurrender = value; }
        }

        public bool IsPlayerBlocking
        {
            get { return isPlayerBlocking; }
            set { isPlayerBlocking = value; }
        }
        
        public Vector3 GetDirectionFromTarget() => directionFromTarget;
        public float GetRelativeAngleFromTarget() => relativeAngleFromTarget;

        public bool GetIsApproachingCircle() => isApproachingCircle;

        public float GetCurrentForwardAcceleration() => currentAcceleration;
        public float GetCurrentPortStarboardAcceleration() => currentPortStarboardSpeed;
        public float GetCurrentTurning() => currentTurning;
        public HeadingDestination GetHeadingDestination() => headingDestination;
        public List<Airship> GetEnemyShips() => enemyAirships;
        public List<Airship> GetAllyShips() => allyAirships;
        public Airship GetFlagShip()
        {
            return flagShip;
        }
        public float GetTargetDistance(Airship targetShip)
        {
            // A ship missing from the cache gives 0, the same value as a cached zero distance.
            if (shipsDistance.ContainsKey(targetShip))
                return shipsDistance[targetShip];
            return 0;
        }
        public float GetTargetDistance()
        {
            // With no engaged target, the first entry the Dictionary enumerates is returned;
            // Dictionary does not define that order.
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
