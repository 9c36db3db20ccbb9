/*
 * Drives a panel that shows, for one airship and one facing, which firing chains its weapons use,
 * plus potency, firing arcs, power and ammo. SetupPanel wires the chain group and the detail
 * toggles, then OnChangePreset picks the first facing that has weapons and calls
 * ChangeOrientationType. That method updates the label and toggle at once and defers the real
 * refresh to the end of the frame. There each detail toggle is enabled or disabled from the
 * airship's weapons, and UpdateFiringArcAndPotency recomputes all totals. All of these read
 * tmpAirship, stored in SetupPanel.
 */
using PluggableAI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FiringChainWithDetailPanel : MonoBehaviour
{
    [SerializeField] private FiringChainGroup firingChainGroup;
    [SerializeField] private FiringChainWithDetailToggle[] firingChainWithDetailToggles;

    [SerializeField] private Toggle[] presetToggles;
    [SerializeField] private Toggle[] orientationToggles;
    [SerializeField] private TextMeshProUGUI presetText;
    [SerializeField] private TextMeshProUGUI orientationText;
    [SerializeField] private TextMeshProUGUI totalFirePowerText;
    [SerializeField] private TextMeshProUGUI totalPowerText;
    [SerializeField] private TextMeshProUGUI totalAmmoText;

    /// <summary>
    /// One arc display per hull section, shown only when that section's potency is non-zero.
    /// </summary>
    [SerializeField] private CircularBarElement bowRange, sternRange, starboardRange, portRange;

    public FiringChainGroup FiringChainGroup { get => firingChainGroup; }
    public Toggle[] PresetToggles { get => presetToggles; set => presetToggles = value; }

    /// <summary>
    /// Airship from the last SetupPanel call; every refresh reads from it.
    /// </summary>
    private Airship tmpAirship;
    /// <summary>
    /// These maxima are reset on each refresh of the arcs and potency.
    /// </summary>
    private int bowMaxArc = 0;
    private int portMaxArc = 0;
    private int starboardMaxArc = 0;
    private int sternMaxArc = 0;
    private float directFirePotency = 0f;
    private float missilePotency = 0f;
    private float torpedoPotency = 0f;
    private float minePotency = 0f;

    /// <summary>
    /// Facing on display; starts as Starboard and keeps its value when the airship has no weapons
    /// at all.
    /// </summary>
    public OrientationTypes currentOrientationType = OrientationTypes.Starboard;
    /// <summary>
    /// tmpAirship is stored before OnChangePreset, which reads it. presetIndex must be a valid
    /// index when presetToggles is non-empty. Preset toggles are set without notify, so their own
    /// callbacks do not fire.
    /// </summary>
    public void SetupPanel(Airship airship,int presetIndex)
    {
        firingChainGroup.SetupFiringChain(airship);
        firingChainGroup.BindingAllToggleCallback(ChangeOrientationType);
        if (presetToggles.Length > 0)
        {
            presetToggles[presetIndex].SetIsOnWithoutNotify(true);
        }
        tmpAirship = airship;
        foreach (var s in firingChainWithDetailToggles)
        {
            // Each detail toggle reports user changes straight to the chain group.
            s.BindingCallbackOnToggle(firingChainGroup.SetToggle);
        }
        OnChangePreset(presetIndex);
    }

    /// <summary>
    /// Scans Bow, Starboard, Stern, Port in that order and stops at the first facing with any
    /// weapon; weapons only on Port and Stern select Stern.
    /// </summary>
    private void CheckAvailableWeaponOrientation(Airship airship)
    {
        var weps = airship.PartSystem.GetWeaponParts();
        List<OrientationTypes> orientationPriorities = new List<OrientationTypes>()
        {
            OrientationTypes.Bow, OrientationTypes.Starboard, OrientationTypes.Stern, OrientationTypes.Port
        };
        for (var i = 0; i < orientationPriorities.Count; i++)
        {
            var priority = orientationPriorities[i];
            foreach (var weapon in weps)
            {
                if (weapon.OrientationType == priority)
                {
                    currentOrientationType = priority;
                    return;
                }
            }
        }
    }

    public void SetupFiringChainToggle(FiringChainTypes[] firingChains)
    {
        firingChainGroup.SetupFiringChainToggle(firingChains);
    }

    public void OnChangePreset(int index)
    {
        var preset = "";
        // Indexes 0 to 4 select the keys i to v, appended to the localized title.
        switch (index)
        {
            case 0:
                preset = "i"; break;
            case 1:
                preset = "ii";
                break;
            case 2:
                preset = "iii";
                break;
            case 3:
                preset = "iv";
                break;
            case 4:
                preset = "v";
                break;
        }
        presetText.text = LocalizationManager.Inst.GetLocalizedValue("hangar_firingchain") + LocalizationManager.Inst.GetLocalizedValue(preset);
        // Each preset change resets the facing to the priority one instead of keeping the last
        // chosen facing.
        CheckAvailableWeaponOrientation(tmpAirship);
        ChangeOrientationType(currentOrientationType);
    }

    public void ChangeOrientationType_FromToggleGameObject(int enumIndex)
    {
        ChangeOrientationType((OrientationTypes)enumIndex);
    }

    /// <summary>
    /// Called directly and from the chain group's toggle callback; every call starts its own
    /// deferred refresh.
    /// </summary>
    public void ChangeOrientationType(OrientationTypes orientationType)
    {
        orientationText.text = LocalizationManager.Inst.GetLocalizedValue(orientationType.ToString());
        currentOrientationType = orientationType;
        StartCoroutine(ChangeOrientationTypeOnEndFrame(orientationType));
        // The enum's integer value indexes orientationToggles, so the array must follow the enum's
        // order.
        orientationToggles[(int)orientationType].SetIsOnWithoutNotify(true);
    }

    public IEnumerator ChangeOrientationTypeOnEndFrame(OrientationTypes orientationType)
    {
        yield return new WaitForEndOfFrame();
        // The deferred refresh is skipped when there is no airship or part system yet.
        if (tmpAirship != null && tmpAirship.PartSystem != null)
        {
            var weps = tmpAirship.PartSystem.GetWeaponParts();
            foreach (var s in firingChainWithDetailToggles)
            {
                // Flags value of the chains assigned to this facing; the toggle uses it to show
                // whether its own type is included.
                var firingChain = tmpAirship.StateController.GetFiringChain(orientationType);
                s.ChangeOrientationType(orientationType);
                // Each toggle is first disabled, then enabled only if some weapon on this facing
                // has exactly its chain type.
                s.SetFiringchainActive(false, firingChain);
                foreach (var wep in weps)
                {
                    if (wep.OrientationType == orientationType
                        && wep.FiringChainType == s.FiringChainType)
                    {
                        s.SetFiringchainActive(true, firingChain);
                        break;
                    }
                }
            }
            UpdateFiringArcAndPotency();
        }
    }

    /// <summary>
    /// Has no null check on tmpAirship, so SetupPanel must have run before a direct call; the
    /// coroutine path checks it.
    /// </summary>
    public void UpdateFiringArcAndPotency()
    {
        // Accumulators are zeroed so each refresh starts from scratch.
        directFirePotency = 0.0f;
        missilePotency = 0.0f;
        torpedoPotency = 0.0f;
        minePotency = 0.0f;
        bowMaxArc = 0;
        portMaxArc = 0;
        starboardMaxArc = 0;
        sternMaxArc = 0;

        // Section potencies are truncated to int; 0.7 becomes 0, which hides that section's arc
        // display below.
        var potencyBow = (int)tmpAirship.PerformanceSystem.GetFinalPotencyOfSection(OrientationTypes.Bow);
        var potencyPort = (int)tmpAirship.PerformanceSystem.GetFinalPotencyOfSection(OrientationTypes.Port);
        var potencyStarboard = (int)tmpAirship.PerformanceSystem.GetFinalPotencyOfSection(OrientationTypes.Starboard);
        var potencyStern = (int)tmpAirship.PerformanceSystem.GetFinalPotencyOfSection(OrientationTypes.Stern);
        // Per-type potency is summed only for the current facing, while the arc maximum is kept
        // for every facing; bow weapons with arcs 90 and 120 give bowMaxArc 120.
        foreach (var wep in tmpAirship.PartSystem.GetWeaponParts())
        {
            CheckToUpdatePotency(wep);
            switch (wep.OrientationType)
            {
                case OrientationTypes.Bow:
                    if (bowMaxArc < wep.BaseFiringArc) bowMaxArc = wep.BaseFiringArc;
                    break;
                case OrientationTypes.Port:
                    if (portMaxArc < wep.BaseFiringArc) portMaxArc = wep.BaseFiringArc;
                    break;
                case OrientationTypes.Starboard:
                    if (starboardMaxArc < wep.BaseFiringArc) starboardMaxArc = wep.BaseFiringArc;
                    break;
                case OrientationTypes.Stern:
                    if (sternMaxArc < wep.BaseFiringArc) sternMaxArc = wep.BaseFiringArc;
                    break;
            }
        }

        bowRange.gameObject.SetActive(potencyBow != 0);
        bowRange.SetupIntegrityValue(potencyBow, 0);
        bowRange.InitArc(bowMaxArc);
        portRange.gameObject.SetActive(potencyPort != 0);
        portRange.SetupIntegrityValue(potencyPort, 0);
        portRange.InitArc(portMaxArc);
        starboardRange.gameObject.SetActive(potencyStarboard != 0);
        starboardRange.SetupIntegrityValue(potencyStarboard, 0);
        starboardRange.InitArc(starboardMaxArc);
        sternRange.gameObject.SetActive(potencyStern != 0);
        sternRange.SetupIntegrityValue(potencyStern, 0);
        sternRange.InitArc(sternMaxArc);

        foreach (var s in firingChainWithDetailToggles)
        {
            switch (s.FiringChainType)
            {
                // The combined DirectFire|Missile toggle gets no potency value here.
                case FiringChainTypes.DirectFire | FiringChainTypes.Missile:
                    break;
                case FiringChainTypes.DirectFire:
                    s.UpdatePotency((int)directFirePotency);
                    break;
                case FiringChainTypes.Missile:
                    s.UpdatePotency((int)missilePotency);
                    break;
                case FiringChainTypes.Torpedo:
                    s.UpdatePotency((int)torpedoPotency);
                    break;
                case FiringChainTypes.Mine:
                    s.UpdatePotency((int)minePotency);
                    break;
            }
        }

        // Shown as per-volley/storage with current-culture grouping; 1200 and 1000 give
        // "1,200/1,000" in English and turn red because use exceeds storage.
        totalPowerText.text = tmpAirship.PerformanceSystem.GetTotalPowerPerVolley().ToString("N0") + "/" + tmpAirship.PerformanceSystem.GetTotalPowerStorage().ToString("N0");
        if (tmpAirship.PerformanceSystem.GetTotalPowerPerVolley() > tmpAirship.PerformanceSystem.GetTotalPowerStorage())
            totalPowerText.color = Color.red;
        else totalPowerText.color = Color.black;
        totalAmmoText.text = tmpAirship.PerformanceSystem.GetTotalAmmoPerVolley().ToString("N0") + "/" + tmpAirship.PerformanceSystem.GetTotalAmmoStorage().ToString("N0");

        if (tmpAirship.PerformanceSystem.GetTotalAmmoPerVolley() > tmpAirship.PerformanceSystem.GetTotalAmmoStorage())
            totalAmmoText.color = Color.red;
        else totalAmmoText.color = Color.black;
        // The headline fire power is the section total for the current facing, not the sum of the
        // per-type values.
        switch (currentOrientationType)
        {
            case OrientationTypes.Bow:
                totalFirePowerText.text = potencyBow.ToString();
                break;
            case OrientationTypes.Port:
                totalFirePowerText.text = potencyPort.ToString();
                break;
            case OrientationTypes.Starboard:
                totalFirePowerText.text = potencyStarboard.ToString();
                break;
            case OrientationTypes.Stern:
                totalFirePowerText.text = potencyStern.ToString();
                break;
        }
    }

    /// <summary>
    /// Uses equality, so only weapons on the current facing whose chain type is exactly DirectFire,
    /// Missile or Torpedo add to a total.
    /// </summary>
    private void CheckToUpdatePotency(WeaponPart tur)
    {
        if (tur.OrientationType == currentOrientationType)
        {
            if (tur.FiringChainType == FiringChainTypes.DirectFire)
            {
                directFirePotency += tur.GetPotency();
            }
            else if (tur.FiringChainType == FiringChainTypes.Missile)
            {
                missilePotency += tur.GetPotency();
            }
            else if (tur.FiringChainType == FiringChainTypes.Torpedo)
            {
                torpedoPotency += tur.GetPotency();
            }
        }
    }
}
