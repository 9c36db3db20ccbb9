/*
 * Base class for a world object that the player's airship can approach. Each point tracks its
 * horizontal distance to the ship and moves through OUT_RANGE, UNLOADED, LOADED and INTERACT,
 * while subclasses supply the asset loading, unloading, visibility and interaction hooks. An
 * outside caller takes a point out of OUT_RANGE with TriggerAirShipInRange and puts it back with
 * TriggerAirShipOutRange, then keeps feeding UpdatePlayerPosition. That method picks thresholds
 * for the current state, runs RenderingUpdate and moves at most one state per call. Start places
 * the object at its origin world coordinates and registers it with LocationPointsManager, and
 * OnDestroy unloads it and removes that registration.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Collider))]
public abstract partial class AbstractLocationPoint : MonoBehaviour
{
    /// <summary>
    /// Scene position derived from originWorldCoords; recomputed by the MoveAbleObject callback set
    /// in Start and by SetWorldCoordOriginPosition.
    /// </summary>
    protected Vector3 originScenePos;
    
    /// <summary>
    /// Type values are multiples of 100000, so LocationId modulo the type value gives BaseId, e.g.
    /// Id 200042 on a SCRIPTED_ENCOUNTER point yields BaseId 42.
    /// </summary>
    public enum LocationType
    {
        UNKNOWN =                0,
        PORT =                   100000,
        SCRIPTED_ENCOUNTER =     200000,
        RANDOM_ENCOUNTER =       300000,
        RESOURCE =               400000,
        ENVIRONMENT =            500000
    };

    public string LocationName;
    public string LocationDescription;
    /// <summary>
    /// Full serialized id; Awake derives baseId from it only when it is non-zero, and the
    /// LocationId setter keeps both in step.
    /// </summary>
    [SerializeField] int Id;
    public abstract LocationType Type { get; }
    private int baseId;
    
    protected TravelController travelController;

    /// <summary>
    /// UpdatePlayerPosition only steps between UNLOADED, LOADED and INTERACT one state at a time;
    /// OUT_RANGE is entered and left only through the two Trigger methods.
    /// </summary>
    public enum LocationStates
    {
        OUT_RANGE,      // airship is outer location point.
        UNLOADED,       // location point got event that airship is near location pont.
        LOADED,         // location point already instantiated but airship too far to interact.
        INTERACT,       // location point prefab is instantiate, and airship is in range to interact this object.
        HIDDEN
    }
    protected LocationStates currentState;

    /// <summary>
    /// The gap between LOAD_RANGE and UNLOAD_RANGE, and between RENDER_RANGE and CULL_RANGE, leaves
    /// a band where the current state is kept, so a ship hovering near one boundary does not flip
    /// it every update.
    /// </summary>
    protected float UNLOAD_RANGE = 3300f;            // unloader LocationPoint range
    protected float LOAD_RANGE = 3100f;               // loader LocationPoint range
    protected float RENDER_RANGE = 3000f;             // loader LocationPoint rendering range
    protected float CULL_RANGE = 3100f;               // loader LocationPoint unrendering range
    /// <summary>
    /// EncounterLocationPoint overwrites both interact ranges in Awake and InitEncounterData;
    /// InteractRange exposes the inner one.
    /// </summary>
    protected float INTERACT_OUTER_RANGE = 250f;    // location point enterable range
    protected float INTERACT_INNER_RANGE = 200f;    // location point enterable range

    // Dynamic renderer bounds variable
    protected Bounds renderingBound;


    /// <summary>
    /// Horizontal (XZ) distance to the ship, -1 until the first UpdatePlayerPosition call.
    /// </summary>
    protected float playerDistance;

    /// <summary>
    /// Records whether RenderTrigger or HideTrigger ran last, so RenderingUpdate calls each only
    /// when visibility actually changes.
    /// </summary>
    protected bool visible;

    protected bool isAssetsLoading;

    //Logic
    protected bool can;
    protected bool locationAvailable;
    public bool IsLocationAvailable { get => locationAvailable; set => locationAvailable = value; }

    protected bool isDestroying;
    public bool IsDestroying { get => isDestroying; set => isDestroying = value; }

    protected Collider locationCollider;
    protected Transform cacheTransform;

    protected Dictionary<string, string> cacheLocationData;

    public float InteractRange { get => INTERACT_INNER_RANGE; }

    public Dictionary<string, string> CacheLocationData { get => cacheLocationData; set => cacheLocationData = value; }
    public LocationStates CurrentState { get => currentState; set => currentState = value; }

    public float PlayerDistance { get => playerDistance; }

    public int LocationId {
        get => Id;
        set {
            Id = value;
            // Kept in step with Id on every assignment, the same way Awake derives it.
            baseId = Id % (int)Type;
        }
    }
    public int BaseId { get => baseId; }
    public Collider LocationCollider { get => locationCollider; }

    [SerializeField]
    protected WorldCoords originWorldCoords;
    protected WorldCoords worldCoords;
    public WorldCoords WorldCoords { get => (worldCoords); }

    protected bool isEditor = false;
    // Pre-Override Function
    protected virtual void Awake(){
        if (Id != 0) { 
            baseId = Id % (int)Type;
        }
        locationAvailable = true;
        currentState = LocationStates.OUT_RANGE;
        cacheLocationData = new Dictionary<string, string>();

        playerDistance = -1;

        locationCollider = gameObject.GetComponent<Collider>();
        cacheTransform = transform;
        if(SceneManager.GetActiveScene().name == "UserShipEditorStandAlone") {
            isEditor = true;
        }
    }

    protected virtual void Start() {

        if (isEditor)
        {
            return;
        }

        // Reached only outside the editor scene, so travelController stays null there and
        // OnDestroy skips the exit notice.
        travelController = SceneController.Inst.GetGameController<TravelController>();
        originScenePos = WorldOriginManager.GetScenePosFromWorldCoords(originWorldCoords);
        cacheTransform.position = originScenePos;
        // Requires a MoveAbleObject on the same GameObject; each time it invokes this callback,
        // originScenePos is recomputed from originWorldCoords, without moving the transform.
        gameObject.GetComponent<MoveAbleObject>().SetOnMoveWorldCoordinate(()=> {
            originScenePos = WorldOriginManager.GetScenePosFromWorldCoords(originWorldCoords);
        });

        if (LocationPointsManager.Inst != null) LocationPointsManager.Inst.AddLocationPoint(this);
    }

    //Editor debuging
    protected virtual void OnDrawGizmosSelected()
    {
        // cacheTransform is assigned in Awake, so gizmos are drawn only in play mode, showing the
        // range that governs the next transition out of the current state.
        if (!Application.isPlaying) return;

        if (currentState == LocationStates.OUT_RANGE)
        {
            Gizmos.color = Color.white;
            Gizmos.DrawWireSphere(cacheTransform.position, UNLOAD_RANGE);
            return;
        }
        switch (currentState)
        {
            case LocationStates.UNLOADED:
                Gizmos.color = Color.white;
                Gizmos.DrawWireSphere(cacheTransform.position, LOAD_RANGE);
                break;
            case LocationStates.INTERACT:
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(cacheTransform.position, INTERACT_OUTER_RANGE);
                break;
            case LocationStates.LOADED:
                Gizmos.color = Color.magenta;
                Gizmos.DrawWireSphere(cacheTransform.position, INTERACT_INNER_RANGE);
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(cacheTransform.position, UNLOAD_RANGE);
                if (renderingBound != null)
                {
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawWireCube(renderingBound.center, renderingBound.size);
                }
                break;
        }
    }

    #region State Trigger Function

    /// <summary>
    /// From OUT_RANGE this only changes the state; called while LOADED, OnChangeState sees LOADED
    /// to UNLOADED and calls UnLoaderTrigger.
    /// </summary>
    public void TriggerAirShipInRange()
    {
        ChangeState(LocationStates.UNLOADED);
    }

    /// <summary>
    /// OnChangeState has no action for OUT_RANGE, so this change calls no unload or hide hook,
    /// whatever the previous state was.
    /// </summary>
    public void TriggerAirShipOutRange()
    {
        ChangeState(LocationStates.OUT_RANGE);
    }

    /// <summary>
    /// Update Player Airship Position with allover LocationPoint
    /// </summary>
    /// <param name="playerShipPos"></param>
    public virtual void UpdatePlayerPosition(Vector3 playerShipPos)
    {
        Vector3 cachePos = cacheTransform.position;
        // Height is ignored: a ship at (300, 50, 400) and a point at the origin give a distance of
        // 500.
        playerDistance = new Vector3(playerShipPos.x - cachePos.x, 0, playerShipPos.z - cachePos.z).magnitude;
        // Runs before the OUT_RANGE check, so subclasses receive the distance in every state.
        PositionUpdate(playerDistance);

        if (currentState == LocationStates.OUT_RANGE) return;

        // A threshold left at 0 never allows loading at a positive distance, and any positive
        // distance exceeds it for unloading; states without a matching case below ignore it.
        float loadRange = 0;
        float unloadRange = 0;

        // With base ranges: LOADED at 150 goes to INTERACT; INTERACT at 240 stays, at 260 drops to
        // LOADED; LOADED at 3200 stays, at 3400 drops to UNLOADED; UNLOADED at 3000 goes to
        // LOADED.
        switch (currentState)
        {
            case LocationStates.UNLOADED:
                loadRange = LOAD_RANGE;
                break;
            case LocationStates.LOADED:
                loadRange = INTERACT_INNER_RANGE;
                unloadRange = UNLOAD_RANGE;
                break;
            case LocationStates.INTERACT:
                unloadRange = INTERACT_OUTER_RANGE;
                break;
        }

        // Uses the state from before this call's transition, so a point that becomes LOADED here
        // is first rendered on the next update.
        RenderingUpdate(playerDistance);

        if (playerDistance <= loadRange)
        {
            switch (currentState)
            {
                case LocationStates.UNLOADED:
                    ChangeState(LocationStates.LOADED);
                    break;
                case LocationStates.LOADED:
                    ChangeState(LocationStates.INTERACT);
                    break;
            }
        }
        else if (playerDistance > unloadRange)
        {
            switch (currentState)
            {
                case LocationStates.LOADED:
                    ChangeState(LocationStates.UNLOADED);
                    break;
                case LocationStates.INTERACT:
                    ChangeState(LocationStates.LOADED);
                    break;
            }
        }
    }

    /// <summary>
    /// Acts only in LOADED or INTERACT. In PORT game mode it hides and returns. Otherwise, with
    /// base ranges, 2900 renders, 3050 keeps the current visibility and 3150 hides.
    /// </summary>
    protected virtual void RenderingUpdate(float distance)
    {
        if (currentState == LocationStates.LOADED || currentState == LocationStates.INTERACT)
        {
            if(SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.PORT) {
                if(visible) {
                    HideTrigger();
                }
                return;
            }
            if (distance <= RENDER_RANGE)
            {
                if (!visible) RenderTrigger();
            }
            else if(visible && distance > CULL_RANGE) HideTrigger();
        }
    }

    protected virtual void PositionUpdate(float distance)
    {
    }

    /// <summary>
    /// OnChangeState runs before currentState is assigned so it can compare against the previous
    /// state; requesting the current state does nothing.
    /// </summary>
    private void ChangeState(LocationStates state)
    {
        if (currentState != state)
        {
            OnChangeState(state);
            currentState = state;
        }
    }

    /// <summary>
    /// Assets load only on UNLOADED to LOADED and unload only on LOADED to UNLOADED; entering
    /// INTERACT calls InteractRangeTrigger only while the active controller is a TravelController.
    /// </summary>
    private void OnChangeState(LocationStates nextState)
    {
        switch (nextState)
        {
            case LocationStates.UNLOADED:
                if (currentState == LocationStates.LOADED)
                {
                    UnLoaderTrigger();
                }
                break;
            case LocationStates.LOADED:
                if (currentState == LocationStates.UNLOADED)
                {
                    LoadTrigger();
                }
                break;
            case LocationStates.INTERACT:
                if (SceneController.Inst.GetCurrentActiveController() is TravelController) 
                    InteractRangeTrigger();
                break;
            case LocationStates.OUT_RANGE:
                break;
        }
    }

    #endregion

    /// <summary>
    /// Sets the current and origin world coordinates to the same value and moves the transform
    /// there at once; IslandsSpawner.CreateIsland places islands this way.
    /// </summary>
    public void SetWorldCoordOriginPosition(WorldCoords worldCoords) {
        this.worldCoords = originWorldCoords = worldCoords;
        originScenePos = WorldOriginManager.GetScenePosFromWorldCoords(originWorldCoords);
        cacheTransform.position = originScenePos;
    }

    public virtual void DestroyEncounter()
    {
        // Guards against repeated calls; the object is lifted 15000 units and destroyed after 0.1
        // s, and OnDestroy then runs the unload and deregistration.
        if (isDestroying) return;

        isDestroying = true;

        cacheTransform.Translate(new Vector3(0, 15000, 0));
        Destroy(gameObject, .1f);
    }

    ///<summary>
    /// Implements Load Logic.
    ///</summary>
    protected virtual void LoadTrigger()
    {
        // Unity cannot start a coroutine on an inactive GameObject, so inactive points skip
        // loading; isAssetsLoading prevents starting a second load while one is running.
        if(isAssetsLoading || !gameObject.activeInHierarchy) return;
        StartCoroutine(LoadStreamAssets());
    }

    ///<summary>
    /// Implements visible Logic
    ///</summary>
    protected virtual void RenderTrigger()
    {
        // visible is set before VisibleTrigger so implementations can read the new value there.
        visible = true;
        VisibleTrigger();     
    }

    protected virtual void HideTrigger()
    {
        visible = false;
        VisibleTrigger();
    }
   
    protected virtual void InteractRangeTrigger()
    {
        
    }
    /// <summary>
    /// Called on LOADED to UNLOADED and again from OnDestroy, so implementations run whether or not
    /// assets are currently loaded.
    /// </summary>
    protected abstract void UnLoaderTrigger();

    protected abstract void VisibleTrigger();

    /// <summary>
    /// Started as a coroutine by LoadTrigger.
    /// </summary>
    protected abstract System.Collections.IEnumerator LoadStreamAssets();

    #region Callback
    public abstract void Interaction();
    #endregion

    // Post-Override Function
    protected virtual void OnDestroy()
    {
        // travelController is null in the editor scene because Start returned early.
        if(travelController != null) {
            travelController.TriggerLocationPointExit(this);
        }
        UnLoaderTrigger();
        if (LocationPointsManager.Inst != null) LocationPointsManager.Inst.RemoveLocationPoint(this);
    }

    /// <summary>
    /// Ports always qualify. Encounter types are cast to EncounterLocationPoint, whose
    /// InitEncounterData is where those Type values are set, and qualify only with the HARVEST
    /// flag.
    /// </summary>
    public bool IsSupportQuickInteraction()
    {
        switch (Type)
        {
        case AbstractLocationPoint.LocationType.PORT:
            //supported for all ports
            return true;
        case AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER:
        case AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER:
            var encounterPoint = this as EncounterLocationPoint;
            //only supported for certain encounters
            if (encounterPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.HARVEST))
                return true;
            return false;
        default:
            return false;
        }
    }
}
