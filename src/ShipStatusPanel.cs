/*
 * Fills a ship status panel of text fields and bars from the ship that an AirshipPointer resolves
 * to. SetupAirshipPointer must run first, because every other method reads the ship through that
 * pointer. SetupTotalPerformanceGUI writes design totals and sets each bar's range.
 * UpdateCurrentPerformanceGUI then overwrites the texts and bar values with live part counts and
 * resources. PreviewStatsChange builds a throwaway part to show how equipping or removing it would
 * move the totals, and CancelPreview destroys that part and rebuilds the totals view. barStyle
 * picks the ship editor layout, which shows plain totals, or a working/total layout for every
 * other style.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;
using TMPro;

[Obsolete("Migrating to ShipStatusGrp.cs")]
public class ShipStatusPanel : MonoBehaviour
{
    /// <summary>
    /// Source of the ship for every method here; it stays null until SetupAirshipPointer is called.
    /// </summary>
    private AirshipPointer currentPointer;
    [SerializeField]
    private TextMeshProUGUI commandText, powerPlantText, repairText, shieldGenText, engineText, turningText, maxSpeedText,
                            observationText, weightText, cargoSlotText;
    [SerializeField]
    private BarElement shieldBar, integrityBar, engineBar, moraleBar, powerBar, ammoBar, supplyBar, potencyBar, crewBar;

    [Header("Parameter")]
    [SerializeField]
    private BarElement.EBarElementStyle barStyle;
    [SerializeField]
    private Transform previewPartParent;
    private int currentHash = 0;
    /// <summary>
    /// Holds at most one preview part, because each new preview destroys the previous one first.
    /// </summary>
    private GenericPart previewPart;

    public void SetupAirshipPointer(AirshipPointer airship) 
    {
        currentPointer = airship;
    }

    public void SetupTotalPerformanceGUI()
    {
        Airship ship = currentPointer.GetShip();
        // With no SceneController in the scene, the mode falls back to ShipEditor, so morale
        // regeneration below is still computed for some mode.
        AbstractGameModeController.GameMode currentGameMode = SceneController.Inst != null? SceneController.Inst.GetCurrentGameMode(): AbstractGameModeController.GameMode.ShipEditor; 

        List<PowerPlantPart> powerPlantParts = ship.PartSystem.GetPowerPlantParts();

        string maxCommandPart = ship.PartSystem.GetCommandParts().Count.ToString();

        // At setup, outside the editor, every part is shown as working (for example "3/3");
        // UpdateCurrentPerformanceGUI later replaces these with real working counts.
        if(barStyle != BarElement.EBarElementStyle.ShipEditor)
        {
            commandText.text = maxCommandPart + "/" + maxCommandPart;
            powerPlantText.text = powerPlantParts.Count.ToString() + "/" + powerPlantParts.Count.ToString();
            // Three fields in this layout: a leading 0, the current repair teams and the total
            // repair teams, for example "0/2/4".
            repairText.text = "0/" + ship.PerformanceSystem.CurrentRepairTeam.ToString() + "/" + ship.PerformanceSystem.GetTotalRepairTeam().ToString();
        }
        else
        {
            commandText.text = maxCommandPart;
            powerPlantText.text = powerPlantParts.Count.ToString();
            repairText.text = ship.PerformanceSystem.GetTotalRepairTeam().ToString();
        }

        List<ProtectionPart> protectParts = ship.PartSystem.GetProtectionParts();
        int shieldPartCount = 0;

        foreach (ProtectionPart part in protectParts)
        {
            // Only protection parts with an active shield count as shield generators, both here
            // and in the live update.
            if (part.IsShieldActivate)
            {
                shieldPartCount += 1;
            }
        }
        if (barStyle != BarElement.EBarElementStyle.ShipEditor)
        {
            shieldGenText.text = shieldPartCount.ToString() + "/" + shieldPartCount.ToString();
        }
        else
        {
            shieldGenText.text = shieldPartCount.ToString();
        }

        string maxEngineCount = ship.PartSystem.GetEngineParts().Count.ToString();
        // The max turn value is divided by 6 and printed with two decimals before the localized
        // per-minute unit; for example, 30 shows as "5.00".
        turningText.text = (ship.PerformanceSystem.GetMaxTurn()/6f).ToString("F2")+" "+LocalizationManager.Inst.GetLocalizedValue("metric_roundpermin");
        if (barStyle != BarElement.EBarElementStyle.ShipEditor)
        {
            engineText.text = maxEngineCount + "/" + maxEngineCount;
            // Outside the editor, the current cargo space is shown, while the editor branch shows
            // the total cargo space.
            cargoSlotText.text = ship.PerformanceSystem.GetCurrentCargoSpace().ToString();
        }
        else
        {
            engineText.text = maxEngineCount;
            cargoSlotText.text = ship.PerformanceSystem.GetTotalCargoSpace().ToString();
        }
        
        maxSpeedText.text = ShipDetailPanel.ConvertMPStokmh(ship.PerformanceSystem.GetMaxForwardSpeed()).ToString("F2") + " " + LocalizationManager.Inst.GetLocalizedValue("metric_kilometerhour");
        observationText.text = "<style=\"red_wip\">N/A</style>";
        // "N0" with the invariant culture rounds to a whole number with comma group separators;
        // for example, 12345.6 prints as "12,346".
        weightText.text = ship.PerformanceSystem.ActualShipMass.ToString("N0",CultureInfo.InvariantCulture) + " " + LocalizationManager.Inst.GetLocalizedValue("metric_kilogram");

        //Main render
        shieldBar.SetCanvasActive(true);
        // Each bar follows the same order: style first, then range and refill through
        // SetupSliderValue, then the second-level value, then the main value. Only the shield bar
        // also has its canvas switched on.
        shieldBar.SetupBarElementStyle(barStyle);
        // The shield range is the total capacity, with the current recharge as refill; both the
        // second-level and main values use the current capacity.
        shieldBar.SetupSliderValue(ship.PerformanceSystem.GetTotalShieldCapacity(), ship.PerformanceSystem.CurrentShieldRecharge);
        shieldBar.SetLv2Value(ship.PerformanceSystem.CurrentShieldCapacity);
        shieldBar.SetMainValue(ship.PerformanceSystem.CurrentShieldCapacity, true);

        int maxIntegrity = ship.PerformanceSystem.GetTotalHitPoint();
        integrityBar.SetupBarElementStyle(barStyle);
        // The integrity range comes from total hit points with no refill, while the displayed
        // values come from the resource system's part integrity sums.
        integrityBar.SetupSliderValue(maxIntegrity, 0);
        integrityBar.SetLv2Value(ship.ResourceSystem.MaxPartIntegrity);
        integrityBar.SetMainValue(ship.ResourceSystem.AllPartIntegrity);

        engineBar.SetupBarElementStyle(barStyle);
        // The float propulsion is truncated to int, so 1234.9 becomes 1234, and the same value
        // fills the range, the second level and the main value.
        engineBar.SetupSliderValue((int)ship.PerformanceSystem.ActualForwardPropulsion, 0);
        engineBar.SetLv2Value((int)ship.PerformanceSystem.ActualForwardPropulsion);
        engineBar.SetMainValue((int)ship.PerformanceSystem.ActualForwardPropulsion);

        int moralCap = ship.ResourceSystem.GetCurrentMoraleCapacity();
        // Morale regeneration depends on the game mode chosen above.
        int moralRegen = ship.PerformanceSystem.GetCurrentMoralePerSec(currentGameMode);
        moraleBar.SetupBarElementStyle(barStyle);
        moraleBar.SetupSliderValue(moralCap, moralRegen);
        moraleBar.SetLv2Value(moralCap);
        moraleBar.SetMainValue(moralCap, true);

        int powerStorage = ship.PerformanceSystem.GetTotalPowerStorage();
        int powerRegen = ship.PerformanceSystem.GetTotalPowerRefill();
        powerBar.SetupBarElementStyle(barStyle);
        powerBar.SetupSliderValue(powerStorage, powerRegen);
        powerBar.SetLv2Value(powerStorage);
        powerBar.SetMainValue(powerStorage);

        int ammoStorage = ship.PerformanceSystem.GetTotalAmmoStorage();
        int ammoRegen = ship.PerformanceSystem.GetCurrentAmmoGeneration();
        ammoBar.SetupBarElementStyle(barStyle);
        ammoBar.SetupSliderValue(ammoStorage, ammoRegen);
        ammoBar.SetLv2Value(ammoStorage);
        ammoBar.SetMainValue(ammoStorage);

        // The fuel bar gets no refill rate here, and its range and values all equal the total fuel
        // storage.
        int fuelStorage = ship.PerformanceSystem.TotalFuelStorage;
        supplyBar.SetupBarElementStyle(barStyle);
        supplyBar.SetupSliderValue(fuelStorage, 0);
        supplyBar.SetLv2Value(fuelStorage);
        supplyBar.SetMainValue(fuelStorage);

        // Potency is summed as floats over every weapon part and truncated only once at the end,
        // so 3.6 + 3.6 gives 7 rather than 6.
        float potency = 0f;
        foreach(WeaponPart part in ship.PartSystem.GetWeaponParts())
        {
            potency += part.GetPotency();
        }

        potencyBar.SetupBarElementStyle(barStyle);
        potencyBar.SetupSliderValue((int)potency, 0);
        potencyBar.SetLv2Value((int)potency);
        potencyBar.SetMainValue((int)potency);

        int crewCapacity = ship.PerformanceSystem.TotalCrewCapacity;
        // The crew recovery rate is truncated to int before it is used as the bar's refill.
        int crewRegen = (int)ship.PerformanceSystem.TotalCrewRecoveryRate;
        crewBar.SetupBarElementStyle(barStyle);
        crewBar.SetupSliderValue(crewCapacity, crewRegen);
        crewBar.SetLv2Value(crewCapacity);
        crewBar.SetMainValue(crewCapacity);
    }

    /// <summary>
    /// Apart from the potency bar, this sets only refill, second-level and main values, so it
    /// relies on the bar ranges that SetupTotalPerformanceGUI set earlier. Unlike setup, it reads
    /// SceneController.Inst directly, so a scene controller must exist.
    /// </summary>
    public void UpdateCurrentPerformanceGUI()
    {
        Airship ship = currentPointer.GetShip();
        AbstractGameModeController.GameMode currentGameMode = SceneController.Inst.GetCurrentGameMode();
        int activeRepair = ship.ResourceSystem.GetCurrentActiveRepair();

        // Both branches write the same speed text. Outside the editor, repair shows the total with
        // the active count, for example "4 (2 " plus the localized active word and ")".
        if (barStyle != BarElement.EBarElementStyle.ShipEditor)
        {
            maxSpeedText.text = ShipDetailPanel.ConvertMPStokmh(ship.PerformanceSystem.GetMaxForwardSpeed()).ToString("F2") + " " + LocalizationManager.Inst.GetLocalizedValue("metric_kilometerhour");
            repairText.text = ship.PerformanceSystem.GetTotalRepairTeam().ToString() + " (" + activeRepair.ToString() + " " + LocalizationManager.Inst.GetLocalizedValue("metric_active") + ")";
            cargoSlotText.text = ship.PerformanceSystem.GetCurrentCargoSpace().ToString();
        }
        else
        {
            maxSpeedText.text = ShipDetailPanel.ConvertMPStokmh(ship.PerformanceSystem.GetMaxForwardSpeed()).ToString("F2") + " " + LocalizationManager.Inst.GetLocalizedValue("metric_kilometerhour");
            repairText.text = ship.PerformanceSystem.GetTotalRepairTeam().ToString();
            cargoSlotText.text = ship.PerformanceSystem.GetTotalCargoSpace().ToString();
        }

        List<CommandPart> commandParts = ship.PartSystem.GetCommandParts();
        int workingPart = 0;
        // A command part counts as working unless it is destroyed or rebooting; for example, three
        // parts with one rebooting show "2/3". This overwrites the setup text in both styles.
        foreach(CommandPart part in commandParts)
        {
            if (!part.IsDestroyedOrReboot())
            {
                workingPart += 1;
            }
        }

        commandText.text = workingPart.ToString() + "/" + commandParts.Count.ToString();

        List<PowerPlantPart> powerPlantParts = ship.PartSystem.GetPowerPlantParts();
        workingPart = 0;
        foreach (PowerPlantPart part in powerPlantParts)
        {
            if (!part.IsDestroyedOrReboot())
            {
                workingPart += 1;
            }
        }

        powerPlantText.text = workingPart.ToString() + "/" + powerPlantParts.Count.ToString();

        List<ProtectionPart> protectionParts = ship.PartSystem.GetProtectionParts();
        int maxProtectionWorkingParts = 0;
        workingPart = 0;
        // Only active-shield parts count toward either number, and a working part must also be
        // powered; for example, three shield parts with one unpowered show "2/3".
        foreach (ProtectionPart part in protectionParts)
        {
            if (part.IsShieldActivate)
            {
                if (!part.IsDestroyedOrReboot() && part.IsPowered)
                {
                    workingPart += 1;
                }
                maxProtectionWorkingParts += 1;
            }
            
        }

        shieldGenText.text = workingPart.ToString() + "/" + maxProtectionWorkingParts.ToString();

        int maxShield = ship.PerformanceSystem.CurrentShieldCapacity;
        int currentShield = ship.ResourceSystem.CurrentShieldIntegrity;

        // A refill rate is shown only while shield integrity is below capacity, so a full shield
        // shows zero refill.
        if (currentShield < maxShield)
        {
            shieldBar.SetRefilValue(ship.PerformanceSystem.CurrentShieldRecharge);
        }
        else
        {
            shieldBar.SetRefilValue(0);
        }

        shieldBar.SetLv2Value(maxShield);
        shieldBar.SetMainValue(currentShield);

        // Repair refill appears only while some repair is active. The rate is told whether fleet
        // material strictly exceeds total consumption, so equal amounts count as not repairable.
        if (activeRepair>0)
        {
            bool isRepairable = ship.ResourceSystem.GetFleetMaterial() > ship.ResourceSystem.GetTotalFleetMaterialConsumption();
            int repairRate = ship.PerformanceSystem.GetCurrentRepairRate(currentGameMode, isRepairable);
            integrityBar.SetRefilValue(repairRate);
        }
        else
        {
            integrityBar.SetRefilValue(0);
        }

        integrityBar.SetLv2Value(ship.ResourceSystem.MaxPartIntegrity);
        integrityBar.SetMainValue(ship.ResourceSystem.AllPartIntegrity);

        var engineParts = ship.PartSystem.GetEngineParts();

        float maxPropulsion = 0f;

        workingPart = 0;

        // Propulsion capacity sums only engines in the Perfect state, while the working count
        // includes any engine that is not destroyed or rebooting. A damaged but running engine
        // therefore raises the text count but not the second-level value.
        foreach(EnginePart part in engineParts)
        {
            if(part.State == PartStates.Perfect)
            {
                maxPropulsion += part.FinalPropulsion;
            }

            if (!part.IsDestroyedOrReboot())
            {
                workingPart += 1;
            }
        }
        
        engineText.text = workingPart.ToString() + "/" + engineParts.Count.ToString();
        
        // Both propulsion values are multiplied by the ship's ScaleFactor before truncation; for
        // example, 1000 × 0.5 gives 500.
        engineBar.SetLv2Value((int)(maxPropulsion * ship.ScaleFactor));
        engineBar.SetMainValue((int)(ship.PerformanceSystem.CurrentPropulsion * ship.ScaleFactor));
        
        int maxMorale    = ship.ResourceSystem.GetCurrentMoraleCapacity();
        int currentMorale = ship.ResourceSystem.GetCurrentMorale();

        moraleBar.SetRefilValue(ship.PerformanceSystem.GetCurrentMoralePerSec(currentGameMode));
        moraleBar.SetLv2Value(maxMorale);
        moraleBar.SetMainValue(currentMorale);

        int maxPower = ship.PerformanceSystem.CurrentPowerCapacity;
        int currentPower = ship.ResourceSystem.GetCurrentPower();
        powerBar.SetRefilValue(ship.PerformanceSystem.GetCurrentPowerRefill());
        powerBar.SetLv2Value(maxPower);
        powerBar.SetMainValue(currentPower);

        int maxAmmo = ship.PerformanceSystem.CurrentAmmoStorage;
        int currentAmmo = ship.ResourceSystem.GetCurrentAmmo();
        ammoBar.SetRefilValue(ship.PerformanceSystem.GetCurrentAmmoGeneration());
        ammoBar.SetLv2Value(maxAmmo);
        ammoBar.SetMainValue(currentAmmo);

        float maxPotency = 0f;
        float currentPotecy = 0f;
        float maxTmpPotency = 0f;

        // Three sums are kept. The range covers every weapon, the second level covers intact
        // Perfect weapons, and the main value covers all intact weapons. For example, potencies 10
        // (perfect), 6 (damaged) and 4 (destroyed) give a range of 20, a second level of 10 and a
        // main value of 16.
        foreach(WeaponPart part in ship.PartSystem.GetWeaponParts())
        {
            if (!part.IsDestroyedOrReboot())
            {
                currentPotecy += part.GetPotency();

                if(part.State == PartStates.Perfect)
                {
                    maxPotency += part.GetPotency();
                }
            }

            maxTmpPotency += part.GetPotency();
        }
        // The potency range is reset on every update, unlike the other bars, so changes to the
        // weapon set show up without calling setup again.
        potencyBar.SetupSliderValue((int)maxTmpPotency, 0);
        potencyBar.SetLv2Value((int)maxPotency);
        potencyBar.SetMainValue((int)currentPotecy);

        int maxFuel = ship.PerformanceSystem.CurrentFuelStorage;
        int currentFuel;
        supplyBar.SetLv2Value(maxFuel);
        // The player's ship shows the fleet-wide fuel pool from PlayerManager. Other ships show
        // their own storage, which equals the second-level value, so their bar reads full.
        if(ship.navData.IsPlayer)
        {
            currentFuel = PlayerManager.Inst.Airship.FleetResource.CurrentFleetFuel;
        }
        else
        {
            currentFuel = ship.PerformanceSystem.CurrentFuelStorage;
        }

        supplyBar.SetMainValue(currentFuel);
        
        int maxCrew = ship.PerformanceSystem.CurrentCrewCapacity;
        // The crew regeneration rate is truncated to int before it becomes the refill.
        int maxCrewRegen = (int)ship.PerformanceSystem.CurrentCrewRegeneration;

        crewBar.SetRefilValue(maxCrewRegen);
        crewBar.SetLv2Value(maxCrew);
        crewBar.SetMainValue(ship.ResourceSystem.GetCurrentCrew());
    }

    /// <summary>
    /// Builds a temporary part under previewPartParent to read its final stats, then shows the
    /// total with that part added on the matching bars. When toEquip is false the part's stats
    /// are subtracted instead.
    /// </summary>
    public void PreviewStatsChange(BasePartData selectingPart, bool toEquip = true)
    {
        // Destroying the old preview first keeps only one temporary part alive under
        // previewPartParent.
        if(previewPart != null)
        {
            Destroy(previewPart.gameObject);
        }

        previewPart = PartManager.Inst.Instantiatation(selectingPart.PartType, selectingPart.Id, previewPartParent);
        // The part is initialised against the current ship, and its modifications are calculated
        // before any Final* value below is read.
        previewPart.Init(currentPointer.GetShip());
        previewPart.CalculateAllModification();
        Airship ship = currentPointer.GetShip();
        int sign = toEquip ? 1 : -1;

        
        // Integrity is previewed for every part type, while the switch adds previews only for the
        // bars a given type affects.
        integrityBar.PreviewValue(ship.ResourceSystem.MaxPartIntegrity + sign * previewPart.FinalIntegrity);

        switch(selectingPart.PartType)
        {
            case PartTypes.Weapon:
                WeaponPart weaponPart = previewPart as WeaponPart;
                float maxPotency = 0f;

                // Existing potency is truncated as a sum, and the new part's potency is rounded;
                // for example, 12.7 existing plus 3.6 gives 12 + 4 = 16 when equipping.
                foreach (WeaponPart part in ship.PartSystem.GetWeaponParts())
                {
                    maxPotency += part.GetPotency();
                }

                potencyBar.PreviewValue((int)maxPotency + sign * Mathf.RoundToInt(weaponPart.GetPotency()));
                break;
            

            case PartTypes.PowerPlant:
                PowerPlantPart powerPlant = previewPart as PowerPlantPart;
                powerBar.PreviewValue(ship.PerformanceSystem.GetTotalPowerStorage() + sign * powerPlant.FinalPowerStorage);
                break;
            case PartTypes.Storage:
                StoragePart storage = previewPart as StoragePart;
                ammoBar.PreviewValue(ship.PerformanceSystem.GetTotalAmmoStorage() + sign * storage.FinalAmmoStorage);
                powerBar.PreviewValue(ship.PerformanceSystem.GetTotalPowerStorage() + sign * storage.FinalPowerStorage);
                supplyBar.PreviewValue(ship.PerformanceSystem.TotalFuelStorage + sign * storage.FinalFuelStorage);
                // Crew uses CurrentCrewCapacity while the other bars here use total storages, so
                // this preview starts from the live crew capacity.
                crewBar.PreviewValue(ship.PerformanceSystem.CurrentCrewCapacity + sign * storage.BaseCrewCapacity);
                break;
            case PartTypes.Command:
                CommandPart command = previewPart as CommandPart;
                // Command parts move both the ammo bar and the crew bar.
                ammoBar.PreviewValue(ship.PerformanceSystem.GetTotalAmmoStorage() + sign * command.AmmoStorage);
                crewBar.PreviewValue(ship.PerformanceSystem.CurrentCrewCapacity + sign * command.BaseCrewCapacity);
                break;
            
            case PartTypes.Engine:
                EnginePart enginePart = previewPart as EnginePart;
                engineBar.PreviewValue((int)ship.PerformanceSystem.ActualForwardPropulsion + sign * enginePart.FinalPropulsion);
                break;

            case PartTypes.Protection:
                ProtectionPart shieldGen = previewPart as ProtectionPart;
                
                // A protection part without an active shield previews nothing beyond integrity.
                if (shieldGen.IsShieldActivate)
                {
                    shieldBar.PreviewValue(ship.PerformanceSystem.GetTotalShieldCapacity() + sign * shieldGen.FinalShieldCapacity);
                }
                break;

        }

    }

    public void CancelPreview()
    {
        // With no preview part present, this returns without touching the bars.
        if(previewPart!=null)
        {
            Destroy(previewPart.gameObject);
            // The totals are rebuilt first, then each bar's preview is cleared, then each bar's
            // length is forced to update, in that order.
            SetupTotalPerformanceGUI();

            shieldBar.CancelPreview();
            integrityBar.CancelPreview();
            engineBar.CancelPreview();
            moraleBar.CancelPreview();
            powerBar.CancelPreview();
            ammoBar.CancelPreview();
            supplyBar.CancelPreview();
            potencyBar.CancelPreview();
            crewBar.CancelPreview();

            shieldBar.ForceUpdateBarLength();
            integrityBar.ForceUpdateBarLength();
            engineBar.ForceUpdateBarLength();
            moraleBar.ForceUpdateBarLength();
            powerBar.ForceUpdateBarLength();
            ammoBar.ForceUpdateBarLength();
            supplyBar.ForceUpdateBarLength();
            potencyBar.ForceUpdateBarLength();
            crewBar.ForceUpdateBarLength();
        }
    }
}
