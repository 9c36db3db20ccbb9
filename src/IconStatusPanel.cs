/*
 * Keeps the player ship's HUD status icons, supply bar, crate count and speed text in step with
 * the ship. Update calls UpdateShipStatus every frame; while no ship is known, that call runs Init
 * instead, which finds the player ship, subscribes to crate-count changes and draws everything
 * once. After that, each icon is redrawn only when its cached state differs from the ship's, while
 * the supply bar and speed text are written every frame. OnDestroy removes the crate-count
 * subscription.
 */
using System.Text;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class IconStatusPanel : MonoBehaviour {

    [SerializeField] private UiStatusIcon playerAmmoStatus;
    [SerializeField] private UiStatusIcon playerPowerStatus;
    [SerializeField] private Animator playerPowerAnim;
    [SerializeField] private UiStatusIcon playerCrewStatus;
    [SerializeField] private UiStatusIcon playerMoraleStatus;
    [SerializeField] private UiBar supplyBar;
    [SerializeField] private TextMeshProUGUI playerSupplyAmount;
    [SerializeField] private TextMeshProUGUI shipSpeedText;

    /// <summary>
    /// Null until Init finds a ship; UpdateShipStatus treats null as the signal to retry Init.
    /// </summary>
    private Airship playerShip;

    private int currentAmmo;

    private ResourceSystem.PowerStates currentPowerState;
    private ResourceSystem.CrewStates currentCrewState;
    private ResourceSystem.FuelStates _currentFuelState;
    private ResourceSystem.MoraleStates currentMoraleState;

    private AbstractGameModeController.GameMode currentGameMode;

    private StringBuilder sb = new StringBuilder(15);

    private void Init() {
        // Each check returns early, so Init simply runs again on the next frame until the player
        // ship exists.
        if (PlayerManager.Inst == null) return;
        if (PlayerManager.Inst.Airship.GetPlayerShipPointer() == null) return;
        if (PlayerManager.Inst.Airship.GetPlayerShipPointer().GetShip() == null) return;

        playerShip = PlayerManager.Inst.Airship.GetPlayerShipPointer().GetShip();

        UpdatePlayerSupplyCrateAmountText();
        // Removing before adding keeps a single subscription even if Init runs more than once.
        playerShip.ShipEventSystem.onSupplyCrateAmountUpdated -= UpdatePlayerSupplyCrateAmountText;
        playerShip.ShipEventSystem.onSupplyCrateAmountUpdated += UpdatePlayerSupplyCrateAmountText;

        currentGameMode = SceneController.Inst ? SceneController.Inst.GetCurrentGameMode() : AbstractGameModeController.GameMode.TUTORIAL_COMBAT;

        // The bar's maximum is the ship's total fuel storage, read once here; later bar values
        // come from fleet fuel each frame.
        int test = playerShip.PerformanceSystem.TotalFuelStorage;
        supplyBar.SetBarMaxValue(test);
        supplyBar.SetBarValue(test, test);

        UpdateShipStatus(true);
    }

    void Update() => UpdateShipStatus();

    private void OnDestroy() {
        if (playerShip != null) {
            playerShip.ShipEventSystem.onSupplyCrateAmountUpdated -= UpdatePlayerSupplyCrateAmountText;
        }
    }

    /// <summary>
    /// Method to update the Status panel
    /// </summary>
    /// <param name="bIgnoreStateCheck">Update the display regardless of current state</param>
    private void UpdateShipStatus(bool bIgnoreStateCheck = false) {
        // Calls Init and skips this frame when no ship is known; Init itself ends with a forced
        // update once it succeeds.
        if (playerShip == null) {
            Init();
            return;
        }

        if (bIgnoreStateCheck || currentPowerState != playerShip.ResourceSystem.GetPowerState()) {
            currentPowerState = playerShip.ResourceSystem.GetPowerState();

            // The icon index falls from 5 for Full to 0 for Shortage, and only Reserve and
            // Shortage set the emergency animation.
            switch (currentPowerState) {
                case ResourceSystem.PowerStates.Full:
                playerPowerStatus.SwitchToIndex(5);
                playerPowerAnim.SetBool("onEmergency", false);
                break;
                case ResourceSystem.PowerStates.Half:
                playerPowerStatus.SwitchToIndex(4);
                playerPowerAnim.SetBool("onEmergency", false);
                break;
                case ResourceSystem.PowerStates.Quarter:
                playerPowerStatus.SwitchToIndex(3);
                playerPowerAnim.SetBool("onEmergency", false);
                break;
                case ResourceSystem.PowerStates.Sufficient:
                playerPowerStatus.SwitchToIndex(2);
                playerPowerAnim.SetBool("onEmergency", false);
                break;
                case ResourceSystem.PowerStates.Reserve:
                playerPowerStatus.SwitchToIndex(1);
                playerPowerAnim.SetBool("onEmergency", true);
                break;
                case ResourceSystem.PowerStates.Shortage:
                playerPowerStatus.SwitchToIndex(0);
                playerPowerAnim.SetBool("onEmergency", true);
                break;
            }
        }

        if (bIgnoreStateCheck || currentAmmo != playerShip.ResourceSystem.GetCurrentAmmo()) {
            // The ammo ratio is clamped to 0..1 and scaled to an index from 0 to 5, rounded up.
            // For example, 30 of 100 rounds gives 1.5, so index 2, and any ammo above zero shows
            // at least index 1.
            float currentPercentage = Mathf.Clamp01((float)playerShip.ResourceSystem.GetCurrentAmmo() / playerShip.PerformanceSystem.GetTotalAmmoStorage());
            currentAmmo = playerShip.ResourceSystem.GetCurrentAmmo();
            playerAmmoStatus.SwitchToIndex(Mathf.CeilToInt(currentPercentage * 5));
        }

        if (bIgnoreStateCheck || currentCrewState != playerShip.ResourceSystem.GetCrewState()) {
            currentCrewState = playerShip.ResourceSystem.GetCrewState();
            // Crew states map to indices 0, 2, 3 and 4.
            switch (currentCrewState) {
                case ResourceSystem.CrewStates.NoCrew:
                playerCrewStatus.SwitchToIndex(0);
                break;
                case ResourceSystem.CrewStates.Half:
                playerCrewStatus.SwitchToIndex(2);
                break;
                case ResourceSystem.CrewStates.NotFull:
                playerCrewStatus.SwitchToIndex(3);
                break;
                case ResourceSystem.CrewStates.Full:
                playerCrewStatus.SwitchToIndex(4);
                break;
            }
        }

        if (bIgnoreStateCheck || _currentFuelState != playerShip.ResourceSystem.GetFuelState()) {
            _currentFuelState = playerShip.ResourceSystem.GetFuelState();

            switch (_currentFuelState) {
                case ResourceSystem.FuelStates.Depleted:
                break;
                case ResourceSystem.FuelStates.Low:
                break;
                case ResourceSystem.FuelStates.High:
                break;
            }

            // A fuel state change also refreshes the supply crate count text.
            UpdatePlayerSupplyCrateAmountText();
        }

        if (bIgnoreStateCheck || currentMoraleState != playerShip.ResourceSystem.GetMoraleState()) {
            currentMoraleState = playerShip.ResourceSystem.GetMoraleState();
            // The morale state's integer value is used directly as the icon index.
            playerMoraleStatus.SwitchToIndex((int)currentMoraleState);
        }

        supplyBar.SetBarValue(PlayerManager.Inst.Airship.FleetResource.CurrentFleetFuel, 0f);

        sb.Clear();
        // Treats the movement magnitude as metres per second and multiplies by 3.6 to get km/h,
        // shown with one decimal; the builder is cleared and reused each frame.
        sb.Append((playerShip.MovementSystem.GetMagnitude() * 3.6f).ToString("F1"));
        sb.Append(" km/h");
        shipSpeedText.SetText(sb.ToString());
    }

    /// <summary>
    /// The crate count shown is capped at 99.
    /// </summary>
    private void UpdatePlayerSupplyCrateAmountText() => playerSupplyAmount.SetText(Mathf.Min(99, playerShip.ResourceSystem.GetSupplyCrateAmount()).ToString());
}
