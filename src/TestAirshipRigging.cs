/*
 * Drives an airship in a test scene from the keyboard. Update turns held keys, or the hold flags,
 * into smoothed accel and turn values in the range -1 to 1, and FixedUpdate passes them to the
 * Airship movement system each physics step, along with an optional upward force. Space starts a
 * coroutine that lowers the ship from height 0 to -500 or raises it back, and cr blocks a second
 * press until that coroutine ends. While the ship is lowering or lowered, canControl is false, so
 * accel and turn stay zero. OnValidate pushes inspector tint and responsiveness changes into the
 * material and the performance setup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public partial class TestAirshipRigging : MonoBehaviour
{
    /// <summary>
    /// PlayerShip gets keyboard control and the follow camera; PropShip reacts only to the K sink
    /// key.
    /// </summary>
    public enum Mode
    {
        PlayerShip,
        PropShip
    }

    private AirshipAnimation airshipAnim;
    private Airship airship;
    private ShipDecay airshipDecay;
    private AirshipVFX airshipVfx;

    /// <summary>
    /// Becomes true only when the descent coroutine has fully finished, and picks whether the next
    /// Space press descends or ascends.
    /// </summary>
    bool isDocked = false;

    /// <summary>
    /// Non-null while a descent or ascent runs, which blocks new Space presses; each coroutine sets
    /// it back to null as its last step.
    /// </summary>
    Coroutine cr;
    /// <summary>
    /// accel and turn are clamped to [-1, 1] in Update and read in FixedUpdate.
    /// </summary>
    float accel;
    float turn;
    bool canControl = false;

    [SerializeField] private Mode mode;
    [SerializeField] private Texture emblemTex;

    [Header("Test Shader")]
    [SerializeField, Range(0.0f, 1.0f)] private float shipIntegrity = 1.0f;
    [SerializeField] private Color tint1 = Color.white, tint2 = Color.white, emblemTint = Color.white;

    [SerializeField, Range(0f, 100f)] private float responsiveness = 1f;
    [SerializeField] private float left_right_multiply = 20f;

    [Header("Misc Config")]
    [SerializeField] private bool ignoreAllInput = false;

    [Header("Hold Button")]
    [SerializeField] private bool holdW = false;
    /// <summary>
    /// Because &amp;&amp; binds before ||, a set hold flag drives the ship even when ignoreAllInput
    /// is true.
    /// </summary>
    [SerializeField] private bool holdA = false, holdS = false, holdD = false;
    /// <summary>
    /// Maps the coroutines' 0..1 progress to a height factor that starts and ends slowly.
    /// </summary>
    private AnimationCurve curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    private bool isAddForce = false;
    [SerializeField] private float force = 85000f;
    /// <summary>
    /// Local-space point; TransformPoint turns it into the world point where the upward force is
    /// applied, so an off-centre value also tilts the ship.
    /// </summary>
    [SerializeField] private Vector3 offset;

    void Start()
    {
        this.airshipAnim = GetComponent<AirshipAnimation>();
        this.airship = this.GetComponent<Airship>();
        this.airshipDecay = GetComponent<ShipDecay>();
        this.airshipVfx = GetComponent<AirshipVFX>();

        // Sets up performance before the control mode is switched; OnValidate repeats this call
        // when the inspector values change.
        airship.PerformanceSystem.SetupPerformanceForTestRigging(responsiveness, left_right_multiply);
        this.airship.controlMode = AirshipControlMode.TestRigging;

        // Both modes initialise the sink; only PlayerShip enables control and, if a follow camera
        // exists, points it at this ship.
        if (mode == Mode.PlayerShip) {
            canControl = true;
            this.airship.AirshipSink.Init(airship);

            if (TestCameraFollow.inst != null) {
                TestCameraFollow.inst.target = this.transform;
            }
        } else {
            this.airship.AirshipSink.Init(airship);
        }
    }

    /// <summary>
    /// Runs on inspector edits and from CinematicSetShipForward. Material tints are always applied,
    /// but performance is set up only once Start has cached airship.
    /// </summary>
    private void OnValidate() {
        AirshipMaterialVariation mv = GetComponent<AirshipMaterialVariation>();
        mv.InitMaterialVariantInstance(null, 0, false, false);
        mv.SetTint1Color(tint1);
        mv.SetTint2Color(tint2);
        mv.SetEmblemTex(emblemTex, emblemTint);

        if (airship == null) {
            return;
        }
        airship.PerformanceSystem.SetupPerformanceForTestRigging(responsiveness, left_right_multiply);
    }

    void Update()
    {
        this.airshipDecay.IntegrityNumUpdate(shipIntegrity);

        if (mode == Mode.PlayerShip) {
            // control airship elevevation
            if (Keyboard.current.spaceKey.wasPressedThisFrame && !ignoreAllInput && cr == null) {
                if (!isDocked) {
                    this.DoDescending();
                } else {
                    this.DoAscending();
                }
            }

            // sink
            if (Keyboard.current.kKey.isPressed) {
                this.GetComponent<Airship>().ForceShipSinking();
                canControl = false;
                TestCameraFollow.inst.target = null;
            }

            if (canControl) {
                // move forward and backward
                if(Keyboard.current.wKey.isPressed && !ignoreAllInput || holdW) {
                    // A rate of 5 per second takes accel from 0 to 1 in 0.2 seconds.
                    this.accel += Time.deltaTime * 5f;
                } else if (Keyboard.current.sKey.isPressed && !ignoreAllInput || holdS) {
                    this.accel -= Time.deltaTime * 5f;
                } else {
                    // With no key held, this removes a deltaTime*5 share of the value each frame.
                    // For example, at 60 fps accel 1 becomes about 0.917 on the next frame.
                    this.accel += (0f - this.accel) * Time.deltaTime * 5f;
                }
                this.accel = Mathf.Clamp(this.accel, -1f, 1f);

                // turn port and starboard
                if(Keyboard.current.aKey.isPressed && !ignoreAllInput || holdA) {
                    // A lowers turn and D raises it; with no key held, it decays toward zero the
                    // same way accel does.
                    this.turn -= Time.deltaTime * 5f;
                } else if (Keyboard.current.dKey.isPressed && !ignoreAllInput || holdD) {
                    this.turn += Time.deltaTime * 5f;
                } else {
                    this.turn += (0f - this.turn) * Time.deltaTime * 5f;
                }
                this.turn = Mathf.Clamp(this.turn, -1f, 1f);

                // reset
                if(Keyboard.current.xKey.wasPressedThisFrame && !ignoreAllInput) {
                    this.transform.position = Vector3.zero;
                }

                // test add force
                if(Keyboard.current.upArrowKey.isPressed && !ignoreAllInput) {
                    isAddForce = true;
                } else {
                    isAddForce = false;
                }
            } else {
                // need to tell ship to stop printing errors lol
                this.accel = 0f;
                this.turn = 0f;
            }
        } else {
            if (Keyboard.current.kKey.isPressed) {
                this.GetComponent<Airship>().ForceShipSinking();
                canControl = false;
                TestCameraFollow.inst.target = null;
            }
        }
    }

    private void FixedUpdate() {
        // The controls are set before UpdateMovement runs, and the animation reads speed only
        // after the move. Port-starboard input is always zero here.
        this.airship.MovementSystem.ControlAcceleration(this.accel);                
        this.airship.MovementSystem.ControlPortStarboard(0.0f);
        this.airship.MovementSystem.ControlTurning(this.turn);
        this.airship.MovementSystem.UpdateMovement();
        this.airshipAnim.UpdateShipSpeedData();

        // A force of zero is applied when the up arrow is not held; otherwise the force (85000 by
        // default) points straight up.
        this.airship.ShipRigidbody.AddForceAtPosition(new Vector3(0f, isAddForce ? force : 0f, 0f), this.transform.TransformPoint(this.offset));
    }

    private void DoDescending() {
        this.cr = StartCoroutine(DoDescendingCoroutine());
    }

    /// <summary>
    /// Waits 1.5 s for the animation, then moves y from 0 to -500 as x climbs by deltaTime/duration
    /// after each physics step. For example, at x = 0.5 the eased factor is 0.5 and y is -250. The
    /// start height is fixed at 0, not taken from the current position.
    /// </summary>
    private IEnumerator DoDescendingCoroutine() {
        float x = 0f;
        float y = - 500f;
        float startY = 0f;
        float duration = 5f;

        this.canControl = false;
        this.airshipVfx.LandingStart();
        this.airshipAnim.SetActiveInActiveValueOverDuration(1f, 1.5f);
        this.airshipAnim.SetDescendingAscendingOverDuration(-1f, 1.5f);
        yield return new WaitForSeconds(1.5f);
        while (x < 1f) {
            x += Time.deltaTime / duration;

            float targetY = Mathf.Lerp(startY, y, this.curve.Evaluate(x));
            this.transform.position = new Vector3(
                this.transform.position.x,
                targetY,
                this.transform.position.z
            );

            yield return new WaitForFixedUpdate();
        }

        // Snaps to the exact end height, since the last loop step can leave x past 1.
        this.transform.position = new Vector3(this.transform.position.x, y, this.transform.position.z);
        yield return null;

        this.airshipVfx.LandingEnd();
        this.airshipAnim.SetDescendingAscendingOverDuration(0f, 1.5f);
        this.airshipAnim.SetActiveInActiveValueOverDuration(-1f, 1.5f);
        yield return new WaitForSeconds(1.5f);

        // Docking is flagged only after the landing effects and the 1.5 s wait, so Space does
        // nothing until this point.
        this.isDocked = true;
        this.cr = null;
    }

    private void DoAscending() {
        this.cr = StartCoroutine(DoAscendingCoroutine());
    }

    private IEnumerator DoAscendingCoroutine() {
        float x = 0f;
        float y = 0f;
        float startY = -500f;
        float duration = 5f;

        // Clears docking at once. The loop below mirrors the descent from -500 back up to 0.
        this.isDocked = false;
        this.airshipVfx.LiftingStart();
        this.airshipAnim.SetActiveInActiveValueOverDuration(1f, 1.5f);
        this.airshipAnim.SetDescendingAscendingOverDuration(1f, 1.5f);
        yield return new WaitForSeconds(1.5f);

        while (x < 1f) {
            x += Time.deltaTime / duration;

            float targetY = Mathf.Lerp(startY, y, this.curve.Evaluate(x));
            this.transform.position = new Vector3(
                this.transform.position.x,
                targetY,
                this.transform.position.z
            );

            yield return new WaitForFixedUpdate();
        }

        this.transform.position = new Vector3(this.transform.position.x, y, this.transform.position.z);
        yield return null;

        // Unlike the descent, this leaves the active/inactive animation value at 1.
        this.airshipVfx.LiftingEnd();
        this.airshipAnim.SetDescendingAscendingOverDuration(0f, 1.5f);
        yield return new WaitForSeconds(1.5f);

        // move to forward      
        this.canControl = true;
        this.cr = null;
    }

    public void CinematicSetShipForward() {
        // Ids 0 and 2 give 1.0 and id 1 gives 1.3; any other id keeps the current responsiveness.
        switch (PlayerManager.Inst.Commander.NationalityId) {
            case 0:
                this.responsiveness = 1.0f;
                break;
            case 1:
                this.responsiveness = 1.3f;
                break;
            case 2:
                this.responsiveness = 1.0f;
                break;
        }

        // Re-applies the new responsiveness through OnValidate, then holdW moves the ship forward
        // with no key input.
        OnValidate();
        holdW = true;
    }

    public void CinematicResetShipPos() {
        // Moves the ship to a fixed start point and stops the forced forward drive.
        this.transform.position = new Vector3(0f ,0f, -116f);
        holdW = false;
    }

}
