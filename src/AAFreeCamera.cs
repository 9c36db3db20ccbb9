/*
 * Drives a camera rig that runs in one of two modes: a base mode that turns toward currentAngle,
 * and a timed free-camera mode controlled by mouse orbit, dolly, pedestal and focus-target-switch
 * input. Input callbacks subscribed in OnEnable write static deltas. Update turns those deltas
 * into static free-cam values (rotation, camera z offset, pedestal height) and refreshes a hold
 * timeout. The overridden Move, Rotation and Dolly then smooth the pivot and camera toward those
 * values while isOnFreeCamControl is true. Most free-cam state is static, so every instance shares
 * it and it survives disable and enable.
 */
using System.Collections;
using System.Collections.Generic;
using Narrative;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.InputSystem;


public class AAFreeCamera : AbstractCamera
{
    [Header("FreeCamera Setting")]
    [SerializeField] float freeCamHoldDuration = 10f;
    [SerializeField] float freeCamOrbitRate = 20f;
    /// <summary>
    /// Limits freeCamRotationValue.y, the pitch angle. This clamp is skipped when debugCamera360 is
    /// set.
    /// </summary>
    [SerializeField] Vector2 freeCamOrbitClampY = new Vector2(0f, 89f);
    /// <summary>
    /// Limits freeCamRotationValue.x, the yaw angle, but only when allowOrbit_ClampX is set and
    /// debugCamera360 is off.
    /// </summary>
    [SerializeField] Vector2 freeCamOrbitClampX = new Vector2(0f, 89f);
    [SerializeField] float freeCamDollyDamp = 0.1f;
    /// <summary>
    /// Range for the camera's local z. Update, SetDolly and Dolly all clamp to it, so the camera
    /// stays between 30 and 500 units behind the pivot.
    /// </summary>
    [SerializeField] Vector2 freeCamDollyRange = new Vector2(-500f, -30f);
    /// <summary>
    /// Range for freeCamPedestralValue, which Move adds to the focus point's y.
    /// </summary>
    [SerializeField] Vector2 freeCamPedestralRange = new Vector2(-50f, 50f);
    [SerializeField] float freeCamPedestralSensitivity = 100f;
    [SerializeField] float freeCamFovDamp = 0.1f;

    [Header("FreeCamera Setting for Opening Sequence")]
    [SerializeField] protected float freeCamFollowDamp = 0.1f;

    [SerializeField] GameObject freeCamUguiHoverObject;
    [SerializeField] bool allowTargetSwitch;
    [SerializeField] bool isEnableHeatRigFocusMode;
    [SerializeField] bool allowOrbit;
    [SerializeField] bool allowOrbit_ClampX;
    [SerializeField] bool allowDolly;
    [SerializeField] bool allowPedestral;
    
    static bool allowFreeCamMode = true;
    static float freeCamFollowZOffset;
    static Vector2 freeCamRotationValue;
    static float freeCamPedestralValue;
    /// <summary>
    /// Free-cam is on while this is above zero. Update counts it down in unscaled seconds, and
    /// ForceResetFreeCamDuration sets it to -99.
    /// </summary>
    static float freeCamHoldDurationTimeout;
    static bool isMiddleMouseDown = false;
    static Vector2 cacheMousePos;
    static Vector2 mousePosDiff;
    protected Vector3 camOffset;
    /// <summary>
    /// Smoothed pivot rotation that Rotation lerps every frame. The shake rotation is applied on
    /// top of it.
    /// </summary>
    static Quaternion basePivotRotation = Quaternion.identity;

    /// <summary>
    /// Overwritten by SetDollySensitivity. It holds 10 times the setting, so a setting of 5 gives
    /// the default of 50.
    /// </summary>
    static float freeCamDollySensitivity = 50f;
    static float freeCamOrbitSensitivity = 0.1f;
    /// <summary>
    /// The three deltas below are written by the input callbacks and read in Update. Of the three,
    /// only switchTargetDelta is zeroed after use.
    /// </summary>
    static float dollyDelta;
    static float switchTargetDelta;
    static float pedestralDelta;

    public static AAFreeCamera travelCamera;
    public static Transform overrideFocusTarget = null;

    protected Coroutine binocularLookAtCr;

    /// <summary>
    /// Shared target list. AddFocusTarget refuses duplicates. RemoveFocusTarget leaves null slots,
    /// which Move and CleanupNullFocusTarget later remove.
    /// </summary>
    protected static List<Transform> focusTargetList = new List<Transform>();
    int currentFocusTargetIndex = -1;


    /// <summary>
    /// The debug flags below widen or automate the orbit, dolly and pivot movement handled in
    /// Update.
    /// </summary>
    public static bool debugCamera360 = false;
    public static bool debugCameraAutoOrbit = false;
    public static bool debugCameraAutoDolly = false;
    public static int debugCameraEjectMoveSpeed = 0;
    static float autoDollyDelta = 0f;

    /// <summary>
    /// HeatRig mode always follows the position of slot 0, whatever currentFocusTargetIndex holds.
    /// </summary>
    enum EFocusTargetType
    {
        RegularTransform,
        HeatRig,
    }

    EFocusTargetType currentFocusTargetType = EFocusTargetType.RegularTransform;

    public static void SetAllowFreeCamMode(bool isAllow)
    {
        allowFreeCamMode = isAllow;
    }

    public static bool GetAllowFreeCamMode()
    {
        return allowFreeCamMode;
    }

    public static void AddFocusTarget(Transform target)
    {
        if (!focusTargetList.Contains(target))
        {
            focusTargetList.Add(target);
        }
    }

    /// <summary>
    /// Nulls every slot holding the target instead of removing it, so the list length and the index
    /// positions of other targets stay the same until Move prunes the nulls.
    /// </summary>
    public static void RemoveFocusTarget(Transform target)
    {
        for (var i = 0; i < focusTargetList.Count; i++)
        {
            if (focusTargetList[i] == target)
            {
                focusTargetList[i] = null;
            }
        }
    }

    /// <summary>
    /// Replaces the whole list with the player's ship as the only target.
    /// </summary>
    public static void UpdateCurrentPlayerShipFocusTarget()
    {
        ClearFocusTargetList();
        AddFocusTarget(PlayerManager.Inst.Airship.GetPlayerShip().transform);
    }
    
    public static void ClearFocusTargetList()
    {
        focusTargetList.Clear();
    }

    public static void SetDollySensitivity(float value)
    {
        freeCamDollySensitivity = value * 10f;
    }

    /// <summary>
    /// Maps a 0 to 10 setting onto 0 to 1 degrees per pixel. For example, a setting of 1 gives 0.1,
    /// the default.
    /// </summary>
    public static void SetOrbitSensitivity(float value)
    {
        freeCamOrbitSensitivity = math.remap(0f, 10f, 0f, 1f, value);
    }

    /// <summary>
    /// Recomputed at the start of each Update. It gates Dolly and Move and chooses the branch
    /// Rotation takes.
    /// </summary>
    protected bool isOnFreeCamControl;
    //Input
    void OnPressOrbit(InputValue value)
    {
        // Orbit is cancelled unless the pointer is over the ship controller canvas or the
        // narrative hit area, or the game mode is PORT or PVP.
        if (!ShipControllerCanvas.inst.IsMouseOverOnCanvas()
            && !NarrativeManager.Inst.IsPointerOverHitArea()
            && SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.PORT
            && SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.PVP
           )
        {
            isMiddleMouseDown = false;
            return;
        }
        isMiddleMouseDown = value.isPressed;
        // Caching the press position makes the first drag delta in Update measure from the press
        // point, not from a stale position.
        if (value.isPressed) cacheMousePos = Mouse.current.position.ReadValue();
    }

    void OnPressDolly(InputValue value)
    {
        if (!ShipControllerCanvas.inst.IsMouseOverOnCanvas()
            && !NarrativeManager.Inst.IsPointerOverHitArea()
            && SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.PORT
            && SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.PVP
           )
        {
            // Leaves dollyDelta at whatever value it already had.
            return;
        }
        if (allowFreeCamMode) dollyDelta = value.Get<float>();
    }

    void OnSwitchTarget(InputValue value)
    {
        if (allowFreeCamMode) switchTargetDelta = value.Get<float>();
    }

    void OnPedestral(InputValue value)
    {
        if (allowFreeCamMode) pedestralDelta = value.Get<float>();
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Overrides the base jump with no action.
    /// </summary>
    public override void JumpToPlayer()
    {
    }

    private bool isFreecamPersistIndefinitely = false;
    /// <summary>
    /// Only the z of the camera's local position is driven here; x and y are smoothed to 0. The z
    /// is clamped again, in case freeCamFollowZOffset was set outside the range, for example by
    /// UpdateCameraPivotFreeCamValue.
    /// </summary>
    protected override void Dolly(float unscaledDt)
    {
        if (!isOnFreeCamControl) return;

        Vector3 startPos = mainCamera.transform.localPosition;
        Vector3 endPos = new Vector3( 0f, 0f, Mathf.Clamp(freeCamFollowZOffset, freeCamDollyRange.x, freeCamDollyRange.y) );
        mainCamera.transform.localPosition = Vector3.SmoothDamp( startPos, endPos, ref dollyVelocity, freeCamDollyDamp, Mathf.Infinity, unscaledDt );
    }

    protected override void Move(float unscaledDt)
    {
        if (!isOnFreeCamControl)
        {
            return;
        }
        if(focusTargetList.Count == 0){ return; }
        
        // Keeps the index valid after the list shrinks. For example, index 2 in a list that drops
        // to two entries becomes 1.
        currentFocusTargetIndex = Mathf.Clamp(currentFocusTargetIndex, 0, focusTargetList.Count - 1);

        Vector3 startPos = transform.position;
        // Drops destroyed or removed targets at the current index before reading a position. Each
        // removal resets the index to 0 and the type to RegularTransform, so the loop re-checks
        // slot 0 until a live target is found or the list empties. HeatRig mode reads slot 0
        // directly, so a null slot 0 first falls back to RegularTransform at index 0.
        if (currentFocusTargetType == EFocusTargetType.HeatRig && focusTargetList[0] == null) ResetToDefaultFocusTarget();
        while (currentFocusTargetType == EFocusTargetType.RegularTransform && focusTargetList[currentFocusTargetIndex] == null)
        {
            focusTargetList.RemoveAt(currentFocusTargetIndex);
            ResetToDefaultFocusTarget();
            if (focusTargetList.Count == 0)
            {
                return;
            }
        }

        // An override target takes priority over the list, and Update also keeps free-cam on while
        // it is set.
        if (overrideFocusTarget == null)
        {
            blurFocusPos = (currentFocusTargetType == EFocusTargetType.RegularTransform) ? focusTargetList[currentFocusTargetIndex].position : GetHeatRigPosition();
        }
        else
        {
            blurFocusPos = overrideFocusTarget.position;
        }
        blurFocusPos.y += freeCamPedestralValue;

        // offsetPosition is added to the focus point, then camOffset is added to give the final
        // point the rig follows.
        blurFocusPos += offsetPosition;

        transform.position = Vector3.SmoothDamp(
            startPos,
            blurFocusPos + camOffset,
            ref moveVelocity,
            freeCamFollowDamp,
            Mathf.Infinity,
            unscaledDt
        );
    }
    
    /// <summary>
    /// Callers must make sure slot 0 is not null; Move checks this just before.
    /// </summary>
    private Vector3 GetHeatRigPosition()
    {
        return focusTargetList[0].position;
    }

    void ResetToDefaultFocusTarget()
    {
        currentFocusTargetIndex = 0;
        currentFocusTargetType = EFocusTargetType.RegularTransform;
    }

    /// <summary>
    /// In free-cam, the code yaws about world up by x degrees, then pitches by y degrees about
    /// Cross(up, forward), which is the pivot's right axis. The result matches Quaternion.Euler(y,
    /// x, 0), which is the same mapping UpdateCameraPivotFreeCamValue reads back.
    /// </summary>
    protected override void Rotation(float unscaledDt)
    {
        Quaternion targetPivotRotation = Quaternion.identity;

        if( isOnFreeCamControl )
        {
            targetPivotRotation =  Quaternion.AngleAxis( freeCamRotationValue.x, Vector3.up ) *  targetPivotRotation;
            Vector3 normalizeTargetPivotRotation = targetPivotRotation * Vector3.forward;
            Vector3 axis = Vector3.Normalize(Vector3.Cross(Vector3.up, normalizeTargetPivotRotation));
            targetPivotRotation =  Quaternion.AngleAxis( freeCamRotationValue.y, axis ) * targetPivotRotation;

            // The lerp factor is unscaledDt times the rate. At 60 fps with a rate of 20 it is
            // about 0.33 per frame. Frames longer than 0.05 s push it past 1, so the rotation
            // snaps to the target.
            basePivotRotation = Quaternion.Lerp( basePivotRotation, targetPivotRotation, unscaledDt * freeCamOrbitRate );
        }
        else
        {
            targetPivotRotation = Quaternion.Euler(currentAngle);
            basePivotRotation = Quaternion.Lerp(
                basePivotRotation,
                targetPivotRotation,
                TurnSpeed * unscaledDt
            );
        }

        Quaternion shakeRot = Quaternion.identity;
        if (trauma > 0)
        {
            // Squaring makes shake fall off sharply. For example, a trauma of 0.5 gives 0.25 of
            // shakeMaxStrength.
            float shake = trauma * trauma;
            Vector3 forward = targetPivotRotation * Vector3.forward;
            Vector3 right = targetPivotRotation * Vector3.right;
            Vector3 up = targetPivotRotation * Vector3.up;

            float perlinValue = Time.unscaledTime * perlinTimeMultiplier;

            // Each of the three Perlin samples is remapped from 0..1 to -1..1 and read from a
            // different line through the noise. This gives roll, pitch and yaw offsets that drift
            // independently.
            float Angle = math.remap(0, 1, -1, 1, Mathf.PerlinNoise(perlinValue, 0)) * shakeMaxStrength * shake;
            float Angle2 = math.remap(0, 1, -1, 1, Mathf.PerlinNoise(0, perlinValue)) * shakeMaxStrength * shake;
            float Angle3 = math.remap(0, 1, -1, 1, Mathf.PerlinNoise(perlinValue, perlinValue)) * shakeMaxStrength * shake;
            
            // The shake axes come from the unsmoothed target rotation. The shake is multiplied in
            // front of basePivotRotation in the final assignment.
            shakeRot = Quaternion.AngleAxis(Angle, forward) * Quaternion.AngleAxis(Angle2, right) * Quaternion.AngleAxis(Angle3, up);
            
            // Trauma falls linearly. A trauma of 1 reaches 0 after IncreaseShaketime seconds.
            trauma = Mathf.Max(0, trauma - (unscaledDt / IncreaseShaketime));
        }
        else
        {
            oldshake = CameraShakeType.BaseShake;
        }

        Pivot.rotation = (shakeRot * basePivotRotation);
    }

    protected override void Update()
    {
        base.Update();
        isFreecamPersistIndefinitely = Mathf.Approximately(freeCamHoldDuration, -1f);
        if (!allowFreeCamMode)
        {
            ForceResetFreeCamDuration();
        }

        // Whether free-cam is on is fixed here, before this frame's input is read. A refresh made
        // later in this Update therefore takes effect next frame.
        isOnFreeCamControl = freeCamHoldDurationTimeout > 0 || overrideFocusTarget != null;
        if( isOnFreeCamControl ){
            if( !isFreecamPersistIndefinitely ) freeCamHoldDurationTimeout -= Time.unscaledDeltaTime;
        }
        else
        {
            // While free-cam is off, its values copy the live pivot angles and camera z every
            // frame, so free-cam starts from the current view without a jump.
            UpdateCameraPivotFreeCamValue();
        }

        // debugCamera360 enables orbit even when allowOrbit or allowFreeCamMode is false, and it
        // also removes both clamps.
        if( ( allowOrbit && allowFreeCamMode ) || debugCamera360 )
        {
            if( isMiddleMouseDown )
            {
                CheckAndStopCurrentBinocularLookAtCoroutine();
                RefreshFreeCamModeDuration();
                Vector2 mousePos = Mouse.current.position.ReadValue();
                // For example, a 50 px drag to the right at sensitivity 0.1 adds 5 degrees of yaw.
                // Vertical motion is subtracted, so dragging up lowers the pitch value and tilts
                // the view up.
                mousePosDiff = mousePos - cacheMousePos;
                cacheMousePos = mousePos;
                if (debugCamera360)
                {
                    freeCamRotationValue.x = freeCamRotationValue.x + mousePosDiff.x * freeCamOrbitSensitivity;
                    freeCamRotationValue.y = freeCamRotationValue.y - mousePosDiff.y * freeCamOrbitSensitivity;
                }
                else
                {
                    if (allowOrbit_ClampX == false)
                    {
                        freeCamRotationValue.x = freeCamRotationValue.x + mousePosDiff.x * freeCamOrbitSensitivity;
                    }
                    else
                    {
                        freeCamRotationValue.x = Mathf.Clamp(
                            freeCamRotationValue.x + mousePosDiff.x * freeCamOrbitSensitivity,
                            freeCamOrbitClampX.x,
                            freeCamOrbitClampX.y
                        );
                    }
                
                    freeCamRotationValue.y = Mathf.Clamp(
                        freeCamRotationValue.y - mousePosDiff.y * freeCamOrbitSensitivity,
                        freeCamOrbitClampY.x,
                        freeCamOrbitClampY.y
                    );
                }
            }

            // mousePosDiff is only updated while the button is held. This block therefore repeats
            // the last drag delta every frame after release, which keeps the orbit spinning at
            // that speed.
            if (debugCameraAutoOrbit)
            {
                if (debugCamera360)
                {
                    freeCamRotationValue.x = freeCamRotationValue.x + mousePosDiff.x * freeCamOrbitSensitivity;
                    freeCamRotationValue.y = freeCamRotationValue.y - mousePosDiff.y * freeCamOrbitSensitivity;
                }
                else
                {
                    if (allowOrbit_ClampX == false)
                    {
                        freeCamRotationValue.x = freeCamRotationValue.x + mousePosDiff.x * freeCamOrbitSensitivity;
                    }
                    else
                    {
                        freeCamRotationValue.x = Mathf.Clamp(
                            freeCamRotationValue.x + mousePosDiff.x * freeCamOrbitSensitivity,
                            freeCamOrbitClampX.x,
                            freeCamOrbitClampX.y
                        );
                    }
                
                    freeCamRotationValue.y = Mathf.Clamp(
                        freeCamRotationValue.y - mousePosDiff.y * freeCamOrbitSensitivity,
                        freeCamOrbitClampY.x,
                        freeCamOrbitClampY.y
                    );
                }
            }

        }

        if( allowDolly && allowFreeCamMode )
        {
            float horizontalMousePos = Mouse.current.position.x.ReadValue() / Screen.width;
            float verticalMousePos = Mouse.current.position.y.ReadValue() / Screen.height;
            // Dolly input counts only while the mouse is inside the screen, that is, when both
            // normalized coordinates fall within 0 to 1.
            if (horizontalMousePos >= 0.0f && horizontalMousePos <= 1.0f && verticalMousePos >= 0.0f && verticalMousePos <= 1.0f)
            {
                if (dollyDelta != 0)
                {
                    RefreshFreeCamModeDuration();
                    if (debugCameraAutoDolly == false)
                    {
                        freeCamFollowZOffset = Mathf.Clamp(
                            freeCamFollowZOffset + dollyDelta * freeCamDollySensitivity,
                            freeCamDollyRange.x,
                            freeCamDollyRange.y
                        );
                    }
                    else
                    {
                        // In auto dolly, input in the opposite direction stops the motion. Input
                        // in the same direction adds 0.025 per unit of input to the speed.
                        if(autoDollyDelta * dollyDelta <0)
                        {
                            autoDollyDelta = 0;
                        }
                        else
                        {
                            autoDollyDelta += dollyDelta * 0.025f;
                        }
                    }
                    
                }
                if (debugCameraAutoDolly)
                {
                    // At the default sensitivity of 50, a speed of 0.025 moves z by 1.25 units per
                    // frame. Reaching either end of the range zeroes the speed.
                    freeCamFollowZOffset = Mathf.Clamp(
                        freeCamFollowZOffset + autoDollyDelta * freeCamDollySensitivity,
                        freeCamDollyRange.x,
                        freeCamDollyRange.y
                    );
                    if (Mathf.Approximately(freeCamFollowZOffset, freeCamDollyRange.x) || Mathf.Approximately(freeCamFollowZOffset, freeCamDollyRange.y))
                    {
                        autoDollyDelta = 0;
                    }
                }
            }
        }
        
        if( allowPedestral && allowFreeCamMode && pedestralDelta != 0 )
        {
            RefreshFreeCamModeDuration();
            // The change is scaled by frame time. For example, a delta of 1 at sensitivity 100
            // moves the focus 100 units per second, clamped to ±50.
            freeCamPedestralValue = Mathf.Clamp(
                freeCamPedestralValue + pedestralDelta * freeCamPedestralSensitivity * Time.unscaledDeltaTime,
                freeCamPedestralRange.x,
                freeCamPedestralRange.y
            );
        }

        if( allowTargetSwitch && allowFreeCamMode && switchTargetDelta != 0 )
        {
            RefreshFreeCamModeDuration();
            // The cast truncates, so 0.5 becomes 0. SwitchFocusTarget only acts on ±1. Zeroing the
            // delta afterward makes one press switch target once.
            SwitchFocusTarget((int)switchTargetDelta);
            switchTargetDelta = 0;
        }


        if (debugCameraEjectMoveSpeed > 0)
        {
            Vector3 lastPosition = Vector3.zero;
            if (Keyboard.current[Key.LeftArrow].isPressed)
            {
                lastPosition.x--;
            }
            if (Keyboard.current[Key.RightArrow].isPressed)
            {
                lastPosition.x++;
            }
            if (Keyboard.current[Key.UpArrow].isPressed)
            {
                lastPosition.y++;
            }
            if (Keyboard.current[Key.DownArrow].isPressed)
            {
                lastPosition.y--;
            }

            // Arrow keys give a local x/y direction. It is rotated by the pivot's local angles,
            // scaled to debugCameraEjectMoveSpeed units per second, and moves the pivot.
            lastPosition = Quaternion.Euler(Pivot.transform.localEulerAngles) * lastPosition * debugCameraEjectMoveSpeed * Time.unscaledDeltaTime;
            Pivot.transform.localPosition += lastPosition;
        }
        else if (debugCameraEjectMoveSpeed == -1)
        {
            // A speed of -1 snaps the pivot back to its origin once and then clears the flag.
            Pivot.transform.localPosition = Vector3.zero;
            debugCameraEjectMoveSpeed = 0;
        }

    }

    /// <summary>
    /// Cycles through the list with wraparound. When isEnableHeatRigFocusMode is set, HeatRig mode
    /// is an extra stop between the last entry and the first. For example, with three targets at
    /// index 2, +1 enters HeatRig, or goes to index 0 if HeatRig is disabled. From HeatRig, +1 goes
    /// to index 0 and -1 goes to index 2.
    /// </summary>
    void SwitchFocusTarget(int indexShift = 1)
    {
        if (currentFocusTargetType == EFocusTargetType.HeatRig)
        {
            currentFocusTargetType = EFocusTargetType.RegularTransform;
            if (indexShift == 1)
            {
                currentFocusTargetIndex = 0;
            }
            if (indexShift == -1)
            {
                currentFocusTargetIndex = focusTargetList.Count - 1;
            }
            return;
        }

        if ( indexShift == 1 )
        {
            if( currentFocusTargetIndex + 1 > focusTargetList.Count - 1 )
            {
                if (isEnableHeatRigFocusMode)
                {
                    currentFocusTargetType = EFocusTargetType.HeatRig;
                    return;
                }
                currentFocusTargetIndex = 0;
                return;
            }
            currentFocusTargetIndex++;
            return;
        }

        if ( indexShift == -1 )
        {
            if( currentFocusTargetIndex - 1 < 0)
            {
                if (isEnableHeatRigFocusMode)
                {
                    currentFocusTargetType = EFocusTargetType.HeatRig;
                    return;
                }
                currentFocusTargetIndex = focusTargetList.Count - 1;
                return;
            }
            currentFocusTargetIndex--;
        }
    }

    /// <summary>
    /// Copies the pivot's Euler x into pitch and its Euler y into yaw, and the camera's local z
    /// into the dolly offset. It also resets the pedestal and the target index.
    /// </summary>
    public void UpdateCameraPivotFreeCamValue()
    {
        freeCamFollowZOffset = mainCamera.transform.localPosition.z;
        freeCamRotationValue.y = Pivot.eulerAngles.x;
        freeCamRotationValue.x =Pivot.eulerAngles.y;
        freeCamPedestralValue = 0;
        currentFocusTargetIndex = 0;
    }

    void CleanupNullFocusTarget()
    {
        // Iterates backward so that RemoveAt does not shift entries that have not been checked
        // yet.
        for (var i = focusTargetList.Count - 1; i >= 0; i--)
        {
            if (focusTargetList[i] == null)
            {
                focusTargetList.RemoveAt(i);    
            }
        }
    }

    //Utilities
    public void RefreshFreeCamModeDuration(bool isForceDuration=false)
    {
        // 9999 seconds stands for an indefinite hold. The single | still combines the two flags as
        // a boolean OR.
        freeCamHoldDurationTimeout = (isFreecamPersistIndefinitely | isForceDuration) ? 9999f : freeCamHoldDuration;
    }
    void ForceResetFreeCamDuration()
    {
        // Any value at or below zero turns free-cam off, because Update tests for a value greater
        // than 0.
        freeCamHoldDurationTimeout = -99;
    }

    protected override void OnEnable()
    {
        InputSystemManager.Inst.onOrbitCamera += OnPressOrbit;
        InputSystemManager.Inst.onDolly += OnPressDolly;
        InputSystemManager.Inst.onSwitchTarget += OnSwitchTarget;
        InputSystemManager.Inst.onPedestral += OnPedestral;
        // Enabling starts the camera in base mode, with null targets pruned and the first list
        // entry selected.
        ForceResetFreeCamDuration();
        CleanupNullFocusTarget();
        ResetToDefaultFocusTarget();
    }

    protected override void OnDisable()
    {
        
        InputSystemManager.Inst.onOrbitCamera -= OnPressOrbit;
        InputSystemManager.Inst.onDolly -= OnPressDolly;
        InputSystemManager.Inst.onSwitchTarget -= OnSwitchTarget;
        InputSystemManager.Inst.onPedestral -= OnPedestral;
    }

    /// <summary>
    /// Restores the follow damp to its serialized default and removes any cinematic offset.
    /// </summary>
    public void ResetCameraAfterCinematicSequence()
    { 
        camOffset = Vector3.zero;
        freeCamFollowDamp = 0.1f;
    }

    IEnumerator BinocularLookAtCoroutine(Vector3 lookAt)
    {
        Vector3 direction = lookAt - Pivot.position;

        Quaternion toRotation = Quaternion.LookRotation(direction, Vector3.up);
        float smoothTime = 1.0f;

        for( float t = 0; t <= 1; )
        {
            // Each frame slerps from the pivot's current rotation rather than from the starting
            // one, so as t grows over about one second, the remaining turn closes faster. Roll is
            // zeroed.
            var tempQuat = Quaternion.Slerp(Pivot.rotation, toRotation, t);
            Vector3 tempRot = tempQuat.eulerAngles;
            tempRot.z = 0;
            Pivot.eulerAngles = tempRot;

            // Syncing the free-cam values makes Rotation's free-cam branch target the new angle
            // instead of pulling back to the old one.
            UpdateCameraPivotFreeCamValue();

            t += Time.unscaledDeltaTime / smoothTime;
            yield return null;
        }

        binocularLookAtCr = null;
    }

    /// <summary>
    /// Stops any running look-at and refreshes the hold, so free-cam is active from the next Update
    /// while the coroutine turns the pivot.
    /// </summary>
    public void BinocularLookAt(Vector3 lookAt)
    {
        CheckAndStopCurrentBinocularLookAtCoroutine();
        RefreshFreeCamModeDuration();

        binocularLookAtCr = StartCoroutine(BinocularLookAtCoroutine(lookAt));
    }

    public void CheckAndStopCurrentBinocularLookAtCoroutine()
    {
        if(binocularLookAtCr != null)
        {
            StopCoroutine(binocularLookAtCr);
            binocularLookAtCr = null;
        }
    }

    /// <summary>
    /// Applies a dolly step the same way Update does, but with a caller-given integer delta and
    /// without the mouse-inside-screen check.
    /// </summary>
    public void SetDolly(int delta)
    {
        if( allowDolly && allowFreeCamMode && delta != 0 )
        {
            RefreshFreeCamModeDuration();
            if (debugCameraAutoDolly == false)
            {
                freeCamFollowZOffset = Mathf.Clamp(
                    freeCamFollowZOffset + delta * freeCamDollySensitivity,
                    freeCamDollyRange.x,
                    freeCamDollyRange.y
                );
            }
            else
            {
                if (autoDollyDelta * delta < 0)
                {
                    autoDollyDelta = 0;
                }
                else
                {
                    autoDollyDelta += delta * 0.025f;
                }
            }
        }
    }
}
