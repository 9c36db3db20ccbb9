/*
 * Connects an airship's weapons to a palette of firing chain toggles. Setup waits until end of
 * frame. It shows only the toggles whose orientation and firing chain type match at least one
 * weapon part, and indexes them by those two values. After that, callers report each weapon
 * through AddWeaponStatus and then call UpdateFiringCooldown once to turn the accumulated counts
 * into visuals. Mode decides whether toggles show readiness fill (Battle) or only on/off colours
 * (ShipEditor).
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FiringChainGroup : MonoBehaviour
{
    public enum Mode
    {
        Battle, ShipEditor
    }

    [Header("Config")]
    [SerializeField] private Mode mode;

    [SerializeField, Header("Weapon palette")] private FiringChainToggle[] firingChainToggles;
    public FiringChainToggle[] FiringChainToggles
    {
        get
        {
            return firingChainToggles;
        }
        set
        {
            firingChainToggles = value;
        }
    }

    /// <summary>
    /// Holds only toggles that matched a weapon; firingChainToggles may contain hidden ones.
    /// </summary>
    Dictionary<OrientationTypes, Dictionary<PluggableAI.FiringChainTypes, FiringChainToggle>> firingChainDict;

    public void SetupFiringChain(Airship airship)
    {
        // Coroutines cannot start on an inactive object, so setup is skipped while hidden.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        StartCoroutine(SetupFiringChainOnEndFrame(airship));
    }

    public IEnumerator SetupFiringChainOnEndFrame(Airship airship)
    {
        yield return new WaitForEndOfFrame();

        var weaponParts = airship.PartSystem.GetWeaponParts();

        // Rebuilt on every setup, so toggles from a previous airship are dropped.
        firingChainDict = new Dictionary<OrientationTypes, Dictionary<PluggableAI.FiringChainTypes, FiringChainToggle>>();

        foreach (var firingChainToggle in firingChainToggles)
        {
            // Hiding the toggle first makes activeInHierarchy false below. The first matching
            // weapon therefore registers and shows it, and break stops any further work for that
            // toggle.
            firingChainToggle.gameObject.SetActive(false);
            var firingFlags = airship.StateController.GetFiringChain(firingChainToggle.OrientationType);
            firingChainToggle.SetupAirship(airship);
            firingChainToggle.SetupToggle(firingFlags, mode);

            foreach (var weapon in weaponParts)
            {
                if (!firingChainToggle.gameObject.activeInHierarchy && weapon.OrientationType == firingChainToggle.OrientationType && weapon.FiringChainType == firingChainToggle.FiringChainType)
                {
                    if (!firingChainDict.ContainsKey(weapon.OrientationType))
                    {
                        firingChainDict.Add(weapon.OrientationType, new Dictionary<PluggableAI.FiringChainTypes, FiringChainToggle>());
                    }

                    // Two toggles with the same orientation and chain type would throw here on the
                    // duplicate key.
                    firingChainDict[weapon.OrientationType].Add(firingChainToggle.FiringChainType, firingChainToggle);

                    firingChainToggle.gameObject.SetActive(true);
                    break;
                }
            }
        }
    }

    public void SetupFiringChainToggle(PluggableAI.FiringChainTypes[] firingChains)
    {
        foreach (var firingChainToggle in firingChainToggles)
        {
            // firingChains is indexed by the orientation enum's integer value, so it needs one
            // entry per orientation value used.
            var firingFlags = firingChains[(int)firingChainToggle.OrientationType];
            firingChainToggle.SetupToggle(firingFlags, mode);
        }
    }

    public void AddWeaponStatus(OrientationTypes orientationType, PluggableAI.FiringChainTypes firingChainType, float cooldownRatio, bool isDestroyed)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // Reports that arrive before the end-of-frame setup has run are dropped.
        if (firingChainDict == null)
        {
            return;
        }

        // A pair with no matching toggle throws KeyNotFoundException.
        firingChainDict[orientationType][firingChainType].AddWeaponStatus(cooldownRatio, isDestroyed);
    }

    public void UpdateFiringCooldown()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        foreach (var firingChainToggle in firingChainToggles)
        {
            if (!firingChainToggle.IsAvailable)
            {
                continue;
            }

            firingChainToggle.UpdateVisual();
        }
    }

    public void BindingAllToggleCallback(OnToggleChangeValueCallback callbackOnToggleIn)
    {
        foreach (var firingChainToggle in firingChainToggles)
        {
            firingChainToggle.BindingCallbackOnToggle(callbackOnToggleIn);
        }
    }

    public void SetToggle(OrientationTypes orientationType, PluggableAI.FiringChainTypes firingChainType, bool isOn)
    {
        foreach (var firingChainToggle in firingChainToggles)
        {
            if (orientationType == firingChainToggle.OrientationType && firingChainType == firingChainToggle.FiringChainType)
            {
                // Setting isOn directly raises the Toggle's onValueChanged, unlike the silent
                // SetIsOnWithoutNotify used in SetupToggle.
                firingChainToggle.ToggleComp.isOn = isOn;
            }
        }
    }
}
