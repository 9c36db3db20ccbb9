/*
 * Switches among four player-setup panels and a selection panel. Start shows the selection and
 * connects one button to each panel state. Entering a panel activates its GameObject and hides the
 * rest, then prepares the panel through its static Inst and sets it to its entry state.
 * HomeNationPanel.Back returns here by calling ChangeState with ManagePlayerSelection.
 */
using UnityEngine;
using UnityEngine.UI;

public class ManagePlayerTool : MonoBehaviour
{
    public static ManagePlayerTool inst;

    private State currentState;

    [SerializeField]
    [Header("Button")]
    private Button StartingConfigurationButton;
    [SerializeField] private Button StartingInventoryButton;
    [SerializeField] private Button HomeNationButton;
    [SerializeField] private Button BackgroundCareerButton;

    [Header("Panel")]
    [SerializeField] private GameObject selectionPanel;
    [SerializeField] private GameObject startingConfigurationPanel;
    [SerializeField] private GameObject startingInventoryPanel;
    [SerializeField] private GameObject homeNationPanel;
    [SerializeField] private GameObject backgroundCareerPanel;

    public enum State
    {
        ManagePlayerSelection,
        StartingConfiguration,
        StartingInventory,
        HomeNation,
        BackgroundCareer,
    }

    private void Awake()
    {
        inst = this;
    }

    private void Start()
    {
        ChangeState(State.ManagePlayerSelection);
        AddListenerToButton();
    }

    /// <summary>
    /// Each panel is activated before its Inst is used. A panel that has never been active runs
    /// Awake on SetActive(true), and HomeNationPanel assigns Inst there.
    /// </summary>
    public void ChangeState(State state)
    {
        currentState = state;

        switch (state)
        {
            case State.ManagePlayerSelection:
                selectionPanel.SetActive(true);
                startingConfigurationPanel.SetActive(false);
                startingInventoryPanel.SetActive(false);
                homeNationPanel.SetActive(false);
                backgroundCareerPanel.SetActive(false);
                break;
            case State.StartingConfiguration:
                selectionPanel.SetActive(false);
                startingConfigurationPanel.SetActive(true);
                startingInventoryPanel.SetActive(false);
                homeNationPanel.SetActive(false);
                backgroundCareerPanel.SetActive(false);

                // This panel connects its buttons on every entry instead of building a slot list
                // like the others.
                StartingConfigurationPanel.Inst.AddListenerToButton();
                StartingConfigurationPanel.Inst.ChangeState(StartingConfigurationPanel.ConfigState.gameplay);
                break;
            case State.StartingInventory:
                selectionPanel.SetActive(false);
                startingConfigurationPanel.SetActive(false);
                startingInventoryPanel.SetActive(true);
                homeNationPanel.SetActive(false);
                backgroundCareerPanel.SetActive(false);

                StartingInventoryPanel.Inst.GenerateItemSlot();
                StartingInventoryPanel.Inst.ChangeState(StartingInventoryPanel.InventoryState.Main);
                break;
            case State.HomeNation:
                selectionPanel.SetActive(false);
                startingConfigurationPanel.SetActive(false);
                startingInventoryPanel.SetActive(false);
                homeNationPanel.SetActive(true);
                backgroundCareerPanel.SetActive(false);

                // Slots are rebuilt on each entry, so the grid follows the current ship data. Main
                // then starts the panel with both grids and the selection panel hidden.
                HomeNationPanel.Inst.GenerateShipSlot();
                HomeNationPanel.Inst.ChangeState(HomeNationPanel.NationState.Main);
                break;
            case State.BackgroundCareer:
                selectionPanel.SetActive(false);
                startingConfigurationPanel.SetActive(false);
                startingInventoryPanel.SetActive(false);
                homeNationPanel.SetActive(false);
                backgroundCareerPanel.SetActive(true);

                BackgroundCareerPanel.Inst.GenerateItemSlot();
                BackgroundCareerPanel.Inst.ChangeState(BackgroundCareerPanel.CareerState.Main);
                break;
        }
    }

    /// <summary>
    /// Called once from Start, after the selection panel is shown.
    /// </summary>
    private void AddListenerToButton()
    {
        StartingConfigurationButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            ChangeState(State.StartingConfiguration);
        });

        StartingInventoryButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            ChangeState(State.StartingInventory);
        });

        HomeNationButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            ChangeState(State.HomeNation);
        });

        BackgroundCareerButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            ChangeState(State.BackgroundCareer);
        });
    }
}
