/*
 * Turns an airship's movement readings into smoothed values for its Animator,
 * AirshipElementsAnimation, trail effect and engine sounds. Each UpdateShipSpeedData call reads
 * the linked Airship's movement system and feeds a DataPayload, which smooths and window-averages
 * forward and steering acceleration; the call then pushes the two averages out.
 * UpdateShipMovingSound later reads the same averages for sound parameters and start/stop events.
 * InitAirshipAnimation has to link an Airship before these run. The active/inactive and
 * descending/ascending levels are set at once or eased by coroutines, then picked up on the next
 * update. Environment ships skip updates and hold a fixed pose set on enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AirshipAnimation : MonoBehaviour
{
    private Animator anim;
    private AirshipElementsAnimation elementsAnim;
    private AirshipVFX airshipVfx;

    /// <summary>
    /// Starts at 0 and changes only through SetDescendingAscendingOverDuration; it is passed to the
    /// elements animation but never to the Animator.
    /// </summary>
    private float descending_ascending_value = 0;

    [Header("Config")]
    [SerializeField]
    public bool isEnvShip;

    [SerializeField]
    private bool hasPropellers;

    [SerializeField]
    private bool hasSails;

    /// <summary>
    /// Starts at 1 and is written to the Animator and elements animation on each update;
    /// SetActiveInActiveValueOverDuration is its only writer.
    /// </summary>
    private float inactive_active_value = 1;

    [SerializeField]
    private float shipNoMoveThreshold = 0.01f;

    [SerializeField]
    private int shipAverageDataFrameCount = 60;

    private Airship currentAirship = null;

    /// <summary>
    /// Smooths each input in two stages: a per-call Lerp toward the latest target, then a moving
    /// average over the last avgFrameCount smoothed values. Only the two averages are read from
    /// outside.
    /// </summary>
    public class DataPayload
    {
        private float targetForwardAccel;
        private float currentFrameForwardAccel;
        public float avgForwardAccel;

        private float targetSteeringAccel;
        private float currentFrameSteeringAccel;
        public float avgSteeringAccel;

        private Queue<float> forwardAccelQueue = new Queue<float>();
        private Queue<float> steeringAccelQueue = new Queue<float>();

        public DataPayload()
        {
            avgForwardAccel = 0;
            avgSteeringAccel = 0;
        }

        public void UpdateDataPayload(
            float currentTurning,
            float currentPortStarboardSpeed,
            float turnSpeedRatio,
            float currentAcceleration,
            float forwardSpeedRatio,
            int avgFrameCount
        )
        {
            targetForwardAccel = currentAcceleration;
            // Moves the smoothed value by a deltaTime share of the gap to the target, about 1.7%
            // per call at 60 fps. Mathf.Lerp clamps its t, so a deltaTime of 1 s or more snaps
            // straight to the target.
            currentFrameForwardAccel = Mathf.Lerp(
                currentFrameForwardAccel,
                targetForwardAccel,
                Time.deltaTime
            );
            forwardAccelQueue.Enqueue(currentFrameForwardAccel);
            // A loop rather than a single Dequeue, so lowering the window size drops several old
            // samples in one call.
            while (forwardAccelQueue.Count > avgFrameCount)
            {
                forwardAccelQueue.Dequeue();
            }
            avgForwardAccel = GetAvgValue(forwardAccelQueue);

            // Scales the turn input by the larger of the sideways speed magnitude and the turn
            // speed ratio; turning 0.5, port/starboard -0.2 and ratio 0.8 give 0.5 × 0.8 = 0.4.
            targetSteeringAccel =
                currentTurning * Mathf.Max(Mathf.Abs(currentPortStarboardSpeed), turnSpeedRatio);

            currentFrameSteeringAccel = Mathf.Lerp(
                currentFrameSteeringAccel,
                targetSteeringAccel,
                Time.deltaTime
            );
            steeringAccelQueue.Enqueue(currentFrameSteeringAccel);
            while (steeringAccelQueue.Count > avgFrameCount)
            {
                steeringAccelQueue.Dequeue();
            }
            avgSteeringAccel = GetAvgValue(steeringAccelQueue);
        }

        private float GetAvgValue(Queue<float> q)
        {
            var sum = 0.0f;
            var count = 0;
            foreach (var i in q)
            {
                sum += i;
                count++;
            }
            // Reached when the window size is zero or less and the queue has been emptied; returns
            // 0 instead of dividing by zero.
            if (count <= 0)
            {
                return 0;
            }

            return sum / count;
        }
    }

    private DataPayload data = new DataPayload();

    private bool isEnableAnimSound = false;
    private bool previousFrameShipMoving = false;

    #region Magic_Strings
    private int inactive_active_hash;
    private int backward_forward_hash;
    private int left_right_hash;
    #endregion

    /// <summary>
    /// Hashes are made in Awake because Unity runs Awake before OnEnable, and OnEnable already
    /// needs them.
    /// </summary>
    private void Awake()
    {
        #region Magic_Strings
        inactive_active_hash = Animator.StringToHash("inactive_active");
        backward_forward_hash = Animator.StringToHash("backward_forward");
        left_right_hash = Animator.StringToHash("left_right");
        #endregion
    }

    void Start()
    {
        anim = GetComponent<Animator>();

        elementsAnim = GetComponent<AirshipElementsAnimation>();
        airshipVfx = GetComponent<AirshipVFX>();
    }

    private void OnEnable()
    {
        if (isEnvShip)
        {
            // On the first enable Start has not run yet, so the components are fetched here; the
            // VFX component is not needed on this path.
            if (anim == null)
            {
                anim = GetComponent<Animator>();
                elementsAnim = GetComponent<AirshipElementsAnimation>();
            }
            anim.SetFloat(inactive_active_hash, 1);
            anim.SetFloat(backward_forward_hash, 1);
            anim.SetFloat(left_right_hash, 0);
            if (elementsAnim != null)
            {
                elementsAnim.SetElementsValue(1, 1, 0, 0);
            }
        }
    }

    /// <summary>
    /// Must run before UpdateShipSpeedData, SetEngineSoundState and UpdateShipMovingSound, which
    /// all dereference currentAirship. It refetches the Animator and elements animation but keeps
    /// the VFX reference from Start.
    /// </summary>
    public void InitAirshipAnimation(Airship airship)
    {
        currentAirship = airship;

        anim = GetComponent<Animator>();

        elementsAnim = GetComponent<AirshipElementsAnimation>();
    }
    /// <summary>
    /// Meant to run once per frame, since the smoothing uses Time.deltaTime and the window counts
    /// calls.
    /// </summary>
    public void UpdateShipSpeedData()
    {
        if (isEnvShip)
        {
            return;
        }

        float currentTurning = currentAirship.MovementSystem.GetCurrentTurning();
        float currentPortStarboardSpeed = currentAirship.MovementSystem.GetCurrentPortStarboard();

        float turnSpeedRatio = currentAirship.MovementSystem.GetCurrentTurnSpeedRatio();

        float currentAcceleration = currentAirship.MovementSystem.GetCurrentAcceleration();

        float forwardSpeedRatio = currentAirship.MovementSystem.GetCurrentForwardSpeedRatio();

        // A NaN ratio would pass through Mathf.Max into the steering queue and keep that average
        // NaN until the sample leaves the window, so bad ratios are zeroed first.
        if (float.IsNaN(turnSpeedRatio) || float.IsInfinity(turnSpeedRatio))
        {
            turnSpeedRatio = 0;
        }

        if (float.IsNaN(forwardSpeedRatio) || float.IsInfinity(forwardSpeedRatio))
        {
            forwardSpeedRatio = 0;
        }

        data.UpdateDataPayload(
            currentTurning,
            currentPortStarboardSpeed,
            turnSpeedRatio,
            currentAcceleration,
            forwardSpeedRatio,
            shipAverageDataFrameCount
        );

        // The elements animation and trail effect are updated only inside this check, so a missing
        // Animator leaves them untouched too.
        if (anim != null)
        {
            anim.SetFloat(inactive_active_hash, inactive_active_value);
            anim.SetFloat(backward_forward_hash, data.avgForwardAccel);
            anim.SetFloat(left_right_hash, data.avgSteeringAccel);

            if (elementsAnim != null)
            {
                elementsAnim.SetElementsValue(
                    inactive_active_value,
                    data.avgForwardAccel,
                    data.avgSteeringAccel,
                    descending_ascending_value
                );
            }

            if (airshipVfx != null)
            {
                airshipVfx.UpdateShipTrailParticle(data.avgForwardAccel);
            }
        }
    }

    /// <summary>
    /// A duration close to zero applies the target immediately; otherwise a coroutine eases toward
    /// it over roughly that many seconds.
    /// </summary>
    public void SetActiveInActiveValueOverDuration(float target, float duration)
    {
        if (Mathf.Approximately(duration, 0))
        {
            inactive_active_value = target;
        }
        else
        {
            StartCoroutine(SetActiveInActiveCoroutine(target, duration));
        }
    }

    public void SetDescendingAscendingOverDuration(float target, float duration)
    {
        if (Mathf.Approximately(duration, 0))
        {
            descending_ascending_value = target;
        }
        else
        {
            StartCoroutine(SetDescendingAscendingCoroutine(target, duration));
        }
    }

    /// <summary>
    /// Starts from the value at call time and waits one frame before easing. With duration 2 at 60
    /// fps, t grows by about 0.0083 per frame and passes 1 after some 120 frames; Lerp clamps the
    /// last overshooting step and the final line sets the exact target.
    /// </summary>
    IEnumerator SetActiveInActiveCoroutine(float target, float duration)
    {
        float start = inactive_active_value;
        float t = 0;

        yield return null;

        while (t <= 1)
        {
            t += (Time.deltaTime / duration);
            inactive_active_value = Mathf.Lerp(start, target, t);

            yield return null;
        }
        inactive_active_value = target;
    }

    /// <summary>
    /// Same timing as SetActiveInActiveCoroutine, applied to the descending/ascending level.
    /// </summary>
    IEnumerator SetDescendingAscendingCoroutine(float target, float duration)
    {
        float start = descending_ascending_value;
        float t = 0;

        yield return null;

        while (t <= 1)
        {
            t += (Time.deltaTime / duration);
            descending_ascending_value = Mathf.Lerp(start, target, t);

            yield return null;
        }
        descending_ascending_value = target;
    }

    /// <summary>
    /// Turning sound off stops all five looping ship events, whichever of them are playing, and
    /// clears the moving flag so the next moving update posts Play again. The hum is played or
    /// stopped only on ships with propellers.
    /// </summary>
    public void SetEngineSoundState(bool active)
    {
        isEnableAnimSound = active;
        if (!active)
        {
            previousFrameShipMoving = false;
            AkSoundEngine.PostEvent("Stop_Ship_MAB_Cruise_M", currentAirship.gameObject);
            AkSoundEngine.PostEvent("Stop_Ship_Creak_Metal_M", currentAirship.gameObject);
            AkSoundEngine.PostEvent("Stop_Ship_Creak_Wooden_M", currentAirship.gameObject);
            AkSoundEngine.PostEvent("Stop_Ship_Propeller", currentAirship.gameObject);
            AkSoundEngine.PostEvent("Stop_Ship_Sail_Flap_M", currentAirship.gameObject);
        }

        if (hasPropellers)
        {
            if (active)
            {
                AkSoundEngine.PostEvent("Play_Ship_Engine_Hum", currentAirship.gameObject);
            }
            else
            {
                AkSoundEngine.PostEvent("Stop_Ship_Engine_Hum", currentAirship.gameObject);
            }
        }
    }

    /// <summary>
    /// Does nothing without an AirshipEffect or while sound is off. Updates the speed and rotation
    /// parameters on every call, but posts Play or Stop events only when the moving state changes.
    /// </summary>
    public void UpdateShipMovingSound()
    {
        if (currentAirship.AirshipEffect == null || !isEnableAnimSound)
        {
            return;
        }

        // Scaled by 100 and made positive; a NaN average skips the parameter update but still
        // reaches the threshold test below.
        float avgForwardAccel = Mathf.Abs(data.avgForwardAccel * 100);
        if (!float.IsNaN(avgForwardAccel))
        {
            AkSoundEngine.SetRTPCValue("Ship_Speed", avgForwardAccel, currentAirship.gameObject);
        }

        float avgSteeringAccel = Mathf.Abs(data.avgSteeringAccel * 100);
        if (!float.IsNaN(avgSteeringAccel))
        {
            AkSoundEngine.SetRTPCValue(
                "Ship_Rotation_Speed",
                avgSteeringAccel,
                currentAirship.gameObject
            );
        }

        // Any comparison with NaN is false, so NaN averages count as not moving.
        var isShipMoving =
            avgForwardAccel > shipNoMoveThreshold || avgSteeringAccel > shipNoMoveThreshold;

        if (previousFrameShipMoving != isShipMoving)
        {
            if (isShipMoving)
            {
                AkSoundEngine.PostEvent("Play_Ship_MAB_Cruise_M", currentAirship.gameObject);

                // Only the Metal and Wood impact types have creak sounds; any other type posts
                // none.
                switch (currentAirship.AirshipEffect.GetImpactType())
                {
                    case AirshipVFX.ImpactType.Metal:
                        AkSoundEngine.PostEvent(
                            "Play_Ship_Creak_Metal_M",
                            currentAirship.gameObject
                        );
                        break;
                    case AirshipVFX.ImpactType.Wood:
                        AkSoundEngine.PostEvent(
                            "Play_Ship_Creak_Wooden_M",
                            currentAirship.gameObject
                        );
                        break;
                }

                if (hasPropellers)
                {
                    AkSoundEngine.PostEvent("Play_Ship_Propeller", currentAirship.gameObject);
                }

                if (hasSails)
                {
                    AkSoundEngine.PostEvent("Play_Ship_Sail_Flap_M", currentAirship.gameObject);
                    // The unfurl event is posted only on starting to move and has no matching Stop
                    // here.
                    AkSoundEngine.PostEvent("Play_Ship_Unfurl_M", currentAirship.gameObject);
                }
            }
            else
            {
                AkSoundEngine.PostEvent("Stop_Ship_MAB_Cruise_M", currentAirship.gameObject);

                switch (currentAirship.AirshipEffect.GetImpactType())
                {
                    case AirshipVFX.ImpactType.Metal:
                        AkSoundEngine.PostEvent(
                            "Stop_Ship_Creak_Metal_M",
                            currentAirship.gameObject
                        );
                        break;
                    case AirshipVFX.ImpactType.Wood:
                        AkSoundEngine.PostEvent(
                            "Stop_Ship_Creak_Wooden_M",
                            currentAirship.gameObject
                        );
                        break;
                }

                if (hasPropellers)
                {
                    AkSoundEngine.PostEvent("Stop_Ship_Propeller", currentAirship.gameObject);
                }

                if (hasSails)
                {
                    AkSoundEngine.PostEvent("Stop_Ship_Sail_Flap_M", currentAirship.gameObject);
                }
            }
        }

        // Turning sounds off resets this, so re-enabling during motion posts Play on the next
        // update.
        previousFrameShipMoving = isShipMoving;
    }
}
