/*
 * Shows an on-canvas marker over a weapon's current target and drives the animator's ReloadReady
 * float from the weapon's reload progress. Init subscribes to the ship's firing chain updates,
 * unsubscribing first so repeated calls leave one handler, and seeds the arc state from all four
 * orientations. UpdateFiringChainData keeps only the flag for this weapon's orientation. Update
 * shows the marker at 0.6 alpha only when there is a target and the arc is active. Otherwise it
 * hides the marker and homes it on the owner ship. In both cases it eases position and reload
 * value toward their goals.
 */
using UnityEngine;
using UnityEngine.UI;
using PluggableAI;

public class TargetingIndicator : MonoBehaviour
{    
    [SerializeField] RectTransform rt;
    [SerializeField] Animator anim;
    [SerializeField] CanvasGroup cGroup;
    [SerializeField] Image[] imgsToTint;

    Airship ownerAirship;
    WeaponPart weaponPart;
    int reloadReadyParam;

    RectTransform parentCanvasRt;
    Color currentColor;

    [SerializeField][Header("Debug")] bool isInit;

    [SerializeField] float currentReloadVal;

    [SerializeField][Header("test")] bool testMode;
    [Range(0,1)] [SerializeField] float testVal;
    [SerializeField] bool testEnoughBullet;

    bool isFiringArcActive;

    void Start()
    {
        // Start runs before the first Update, so the hash is ready before either animator write.
        this.reloadReadyParam = Animator.StringToHash("ReloadReady");
    }

    public void Init(Airship in_ownerAirship, WeaponPart in_weaponPart, RectTransform in_parentCanvasRt)
    {
        this.ownerAirship = in_ownerAirship;
        this.weaponPart = in_weaponPart;
        this.parentCanvasRt = in_parentCanvasRt;

        this.cGroup.alpha = 0;
        this.isInit = true;

        this.ownerAirship.ShipEventSystem.onFiringChainUpdate -= UpdateFiringChainData;
        this.ownerAirship.ShipEventSystem.onFiringChainUpdate += UpdateFiringChainData;
        UpdateFiringChainData(this.ownerAirship.StateController.GetFiringChain(OrientationTypes.Bow),
            this.ownerAirship.StateController.GetFiringChain(OrientationTypes.Port),
            this.ownerAirship.StateController.GetFiringChain(OrientationTypes.Starboard),
            this.ownerAirship.StateController.GetFiringChain(OrientationTypes.Stern));
    }
    
    void Update()
    {
        // testMode feeds the inspector value straight to the animator and skips tracking.
        if(testMode)
        {
            this.anim.SetFloat(this.reloadReadyParam, testVal);
            return;
        }

        if(this.isInit == false)
        {
            return;
        }

        var shipIndicatorTarget = this.weaponPart.GetCurrentWeaponTarget();
        Transform targetTr = null;

        if (shipIndicatorTarget == null || this.isFiringArcActive == false)
        {
            this.cGroup.alpha = 0;
            if(this.ownerAirship == null)
            {
                return;
            }
            // Homing on the owner ship while hidden means the marker slides from the ship when a
            // target appears.
            targetTr = this.ownerAirship.transform;
        }
        else
        {
            this.cGroup.alpha = 0.6f;
            targetTr = shipIndicatorTarget.transform;
        }        

        // Frame-rate based smoothing factor. At 60 fps, dt of about 0.0167 gives 0.5, which closes
        // half the gap each frame. At 30 fps or lower it clamps to 1 and snaps.
        float alpha = Mathf.Clamp01(Time.unscaledDeltaTime * 30);
        float reloadRatio = 1- this.weaponPart.GetReloadTimeRatio();
        // The goal is 1 minus the weapon's reload ratio, eased by alpha and clamped to 0..1.
        this.currentReloadVal = Mathf.Clamp01(this.currentReloadVal + (reloadRatio - this.currentReloadVal) * alpha);

        this.anim.SetFloat(this.reloadReadyParam, this.currentReloadVal);

        Vector2 newPos = BaseFloatingText.WorldToCanvasPosition(this.parentCanvasRt, CameraManager.Inst.MainCamera, targetTr.position);
        this.rt.anchoredPosition += (newPos - this.rt.anchoredPosition) * alpha;
    }

    void UpdateFiringChainData(FiringChainTypes firingBow, FiringChainTypes firingPort, FiringChainTypes firingStarboard, FiringChainTypes firingStern)
    {
        // The weapon's arc is active when the chain for its orientation includes its chain type.
        // Enum.HasFlag returns true when that type's value is zero.
        switch(this.weaponPart.OrientationType)
        {
            case OrientationTypes.Bow:
                this.isFiringArcActive = firingBow.HasFlag(this.weaponPart.FiringChainType);
                break;
            case OrientationTypes.Starboard:
                this.isFiringArcActive = firingStarboard.HasFlag(this.weaponPart.FiringChainType);
                break;
            case OrientationTypes.Stern:
                this.isFiringArcActive = firingStern.HasFlag(this.weaponPart.FiringChainType);
                break;
            case OrientationTypes.Port:
                this.isFiringArcActive = firingPort.HasFlag(this.weaponPart.FiringChainType);
                break;
        }
    }
}
