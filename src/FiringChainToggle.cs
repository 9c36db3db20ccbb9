/*
 * One firing chain button for a single orientation and chain type. Turning it on or off sets or
 * clears that chain on the airship's state controller. The optional callback is then told the
 * orientation. In Battle mode, weapon reports collected through AddWeaponStatus during a frame are
 * turned into a fill ratio and colours by UpdateVisual, which then resets the counters for the
 * next frame. SetupAirship must be called before the toggle can change value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FiringChainToggle : MonoBehaviour
{
    [SerializeField]
    Toggle toggle;
    [SerializeField]
    private Image readyCountFill;

    [SerializeField]
    private PluggableAI.FiringChainTypes firingChainType;
    [SerializeField]
    OrientationTypes orientationType;

    /// <summary>
    /// These per-frame accumulators are filled by AddWeaponStatus and cleared by UpdateVisual.
    /// </summary>
    float totalPercentValue;
    private int readyWeaponCount;
    int allWeaponCount;
    /// <summary>
    /// Starts false and only becomes true through UpdateVisual's reset, so the first frame cannot
    /// report all weapons destroyed.
    /// </summary>
    bool allWeaponDestroyed;

    FiringChainGroup.Mode mode;

    Airship currentAirship;

    private OnToggleChangeValueCallback callbackOnToggle;

    public OrientationTypes OrientationType
    {
        get
        {
            return orientationType;
        }
    }
    public PluggableAI.FiringChainTypes FiringChainType
    {
        get
        {
            return firingChainType;
        }
    }

    public bool IsAvailable
    {
        get
        {
            return gameObject.activeInHierarchy;
        }
    }

    public Toggle ToggleComp
    {
        get
        {
            return toggle;
        }
    }

    Color toggleOffCol = new Color(0.4f, 0.4f, 0.4f, 1.0f);
    Color toggleOnCol = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    Color readyFillOffCol = new Color(0.0f, 0.5f, 0.0f, 1.0f);
    Color readyFillOnCol = new Color(0.0f, 1.0f, 0.0f, 1.0f);
    Color weaponsDestroyedCol = new Color(0.5f, 0.0f, 0.0f, 1.0f);
    Color targetColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    public void SetupAirship(Airship airship)
    {
        currentAirship = airship;
    }

    public void SetupToggle(PluggableAI.FiringChainTypes firingChain, FiringChainGroup.Mode mode)
    {
        // Shows whether this chain's bit is set in the airship's flag set, without firing toggle
        // listeners.
        var hasFlag = firingChain.HasFlag(firingChainType);
        toggle.SetIsOnWithoutNotify(hasFlag);

        this.mode = mode;
        if (mode == FiringChainGroup.Mode.Battle)
        {
            readyCountFill.gameObject.SetActive(true);
        }
        else
        {
            readyCountFill.gameObject.SetActive(false);
            UpdateImagesColor();
        }

    }

    public void OnToggleChangeValue(bool isOn)
    {
        if (isOn)
        {
            currentAirship.StateController.SetFiringChain(orientationType, firingChainType);
        }
        else
        {
            currentAirship.StateController.UnsetFiringChain(orientationType, firingChainType);
        }

        callbackOnToggle?.Invoke(orientationType);

        if (mode == FiringChainGroup.Mode.ShipEditor)
        {
            UpdateImagesColor();
        }
    }

    /// <summary>
    /// The ratio is inverted into readiness, so 0.25 cooldown left becomes 0.75. A weapon counts as
    /// ready only when its cooldown is 0. The &amp;= keeps the flag true only if every reported
    /// weapon is destroyed.
    /// </summary>
    public void AddWeaponStatus(float cooldownRatio, bool isDestroyed)
    {
        cooldownRatio = 1.0f - cooldownRatio;
        if (cooldownRatio >= 1.0f)
        {
            readyWeaponCount++;
        }
        totalPercentValue += cooldownRatio;
        allWeaponDestroyed &= isDestroyed;
        allWeaponCount++;
    }

    /// <summary>
    /// Example: with 3 weapons reported and 2 ready, the fill is 2/3 ≈ 0.67. If no weapons reported
    /// this frame, the method returns early and the counters are kept.
    /// </summary>
    public void UpdateVisual()
    {
        if (allWeaponCount == 0)
        {
            return;
        }

        if (allWeaponDestroyed)
        {
            readyCountFill.fillAmount = 0;
        }
        else
        {
            readyCountFill.fillAmount = (float)readyWeaponCount / (float)allWeaponCount;
        }

        UpdateImagesColor();

        //reset value
        readyWeaponCount = 0;
        totalPercentValue = 0;
        allWeaponDestroyed = true;
        allWeaponCount = 0;
    }

    void UpdateImagesColor()
    {
        // In Battle, the background is white when on and grey when off, and dark red overrides
        // both when all weapons are destroyed. The editor uses green shades instead.
        if (mode == FiringChainGroup.Mode.Battle)//update toggle bg color
        {
            targetColor = toggle.isOn ? toggleOnCol : toggleOffCol;
            targetColor = allWeaponDestroyed ? weaponsDestroyedCol : targetColor;
        }
        else
        {
            targetColor = toggle.isOn ? readyFillOnCol : readyFillOffCol;
        }

        // Colours are compared before assigning, which avoids marking the graphic dirty every
        // frame.
        if (toggle.image.color != targetColor)
        {
            toggle.image.color = targetColor;
        }

        targetColor = toggle.isOn ? readyFillOnCol : readyFillOffCol;

        if (readyCountFill.color != targetColor)
        {
            readyCountFill.color = targetColor;
        }
    }
    /// <summary>
    /// Replaces any previously bound callback; only one is kept.
    /// </summary>
    public void BindingCallbackOnToggle(OnToggleChangeValueCallback callbackOnToggleIn)
    {
        callbackOnToggle = callbackOnToggleIn;
    }
}
