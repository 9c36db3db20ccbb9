/*
 * Drives depth of field on the Volume attached to the same object from the camera's distance to a
 * focus point. Awake copies the DepthOfField and LiftGammaGain overrides from the profile into
 * static fields, so the static EnableDof and SetGamma helpers work only after some instance has
 * woken. Start seeds focal length and aperture and leaves blur off. While blur is active, Update
 * picks a focus distance, focal length and aperture from the active scene's build index, and
 * writes each one to the override only when it differs from the last value written. The focus
 * point comes from AbstractCamera.blurFocusPos or from the player ship's position.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;

public partial class CameraPostProcessAutoFocus : MonoBehaviour
{
    private Vector3 focusPos;
    public static DepthOfField dof;
    public static LiftGammaGain liftGammaGain;

    /// <summary>
    /// Start copies this into dof.active, and nothing here sets it to true, so blur stays off until
    /// EnableDof is called.
    /// </summary>
    static bool IsBlurOn = false;

    private MinFloatParameter focusDistance;
    private ClampedFloatParameter focalLength;
    private ClampedFloatParameter aperture;

    [Header("For Testing")] [SerializeField]
    private bool doFocusDistanceAdjust;

    [SerializeField] private bool doFocalRangeAdjust;
    [SerializeField] private bool doApertureAdjust;

    [Header("Config - Main Menu")] [SerializeField]
    private float distance_MainMenu = 50;

    [SerializeField] private float focalRange_MainMenu = 800;
    [SerializeField] private float aperture_MainMenu = 30f;

    [Header("Config - Travel/Battle")] [SerializeField]
    private AnimationCurve distToFocalRange_Overworld;

    [SerializeField] private AnimationCurve distToAperture_Overworld;

    [Header("Config - Port")] [SerializeField]
    private AnimationCurve distToFocalRange_Port;

    [SerializeField] private AnimationCurve distToAperture_Port;
    /// <summary>
    /// These hold the last values pushed to the override and start at 0, so a computed value of 0
    /// is not written until a nonzero value has been written first.
    /// </summary>
    private float oldDist = 0;
    private float oldFocalLength = 0;
    private float oldAperture = 0;

    /// <summary>
    /// Toggles the shared override; Update does nothing while it is inactive.
    /// </summary>
    public static void EnableDof(bool toEnable)

    {
        dof.active = toEnable;
    }

    /// <summary>
    /// Keeps the RGB part neutral at 1 and puts val in the w component.
    /// </summary>
    public static void SetGamma(float val)
    {
        liftGammaGain.gamma.Override(new Vector4(1f, 1f, 1f, val));
    }

    void Awake()
    {
        // The ?. yields null when no Volume is present, and the next check turns that into an
        // exception.
        VolumeProfile vp = GetComponent<Volume>()?.profile;

        if (!vp) throw new System.NullReferenceException(nameof(VolumeProfile));

        if (!vp.TryGet<DepthOfField>(out dof)) throw new System.NullReferenceException(nameof(dof));

        if (!vp.TryGet<LiftGammaGain>(out liftGammaGain))
            throw new System.NullReferenceException(nameof(liftGammaGain));
    }

    // Start is called before the first frame update
    void Start()
    {
        focusDistance = dof.focusDistance;
        focalLength = dof.focalLength;
        // Raises the parameter's ceiling before assigning, so values up to 1000 from the config
        // fields and curves pass its clamp.
        focalLength.max = 1000;
        focalLength.value = 500;
        dof.focalLength = focalLength;
        aperture = dof.aperture;
        aperture.value = 2f;
        dof.aperture = aperture;
        dof.active = IsBlurOn;
        focusPos = AbstractCamera.blurFocusPos;
    }

    void Update()
    {
        if (!dof || !dof.active)
        {
            return;
        }

        int scene = SceneManager.GetActiveScene().buildIndex;

        float dist = 0;
        float fLength = 0;
        float ave = 0;

        // Build index 5 uses fixed menu values and needs no player ship; each value is written
        // only when its toggle is on and the value has changed.
        if (scene == 5) // main menu
        {
            if (doFocusDistanceAdjust)
                dist = distance_MainMenu;
            if (doFocalRangeAdjust)
                fLength = focalRange_MainMenu;
            if (doApertureAdjust)
                ave = aperture_MainMenu;

            if (!Mathf.Approximately(dist, oldDist) && doFocusDistanceAdjust)
            {
                focusDistance.value = dist;
                dof.focusDistance = focusDistance;
                oldDist = dist;
            }

            if (!Mathf.Approximately(fLength, oldFocalLength) && doFocalRangeAdjust)
            {
                focalLength.value = fLength;
                dof.focalLength = focalLength;
                oldFocalLength = fLength;
            }

            if (!Mathf.Approximately(ave, oldAperture) && doApertureAdjust)
            {
                aperture.value = ave;
                dof.aperture = aperture;
                oldAperture = ave;
            }

            return;
        }
        else if (!(PlayerManager.Inst == null || PlayerManager.Inst.Airship == null ||
                   PlayerManager.Inst.Airship.GetPlayerShip() == null)) // checks if playermanager is all good
        {
            if (doFocusDistanceAdjust)
            {
                // Reached only when the player ship exists; otherwise Update returns. focusPos is
                // the value stored on the previous frame, because the switch below refreshes it
                // after this measurement. A distance of 1250 is clamped to 1000 before it feeds
                // the curves.
                dist = Mathf.Clamp(Vector3.Distance(transform.position, focusPos), 0, 1000);
            }
        }
        else
        {
            return;
        }

        // Scene 3 maps distance through the port curves, scenes 2 and 4 through the overworld
        // curves, and any other index uses the fixed values 1 and 2.
        switch (scene)
        {
            case 3:
                if (doFocalRangeAdjust)
                    fLength = distToFocalRange_Port.Evaluate(dist);
                if (doApertureAdjust)
                    ave = distToAperture_Port.Evaluate(dist);
                focusPos = PlayerManager.Inst.Airship.GetPlayerShip().transform.position;
                break;

            case 4:
                if (doFocalRangeAdjust)
                    fLength = distToFocalRange_Overworld.Evaluate(dist);
                if (doApertureAdjust)
                    ave = distToAperture_Overworld.Evaluate(dist);
                focusPos = PlayerManager.Inst.Airship.GetPlayerShip().transform.position;
                break;
            case 2:
                if (doFocalRangeAdjust)
                    fLength = distToFocalRange_Overworld.Evaluate(dist);
                if (doApertureAdjust)
                    ave = distToAperture_Overworld.Evaluate(dist);
                // Scene 2 focuses on the camera's published blur point rather than on the ship.
                focusPos = AbstractCamera.blurFocusPos;
                break;
            default:
                if (doFocalRangeAdjust)
                    fLength = 1;
                if (doApertureAdjust)
                    ave = 2;
                focusPos = PlayerManager.Inst.Airship.GetPlayerShip().transform.position;
                break;
        }

        // These are the same change-only writes as the menu branch; a toggle that is off leaves
        // its value at 0 and the override untouched.
        if (!Mathf.Approximately(dist, oldDist) && doFocusDistanceAdjust)
        {
            focusDistance.value = dist;
            dof.focusDistance = focusDistance;
            oldDist = dist;
        }

        if (!Mathf.Approximately(fLength, oldFocalLength) && doFocalRangeAdjust)
        {
            focalLength.value = fLength;
            dof.focalLength = focalLength;
            oldFocalLength = fLength;
        }

        if (!Mathf.Approximately(ave, oldAperture) && doApertureAdjust)
        {
            aperture.value = ave;
            dof.aperture = aperture;
            oldAperture = ave;
        }
    }
}
