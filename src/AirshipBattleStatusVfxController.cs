/*
 * Plays the screen effects for an airship HUD: a shield overlay on its own material instance, a
 * glass-crack fade, a red blink animation, an impact particle burst, a full-screen black blink and
 * two insufficient-resource particle loops. Setters compare against stored flags or cached values
 * and return early when nothing has changed. Each timed effect runs as a coroutine that stops its
 * previous run before restarting. Start creates the material instance the shield hit writes to, so
 * it must run first, and Reset returns everything to the undamaged state.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;


public class AirshipBattleStatusVfxController : MonoBehaviour
{
    /// <summary>
    /// Both caches start at -1, so the first call to each setter with any other value is never
    /// skipped.
    /// </summary>
    private float cacheCurrentRedBlinkSpeed = -1;
    private float cacheCurrentBlackScreenIntegrity = -1;

    #region PARAMETER
    [Header("Parameter - Shield")]
    [SerializeField] private float shieldHitDuration = 0.2f;
    [SerializeField] private AnimationCurve shieldHitCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    [SerializeField] private float shieldActivateDuration = 0.2f;
    [SerializeField] private AnimationCurve shieldActivateCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    [Header("Parameter - GlassCrack")]
    [SerializeField] private float glassCrackDuration = 0.2f;
    [SerializeField] private AnimationCurve glassCrackIncreaseCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    [SerializeField] private AnimationCurve glassCrackDecreaseCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    [Header("Parameter - GlassShatter Particle")]
    [SerializeField] private float impactDuration = 0.5f;

    /// <summary>
    /// Pairs a particle object with the smallest integrity drop that switches it on during an
    /// impact.
    /// </summary>
    [System.Serializable]
    public class ImpactPsObject
    {
        public GameObject psObject;
        public float percentDiffThreshold;
    }

    [Header("Parameter - Integrity BlackScreen")]
    [SerializeField] private float blackScreenBlinkDuration = 0.5f;
    [SerializeField] private AnimationCurve blackScreenBlinkCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    #endregion

    #region Shield
    [Header("Shield")]
    [SerializeField] private Image shieldImg;
    private Material shieldMatInst;

    private Coroutine shieldHitCr;
    private Coroutine shieldActivateCr;
    private bool isShieldActivated;
    #endregion

    #region Vital Glass Cloth Crack
    [Header("GlassCrack")]
    [SerializeField] private Image glassImg;

    private Coroutine glassCr;
    private bool isGlassCrackOn;
    #endregion

    #region Red Blink
    [Header("RedBlink")]
    [SerializeField] private Animator redBlinkAnim;
    [SerializeField] private AnimationCallbackComponent redBlinkFinishCallbackComponent;
    #endregion

    #region Vital Glass Shattering
    [Header("Impact")]
    [SerializeField] private ParticleSystem impactPs;
    [SerializeField] private ImpactPsObject[] impactPsObjects;

    private Coroutine impactCr;
    private WaitForSeconds impactWait;
    #endregion

    #region Integrity BlackScreen
    [Header("BlackScreen")]
    [SerializeField] private bool isControlBlackScreen = false;

    private Coroutine blackScreenCr;
    public float blackIntegrity = 1f;
    #endregion

    #region Intensity Indicator
    [Header("Insufficient Indicator (player only)")]
    [SerializeField] private ParticleSystem insuffPowerPs;
    [SerializeField] private ParticleSystem insuffAmmoPs;

    #endregion
    [Header("Test")]
    public float blinkSpeed;

    #region Unity Functions
    void Start()
    {
        if (shieldImg)
        {
            // The shield image gets its own copy of its material, so writing _Hit changes only
            // this image and not every user of the shared material.
            shieldMatInst = new Material(shieldImg.material);
            shieldMatInst.name = shieldImg.material.name + " (Instance)";
            shieldImg.material = shieldMatInst;
        }

        // Built once from impactDuration. WaitForSeconds uses scaled time, unlike the other
        // effects here, which advance on unscaled time.
        impactWait = new WaitForSeconds(impactDuration);
    }

    /// <summary>
    /// SetVitalIntegrityAndPlayEffect(1, 0) can only raise or keep the cached integrity, so it
    /// resets the cache without triggering a blink or an impact.
    /// </summary>
    public void Reset()
    {
        SetShieldActivate(false);
        SetRedBlinkSpeed(0f);
        SetGlassCrack(false);
        SetVitalIntegrityAndPlayEffect(1f, 0f);

        PlayInsufficientAmmo(false);
        PlayInsufficientPower(false);
    }
    #endregion
    #region Shield
    public void PlayShieldHit()
    {
        if (isShieldActivated == false)
            return;

        if (shieldHitCr != null)
            StopCoroutine(shieldHitCr);

        shieldHitCr = StartCoroutine(PlayShieldHitCoroutine());
    }

    /// <summary>
    /// Runs on unscaled time, so the pulse still plays when the time scale is zero. For example, a
    /// 0.2 s duration at 60 fps takes about 12 frames, and Clamp01 keeps the curve input at 1 on
    /// the last frame.
    /// </summary>
    private IEnumerator PlayShieldHitCoroutine()
    {
        var t = 0f;                     //TIMING TIME

        yield return null;

        while (t <= 1f)
        {
            t += Time.unscaledDeltaTime / shieldHitDuration;
            shieldMatInst.SetFloat("_Hit", shieldHitCurve.Evaluate(Mathf.Clamp01(t)));

            yield return null;
        }

        shieldHitCr = null;
    }
    /// <summary>
    /// The flag is updated only on an active object, because a coroutine cannot start on an
    /// inactive one. A call made while inactive is dropped entirely.
    /// </summary>
    public void SetShieldActivate(bool activate)
    {
        if (isActiveAndEnabled == false)
            return;


        if (isShieldActivated == activate)
            return;

        isShieldActivated = activate;

        if (shieldActivateCr != null)
            StopCoroutine(shieldActivateCr);

        shieldActivateCr = StartCoroutine(ShieldActivateCoroutine(activate));
    }

    /// <summary>
    /// Activation starts the image at black and shows it. Multiplying Color.white by the curve
    /// value scales alpha as well as RGB, so the image fades in. Deactivation runs the curve
    /// backwards from 1 and then hides the image.
    /// </summary>
    private IEnumerator ShieldActivateCoroutine(bool activate)
    {
        if (activate)
        {
            shieldImg.color = Color.black;
            shieldImg.gameObject.SetActive(true);
        }

        float t = 0f;                     //TIMING TIME

        yield return null;

        while (t <= 1f)
        {
            t += Time.unscaledDeltaTime / shieldActivateDuration;

            shieldImg.color = Color.white * shieldActivateCurve.Evaluate(Mathf.Clamp01(activate ? t : 1f - t));

            yield return null;
        }

        if (!activate)
        {
            shieldImg.gameObject.SetActive(false);
        }

        shieldActivateCr = null;
    }
    #endregion
    #region GlassCrack
    public void SetGlassCrack(bool isOn)
    {
        if (isActiveAndEnabled == false)
            return;

        if (isGlassCrackOn == isOn)
            return;

        isGlassCrackOn = isOn;
        if (glassCr != null)
            StopCoroutine(glassCr);

        glassCr = StartCoroutine(SetGlassCrackAlphaCoroutine(isOn ? 1f : 0f));
    }

    /// <summary>
    /// Fades from the image's current alpha, so a reversal midway continues from where it was. The
    /// image is shown before a rise, and is hidden at the end only when the final alpha is about 0.
    /// </summary>
    private IEnumerator SetGlassCrackAlphaCoroutine(float targetValue)
    {
        var curve = AnimationCurve.Constant(0f, 0f, 0f);
        var tempCol = glassImg.color;
        var t = 0f;

        var startValue = tempCol.a;

        float currentValue = 0f;

        if (startValue <= targetValue)
        {
            glassImg.gameObject.SetActive(true);
            curve = glassCrackIncreaseCurve;
        }
        else if (startValue > targetValue)
        {
            curve = glassCrackDecreaseCurve;
        }
        else
        {
            yield break;
        }

        yield return null;
        while (t <= 1f)
        {
            t += Time.unscaledDeltaTime / glassCrackDuration;

            currentValue = Mathf.Lerp(startValue, targetValue, curve.Evaluate(Mathf.Clamp01(t)));
            tempCol.a = currentValue;
            glassImg.color = tempCol;

            yield return null;
        }

        glassImg.gameObject.SetActive(!Mathf.Approximately(currentValue, 0f));
        glassCr = null;
    }
    #endregion
    #region RedBlink

    /// <summary>
    /// A speed of 1 or more shows the animator at that speed and clears the finish callback. A
    /// lower speed leaves the animation running and registers a callback that deactivates it, so
    /// the animator speed is never set below 1.
    /// </summary>
    public void SetRedBlinkSpeed(float speed)
    {
        if (Mathf.Approximately(cacheCurrentRedBlinkSpeed, speed))
            return;
        cacheCurrentRedBlinkSpeed = speed;
        
        if(speed >= 1f)
        {
            redBlinkAnim.gameObject.SetActive(true);
            redBlinkFinishCallbackComponent.RegisterCallback1(null);
            redBlinkAnim.speed = speed;
        }
        else
        {
            redBlinkFinishCallbackComponent.RegisterCallback1(() => redBlinkAnim.gameObject.SetActive(false));
        }
    }
    #endregion
    #region Glass Shattering ny PS
    /// <summary>
    /// Each extra particle object is enabled only when the drop reaches its threshold. For example,
    /// thresholds 0.1 and 0.3 with a drop of 0.2 enable only the first.
    /// </summary>
    private void PlayImpactFx(float diffPercent)
    {
        if (isActiveAndEnabled == false)
            return;

        if (impactCr != null)
            StopCoroutine(impactCr);

        foreach (var psObject in impactPsObjects)
        {
            psObject.psObject.SetActive(diffPercent >= psObject.percentDiffThreshold);
        }

        impactCr = StartCoroutine(PlayImpactFxCoroutine());
    }

    private IEnumerator PlayImpactFxCoroutine()
    {
        impactPs.gameObject.SetActive(true);

        // Calling Stop before Play restarts the burst from the beginning when a new impact arrives
        // mid-burst.
        impactPs.Stop();
        impactPs.Play();

        yield return impactWait;

        impactPs.gameObject.SetActive(false);

        impactCr = null;
    }
    #endregion
    #region BlackScreen_integrity

    /// <summary>
    /// Effects fire only when integrity falls below the cached value. A rise just updates the
    /// cache, and a near-equal value returns early.
    /// </summary>
    public void SetVitalIntegrityAndPlayEffect(float currentPercent, float diffPercent)
    {
        if (Mathf.Approximately(cacheCurrentBlackScreenIntegrity, currentPercent))
            return;

        if (currentPercent < cacheCurrentBlackScreenIntegrity)
        {
            PlayBlackScreenBlink(1f);
            PlayImpactFx(diffPercent);
        }

        cacheCurrentBlackScreenIntegrity = currentPercent;
    }

    /// <summary>
    /// Does nothing unless isControlBlackScreen is set in the inspector. The blink writes _Hit on
    /// the persistent full-screen effect, scaled by maxValue.
    /// </summary>
    private void PlayBlackScreenBlink(float maxValue = 1f)
    {
        if (isActiveAndEnabled == false)
            return;

        if (isControlBlackScreen == false)
            return;

        if (blackScreenCr != null)
            StopCoroutine(blackScreenCr);

        blackScreenCr = StartCoroutine(BlackScreenBlinkCoroutine(maxValue));
    }

    private IEnumerator BlackScreenBlinkCoroutine(float maxValue)
    {
        var t = 0f;                     //TIMING TIME

        yield return null;

        while (t <= 1f)
        {
            t += Time.unscaledDeltaTime / blackScreenBlinkDuration;
            PersistencePanel.Inst.FullScreenVFX.SetBlackScreenValue("_Hit",
                maxValue * blackScreenBlinkCurve.Evaluate(Mathf.Clamp01(t)));

            yield return null;
        }

        blackScreenCr = null;
    }
    #endregion

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    #region Intensity
    public void PlayInsufficientPower(bool isOn)
    {
        if (insuffPowerPs == null)
            return;

        // Play is skipped while the system is already playing, so repeated calls do not restart
        // the loop.
        if (isOn)
        {
            if (insuffPowerPs.isPlaying)
            {
                return;
            }
            insuffPowerPs.Play();
        }
        else
        {
            insuffPowerPs.Stop();
        }
    }
    public void PlayInsufficientAmmo(bool isOn)
    {
        if (insuffAmmoPs == null)
            return;

        if (isOn)
        {
            if (insuffAmmoPs.isPlaying)
            {
                return;
            }
            insuffAmmoPs.Play();
        }
        else
        {
            insuffAmmoPs.Stop();
        }
    }
    #endregion
}
