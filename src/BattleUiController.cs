/*
 * Drives the battle HUD by binding the player, ally and enemy ship panels to airships by list
 * index, so enemy panel i stays paired with enemy ship i. Every frame it copies the player's fuel,
 * ammo, material and morale onto bars. Choosing an enemy panel enables the player's command button
 * and moves the selection ring. A command from the player or an ally panel then sets that ship's
 * engaged target to the selected enemy. Transition out clears the callbacks and the preset
 * subscription made at setup.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BattleUiController : MonoBehaviour
{
    /// <summary>
    /// Within this class only None and the three enemy values are ever assigned; the ally values
    /// fall through to no-op cases in the switches below.
    /// </summary>
    public enum ECurrentSelectedPanel
    {
        None,
        Ally0,
        Ally1,
        Enemy0,
        Enemy1,
        Enemy2,
    }

    [Header( "Setup" )]
    [SerializeField] UiTransitionComponent[] uiTransitions;
    [SerializeField] ShipBattlePanel playerPanel;
    [SerializeField] ShipBattlePanel[] allyPanels;
    [SerializeField] ShipBattlePanel[] enemyPanels;

    [Header("Player resource bar")]
    [SerializeField] UiBar fuelBar;
    [SerializeField] UiBar repairBar;
    [SerializeField] UiBar ammoBar;

    [SerializeField] FakeMaxDynamicUiBar moraleValBar;
    [SerializeField] TextMeshProUGUI moraleValText;

    [Header("Tutorial")]
    [SerializeField] GameObject enemyInfoGlowButton;


    ECurrentSelectedPanel currentSelectedPanel = ECurrentSelectedPanel.None;

    private void Update()
    {
        // Until SetupPlayerShip binds a ship there is nothing to read, so polling is skipped.
        if (playerPanel.BindedAirship == null) return;

        // Bars are refreshed from the bound ship's resource system every frame, so they follow
        // changes without events; morale also moves the second slider to the current morale
        // capacity.
        fuelBar.SetBarValue(playerPanel.BindedAirship.ResourceSystem.GetFleetFuel(), 0, 0);
        ammoBar.SetBarValue(playerPanel.BindedAirship.ResourceSystem.GetCurrentAmmo(), 0, 0);
        moraleValBar.SetBarValue(playerPanel.BindedAirship.ResourceSystem.GetCurrentMorale(), 0, 0);
        moraleValBar.SetFakeSliderValue(playerPanel.BindedAirship.ResourceSystem.GetCurrentMoraleCapacity());
        moraleValText.SetText($"{playerPanel.BindedAirship.ResourceSystem.GetCurrentMorale()} / {playerPanel.BindedAirship.ResourceSystem.GetCurrentMoraleCapacity()}");
        repairBar.SetBarValue(playerPanel.BindedAirship.ResourceSystem.GetFleetMaterial(), 0, 0);
    }


    public void PlayTransitionIn()
    {
        // play transition
        foreach (var trans in uiTransitions)
        {
            trans.PlayTransitionIn();
        }

        // reset another parameters
        SetCurrentSelectedPanel(ECurrentSelectedPanel.None);
        // Enemy info buttons are re-enabled on each transition in, undoing any earlier
        // EnableEnemyShipsInfoInteractable(false).
        EnableEnemyShipsInfoInteractable(true);
    }

    public void PlayTransitionOutAndUnregisterEvent()
    {
        // play transition
        foreach (var trans in uiTransitions)
        {
            trans.PlayTransitionOut();
        }

        // reset another parameters
        playerPanel.OnIssueCommand = null;
        foreach (var panel in enemyPanels)
        {
            panel.Unbind();
            panel.OnShipSurrender = null;
        }

        SetCurrentSelectedPanel(ECurrentSelectedPanel.None);
        // Removes the handler added in SetupPlayerShip; each setup adds one subscription, so setup
        // and this teardown must stay paired or the preset handler runs more than once.
        InputSystemManager.Inst.onSetPreset -= playerPanel.OnSetPreset;
    }


    /// <summary>
    /// 綁定玩家艦船
    /// </summary>
    public void SetupPlayerShip(Airship playerAirship, bool isPVP)
    {
        // Binding comes first because the morale setup below reads the ship back through
        // playerPanel.BindedAirship.
        playerPanel.BindAirship(playerAirship, isPVP);
        InputSystemManager.Inst.onSetPreset += playerPanel.OnSetPreset;

        // Resource setup
        int fuelCapacity = playerAirship.ResourceSystem.GetFleetFuelCapacity();
        // Capacities come from the passed ship, while starting values are read from
        // PlayerManager's fleet resources; Update later replaces them with values from the bound
        // ship's resource system.
        fuelBar.SetBarMaxValue(fuelCapacity);
        fuelBar.SetBarValue(PlayerManager.Inst.Airship.FleetResource.CurrentFleetFuel, 0, 0);
        fuelBar.ForceFinish();

        // ammo setup
        int ammoCapacity = playerAirship.ResourceSystem.GetFleetAmmoCapacity();
        ammoBar.SetBarMaxValue(ammoCapacity);
        ammoBar.SetBarValue(PlayerManager.Inst.Airship.FleetResource.CurrentFleetAmmo, 0, 0);
        ammoBar.ForceFinish();

        // morale setup
        int moraleMaxVal = playerAirship.ResourceSystem.GetCurrentMaxMoraleCapacity();
        // The bar and the second slider share the maximum morale capacity; the slider's value is
        // the current morale capacity, which SetFakeSliderValue offsets by 15.
        moraleValBar.SetBarMaxValue(moraleMaxVal);
        moraleValBar.SetBarValue(PlayerManager.Inst.Airship.GetPlayerShip().ResourceSystem.GetCurrentMorale(), 0, 0);
        moraleValBar.SetFakeSliderMaxValue(moraleMaxVal);
        moraleValBar.SetFakeSliderValue(playerPanel.BindedAirship.ResourceSystem.GetCurrentMoraleCapacity());
        moraleValBar.ForceFinish();

        // material setup
        int materialCapcacity = playerAirship.ResourceSystem.GetFleetmaterialCapcacity();
        repairBar.SetBarMaxValue(materialCapcacity);
        repairBar.SetBarValue(PlayerManager.Inst.Airship.FleetResource.CurrentFleetMaterial, 0, 0);
        repairBar.ForceFinish();
    }

    /// <summary>
    /// 選擇敵船info
    /// </summary>
    public void EnableEnemyShipsInfoInteractable( bool enable )
    {
        foreach ( var panel in enemyPanels )
        {
            panel.EnableInfoButtonInteractable( enable );
        }
    }

    /// <summary>
    /// 解除綁定玩家艦船
    /// </summary>
    public void UnbindPlayerShip()
    {
        playerPanel.Unbind();
    }

    /// <summary>
    /// 綁定所有玩家方艦隊
    /// </summary>
    public void SetupAllyShip(List<Airship> allyAirships, bool isPVP)
    {
        // 先清除所有面板
        foreach ( var allyPanel in allyPanels )
        {
            // All panels are hidden first so slots beyond the new list stay hidden: with two
            // panels and one ally, panel 1 stays off.
            allyPanel.gameObject.SetActive(false);
        }

        // A null list leaves every ally panel hidden.
        if (allyAirships == null) return;

        // 逐一綁定exist艦船
        for ( int i = 0; i < allyAirships.Count; i++ )
        {

            // Panel i pairs with ally i, so the list must not hold more ships than allyPanels has
            // entries, or the index throws.
            allyPanels[ i ].gameObject.SetActive(true);
            allyPanels[ i ].BindAirship( allyAirships[ i ], isPVP );

            if(!isPVP)
            {

                var id = -1;

                // Panel 0 takes the first escort index and falls back to the second if the first
                // is -1, panel 1 takes the second, and later panels keep -1; for example, first -1
                // and second 3 give both panels id 3.
                if (i == 0)
                {
                    // - 是否有 1st escort ship
                    id = PlayerManager.Inst.Profile.FirstEscortShipIndex;
                    if (id == -1)
                    {
                        //    - 沒有 -> 改用 2nd escort ship
                        id = PlayerManager.Inst.Profile.SecondEscortShipIndex;
                    }
                }

                if (i == 1)
                {
                    id = PlayerManager.Inst.Profile.SecondEscortShipIndex;
                }
                allyPanels[i].SetPlayerShipId(id, isPVP);
                // Ally panels get a command callback only outside PVP, which lets them engage the
                // enemy selected here.
                allyPanels[ i ].OnIssueCommand = OnIssueCommand;
            }
            else
            {
                // In PVP the panel gets no escort id and no command callback.
                allyPanels[i].SetPlayerShipId(-1, isPVP);
            }

            // Surrender notices from ally panels go to the same handler as enemy ones.
            allyPanels[ i ].OnShipSurrender = OnShipSurrender;
            allyPanels[ i ].SetupForAllyPanel();
        }
    }

    /// <summary>
    /// 綁定敵方艦船
    /// </summary>
    public void SetupEnemyShip( List<Airship> enemyAirships, bool isPVP )
    {
        // 先清除所有面板
        foreach ( var enemyPanel in enemyPanels )
        {
            enemyPanel.gameObject.SetActive( false );
        }

        // 逐一綁定exist艦船
        for ( int i = 0; i < enemyAirships.Count; i++ )
        {
            // A null entry leaves its panel hidden but does not shift later ships, so enemy panel
            // i shows enemyAirships[i] and Enemy0 to Enemy2 keep their meaning.
            if(enemyAirships[i] == null)
            {
                continue;
            }
            
            enemyPanels[ i ].gameObject.SetActive( true );
            enemyPanels[ i ].BindAirship( enemyAirships[ i ], isPVP );
            enemyPanels[ i ].OnShipSurrender = OnShipSurrender;
        }
    }

    /// <summary>
    /// 解除綁定所有敵方艦隊
    /// </summary>
    public void UnbindEnemyShip()
    {
        // Unbinds every enemy panel but leaves it active; PlayTransitionOutAndUnregisterEvent also
        // unbinds them and clears their surrender callbacks.
        foreach ( var enemyPanel in enemyPanels )
        {
            enemyPanel.Unbind();
        }
    }

    /// <summary>
    /// 解除綁定所有玩家方艦隊
    /// </summary>
    public void UnbindAllyShip()
    {
        foreach ( var allyPanel in allyPanels )
        {
            allyPanel.Unbind();
        }
    }

    // Action

    /// <summary>
    /// 控制玩家艦隊的下令
    /// </summary>
    public void IssuePlayerCommand()
    {
        // With nothing selected there is no target, so the command is ignored.
        if (currentSelectedPanel == ECurrentSelectedPanel.None ) return;
        IssueEngageCommand( playerPanel );
    }

    /// <summary>
    /// 選擇敵方艦船
    /// </summary>
    /// <param name="idx"></param>
    public void SelectEnemyPanel( int idx )
    {
        // Indexes outside 0 to 2 match no case and leave the selection unchanged.
        switch ( idx )
        {
            case 0:
                SetCurrentSelectedPanel( ECurrentSelectedPanel.Enemy0 );
                break;
            case 1:
                SetCurrentSelectedPanel( ECurrentSelectedPanel.Enemy1 );
                break;
            case 2:
                SetCurrentSelectedPanel( ECurrentSelectedPanel.Enemy2 );
                break;
        }
    }

    /// <summary>
    /// 選擇敵方艦船
    /// </summary>
    private void SetCurrentSelectedPanel( ECurrentSelectedPanel panel )
    {
        // Choosing the selected enemy again turns it off: with Enemy1 selected,
        // SelectEnemyPanel(1) becomes None, clears the ring target and disables the command
        // button.
        if ( currentSelectedPanel == panel && currentSelectedPanel != ECurrentSelectedPanel.None )
        {
            panel = ECurrentSelectedPanel.None;
        }

        currentSelectedPanel = panel;

        // Everything is reset first and only the chosen enemy is highlighted again, so at most one
        // enemy panel is selected and the command button is live only while an enemy is chosen.
        playerPanel.SetCommandButtonInteractable( false );
        foreach ( var enemyPanel in enemyPanels )
        {
            if ( enemyPanel == null ) continue;

            enemyPanel.SetPanelSelected( false );
        }

        switch ( currentSelectedPanel )
        {
            case ECurrentSelectedPanel.None:

                ShipControllerCanvas.inst.SetPlayerSelectionRingTarget(null);
                break;
            case ECurrentSelectedPanel.Enemy0:
                playerPanel.SetCommandButtonInteractable( true );
                // A null panel slot is skipped, but the command button is still enabled for that
                // index.
                if ( enemyPanels[0] != null )
                {
                    enemyPanels[ 0 ].SetPanelSelected( true );
                    ShipControllerCanvas.inst.SetPlayerSelectionRingTarget(enemyPanels[0].BindedAirship);
                }
                break;
            case ECurrentSelectedPanel.Enemy1:
                playerPanel.SetCommandButtonInteractable( true );
                if ( enemyPanels[1] != null )
                {
                    enemyPanels[ 1 ].SetPanelSelected( true );
                    ShipControllerCanvas.inst.SetPlayerSelectionRingTarget(enemyPanels[1].BindedAirship);
                }
                break;
            case ECurrentSelectedPanel.Enemy2:
                playerPanel.SetCommandButtonInteractable( true );
                if ( enemyPanels[2] != null )
                {
                    enemyPanels[ 2 ].SetPanelSelected( true );
                    ShipControllerCanvas.inst.SetPlayerSelectionRingTarget(enemyPanels[2].BindedAirship);
                }
                break;
            case ECurrentSelectedPanel.Ally0:
            case ECurrentSelectedPanel.Ally1:
            default:
                break;
        }
    }


    private void OnShipSurrender( ShipBattlePanel surrenderPanel )
    {
        // Only the surrender of the selected panel matters; then both the HUD selection and the
        // player ship's engaged target are cleared.
        if (surrenderPanel.isPanelSelected)
        {
            SetCurrentSelectedPanel(ECurrentSelectedPanel.None);
            PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetEngagedTarget(null);
        }
    }

    /// <summary>
    /// Callback given to ally panels, sending their command through the same selection as the
    /// player's.
    /// </summary>
    private void OnIssueCommand( ShipBattlePanel panel )
    {
        IssueEngageCommand( panel );
    }

    /// <summary>
    /// Sets the given panel's ship to engage the ship bound to the selected enemy panel; with None
    /// or an ally value nothing changes.
    /// </summary>
    private void IssueEngageCommand( ShipBattlePanel panel )
    {
        switch ( currentSelectedPanel )
        {
            case ECurrentSelectedPanel.Enemy0:
                panel.BindedAirship.StateController.SetEngagedTarget( enemyPanels[0].BindedAirship );
                break;
            case ECurrentSelectedPanel.Enemy1:
                panel.BindedAirship.StateController.SetEngagedTarget( enemyPanels[1].BindedAirship );
                break;
            case ECurrentSelectedPanel.Enemy2:
                panel.BindedAirship.StateController.SetEngagedTarget( enemyPanels[2].BindedAirship );
                break;
            case ECurrentSelectedPanel.None:
            case ECurrentSelectedPanel.Ally0:
            case ECurrentSelectedPanel.Ally1:
            default:
                break;
        }
    }

    /// <summary>
    /// Tutorial 停用此系統UI
    /// </summary>
    public void SetInteractPlayerInfoPanel(bool isEnable)
    {
        playerPanel.InfoButton.interactable = isEnable;
    }

    /// <summary>
    /// Tutorial 停用此系統UI
    /// </summary>
    public void SetInteractEnemyInfoPanel(bool isEnable)
    {
        foreach (var item in enemyPanels)
        {
            item.InfoButton.interactable = isEnable;
        }
    }

    /// <summary>
    /// Tutorial 停用此系統UI
    /// </summary>
    public void SetInteractPlayerInfoFiringPresets(bool isEnable)
    {
        foreach (var item in playerPanel.PlayerPresetToggles)
        {
            item.interactable = isEnable;
        }
    }

    /// <summary>
    /// Toggles each enemy panel's PanelButton, not its InfoButton.
    /// </summary>
    public void SetInteractEnemySelections(bool isEnable)
    {
        foreach (var item in enemyPanels)
        {
            item.PanelButton.interactable = isEnable;
        }
    }

    /// <summary>
    /// Tutorial 停用此系統UI
    /// </summary>
    public void SetInteractPlayerInfoFiringChains(bool isEnable)
    {
        // Each firing chain entry wraps its UI toggle in ToggleComp, which is the control that
        // gets locked.
        foreach (var item in playerPanel.PlayerFiringChain.FiringChainToggles)
        {
            item.ToggleComp.interactable = isEnable;
        }
    }

    public void SetEnemyInfoButtonGlowForTutorial(bool isShow)
    {
        enemyInfoGlowButton.SetActive(isShow);
    }
}
