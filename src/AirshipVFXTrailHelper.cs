/*
 * Lays out a ship's wake and shield particle effects from a few inspector values, and switches the
 * cruise-drive burst effects on and off. UpdateParticleVisual writes positions, rotations, scales
 * and some particle module settings onto the assigned transforms. It runs from OnValidate while
 * the object is active in the hierarchy, and from Start only when playing inside the editor, so a
 * player build keeps the serialized layout. CruiseDriveActivate and CruiseDriveDeactivate recolor
 * the front turbulence start color and restart or stop the two optional burst systems.
 */
using UnityEngine;

[ExecuteInEditMode]
public partial class AirshipVFXTrailHelper : MonoBehaviour
{
    /// <summary>
    /// Used as the shape cone angle, in degrees, of every front splash system.
    /// </summary>
    [Range(0, 90)]
    [SerializeField] private float wakeAngle;
    /// <summary>
    /// Multiplies the uniform scale of every ripple, splash and spark, and the front splash
    /// emission rate over distance; at 1.5 that rate becomes 4.5.
    /// </summary>
    [Range(0.5f, 1.5f)]
    [SerializeField] private float particleScale = 1;
    /// <summary>
    /// Local position given to the front and back splash and spark transforms and to the front
    /// divergent parent.
    /// </summary>
    [SerializeField] private Vector3 shipFrontPos;
    /// <summary>
    /// Local position given to the front and back ripples.
    /// </summary>
    [SerializeField] private Vector3 shipMidPos;
    /// <summary>
    /// Used only by the back divergent parent.
    /// </summary>
    [SerializeField] private Vector3 shipBackPos;
    [Header("Setup")]
    [SerializeField] private Transform[] frontRipples;
    [SerializeField] private Transform[] frontSplashes;
    [SerializeField] private Transform[] frontSparks;
    [SerializeField] private Transform frontDivergentParent;
    [SerializeField] private Transform[] backRipples;
    [SerializeField] private Transform[] backSplashes;
    [SerializeField] private Transform[] backSparks;
    [SerializeField] private Transform backDivergentParent;
    [SerializeField] private Transform[] ParticleShield;
    [Header("Setup Cruising")]
    [SerializeField] private ParticleSystem cruiseDriveActivate_Sprinkle;
    [SerializeField] private ParticleSystem cruiseDriveActivate_Sphere;
    [SerializeField] private ParticleSystem frontTurbulance;
    /// <summary>
    /// Uniform scale applied to each shield transform and to both cruise burst systems.
    /// </summary>
    [SerializeField, Range(0.1f, 5f)] private float radius_Shield = 1;
    /// <summary>
    /// Main and its start color are struct copies, so the edited color has to be assigned back to
    /// take effect. frontTurbulance has no null check and must be assigned. Calling Stop before
    /// Play restarts each burst from the beginning even if it is still playing.
    /// </summary>
    public void CruiseDriveActivate()
    {
        var main = frontTurbulance.main;
        var tempColor = main.startColor;
        tempColor.color = Color.white;
        main.startColor = tempColor;
        
        if (cruiseDriveActivate_Sprinkle)
        {
            cruiseDriveActivate_Sprinkle.Stop();
            cruiseDriveActivate_Sprinkle.Play();
        }
        
        if (cruiseDriveActivate_Sphere)
        {
            cruiseDriveActivate_Sphere.Stop();
            cruiseDriveActivate_Sphere.Play();
        }
    }

    /// <summary>
    /// Stop with default arguments only halts emission, so particles already alive finish their
    /// lifetime; the turbulence turns gray.
    /// </summary>
    public void CruiseDriveDeactivate()
    {
        var main = frontTurbulance.main;
        var tempColor = main.startColor;
        tempColor.color = Color.gray;
        main.startColor = tempColor;
        
        if (cruiseDriveActivate_Sprinkle)
        {
            cruiseDriveActivate_Sprinkle.Stop();
        }

        if (cruiseDriveActivate_Sphere)
        {
            cruiseDriveActivate_Sphere.Stop();
        }
    }

    /// <summary>
    /// Editing a value in the inspector re-applies the layout at once; inactive objects are
    /// skipped.
    /// </summary>
    private void OnValidate()
    {
        if (gameObject.activeInHierarchy)
        {
            UpdateParticleVisual();
        }
    }

    private void Start()
    {
        if (Application.isEditor && Application.isPlaying)
        {
            UpdateParticleVisual();
        }
    }

    /// <summary>
    /// Nothing here is null-checked, so every array, both divergent parents and both cruise systems
    /// must be assigned; a missing one throws partway and leaves only the earlier steps applied.
    /// </summary>
    private void UpdateParticleVisual()
    {
        foreach (Transform frontRipple in frontRipples)
        {
            frontRipple.localPosition = shipMidPos;
            frontRipple.localScale = Vector3.one * particleScale;
        }

        for (var i = 0; i < frontSplashes.Length; i++)
        {
            Transform frontSplash = frontSplashes[i];
            frontSplash.localPosition = shipFrontPos;
            frontSplash.localEulerAngles = new Vector3(90, 180, 0);
            frontSplash.localScale = Vector3.one * particleScale;
            // Each front splash needs a ParticleSystem component. The shape and emission modules
            // write through to the system, so no reassignment is needed.
            var frontSplashShape = frontSplash.GetComponent<ParticleSystem>().shape;
            frontSplashShape.angle = wakeAngle;
            var frontSplashEmission = frontSplash.GetComponent<ParticleSystem>().emission;
            frontSplashEmission.rateOverDistance = 3 * particleScale;
        }

        for (var i = 0; i < frontSparks.Length; i++)
        {
            Transform frontSpark = frontSparks[i];
            frontSpark.localPosition = shipFrontPos;
            frontSpark.localEulerAngles = new Vector3(0, 180, 0);
            frontSpark.localScale = Vector3.one * particleScale;
        }

        foreach (Transform backRipple in backRipples)
        {
            backRipple.localPosition = shipMidPos;
            backRipple.localScale = Vector3.one * particleScale;
        }

        for (var i = 0; i < backSplashes.Length; i++)
        {
            Transform backSplash = backSplashes[i];
            backSplash.localPosition = shipFrontPos;
            backSplash.localEulerAngles = new Vector3(90, 180, 0);
            backSplash.localScale = Vector3.one * particleScale;
        }

        for (var i = 0; i < backSparks.Length; i++)
        {
            Transform backSpark = backSparks[i];
            backSpark.localPosition = shipFrontPos;
            backSpark.localEulerAngles = new Vector3(0, 180, 0);
            backSpark.localScale = Vector3.one * particleScale;
        }

        frontDivergentParent.localPosition = shipFrontPos;
        backDivergentParent.localPosition = shipBackPos;

        foreach (Transform particle in ParticleShield)
        {
            particle.localScale = new Vector3(radius_Shield, radius_Shield, radius_Shield);
        }

        cruiseDriveActivate_Sprinkle.transform.localScale = new Vector3(radius_Shield, radius_Shield, radius_Shield);
        cruiseDriveActivate_Sphere.transform.localScale = new Vector3(radius_Shield, radius_Shield, radius_Shield);
    }
}
