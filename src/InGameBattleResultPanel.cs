/*
 * Fills and shows the screen that follows a battle. Setup writes the win and defeat labels, turns
 * on one result row per ship for each side, and fills four supply bars that compare values taken
 * at battle start with the fleet's values now. Every row gets OnSelectShip as its click callback,
 * so picking any ship, player or enemy, redraws the ship grid and stat texts. OpenPanel selects
 * the first player row and shows its ship before playing the in-transition. ClosePanel turns the
 * grid canvas off and plays the out-transition.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every reference below is a serialized field that is assigned in the inspector and never created
/// in code.
/// </summary>
public class InGameBattleResultPanel : MonoBehaviour
{
    [SerializeField]
    private UiTransitionComponent uiTransitionComponent;

    /// <summary>
    /// These rows are a fixed pool. Setup fills one row per ship and hides the rest, so no row is
    /// created at runtime.
    /// </summary>
    [SerializeField, Header("Result Panel")]
    private List<ShipBattleResultRow> playerShipBattleResultRows;
    [SerializeField]
    private List<ShipBattleResultRow> enemyShipBattleResultRows;
    [SerializeField]
    private Button nextButton;
    [SerializeField]
    private TextMeshProUGUI playerStateText;
    [SerializeField]
    private TextMeshProUGUI enemyStateText;


    [SerializeField, Header("Fleet's Supplies")]
    private UiBar fuelBar;
    [SerializeField]
    private FakeMaxDynamicUiBar moraleBar;
    [SerializeField]
    private UiBar ammoBar;
    [SerializeField] 
    private UiBar repairBar;
    [SerializeField]
    private TextMeshProUGUI fuelValueText;
    [SerializeField]
    private TextMeshProUGUI moraleValueText;
    [SerializeField]
    private TextMeshProUGUI ammoValueText;
    [SerializeField]
    private TextMeshProUGUI repairValueText;

    [SerializeField, Header("Ship Grid Panel")]
    private TextMeshProUGUI shipNameText;
    [SerializeField]
    private TextMeshProUGUI shipClassText;
    [SerializeField]
    private ShipGridPanel shipGridPanel;

    [SerializeField, Header("Overview")]
    private TextMeshProUGUI healthText;    
    [SerializeField]
    private TextMeshProUGUI energyText;
    [SerializeField]
    private TextMeshProUGUI ammunitionText;
    [SerializeField]
    private TextMeshProUGUI crewText;
    [SerializeField]
    private TextMeshProUGUI supplyText;
    [SerializeField]
    private TextMeshProUGUI maxSpeedText;
    [SerializeField]
    private TextMeshProUGUI shieldText;
    [SerializeField]
    private TextMeshProUGUI porpulsionText;
    [SerializeField]
    private TextMeshProUGUI firePowerText;
    [SerializeField]
    private TextMeshProUGUI moraleText;
    [SerializeField]
    private TextMeshProUGUI cargoSlotText;
    [SerializeField]
    private TextMeshProUGUI maxTurnText;
    /// <summary>
    /// Only the button is exposed, so the caller attaches its own handler for leaving this screen.
    /// </summary>
    public Button NextButton { get { return nextButton; } }
    /// <summary>
    /// The four playerBeginBattle values are the caller's snapshots from before the battle. Each is
    /// subtracted from the value now to get the gain or loss shown in text and on the bar.
    /// </summary>
    public void Setup(BattleResultState battleResultState, Dictionary<Airship, BattleRecordData> playerShipBattleRecords, Dictionary<Airship, BattleRecordData> enemyShipBattleRecords, int playerBeginBattleFuel, int playerBeginBattleMorale, int playerBeginBattleAmmo, int playerBeginBattleMaterial)
    {
        // Victory and EnemyEscape both count as a player win. Every other state, including any
        // added later, shows the player as defeated.
        switch (battleResultState)
        {
            case BattleResultState.Victory:
            case BattleResultState.EnemyEscape:
                playerStateText.text = "<style=\"palegold2\">" + LocalizationManager.Inst.GetLocalizedValue("battle_summary_winner") + "</style>";
                enemyStateText.text = "<style=\"tomato\">" + LocalizationManager.Inst.GetLocalizedValue("battle_summary_defeat") + "</style>";
                break;
            default:
                enemyStateText.text = "<style=\"palegold2\">" + LocalizationManager.Inst.GetLocalizedValue("battle_summary_winner") + "</style>";
                playerStateText.text = "<style=\"tomato\">" + LocalizationManager.Inst.GetLocalizedValue("battle_summary_defeat") + "</style>";
                break;
        }

        // A dictionary lists Keys and Values in matching order, so index i in both lists pairs a
        // ship with its own record.
        List<Airship> playerAirships = playerShipBattleRecords.Keys.ToList();
        List<BattleRecordData> playerBattleRecords = playerShipBattleRecords.Values.ToList();
        // The loop runs over the rows, not the ships. With 4 rows and 3 ships, rows 0–2 are filled
        // and row 3 is hidden. With 5 ships, the fifth is never shown.
        for (int i = 0; i < playerShipBattleResultRows.Count; i++)
        {
            if (i < playerShipBattleRecords.Keys.Count)
            {
                playerShipBattleResultRows[i].gameObject.SetActive(true);
                playerShipBattleResultRows[i].Setup(playerAirships[i], playerBattleRecords[i], OnSelectShip);
            }
            else
            {
                playerShipBattleResultRows[i].gameObject.SetActive(false);
            }
        }

        List<Airship> enemyAirships = enemyShipBattleRecords.Keys.ToList();
        List<BattleRecordData> enemyBattleRecords = enemyShipBattleRecords.Values.ToList();
        // setup enemy
        for (int i = 0; i < enemyShipBattleResultRows.Count; i++)
        {
            if (i < enemyShipBattleRecords.Keys.Count)
            {
                enemyShipBattleResultRows[i].gameObject.SetActive(true);
                // Enemy rows share the same callback, so clicking an enemy ship shows its grid and
                // stats too.
                enemyShipBattleResultRows[i].Setup(enemyAirships[i], enemyBattleRecords[i], OnSelectShip);
            }
            else
            {
                enemyShipBattleResultRows[i].gameObject.SetActive(false);
                continue;
            }

        }
        #region fleet resource
        // Fuel, ammo and material come from fleet-wide totals on PlayerManager, not from the
        // per-ship battle records.
        int totalFuelCapacity = PlayerManager.Inst.Airship.FleetResource.TotalFleetFuelCapacity;
        fuelBar.SetBarMaxValue(totalFuelCapacity);
        int deltaFuel = PlayerManager.Inst.Airship.FleetResource.CurrentFleetFuel - playerBeginBattleFuel;
        // SetBarValue is always given the lower value first. For a loss the arguments swap and the
        // secondary colour turns red. Example: start 500, now 420 gives a delta of -80, the bar
        // spans 420 to 500 in red, and the text reads "-80". A delta of zero shows "+0" in green.
        if (deltaFuel >= 0)
        {
            fuelBar.SetSecondaryBarColor(Color.white);
            fuelBar.SetBarValue(playerBeginBattleFuel, PlayerManager.Inst.Airship.FleetResource.CurrentFleetFuel);
            // The "+" is added by hand only for gains, because a negative delta already carries
            // its minus sign in N0 format.
            fuelValueText.text = "<style=\"lawngreen\">+" + deltaFuel.ToString("N0") + "</style>";
        }
        else
        {
            fuelBar.SetSecondaryBarColor(Color.red);
            fuelBar.SetBarValue(PlayerManager.Inst.Airship.FleetResource.CurrentFleetFuel, playerBeginBattleFuel);
            fuelValueText.text = "<style=\"tomato\">" + deltaFuel.ToString("N0") + "</style>";
        }
        fuelBar.ForceFinish();

        int totalAmmoCapacity = PlayerManager.Inst.Airship.FleetResource.TotalFleetAmmoCapacity;
        ammoBar.SetBarMaxValue(totalAmmoCapacity);
        int deltaAmmo = PlayerManager.Inst.Airship.FleetResource.CurrentFleetAmmo - playerBeginBattleAmmo;
        if (deltaAmmo >= 0)
        {
            ammoBar.SetSecondaryBarColor(Color.white);
            ammoBar.SetBarValue(playerBeginBattleAmmo, PlayerManager.Inst.Airship.FleetResource.CurrentFleetAmmo);
            ammoValueText.text = "<style=\"lawngreen\">+" + deltaAmmo.ToString("N0") + "</style>";
        }
        else
        {
            ammoBar.SetSecondaryBarColor(Color.red);
            ammoBar.SetBarValue(PlayerManager.Inst.Airship.FleetResource.CurrentFleetAmmo, playerBeginBattleAmmo);
            ammoValueText.text = "<style=\"tomato\">" + deltaAmmo.ToString("N0") + "</style>";
        }
        ammoBar.ForceFinish();

        // Morale is read from the first player ship only, so Setup needs at least one player
        // record; an empty dictionary makes playerAirships[0] throw.
        int totalMoraleCapacity = playerAirships[0].ResourceSystem.GetCurrentMaxMoraleCapacity();
        moraleBar.SetBarMaxValue(totalMoraleCapacity);
        // The fake slider gets the same maximum as the real bar, so both draw on one scale.
        moraleBar.SetFakeSliderMaxValue(totalMoraleCapacity);
        int deltaMorale = playerAirships[0].ResourceSystem.GetCurrentMorale() - playerBeginBattleMorale;
        if (deltaMorale >= 0)
        {
            moraleBar.SetSecondaryBarColor(Color.white);
            moraleBar.SetBarValue(playerBeginBattleMorale, playerAirships[0].ResourceSystem.GetCurrentMorale());
            moraleValueText.text = "<style=\"lawngreen\">+" + deltaMorale.ToString("N0") + "</style>";
        }
        else
        {
            moraleBar.SetSecondaryBarColor(Color.red);
            moraleBar.SetBarValue(playerAirships[0].ResourceSystem.GetCurrentMorale(), playerBeginBattleMorale);
            moraleValueText.text = "<style=\"tomato\">" + deltaMorale.ToString("N0") + "</style>";
        }
        // The fake slider stays at the starting morale whichever way morale moved.
        moraleBar.SetFakeSliderValue(playerBeginBattleMorale);
        moraleBar.ForceFinish();

        // The repair bar is driven by fleet material. Here the colour is set after the values, the
        // reverse of the other bars.
        int totalMaterialCapacity = PlayerManager.Inst.Airship.FleetResource.TotalFleetMaterialCapacity;
        repairBar.SetBarMaxValue(totalMaterialCapacity);
        int deltaMaterial = PlayerManager.Inst.Airship.FleetResource.CurrentFleetMaterial - playerBeginBattleMaterial;
        if (deltaMaterial >= 0)
        {
            repairBar.SetBarValue(playerBeginBattleMaterial, PlayerManager.Inst.Airship.FleetResource.CurrentFleetMaterial);
            repairBar.SetSecondaryBarColor(Color.white);
            repairValueText.text = "<style=\"lawngreen\">+" + deltaMaterial.ToString("N0") + "</style>";
        }
        else
        {
            repairBar.SetBarValue(PlayerManager.Inst.Airship.FleetResource.CurrentFleetMaterial, playerBeginBattleMaterial);
            repairBar.SetSecondaryBarColor(Color.red);
            repairValueText.text = "<style=\"tomato\">" + deltaMaterial.ToString("N0") + "</style>";
        }
        repairBar.ForceFinish();
        #endregion
    }

    /// <summary>
    /// Row 0's ship is shown by a direct call to OnSelectShip, so the details are filled before the
    /// transition plays. This needs at least one row in the player list.
    /// </summary>
    public void OpenPanel()
    {
        shipGridPanel.SetEnableCanvas(true);

        // Selecting the row's UI element highlights it; the detail panel itself is only filled by
        // the next call.
        playerShipBattleResultRows[0].CurrentShip.Select();
        OnSelectShip(playerShipBattleResultRows[0].tmpAirship);

        uiTransitionComponent.PlayTransitionIn();
    }

    public void ClosePanel()
    {
        shipGridPanel.SetEnableCanvas(false);
        uiTransitionComponent.PlayTransitionOut();
    }

    #region Selection Grid
    /// <summary>
    /// Each selection builds a new AirshipPointer and regenerates the grid at the ship's width and
    /// length, so nothing from the previous ship is reused. All three grid listeners are passed
    /// null.
    /// </summary>
    private void OnSelectShip(Airship airship)
    {
        // The class label is looked up by the key "ship_class_" followed by the airframe class
        // found from the ship's FrameId, with the localized word for class appended.
        shipClassText.text = "<style=gray2>" + LocalizationManager.Inst.GetLocalizedValue("ship_class_" + AirframesManager.Inst.GetAirframeclassByID(airship.FrameId).ToString()) + " " + LocalizationManager.Inst.GetLocalizedValue("shipattribute_class") + "</style>";
        shipNameText.text = "<style=palegold2>" + LocalizationManager.Inst.GetLocalizedValue(airship.ShipName) + "</style>";

        AirshipPointer airshipPointer = new AirshipPointer(airship);

        shipGridPanel.SetupAirshipPointer(airshipPointer);
        shipGridPanel.GenerateGrid(airship.GetShipWidth(), airship.GetShipLength());
        shipGridPanel.SetupButtonsGridListener(null, null, null);
        shipGridPanel.ChangeDisplayMode(ShipGridPanel.GridDisplayMode.Parts);
        shipGridPanel.SetupPartList(airship.PartSystem.GetPartSaveData());
        // Health is current part integrity over total hit points. Energy and ammunition add their
        // per-refill gain in brackets.
        healthText.text = "<style=\"gray2\">" + airship.ResourceSystem.AllPartIntegrity.ToString("N0") + " / " + airship.PerformanceSystem.GetTotalHitPoint().ToString("N0") + "</style>";
        energyText.text = "<style=\"gray2\">" + airship.ResourceSystem.GetCurrentPower().ToString("N0") + " / " + airship.PerformanceSystem.GetTotalPowerStorage().ToString("N0") + " (+" + airship.PerformanceSystem.GetTotalPowerRefill().ToString("N0") + ")</style>";
        ammunitionText.text = "<style=\"gray2\">" + airship.ResourceSystem.GetCurrentAmmo().ToString("N0") + " / " + airship.PerformanceSystem.CurrentAmmoStorage.ToString("N0") + " (+" + airship.PerformanceSystem.GetCurrentAmmoGeneration().ToString("N0") + ")</style>";
        int crewCapacity = airship.PerformanceSystem.TotalCrewCapacity;
        int currentCrew = airship.PerformanceSystem.CurrentCrewCapacity;
        crewText.text = "<style=\"gray2\">" + currentCrew.ToString("N0") + " / " + crewCapacity.ToString("N0") + "</style>";
        // Despite the variable names, the current fuel storage is written first and the total fuel
        // storage is the denominator.
        int currentSupplyCapacity = airship.PerformanceSystem.TotalFuelStorage;
        int totalSupply = airship.PerformanceSystem.CurrentFuelStorage;
        supplyText.text = "<style=\"gray2\">" + totalSupply.ToString("N0") + " / " + currentSupplyCapacity.ToString("N0") + "</style>";
        // Speed is converted from the ship's max forward speed with ShipDetailPanel's helper and
        // shown to two decimals.
        maxSpeedText.text = $"<style=\"gray2\">{ShipDetailPanel.ConvertMPStokmh(airship.PerformanceSystem.GetMaxForwardSpeed()).ToString("F2")} {LocalizationManager.Inst.GetLocalizedValue("metric_kilometerhour")}</style>";
        int shield = airship.PerformanceSystem.GetTotalShieldCapacity();
        // A ship whose total shield capacity is zero or less shows the localized no-shield text
        // instead of numbers.
        if (shield > 0)
        {
            shieldText.text = "<style=\"gray2\">" + airship.PerformanceSystem.CurrentShieldCapacity.ToString("N0") + " / " + shield.ToString("N0") + " (+" + airship.PerformanceSystem.CurrentShieldRecharge.ToString("N0") + ")</style>";
        }
        else
        {
            shieldText.text = "<style=\"gray2\">"+ LocalizationManager.Inst.GetLocalizedValue("metric_noshield") +"</style>";
        }
        // Propulsion is multiplied by the ship's ScaleFactor before being rounded.
        porpulsionText.text = "<style=\"gray2\">" + (airship.PerformanceSystem.CurrentPropulsion * airship.ScaleFactor).ToString("N0") + "</style>";
        // Firepower adds the potency of each weapon part that is neither destroyed nor rebooting,
        // so a ship with every weapon down shows 0.
        float firepower = 0f;
        foreach (WeaponPart item in airship.PartSystem.GetWeaponParts())
        {
            if (item.IsDestroyedOrReboot()) continue;
            firepower += item.GetPotency();
        }
        firePowerText.text = "<style=\"gray2\">" + firepower.ToString("N0") + "</style>";

        // This uses GetCurrentMoraleCapacity, not GetCurrentMaxMoraleCapacity, which Setup uses
        // for the fleet morale bar.
        int moraleCapacity = airship.ResourceSystem.GetCurrentMoraleCapacity();
        int currentMorale = airship.ResourceSystem.GetCurrentMorale();
        moraleText.text = "<style=\"gray2\">" + currentMorale.ToString("N0") + " / " + moraleCapacity.ToString("N0") + "</style>";
        cargoSlotText.text = "<style=\"gray2\">" + airship.PerformanceSystem.GetTotalCargoSpace().ToString("N0") + "</style>";
        // The turn value is divided by 6 and shown to two decimals, so a value of 30 reads "5.00".
        maxTurnText.text = $"<style=\"gray2\">{(airship.PerformanceSystem.GetMaxTurn() / 6f).ToString("F2")} {LocalizationManager.Inst.GetLocalizedValue("metric_roundpermin")}</style>";
    }
    #endregion

}
