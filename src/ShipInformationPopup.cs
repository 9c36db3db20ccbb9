/*
 * A full-screen popup that shows one airship's status bars, its part grid and an optional detail
 * panel. The usual order is SetupAirshipPointer, then InitAirshipData, which builds the grid and
 * subscribes to performance updates, then OpenPopup. OpenPopup plays the transitions, resets the
 * grid-mode cycle, refreshes the view and registers the popup in a static list of open popups.
 * ClosePopup undoes that registration and the input subscription. While a ship is set, Update
 * refreshes the current performance and part conditions every frame. A performance event only sets
 * a flag, which postpones the full performance rebuild until the next open.
 */
using System.Collections.Generic;
using Fusion;
using GameData.ShipParts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class ShipInformationPopup : BaseFullScreenPopup
{
    /// <summary>
    /// Shared by all instances in the order they were opened. It is created in Start, so it must
    /// exist before any OpenPopup adds to it.
    /// </summary>
    private static List<ShipInformationPopup> openedPopup;

    [SerializeField] private ShipGridPanel shipGridPanel;
    [SerializeField] private UiTransitionComponent shipGridUiTransition;
    [SerializeField] private ShipStatusGrp statusPanel;
    [SerializeField] private ToggleGroup extraTabToggleGrp;
    [SerializeField] private Toggle inventoryToggle;
    [SerializeField] private Toggle treasuryToggle;
    [SerializeField] private Button closeArea;
    [SerializeField] private TextMeshProUGUI shipNameText;
    [SerializeField] public GameObject blackOverlay;

    [Header("Inventory Panel")]
    [SerializeField] private ParentNotifyableUI shipInformationNotifyUI;

    [Header("Ship Detail Panel")]
    [SerializeField] private ShipInfoInShipyardPanel shipInfoInShipyardPanel;
    [SerializeField] private UiTransitionComponent shipDetailPanelUiTransition;

    [Header("Grid Cycle Button")]
    [SerializeField] private Sprite[] gridCycleSprites;
    [SerializeField] private string[] gridCyclePresetWording;
    /// <summary>
    /// These three arrays share gridCycleIndex. The sprite and wording arrays therefore need at
    /// least as many entries as there are display modes.
    /// </summary>
    [SerializeField] private ShipGridPanel.GridDisplayMode[] gridCycleGridDisplayMode;
    [SerializeField] private Image gridCycleTargetImage;
    [SerializeField] private UiTransitionComponent gridCycleTextTransition;
    [SerializeField] private TextMeshProUGUI gridCycleText;

    /// <summary>
    /// For non-negative shifts, it stays within 0 to gridCycleGridDisplayMode.Length minus 1.
    /// </summary>
    private int gridCycleIndex;

    [HideInInspector] public AirshipPointer currentPointer;

    /// <summary>
    /// Set by the ship's total-performance event and cleared in OnEnableCanvas. This way, several
    /// events between openings cause only one rebuild.
    /// </summary>
    bool isPerformanceChanged;

    public ShipDetailData currentShipDetail;

    private void Start()
    {
        // Only the first instance to start creates the list; later instances reuse it.
        if(openedPopup == null)
        {
            openedPopup = new List<ShipInformationPopup>();
        }
    }

    /// <summary>
    /// Update and OnEnableCanvas return early while this pointer is null.
    /// </summary>
    public void SetupAirshipPointer(AirshipPointer airship)
    {
        currentPointer = airship;
        statusPanel.SetupAirshipPointer(airship);
        shipGridPanel.SetupAirshipPointer(currentPointer);
    }

    public void SetupShipDetailData(ShipDetailData shipDetailData)
    {
        currentShipDetail = shipDetailData;
    }

    /// <summary>
    /// With null data, the shipyard panel keeps its previous ship and the name falls back only to
    /// the airship's own name.
    /// </summary>
    public void InitAirshipData(ShipData data = null)
    {
        if(data != null)
            shipInfoInShipyardPanel.SetupAirshipData(data);

        statusPanel.SetupTotalPerformanceGUI();

        UpdateShipName(data);

        CreateShipGrid();
        Airship airship = currentPointer.GetShip();
        // Assigning null removes every handler on this delegate, including any added elsewhere.
        // Repeated calls therefore leave a single handler from this popup instead of stacking
        // lambdas.
        airship.ShipEventSystem.onTotalPerformanceUpdate = null;
        AirshipEventSystem airshipEvent = airship.ShipEventSystem;
        airshipEvent.onTotalPerformanceUpdate += () => { isPerformanceChanged = true; };
    }

    /// <summary>
    /// The airship's own name takes priority. If both names are null, the text keeps its previous
    /// value.
    /// </summary>
    public void UpdateShipName(ShipData data = null)
    {
        Airship airship = currentPointer.GetShip();
        if(airship.ShipName != null)
        {
            shipNameText.text = LocalizationManager.Inst.GetLocalizedValue(airship.ShipName);
        }
        else
        {
            if(data != null)
                shipNameText.text = LocalizationManager.Inst.GetLocalizedValue(data.ShipName);
        }
    }

    /// <summary>
    /// Called from OpenPopup. It does nothing without a pointer or a ship.
    /// </summary>
    private void OnEnableCanvas()
    {
        if (currentPointer == null)
            return;

        if (currentPointer.GetShip() == null)
            return;

        if(isPerformanceChanged)
        {
            // Rebuilds the totals only if a performance event fired since the flag was last
            // cleared.
            statusPanel.SetupTotalPerformanceGUI();
            isPerformanceChanged = false;
        }
        
        statusPanel.ForceFinishAllBar();

        shipGridPanel.ResetShipGridZoomAndPanning();

        if(shipInformationNotifyUI)
        {
            shipInformationNotifyUI.TriggerNotifyChild();
        }
    }

    /// <summary>
    /// Clears the old cells before generating width × length cells, so calling InitAirshipData
    /// again does not leave duplicates. The Parts mode set here is overridden by
    /// GridModeCycleChange(0) in OpenPopup.
    /// </summary>
    private void CreateShipGrid()
    {
        Airship airship = currentPointer.GetShip();

        shipGridPanel.DestroyAllGrids();
        shipGridPanel.GenerateGrid(airship.GetShipWidth(), airship.GetShipLength(), false); // Set Scalable to True to use Zoom in/out

        shipGridPanel.SetupButtonsGridListener(DebugDestroyAndRepair, null, null);
        shipGridPanel.ChangeDisplayMode(ShipGridPanel.GridDisplayMode.Parts);

        List<PartSaveData> partSave = airship.PartSystem.GetPartSaveData();
        shipGridPanel.SetupPartList(partSave);
    }
    
    /// <summary>
    /// A grid-click handler that acts only when the debug console flag is on. With left Ctrl held,
    /// a right click destroys the part under the cell and a left click repairs it.
    /// </summary>
    private void DebugDestroyAndRepair(int x, int y)
    {
        if (!DebugConsoleManager.Inst.ShipViewPartRepairDestroy)
            return;

        if (shipGridPanel.UserGridsData[x, y].Part != null)
        {
            Airship airship = currentPointer.GetShip();

            int actualX = x;
            int actualY = y;

            // A dependency cell points to the anchor cell, which is where PartSystem.Parts holds
            // the part.
            if(shipGridPanel.UserGridsData[x, y].IsDependencyGrid)
            {
                actualX = shipGridPanel.UserGridsData[x, y].Dependency.x;
                actualY = shipGridPanel.UserGridsData[x, y].Dependency.y;
            }

            GenericPart part = airship.PartSystem.Parts[actualX, actualY];

            if (Keyboard.current[Key.LeftCtrl].isPressed)
            {
                if (Mouse.current.rightButton.isPressed)
                {
                    // An intact part takes damage equal to its full integrity and raises the
                    // destroyed event. If powered, it is removed from performance. A rebooting
                    // part only takes the damage, with no event.
                    if (!part.IsDestroyedOrReboot())
                    {
                        part.ApplyDamage(part.FinalIntegrity);
                        airship.ShipEventSystem.onPartDestroyed?.Invoke(part);
                        if (part.IsPowered)
                        {
                            airship.PerformanceSystem.UpdateShipPerformanceInactivePart(part);
                        }
                    }
                    else if (part.State == PartStates.Rebooting)
                    {
                        part.ApplyDamage(part.FinalIntegrity);
                    }
                }
                else if (Mouse.current.leftButton.isPressed)
                {
                    // A destroyed or rebooting part is restored to full integrity and raises the
                    // repaired event. Otherwise the part is only topped up, with no event or
                    // performance update.
                    if (part.IsDestroyedOrReboot())
                    {
                        part.RepairPart(part.FinalIntegrity);
                        airship.ShipEventSystem.onPartRepaired?.Invoke(part);
                        if (part.IsPowered)
                        {
                            airship.PerformanceSystem.UpdateShipPerformanceActivePart(part);
                        }
                    }
                    else
                    {
                        part.RepairPart(part.FinalIntegrity);
                    }
                }
            }
        }
    }

    /// <summary>
    /// In battle mode this keeps refreshing even while the canvas is hidden. Outside battle, it
    /// stops whenever the canvas is disabled.
    /// </summary>
    public void Update()
    {
        if (currentPointer == null)
            return;
        
        if (SceneController.Inst.GetCurrentActiveController() == null)
            return;
        
        bool isBattleMode = SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.BATTLE;

        if (!mainUiTransition.Canvas.enabled && !isBattleMode)
            return;
        if (currentPointer.GetShip() == null)
            return;

        statusPanel.UpdateCurrentPerformanceGUI();
        statusPanel.ForceFinishAllBar();
        shipGridPanel.UpdatePartsCondition();
    }

    /// <summary>
    /// The mode is an index into gridCycleGridDisplayMode, not a GridDisplayMode value.
    /// </summary>
    public void SwitchDisplay(int mode)
    {
        ShipGridPanel.GridDisplayMode displayMode = gridCycleGridDisplayMode[mode];
        shipGridPanel.ChangeDisplayMode(displayMode);
    }

    /// <summary>
    /// Passing false leaves other popups open, so several can be stacked in openedPopup. Each open
    /// restarts the grid cycle at its first entry.
    /// </summary>
    public void OpenPopup(bool isForceCloseOtherPopups = true)
    {
        if (isForceCloseOtherPopups)
        {
            base.OpenPopup();
        }
        else
        {
            OpenPopupWithoutForceCloseOthers();
        }

        mainUiTransition.PlayTransitionIn();
        shipGridUiTransition.PlayTransitionIn();

        gridCycleIndex = 0;
        GridModeCycleChange(0);

        OnEnableCanvas();

        openedPopup.Add(this);

        InputSystemManager.Inst.onPanning += OnInputClickPanning;
    }

    public override void ClosePopup()
    {
        // The guard keeps a second close from repeating the list removal and the input
        // unsubscription.
        if (!isPopupOpened)
            return;

        base.ClosePopup();

        extraTabToggleGrp.SetAllTogglesOff(true);

        mainUiTransition.PlayTransitionOut();
        shipGridUiTransition.PlayTransitionOut();

        openedPopup.Remove(this);

        InputSystemManager.Inst.onPanning -= OnInputClickPanning;
    }

    /// <summary>
    /// Only the first popup in the list keeps its black overlay, so stacked popups do not darken
    /// the screen several times.
    /// </summary>
    public void UpdateBlackOverlay()
    {
        for (int i = 0; i < openedPopup.Count; i++)
        {
            openedPopup[i].blackOverlay.gameObject.SetActive(i == 0);
        }
    }

    /// <summary>
    /// A press starts grid panning and a release ends it.
    /// </summary>
    private void OnInputClickPanning(InputValue value)
    {
        if(value.isPressed)
        {
            shipGridPanel.OnPressPanning();
        }
        else
        {
            shipGridPanel.OnReleasePanning();
        }
    }
    
    /// <summary>
    /// Each time the panel opens, the current detail record is pushed and the text is redrawn. A
    /// null record shows dashes.
    /// </summary>
    public void OpenShipDetailPanel(bool toOpen)
    {
        if(toOpen)
        {
            shipInfoInShipyardPanel.SetupShipDetailData(currentShipDetail);
            shipInfoInShipyardPanel.UpdateText();
            shipDetailPanelUiTransition.PlayTransitionIn();
        }
        else
        {
            shipDetailPanelUiTransition.PlayTransitionOut();
        }
    }

    public void GridModeCycleChange(int modeShift)
    {
        // Wraps around. With 3 modes, index 2 plus a shift of 1 gives 0. A shift of 0 reapplies
        // the current mode.
        gridCycleIndex = (gridCycleIndex + modeShift) % gridCycleGridDisplayMode.Length;
        gridCycleTargetImage.sprite = gridCycleSprites[gridCycleIndex];
        SwitchDisplay(gridCycleIndex);
        gridCycleTextTransition.PlayTransitionIn(null ,true);
        gridCycleText.SetText(LocalizationManager.Inst.GetLocalizedValue(gridCyclePresetWording[gridCycleIndex]));
    }

    /// <summary>
    /// The grid cells are destroyed together with the popup.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        shipGridPanel.DestroyAllGrids();
    }
}
