/*
 * Shows one firing chain type in the panel: whether it is usable on the current facing and whether
 * it is selected. User changes go out through a bound callback, together with the facing and the
 * chain type.
 */
using PluggableAI;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FiringChainWithDetailToggle : MonoBehaviour
{
    [SerializeField] private Toggle toggle;
    [SerializeField] private FiringChainTypes firingChainType;
    [SerializeField] private TextMeshProUGUI firePowerText;
    [SerializeField] private Image bgImage;

    [SerializeField] private GameObject[] activateObjGrp;
    [SerializeField] private GameObject[] inactivateObjGrp;

    [SerializeField] private Sprite activeSprite, inactiveSprite;

    public FiringChainTypes FiringChainType { get => firingChainType; }
    public OrientationTypes currentOrientationType;

    /// <summary>
    /// Set by BindingCallbackOnToggle; until then a toggle change only updates the sprite.
    /// </summary>
    private OnFiringChainToggleChangeValueCallback callbackOnToggle = null;

    public void SetFiringchainActive(bool isActive, FiringChainTypes firingChain)
    {
        // Disabling the Toggle component stops user interaction while the chain is unusable.
        toggle.enabled = isActive;
        foreach (var s in activateObjGrp)
        {
            s.SetActive(isActive);
        }
        foreach (var s in inactivateObjGrp)
        {
            s.SetActive(!isActive);
        }
        if (isActive)
        {
            // Flag test: with firingChain DirectFire|Torpedo, a Torpedo toggle shows on and a
            // Missile toggle shows off.
            var contains = firingChain.HasFlag(firingChainType);
            // Setting it without notify keeps onValueChanged listeners from firing when the state
            // is restored.
            toggle.SetIsOnWithoutNotify(contains);
            if (contains)
            {
                bgImage.sprite = activeSprite;
            }
            else
            {
                bgImage.sprite = inactiveSprite;
            }
        }
        else
        {
            bgImage.sprite = inactiveSprite;
        }
    }

    public void OnToggleChangeValue()
    {
        if (toggle.isOn)
        {
            bgImage.sprite = activeSprite;
        }
        else
        {
            bgImage.sprite = inactiveSprite;
        }
        // Passes the facing last given by ChangeOrientationType, so the panel must set it before
        // the user can toggle.
        callbackOnToggle?.Invoke(currentOrientationType,firingChainType, toggle.isOn);
    }

    public void ChangeOrientationType(OrientationTypes orientationType)
    {
        currentOrientationType = orientationType;
    }

    public void BindingCallbackOnToggle(OnFiringChainToggleChangeValueCallback callbackOnToggleIn)
    {
        callbackOnToggle = callbackOnToggleIn;
    }

    public void UpdatePotency(int potency)
    {
        // Invariant culture gives fixed grouping: 12345 shows as "12,345" whatever the player's
        // locale.
        firePowerText.text = potency.ToString("N0", CultureInfo.InvariantCulture);
    }
}
