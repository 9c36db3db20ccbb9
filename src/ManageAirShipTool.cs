/*
 * Switches among the airship tools: a selection panel, one ship editor that serves both airframe
 * and ship editing in different sub-states, a fleet editor and an AI editor. Start shows the
 * selection and connects four buttons that each call ChangeState. Each state activates its own
 * tool, hides the others, and gives the newly shown editor its entry state. The back button is
 * shown only for airframe and ship editing, where Back removes the current airship and returns to
 * the selection. The ship editor's grids are destroyed whenever a state that doesn't use them is
 * entered.
 */
using UnityEngine;
using UnityEngine.UI;
using ShipEditor;

public class ManageAirShipTool : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it exists once this object's Awake has run.
    /// </summary>
    public static ManageAirShipTool inst;

    private State currentState;

    [SerializeField]
    [Header("Button")]
    private Button ManageAirframeButton;
    [SerializeField] private Button ManageShipsButton;
    [SerializeField] private Button ManageFleetButton;
    [SerializeField] private Button ManageAIButton;
    [SerializeField] private Button BackButton;
    public Toggle checkErrorToggle;

    [Header("Panel")]
    [SerializeField] private GameObject selectionPanel;
    [SerializeField] private ShipEditorStandAloneManager shipEditor;
    [SerializeField] private FleetEditor fleetEditor;
    [SerializeField] private AIEditor AIEditor;

    public enum State
    {
        ManageAirshipSelection,
        ManageAirframes,
        ManageShips,
        ManageFleets,
        ManageAI,
    }

    private void Awake()
    {
        inst = this;
    }

    /// <summary>
    /// Showing the selection first means the editors start hidden before any button can be pressed.
    /// </summary>
    private void Start()
    {
        ChangeState(State.ManageAirshipSelection);
        AddListenerToButton();
    }

    /// <summary>
    /// The activeInHierarchy checks make each SetActive run only when the current visibility
    /// differs. An object under an inactive parent still reads as inactive and receives the call.
    /// </summary>
    public void ChangeState(State state)
    {
        currentState = state;

        switch (currentState)
        {
            case State.ManageAirshipSelection:
                selectionPanel.SetActive(true);
                // Grids are kept only in airframe and ship modes; every other state destroys them
                // here.
                shipEditor.DestroyAllGrids();

                if (shipEditor.gameObject.activeInHierarchy)
                {
                    shipEditor.gameObject.SetActive(false);
                }

                if (fleetEditor.gameObject.activeInHierarchy)
                {
                    fleetEditor.gameObject.SetActive(false);
                }

                if (AIEditor.gameObject.activeInHierarchy)
                {
                    AIEditor.gameObject.SetActive(false);
                }

                if (BackButton.gameObject.activeInHierarchy)
                {
                    BackButton.gameObject.SetActive(false);
                }
                break;
            case State.ManageAirframes:
                selectionPanel.SetActive(false);

                if (!shipEditor.gameObject.activeInHierarchy)
                {
                    shipEditor.gameObject.SetActive(true);
                }

                if (fleetEditor.gameObject.activeInHierarchy)
                {
                    fleetEditor.gameObject.SetActive(false);
                }

                if (AIEditor.gameObject.activeInHierarchy)
                {
                    AIEditor.gameObject.SetActive(false);
                }

                if (!BackButton.gameObject.activeInHierarchy)
                {
                    BackButton.gameObject.SetActive(true);
                }

                // Airframes and ships share the shipEditor object; only this sub-state sets them
                // apart.
                shipEditor.ChangeState(ShipEditorStandAloneManager.State.AirframeBuilderSelection);
                break;
            case State.ManageShips:
                selectionPanel.SetActive(false);

                if (!shipEditor.gameObject.activeInHierarchy)
                {
                    shipEditor.gameObject.SetActive(true);
                }

                if (fleetEditor.gameObject.activeInHierarchy)
                {
                    fleetEditor.gameObject.SetActive(false);
                }

                if (AIEditor.gameObject.activeInHierarchy)
                {
                    AIEditor.gameObject.SetActive(false);
                }

                if (!BackButton.gameObject.activeInHierarchy)
                {
                    BackButton.gameObject.SetActive(true);
                }

                shipEditor.ChangeState(ShipEditorStandAloneManager.State.ShipSelection);
                break;
            case State.ManageFleets:
                selectionPanel.SetActive(false);
                shipEditor.DestroyAllGrids();

                if (shipEditor.gameObject.activeInHierarchy)
                {
                    shipEditor.gameObject.SetActive(false);
                }

                if (!fleetEditor.gameObject.activeInHierarchy)
                {
                    fleetEditor.gameObject.SetActive(true);
                }

                if (AIEditor.gameObject.activeInHierarchy)
                {
                    AIEditor.gameObject.SetActive(false);
                }

                if (BackButton.gameObject.activeInHierarchy)
                {
                    BackButton.gameObject.SetActive(false);
                }
                // The fleet editor is activated just above, and Unity runs a first-time Awake
                // during SetActive(true). Activating it first therefore lets its static inst be
                // set before this call.
                FleetEditor.inst.ChangeState(FleetEditor.State.FleetsSelection);
                break;
            case State.ManageAI:
                selectionPanel.SetActive(false);
                shipEditor.DestroyAllGrids();

                if (shipEditor.gameObject.activeInHierarchy)
                {
                    shipEditor.gameObject.SetActive(false);
                }

                if (fleetEditor.gameObject.activeInHierarchy)
                {
                    fleetEditor.gameObject.SetActive(false);
                }

                if (!AIEditor.gameObject.activeInHierarchy)
                {
                    AIEditor.gameObject.SetActive(true);
                }

                if (BackButton.gameObject.activeInHierarchy)
                {
                    BackButton.gameObject.SetActive(false);
                }
                // global:: refers to the AIEditor type explicitly rather than the field of the
                // same name. As with fleets, the editor is activated first so its static inst
                // exists.
                global::AIEditor.inst.ChangeState(global::AIEditor.State.Main);
                break;
        }
    }

    private void AddListenerToButton()
    {
        ManageAirframeButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            ChangeState(State.ManageAirframes);
        });

        ManageShipsButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            ChangeState(State.ManageShips);
        });

        ManageFleetButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            ChangeState(State.ManageFleets);
        });

        ManageAIButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            ChangeState(State.ManageAI);
        });
    }

    /// <summary>
    /// In ManageFleets and ManageAI no case matches, so this method does nothing there. For
    /// airframes and ships, the airship is removed before the selection state destroys the grids.
    /// </summary>
    public void Back()
    {
        switch (currentState)
        {
            case State.ManageAirshipSelection:
                ContentCreationManager.inst.ChangeState(ContentCreationManager.ManageState.ManagerSelection);
                break;
            case State.ManageAirframes:
                shipEditor.RemoveCurrentAirShip();
                ChangeState(State.ManageAirshipSelection);
                break;
            case State.ManageShips:
                shipEditor.RemoveCurrentAirShip();
                ChangeState(State.ManageAirshipSelection);
                break;
        }
    }
}
