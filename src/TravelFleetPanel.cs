/*
 * Shows the player fleet's travel status: bars for fuel, ammo, morale and repair material, crate
 * counts with refill buttons, fleet speed, fleet power and a row of ship slots. Init must run once
 * the player's flagship exists. It caches the flagship, binds it to the ship panel, subscribes to
 * crate and fleet-power events and fills every widget once. Update then refreshes the bars each
 * frame and rewrites the speed and morale text only when a cached value changes. Selecting a slot
 * rebinds the ship panel and the information popup to that ship, and DeInit and OnDestroy drop the
 * subscriptions.
 */
using GameData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TravelFleetPanel : MonoBehaviour
{
    //player
    [SerializeField] private ShipBattlePanel currentShipPanel;
    [SerializeField] private TextMeshProUGUI fleetSpeedText;
    [SerializeField] private UiBar fuelBar;
    [SerializeField] private UiBar repairBar;
    [SerializeField] private UiBar ammoBar;
    [SerializeField] private FakeMaxDynamicUiBar moraleValBar;
    [SerializeField] private TextMeshProUGUI playerFuelAmount;
    [SerializeField] private TextMeshProUGUI playerRepairAmount;
    [SerializeField] private TextMeshProUGUI playerAmmoAmount;
    [SerializeField] private TextMeshProUGUI playerMoraleCrateAmount;
    [SerializeField] private TextMeshProUGUI playerMoraleAmount;
    [SerializeField] private TextMeshProUGUI playerFleetPowerText;

    [Space]
    [SerializeField] private Button playerFuelButton;
    [SerializeField] private Button playerRepairButton;
    [SerializeField] private Button playerAmmoButton;
    [SerializeField] private Button playerMoraleButton;
    [Space]
    [SerializeField] private Image playerFuelIcon;
    [SerializeField] private Image playerRepairIcon;
    [SerializeField] private Image playerAmmoIcon;
    [SerializeField] private Image playerMoraleIcon;
    [Space]
    [SerializeField] private Image blockedRepairIcon;
    [SerializeField] private Image unblockRepairIcon;

    [SerializeField] private TravelShipSlot[] shipFleetSlotToggles;
    [SerializeField] private Button[] escortCommandButtons;
    [SerializeField] private Toggle cruisingToggle;
    //--- cached data ---
    private Airship playerShip;
    /// <summary>
    /// Hold the last speed and morale values written to text. Init resets them to -1, so the first
    /// UpdateShipStatus rewrites the text for any non-negative value.
    /// </summary>
    private float cacheFleetSpeed;
    private int cacheMorale;
    private int cacheMaxMorale;
    
    private void Start()
    {
        // Each mode other than None gets a listener on the slot whose array index is the mode's
        // integer value. Init fills slot 0 with the flagship and later slots with escorts, so the
        // enum values must follow that order. Only a toggle turning on switches the ship panel;
        // turning off is ignored.
        foreach (ShipSelectedMode shipMode in System.Enum.GetValues(typeof(ShipSelectedMode)))
        {
            if (shipMode == ShipSelectedMode.None) continue;
            
            int index = (int)shipMode;
            shipFleetSlotToggles[index].SetToggleListener((bool isOn) =>
            {
                if (isOn)
                {
                    SetupCurrentShipMode(shipMode);
                }
            });
        }
        
        // refresh
        GetComponent<Canvas>().sortingOrder++;
        GetComponent<Canvas>().sortingOrder--;
    }

    public void Init()
    {
        // If the player manager, the flagship pointer or the flagship is missing, Init returns
        // before touching any widget, and the panel keeps whatever it was bound to before.
        if (PlayerManager.Inst == null) return;
        if (PlayerManager.Inst.Airship.GetPlayerShipPointer() == null) return;
        if (PlayerManager.Inst.Airship.GetPlayerShipPointer().GetShip() == null) return;

        // setup local variables
        cacheFleetSpeed = -1;
        cacheMorale = -1;
        cacheMaxMorale = -1;

        UpdatePlayerShipID();
        
        playerShip = PlayerManager.Inst.Airship.GetPlayerShip();
        currentShipPanel.BindAirship(playerShip);
        currentShipPanel.SetPlayerShipId(PlayerManager.Inst.Profile.ActiveShip);
        playerShip.ResourceSystem.UpdateResource(0f);

        // update crate amount - cancel listener
        UpdatePlayerFuelCrateAmountText();
        UpdatePlayerMaterialCrateAmountText();
        UpdatePlayerAmmoCrateAmountText();
        UpdatePlayerMoraleCrateAmountText();

        // Removing each handler before adding it keeps a single subscription when Init runs more
        // than once on the same ship.
        playerShip.ShipEventSystem.onFuelCrateAmountUpdated -= UpdatePlayerFuelCrateAmountText;
        playerShip.ShipEventSystem.onFuelCrateAmountUpdated += UpdatePlayerFuelCrateAmountText;

        playerShip.ShipEventSystem.onMaterialCrateAmountUpdated -= UpdatePlayerMaterialCrateAmountText;
        playerShip.ShipEventSystem.onMaterialCrateAmountUpdated += UpdatePlayerMaterialCrateAmountText;

        playerShip.ShipEventSystem.onAmmoCrateAmountUpdated -= UpdatePlayerAmmoCrateAmountText;
        playerShip.ShipEventSystem.onAmmoCrateAmountUpdated += UpdatePlayerAmmoCrateAmountText;

        playerShip.ShipEventSystem.onMoraleCrateAmountUpdated -= UpdatePlayerMoraleCrateAmountText;
        playerShip.ShipEventSystem.onMoraleCrateAmountUpdated += UpdatePlayerMoraleCrateAmountText;

        //init resource bar
        int maxFuel = playerShip.ResourceSystem.GetFleetFuelCapacity();

        // The fuel, ammo and material bars take their maximum from the flagship's resource system
        // but their starting value from the fleet resource totals. UpdateShipStatus later reads
        // their values from the resource system instead.
        fuelBar.SetBarMaxValue(maxFuel);

        //init resource bar
        fuelBar.SetBarValue(PlayerManager.Inst.Airship.FleetResource.CurrentFleetFuel);
        fuelBar.ForceFinish();

        //init ammo bar
        int maxAmmo = playerShip.ResourceSystem.GetFleetAmmoCapacity();
        ammoBar.SetBarMaxValue(maxAmmo);

        //init resource bar
        ammoBar.SetBarValue(PlayerManager.Inst.Airship.FleetResource.CurrentFleetAmmo);
        ammoBar.ForceFinish();

        // morale resource
        int maxMorale = playerShip.ResourceSystem.GetCurrentMaxMoraleCapacity();

        // The morale bar has two sliders under the same maximum, GetCurrentMaxMoraleCapacity: the
        // real one shows current morale and the fake one shows current morale capacity. For
        // example, with morale 30, capacity 60 and maximum 100, the two sliders get 30 and 60
        // against 100.
        moraleValBar.SetBarMaxValue(maxMorale);

        // init morale resource bar
        moraleValBar.SetBarValue(playerShip.ResourceSystem.GetCurrentMorale());
        moraleValBar.SetFakeSliderMaxValue(maxMorale);
        moraleValBar.SetFakeSliderValue(playerShip.ResourceSystem.GetCurrentMoraleCapacity());
        moraleValBar.ForceFinish();

        // The listener is attached before isOn is assigned. When the stored cruising value differs
        // from the toggle's state, the assignment runs TogglePlayerCruising.
        cruisingToggle.onValueChanged.AddListener(TogglePlayerCruising);
        cruisingToggle.isOn = AINavManager.Inst.IsCruisingToggleOn;
        
        //init repair bar
        int maxMaterial = playerShip.ResourceSystem.GetFleetmaterialCapcacity();

        repairBar.SetBarMaxValue(maxMaterial);

        //init repair bar
        repairBar.SetBarValue(PlayerManager.Inst.Airship.FleetResource.CurrentFleetMaterial);
        repairBar.ForceFinish();

        //update hp bar, fuel
        UpdateShipStatus();    
        
        // ship fleet slot
        // flag ship
        int count = 1;
        
        // Slot 0 holds the flagship, and escorts fill slots 1 onward in the order
        // GetEscortShipsPointer returns them. The slot array therefore needs one more entry than
        // there are escort pointers.
        shipFleetSlotToggles[0].Setup(playerShip.FrameId, -1, false, ShipSlotToggleState.ViewOnly);
        foreach (var t in PlayerManager.Inst.Airship.GetEscortShipsPointer())
        {
            TravelShipSlot shipSlot = shipFleetSlotToggles[count];
            
            Airship shipRef = t.GetShip();
            // An escort pointer without a ship hides its slot instead of showing the previous
            // ship's data.
            if (shipRef != null)
            {
                if (!shipSlot.gameObject.activeInHierarchy)
                {
                    shipSlot.gameObject.SetActive(true);
                }
                shipSlot.Setup(shipRef.FrameId, -1, false, ShipSlotToggleState.ViewOnly);

                if (count > 0)
                {
                    shipFleetSlotToggles[count].UpdateCurrentCommandIcon();
                }
            }
            else
            {
                if (shipSlot.gameObject.activeInHierarchy)
                {
                    shipSlot.gameObject.SetActive(false);
                }
            }

            count++;
        }
        // fleet panel
        SetupRefillButtons();
        playerFleetPowerText.SetText(PlayerManager.Inst.Airship.PlayerFleetPower.ToString());
        // DeInit removes this subscription. Unlike the crate events, it is not removed here before
        // being added.
        PlayerManager.Inst.Airship.SubToOnPlayerFleetPowerUpdate(OnUpdatePlayerFleetPower);
    }

    public void DeInit()
    {
        // DeInit leaves the crate-event handlers and the cruising-toggle listener in place; the
        // crate handlers are removed only in OnDestroy.
        PlayerManager.Inst.Airship.UnsubToOnPlayerFleetPowerUpdate(OnUpdatePlayerFleetPower);
        currentShipPanel.Unbind();
    }

    private void OnUpdatePlayerFleetPower()
    {
        playerFleetPowerText.SetText(PlayerManager.Inst.Airship.PlayerFleetPower.ToString());
    }

    private void UpdatePlayerShipID()
    {
        // Copies the profile's flagship and escort ship ids into the slot whose index matches each
        // mode's integer value. Any mode other than these three ends the loop at that point.
        foreach (ShipSelectedMode shipMode in System.Enum.GetValues(typeof(ShipSelectedMode)))
        {
            int index = (int)shipMode;

            switch (shipMode)
            {
                case ShipSelectedMode.Flagship:
                    shipFleetSlotToggles[index].PlayerShipId = PlayerManager.Inst.Profile.ActiveShip;
                    break;
                
                case ShipSelectedMode.FirstEscort:
                    shipFleetSlotToggles[index].PlayerShipId = PlayerManager.Inst.Profile.FirstEscortShipIndex;
                    break;
                
                case ShipSelectedMode.SecondEscort:
                    shipFleetSlotToggles[index].PlayerShipId = PlayerManager.Inst.Profile.SecondEscortShipIndex;
                    break;
                
                default:
                    return;
            }
        }
        
    }
    
    private void SetupCurrentShipMode(ShipSelectedMode selectedMode)
    {
        int shipId;
        AirshipPointer ship;
            
        // Flagship uses the profile's active ship and the player pointer, while FirstEscort and
        // SecondEscort use escort pointers 0 and 1. Selecting an escort slot therefore needs that
        // many escort pointers. Any other mode returns without changing the panel.
        switch (selectedMode)
        {
            case ShipSelectedMode.Flagship:
                shipId = PlayerManager.Inst.Profile.ActiveShip;
                ship = PlayerManager.Inst.Airship.GetPlayerShipPointer();
                break;
                
            case ShipSelectedMode.FirstEscort:
                shipId = PlayerManager.Inst.Profile.FirstEscortShipIndex;
                ship = PlayerManager.Inst.Airship.GetEscortShipsPointer()[0];
                break;
                
            case ShipSelectedMode.SecondEscort:
                shipId = PlayerManager.Inst.Profile.SecondEscortShipIndex;
                ship = PlayerManager.Inst.Airship.GetEscortShipsPointer()[1];
                break;
                
            default:
                return;
        }

        currentShipPanel.SetEnableFlagShipIcon(selectedMode == ShipSelectedMode.Flagship);
        // The panel is unbound before the selected ship is bound, so it does not stay attached to
        // the previous ship.
        currentShipPanel.Unbind();
        currentShipPanel.BindAirship(ship.GetShip());
        currentShipPanel.SetPlayerShipId(shipId);
            
        // The popup receives the same pointer, plus the ship data found in AllShipsData by the
        // same id that was given to the ship panel.
        PersistencePanel.Inst.SetupShipInformationPopup(ship, 
            PlayerManager.Inst.Airship
                .AllShipsData()[shipId]);
    }

    public void OpenCurrentShipInformation()
    {
        PersistencePanel.Inst.OpenPlayerShipInformation();
    }

    private void Update()
    {
        // Runs every frame. The bars are always set here, but the speed and morale text are
        // rewritten only when they change.
        UpdateShipStatus();
    }

    private void SetupRefillButtons()
    {
        // Each button's listeners are cleared first, so repeated Init calls leave one click
        // handler. A click consumes a crate only while the matching fleet resource is not full.
        // The morale and material calls pass a count of 1; the fuel and ammo calls take no count.
        playerFuelButton.onClick.RemoveAllListeners();
        playerFuelButton.onClick.AddListener(() =>
        {
            if (!playerShip.ResourceSystem.IsFleetFuelFull())
            {
                playerShip.ResourceSystem.ConsumeFuelCrate();
            }
        });
        
        playerAmmoButton.onClick.RemoveAllListeners();
        playerAmmoButton.onClick.AddListener(() =>
        {
            if (!playerShip.ResourceSystem.IsFleetAmmoFull())
            {
                playerShip.ResourceSystem.ConsumeFleetAmmoCrate();
            }
        });

        playerMoraleButton.onClick.RemoveAllListeners();
        playerMoraleButton.onClick.AddListener(() =>
        {
            if (!playerShip.ResourceSystem.ShipMoraleFull())
            {
                playerShip.ResourceSystem.ConsumeFleetMoraleCrate(1);
            }
        });

        playerRepairButton.onClick.RemoveAllListeners();
        playerRepairButton.onClick.AddListener(() =>
        {
            if (!playerShip.ResourceSystem.IsFleetMaterialFull())
            {
                playerShip.ResourceSystem.ConsumeFleetMaterialCrate(1);
            }
        });
        
    }

    private void UpdateShipStatus()
    {
        if (playerShip == null) return;
        
        // Returns early until Init has cached a flagship.
        fuelBar.SetBarValue(playerShip.ResourceSystem.GetFleetFuel());
        ammoBar.SetBarValue(playerShip.ResourceSystem.GetCurrentAmmo());
        moraleValBar.SetBarValue(playerShip.ResourceSystem.GetCurrentMorale());
        moraleValBar.SetFakeSliderValue(playerShip.ResourceSystem.GetCurrentMoraleCapacity());
        repairBar.SetBarValue(playerShip.ResourceSystem.GetFleetMaterial());

        // player fleet speed
        if (!PlayerManager.Inst.Airship.CruisingProcesser.DriveIsActivated)
        {
            if (cacheFleetSpeed != playerShip.StateController.CurrentFleetSpeed)
            {
                cacheFleetSpeed = playerShip.StateController.CurrentFleetSpeed;
                fleetSpeedText.text = (playerShip.StateController.CurrentFleetSpeed * 3.6f).ToString("F1");
            }
        }
        else
        {
            if (cacheFleetSpeed != PlayerManager.Inst.Airship.CruisingProcesser.GetMinimumFleetShipMaxSpeed())
            {
                cacheFleetSpeed = PlayerManager.Inst.Airship.CruisingProcesser.GetMinimumFleetShipMaxSpeed();
                fleetSpeedText.text = (PlayerManager.Inst.Airship.CruisingProcesser.GetMinimumFleetShipMaxSpeed() * 3.6f).ToString("F1");
            }
        }
        

        // player morale
        if (cacheMorale != playerShip.ResourceSystem.GetCurrentMorale() ||
            cacheMaxMorale != playerShip.ResourceSystem.GetCurrentMoraleCapacity())
        {
            cacheMorale = playerShip.ResourceSystem.GetCurrentMorale();
            cacheMaxMorale = playerShip.ResourceSystem.GetCurrentMoraleCapacity();
            playerMoraleAmount.SetText($"{playerShip.ResourceSystem.GetCurrentMorale()} / {playerShip.ResourceSystem.GetCurrentMoraleCapacity()}");
        }
    }

    /// <summary>
    /// Each crate handler hides its refill button when the count is zero and caps the printed count
    /// at 99, so 150 crates show "99". Each handler runs once in Init and again on its ship event.
    /// </summary>
    private void UpdatePlayerFuelCrateAmountText()
    {
        playerFuelButton.gameObject.SetActive(playerShip.ResourceSystem.GetFleetFuelCrateAmount() > 0);
        playerFuelAmount.SetText(Mathf.Min(99, playerShip.ResourceSystem.GetFleetFuelCrateAmount()).ToString());
    }

    private void UpdatePlayerAmmoCrateAmountText()
    {
        playerAmmoButton.gameObject.SetActive(playerShip.ResourceSystem.GetFleetAmmoCrateAmount() > 0);
        playerAmmoAmount.SetText(Mathf.Min(99, playerShip.ResourceSystem.GetFleetAmmoCrateAmount()).ToString());
    }

    private void UpdatePlayerMaterialCrateAmountText()
    {
        playerRepairButton.gameObject.SetActive(playerShip.ResourceSystem.GetFleetMaterialCrateAmount() > 0);
        playerRepairAmount.SetText(Mathf.Min(99, playerShip.ResourceSystem.GetFleetMaterialCrateAmount()).ToString());
    }

    private void UpdatePlayerMoraleCrateAmountText()
    {
        playerMoraleButton.gameObject.SetActive(playerShip.ResourceSystem.GetFleetMoraleCrateAmount() > 0);
        playerMoraleCrateAmount.SetText(Mathf.Min(99, playerShip.ResourceSystem.GetFleetMoraleCrateAmount()).ToString());
    }

    /// <summary>
    /// Only the crate events are removed here, from the ship cached at the last Init.
    /// </summary>
    private void OnDestroy()
    {
        if (playerShip != null)
        {
            playerShip.ShipEventSystem.onFuelCrateAmountUpdated -= UpdatePlayerFuelCrateAmountText;
            playerShip.ShipEventSystem.onMaterialCrateAmountUpdated -= UpdatePlayerMaterialCrateAmountText;
            playerShip.ShipEventSystem.onAmmoCrateAmountUpdated -= UpdatePlayerAmmoCrateAmountText;
            playerShip.ShipEventSystem.onMoraleCrateAmountUpdated -= UpdatePlayerMoraleCrateAmountText;
        }
    }

    /// <summary>
    /// Called by the cruising toggle. It passes the value to the cruising processor and to
    /// AINavManager. Switching off after a cruise has started also cancels that cruise through
    /// CancelCruising(false).
    /// </summary>
    public void TogglePlayerCruising(bool isOn) {        
        PlayerManager.Inst.Airship.CruisingProcesser.EnableAllowCruisingProcess(isOn);
        AINavManager.Inst.SetToggleCruisingValue(isOn);

        if (!isOn && PlayerManager.Inst.Airship.CruisingProcesser.IsCruisingProcessStarted)
        {
            PlayerManager.Inst.Airship.CruisingProcesser.CancelCruising(false);
        }
    }
}
