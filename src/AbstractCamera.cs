/*
 * Base class for the rig cameras. Subclasses supply Move, Dolly and Rotation, and this class calls
 * them in that order from one Unity loop, picked by a static update mode that every camera shares.
 * Init runs from Awake or from the first Pivot read. It caches the child Camera, the Animator and
 * the camera's parent as pivot, and it seeds the angles and field of view. Shake trauma and shake
 * settings are static, so a shake raised on any camera is seen by all of them.
 */
using UnityEngine;

public abstract partial class AbstractCamera : MonoBehaviour
{
    public enum UPDATE_MODE
    {
        LateUpdate,
        FixedUpdate
    }

    [System.Flags]
    public enum CameraShakeType : uint
    {
        None = 0,
        BaseShake = 1,
        Boarding = 2,
        RammingShake = 4
    }

    [Header("AbstractCamera")]
    [SerializeField]
    protected float MoveDampTime = 0.2f;
    [SerializeField]
    protected float DollyDampTime = 0.2f;
    [SerializeField]
    protected float FOVDampTime = 0.2f;
    [SerializeField]
    protected float TurnSpeed = 1f;
    [SerializeField]
    protected float ScreenEdgeBuffer = 1.5f;
    [SerializeField]
    protected float MinDistance = 6.5f;
    [SerializeField]
    protected bool FixedByMinDistance;
    /// <summary>
    /// When set, all three loops skip Rotation, and disableDolly skips Dolly in the same way. Move
    /// always runs.
    /// </summary>
    [HideInInspector]
    public bool disableRotation;
    [HideInInspector]
    public bool disableDolly;

    protected Camera mainCamera;
    [SerializeField]
    protected Vector3 DefaultAngle;
    protected Vector3 currentAngle;
    protected Vector3 targetAngle;
    /// <summary>
    /// The constructor sets this to (0, 10, 0), and BattleCamera adds it to the ship position.
    /// </summary>
    protected Vector3 offsetPosition;
    protected Vector3 desiredPosition;
    /// <summary>
    /// Shared by every camera, like the FOV velocity: the focus point for the depth of field and
    /// the damping velocities of the follow and dolly moves.
    /// </summary>
    public static Vector3 blurFocusPos;
    public static Vector3 moveVelocity;
    public static Vector3 dollyVelocity;

    protected static float fovVelocity;
    /// <summary>
    /// Captured once in Init. BattleCamera fits the battle box with this value, not with the live
    /// field of view.
    /// </summary>
    protected float fixedFOV;
    protected float currentScreenEdge;
    protected float currentFOV;

    /// <summary>
    /// Static, so SetUpdateMode on any camera switches the loop for every camera.
    /// </summary>
    protected static UPDATE_MODE currentUpdateMode = UPDATE_MODE.FixedUpdate;

    protected Animator animator;

    protected static float trauma = 0.0f;
    protected static float perlinTimeMultiplier = 100f;
    protected static float shakeMaxStrength = 1;
    protected static float IncreaseShaketime = 1f;
    protected static CameraShakeType oldshake = CameraShakeType.BaseShake;
    /// <summary>
    /// When this is 1, ShakeCamera changes nothing.
    /// </summary>
    public static int IgnoreShakeCamera = 0;


    public Transform Pivot
    {
        get
        {
            // Lazy init allows reads before Awake. Once Init has run, a camera with no parent
            // returns null here.
            if (pivot == null) Init();
            return pivot;
        }
        private set { pivot = value; }
    }
    private Transform pivot;

    private float angleTime;
    private float fovTime;

    private bool isInit;

    protected AbstractCamera()
    {
        offsetPosition = new Vector3(0f, 10f, 0f);
    }

    protected abstract void Move(float unscaledDt);

    protected abstract void Rotation(float unscaledDt);

    protected abstract void Dolly(float unscaledDt);

    public abstract void JumpToPlayer();

    protected virtual void Awake()
    {
        Init();
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
        // Unity skips FixedUpdate while timeScale is 0, so this keeps the camera moving during a
        // pause.
        if (currentUpdateMode == UPDATE_MODE.FixedUpdate &&  Time.timeScale == 0)
        {
            var unscaledDt = Time.unscaledDeltaTime;

            Move(unscaledDt);
            if (!disableDolly) Dolly(unscaledDt);
            if (!disableRotation) Rotation(unscaledDt);
        }
    }

    protected virtual void FixedUpdate()
    {
        if (currentUpdateMode == UPDATE_MODE.FixedUpdate)
        {
            var unscaledDt = Time.fixedUnscaledDeltaTime;

            Move(unscaledDt);
            if (!disableDolly) Dolly(unscaledDt);
            if (!disableRotation) Rotation(unscaledDt);
        }
    }

    protected virtual void LateUpdate()
    {
        // Runs in every update mode.
        if (CloudStack.CldStackInstance != null)
        {
            CloudStack.CldStackInstance.CloudUpdate();
        }

        if (currentUpdateMode == UPDATE_MODE.LateUpdate)
        {
            var unscaledDt = Time.unscaledDeltaTime;

            Move(unscaledDt);
            if (!disableDolly) Dolly(unscaledDt);
            if (!disableRotation) Rotation(unscaledDt);
        }
    }

    private void Init()
    {
        if (isInit) return;

        // If neither this object nor its children has a Camera, the next line throws.
        mainCamera = GetComponentInChildren<Camera>();
        animator = GetComponent<Animator>();

        Pivot = mainCamera.transform.parent;

        currentAngle = targetAngle = DefaultAngle;
        currentFOV = fixedFOV = mainCamera.fieldOfView;
        currentScreenEdge = ScreenEdgeBuffer;
        isInit = true;
    }

    public Vector3 GetCameraLocalPos()
    {
        // Pivot world rotation times the camera's local position, for example (0, 0, -20) under a
        // 90° yaw gives (-20, 0, 0). Reads the pivot field directly, so it does not trigger Init.
        return Quaternion.Euler(pivot.eulerAngles) * mainCamera.transform.localPosition;
    }

    public Vector3 GetCameraWorldPos()
    {
        return mainCamera.transform.position;
    }

    public virtual void TransitionIn() { }

    public virtual void TransitionOut() { }

    public void SetUpdateMode(AbstractCamera.UPDATE_MODE updateMode)
    {
        currentUpdateMode = updateMode;
    }

    public virtual void TriggerAnimation(string triggerName)
    {
        animator.SetTrigger(triggerName);
    }

    /// <summary>
    /// Starts the transition from the live FOV and the pivot's current rotation, with both timers
    /// reset.
    /// </summary>
    protected void DoTransition(Vector3 angle)
    {
        angleTime = 0;
        fovTime = 0;

        currentFOV = mainCamera.fieldOfView;

        currentAngle = Pivot.eulerAngles;
        targetAngle = angle;
    }

    public void SwitchToFreeCamMode()
    {
        // On any camera that is not an AAFreeCamera the cast yields null, and the call then
        // throws.
        var free = this as AAFreeCamera;
        free.RefreshFreeCamModeDuration(true);
    }

    public virtual void ShakeCamera(CameraShakeType shakeConditional = CameraShakeType.BaseShake, float addTraumaValue = 0)
    {
        if (IgnoreShakeCamera == 1) return;
        // Trauma is clamped, so 0.7 plus 0.5 stays at 1.
        trauma += addTraumaValue;

        trauma = Mathf.Clamp01(trauma);
        // The masks compare as numbers. From BaseShake (1), Boarding makes 3 and RammingShake then
        // makes 7, but from 5 a Boarding request is not added.
        if (shakeConditional >= oldshake)
            oldshake |= shakeConditional;
        // A mask that matches none of the cases below keeps the previous settings.
        if (oldshake == CameraShakeType.BaseShake)
        {
            shakeMaxStrength = 1;
            perlinTimeMultiplier = 100;
            IncreaseShaketime = 1;
        }
        if (oldshake == (CameraShakeType.BaseShake | CameraShakeType.RammingShake))
        {
            shakeMaxStrength = 15;
            perlinTimeMultiplier = 10;
            IncreaseShaketime = 1.5f;
        }
        if (oldshake == (CameraShakeType.BaseShake | CameraShakeType.Boarding))
        {
            shakeMaxStrength = 15;
            perlinTimeMultiplier = 10;
            IncreaseShaketime = 1.5f;
        }
        if (oldshake == (CameraShakeType.BaseShake | CameraShakeType.Boarding | CameraShakeType.RammingShake))
        {
            shakeMaxStrength = 20;
            perlinTimeMultiplier = 8;
            IncreaseShaketime = 2;
        }
    }
}
