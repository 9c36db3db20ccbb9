/*
 * Drives an airship's propellers, rudders, blend shapes and particle emission from four control
 * values. SetElementsValue maps those values through three curves per element, blends the curve
 * outputs into one cached number per element and switches the component on. Update then applies
 * each cached number every frame: it spins propellers and swaps in blur meshes, poses rudders, and
 * sets blend weights and emission rates. Until SetElementsValue is first called, Update does
 * nothing. Start caches the blur renderers and rudder rest rotations that Update relies on.
 */
using System;
using UnityEngine;

public partial class AirshipElementsAnimation : MonoBehaviour
{
    /// <summary>
    /// Selects which particle setting an element's val drives; emission rate over time is the only
    /// choice.
    /// </summary>
    public enum EParticleProperty
    {
        Emission_RateOverTime,
    }

    /// <summary>
    /// How the three curve outputs of an element combine; see GetValueFromCurveBlendingType.
    /// </summary>
    public enum ECurveBlendingType
    {
        Additive,
        Max,
        Min,
        SpecialCaseA_PongSails,
    }

    [Serializable]
    public partial class AirshipPropellerObject
    {
        public string name;
        public Transform propeller;
        /// <summary>
        /// Spin axis in the parent's space, because Update multiplies the spin in front of the
        /// current local rotation.
        /// </summary>
        public Vector3 axis = Vector3.forward;
        public ECurveBlendingType curveBlendingType;
        /// <summary>
        /// When set, the forward input is pulled toward 1 in proportion to the descending/ascending
        /// level, so the element acts as if at full forward while climbing or sinking.
        /// </summary>
        public bool treatAsFullForwardWhenDescendingAscending;

        /// <summary>
        /// With blur on, Start needs a Renderer on the propeller itself and on its first child,
        /// which serves as the blur mesh.
        /// </summary>
        [Header("Blur")]
        public bool useBlurPropeller;

        /// <summary>
        /// Degrees per second around axis; SetElementsValue writes it and Update turns it into
        /// rotation and blur level.
        /// </summary>
        [HideInInspector]
        public float propellerSpeed;

        /// <summary>
        /// These flags cache the renderer states so Update toggles enabled only on a change; both
        /// start false.
        /// </summary>
        [HideInInspector]
        public bool isHidingRealPropeller;

        [HideInInspector]
        public bool isHidingBlurPropeller;

        [HideInInspector]
        public Renderer realPropeller;

        [HideInInspector]
        public Renderer blurPropeller;
        /// <summary>
        /// Each default is a flat line at 0 from -1 to 1, so an unedited curve adds nothing.
        /// </summary>
        public AnimationCurve inactive_Active = AnimationCurve.Linear(-1, 0, 1, 0);
        public AnimationCurve backward_Forward = AnimationCurve.Linear(-1, 0, 1, 0);
        public AnimationCurve left_right = AnimationCurve.Linear(-1, 0, 1, 0);

        /// <summary>
        /// The blur level never goes above 4, so the default never hides the real propeller.
        /// </summary>
        public int hideRealPropellerAtBlurLevel = 9999;
    }

    [Serializable]
    public partial class AirshipRudderObject
    {
        public string name;
        public Transform rudder;
        public Vector3 axis = Vector3.up;

        /// <summary>
        /// Captured in Start as the rest pose that rudderAngle is applied on top of.
        /// </summary>
        [HideInInspector]
        public Vector3 startRotationEuler;
        public ECurveBlendingType curveBlendingType;
        public bool treatAsFullForwardWhenDescendingAscending;

        /// <summary>
        /// Degrees of turn about axis from the rest pose, set absolutely each frame rather than
        /// accumulated.
        /// </summary>
        [HideInInspector]
        public float rudderAngle;
        public AnimationCurve inactive_Active = AnimationCurve.Linear(-1, 0, 1, 0);
        public AnimationCurve backward_Forward = AnimationCurve.Linear(-1, 0, 1, 0);
        public AnimationCurve left_right = AnimationCurve.Linear(-1, 0, 1, 0);
    }

    [Serializable]
    public class AirshipBlendShapeObject
    {
        public string name;
        public SkinnedMeshRenderer blendShape;
        public int blendIndex;
        /// <summary>
        /// Blend shapes and particles default to Max, while propellers and rudders default to the
        /// enum's first value, Additive.
        /// </summary>
        public ECurveBlendingType curveBlendingType = ECurveBlendingType.Max;
        public bool treatAsFullForwardWhenDescendingAscending;

        /// <summary>
        /// Blend shape weight written to blendIndex each frame.
        /// </summary>
        [HideInInspector]
        public float val;
        public AnimationCurve inactive_Active = AnimationCurve.Linear(-1, 0, 1, 0);
        public AnimationCurve backward_Forward = AnimationCurve.Linear(-1, 0, 1, 0);
        public AnimationCurve left_right = AnimationCurve.Linear(-1, 0, 1, 0);
    }

    [Serializable]
    public class AirshipParticleObject
    {
        public string name;
        public ParticleSystem particle;
        public EParticleProperty property;
        public ECurveBlendingType curveBlendingType = ECurveBlendingType.Max;
        public bool treatAsFullForwardWhenDescendingAscending;

        /// <summary>
        /// Used as a constant emission rate over time.
        /// </summary>
        [HideInInspector]
        public float val;
        public AnimationCurve inactive_Active = AnimationCurve.Linear(-1, 0, 1, 0);
        public AnimationCurve backward_Forward = AnimationCurve.Linear(-1, 0, 1, 0);
        public AnimationCurve left_right = AnimationCurve.Linear(-1, 0, 1, 0);
    }

    /// <summary>
    /// False until the first SetElementsValue call; Update skips all work before then and leaves
    /// the scene pose as it is.
    /// </summary>
    private bool isScriptActive = false;

    [SerializeField]
    private AirshipPropellerObject[] propellerObjs;

    [SerializeField]
    private AirshipRudderObject[] rudderObjs;

    [SerializeField]
    private AirshipBlendShapeObject[] blendShapeObjs;

    [SerializeField]
    private AirshipParticleObject[] particleObjs;

    MaterialPropertyBlock block;

    #region Debug
    [Header("Debug")]
    [SerializeField]
    [Range(-1, 1)]
    private float inactive_active_debug;

    [SerializeField]
    [Range(-1, 1)]
    private float backward_forward_debug;

    [SerializeField]
    [Range(-1, 1)]
    private float left_right_debug;

    [SerializeField]
    [Range(-1, 1)]
    private float descending_ascending_debug;
    #endregion

    /// <summary>
    /// Caches renderers and rudder rest rotations before the first Update uses them.
    /// </summary>
    void Start()
    {
        foreach (var propeller in propellerObjs)
        {
            if (propeller.useBlurPropeller)
            {
                propeller.realPropeller = propeller.propeller.GetComponent<Renderer>();
                propeller.blurPropeller = propeller.propeller
                    .GetChild(0)
                    .GetComponent<Renderer>();
            }
        }

        foreach (var rudder in rudderObjs)
        {
            if (rudder.rudder != null)
            {
                rudder.startRotationEuler = rudder.rudder.localEulerAngles;
            }
        }

        block = new MaterialPropertyBlock();
    }

    void Update()
    {
        if (!isScriptActive)
        {
            return;
        }

        foreach (var propeller in propellerObjs)
        {
            if (propeller.propeller == null)
            {
                continue;
            }
            // Adds this frame's share of the spin on top of the current rotation, so it
            // accumulates; 360 degrees per second at 60 fps turns 6 degrees a frame.
            propeller.propeller.localRotation =
                Quaternion.AngleAxis(
                    propeller.propellerSpeed * Time.deltaTime,
                    propeller.axis
                ) * propeller.propeller.localRotation;

            if (propeller.useBlurPropeller)
            {
                // Blur level is the whole number of 500-degree-per-second steps, scaled by
                // timeScale and capped at 4. A speed of 1200 gives 2.4, floored to 2; 300 gives 0,
                // and a paused timeScale of 0 also gives 0.
                var blurLevel = Mathf.Abs(propeller.propellerSpeed) * Time.timeScale / 500.0f;
                blurLevel = Mathf.Clamp(Mathf.FloorToInt(blurLevel), 0, 4);

                // GetPropertyBlock overwrites the shared block with this renderer's current
                // values, so reusing one block across propellers keeps each renderer's other
                // properties.
                propeller.blurPropeller.GetPropertyBlock(block);
                block.SetFloat("_BlurLevel", blurLevel);
                propeller.blurPropeller.SetPropertyBlock(block);

                var shouldHideRealPropeller = blurLevel >= propeller.hideRealPropellerAtBlurLevel;
                if (propeller.isHidingRealPropeller != shouldHideRealPropeller)
                {
                    propeller.isHidingRealPropeller = shouldHideRealPropeller;
                    propeller.realPropeller.enabled = !propeller.isHidingRealPropeller;
                }

                // The blur mesh shows only from level 1 up, so slow propellers show just the real
                // mesh.
                var shouldHideBlurPropeller = blurLevel < 1.0f;
                if (propeller.isHidingBlurPropeller != shouldHideBlurPropeller)
                {
                    propeller.isHidingBlurPropeller = shouldHideBlurPropeller;
                    propeller.blurPropeller.enabled = !propeller.isHidingBlurPropeller;
                }
            }
        }

        foreach (var rudder in rudderObjs)
        {
            if (rudder.rudder == null)
            {
                continue;
            }
            // Rebuilt from the rest pose each frame rather than accumulated, so rudderAngle is an
            // absolute offset.
            rudder.rudder.localRotation =
                Quaternion.AngleAxis(rudder.rudderAngle, rudder.axis)
                * Quaternion.Euler(rudder.startRotationEuler);
        }

        foreach (var shape in blendShapeObjs)
        {
            if (shape.blendShape == null)
            {
                continue;
            }
            shape.blendShape.SetBlendShapeWeight(shape.blendIndex, shape.val);
        }

        foreach (var particle in particleObjs)
        {
            if (particle.particle == null)
            {
                continue;
            }

            if (particle.property == EParticleProperty.Emission_RateOverTime)
            {
                ParticleSystem.EmissionModule emissionModule = particle.particle.emission;
                emissionModule.rateOverTime = (ParticleSystem.MinMaxCurve)particle.val;
            }
        }
    }

    /// <summary>
    /// Computes only the cached numbers; nothing moves until the next Update. The four loops are
    /// the same apart from which field they fill.
    /// </summary>
    public void SetElementsValue(
        float activeInActive,
        float backwardForward,
        float leftRight,
        float descending_ascending
    )
    {
        isScriptActive = true;
        var absDescending_Ascending = Mathf.Abs(descending_ascending);
        foreach (var propeller in propellerObjs)
        {
            var inactiveActive = propeller.inactive_Active.Evaluate(activeInActive);
            var backwardForwardOverride = backwardForward;
            if (propeller.treatAsFullForwardWhenDescendingAscending)
            {
                // Lerp by the absolute descending/ascending level: forward -0.5 with level 0.6
                // gives -0.5 + 1.5 × 0.6 = 0.4. Lerp clamps, so levels beyond ±1 act as full
                // forward.
                backwardForwardOverride = Mathf.Lerp(
                    backwardForward,
                    1,
                    absDescending_Ascending
                );
            }
            var backwardForward_ = propeller.backward_Forward.Evaluate(backwardForwardOverride);
            var leftRight_ = propeller.left_right.Evaluate(leftRight);
            propeller.propellerSpeed = GetValueFromCurveBlendingType(
                inactiveActive,
                backwardForward_,
                leftRight_,
                propeller.curveBlendingType
            );
        }

        foreach (var rudder in rudderObjs)
        {
            var inactiveActive = rudder.inactive_Active.Evaluate(activeInActive);
            var backwardForwardOverride = backwardForward;
            if (rudder.treatAsFullForwardWhenDescendingAscending)
            {
                backwardForwardOverride = Mathf.Lerp(
                    backwardForward,
                    1,
                    absDescending_Ascending
                );
            }
            var backwardForward_ = rudder.backward_Forward.Evaluate(backwardForwardOverride);
            var leftRight_ = rudder.left_right.Evaluate(leftRight);
            rudder.rudderAngle = GetValueFromCurveBlendingType(
                inactiveActive,
                backwardForward_,
                leftRight_,
                rudder.curveBlendingType
            );
        }

        foreach (var shape in blendShapeObjs)
        {
            var inactiveActive = shape.inactive_Active.Evaluate(activeInActive);
            var backwardForwardOverride = backwardForward;
            if (shape.treatAsFullForwardWhenDescendingAscending)
            {
                backwardForwardOverride = Mathf.Lerp(
                    backwardForward,
                    1,
                    absDescending_Ascending
                );
            }
            var backwardForward_ = shape.backward_Forward.Evaluate(backwardForwardOverride);
            var leftRight_ = shape.left_right.Evaluate(leftRight);
            shape.val = GetValueFromCurveBlendingType(
                inactiveActive,
                backwardForward_,
                leftRight_,
                shape.curveBlendingType
            );
        }

        foreach (var particle in particleObjs)
        {
            var inactiveActive = particle.inactive_Active.Evaluate(activeInActive);
            var backwardForwardOverride = backwardForward;
            if (particle.treatAsFullForwardWhenDescendingAscending)
            {
                backwardForwardOverride = Mathf.Lerp(
                    backwardForward,
                    1,
                    absDescending_Ascending
                );
            }
            var backwardForward_ = particle.backward_Forward.Evaluate(backwardForwardOverride);
            var leftRight_ = particle.left_right.Evaluate(leftRight);
            particle.val = GetValueFromCurveBlendingType(
                inactiveActive,
                backwardForward_,
                leftRight_,
                particle.curveBlendingType
            );
        }
    }

    /// <summary>
    /// a, b and c are the inactive/active, backward/forward and left/right curve outputs. For a
    /// 0.2, b 0.8 and c 0.5, Additive gives 1.5, Max 0.8 and Min 0.2, while SpecialCaseA_PongSails
    /// gives max(min(0.8, 0.5), 0.2) = 0.5. Any value outside the four cases returns 0.
    /// </summary>
    private float GetValueFromCurveBlendingType(
        float a,
        float b,
        float c,
        ECurveBlendingType blendingType
    )
    {
        var result = 0f;
        switch (blendingType)
        {
            case ECurveBlendingType.Additive:
                result = a + b + c;
                break;
            case ECurveBlendingType.Max:
                result = Mathf.Max(a, b);
                result = Mathf.Max(result, c);
                break;
            case ECurveBlendingType.Min:
                result = Mathf.Min(a, b);
                result = Mathf.Min(result, c);
                break;
            case ECurveBlendingType.SpecialCaseA_PongSails:
                result = Mathf.Max(Mathf.Min(b, c), a);
                break;
        }

        return result;
    }
}
