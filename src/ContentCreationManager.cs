/*
 * Switches the content creation screen between a selection menu and three editing tools for
 * player, airship and places, with exactly one of the four visible in each state. Start applies
 * the menu state, wires the four buttons to ChangeState and turns on the debug console. Each tool
 * state also resets that tool to its first screen, and the back button always returns to the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContentCreationManager : MonoBehaviour
{
    //State
    public enum ManageState
    {
        ManagerSelection = 0,
        ManagePlayer = 1,
        ManagerAirship = 2,
        ManagePlaces = 3,
    }

    private ManageState currentState;

    //Button
    [SerializeField, Header("Button")] private Button backButton;
    [SerializeField] private Button managePlayerButton;
    [SerializeField] private Button manageAirshipButton;
    [SerializeField] private Button managePlacesButton;

    //Manager
    [SerializeField, Header("Manager")] private GameObject contentCreationTool;
    [SerializeField] private ManagePlayerTool managePlayerTool;
    [SerializeField] private ManageAirShipTool manageAirshipTool;
    [SerializeField] private ManagePlacesTool managePlacesTool;
    

    /// <summary>
    /// Static handle to the latest instance, assigned in Awake.
    /// </summary>
    public static ContentCreationManager inst;

    private void Awake()
    {
        inst = this;
    }

    private void Start()
    {
        // The menu state is applied first, so the screen opens on the selection menu with the back
        // button hidden.
        ChangeState(ManageState.ManagerSelection);
        AddListenerToButton();
        DebugConsoleManager Inst = DebugConsoleManager.Inst;
        Inst.ActiveDebug();
    }


    public void ChangeState(ManageState state)
    {
        currentState = state;
        switch (state)
        {
            case ManageState.ManagerSelection:
                contentCreationTool.SetActive(true);
                managePlayerTool.gameObject.SetActive(false);
                manageAirshipTool.gameObject.SetActive(false);
                managePlacesTool.gameObject.SetActive(false);
                // The back button is hidden here because the menu is the state it leads to.
                backButton.gameObject.SetActive(false);
                break;
            case ManageState.ManagePlayer:
                contentCreationTool.SetActive(false);
                // Each tool is activated before its ChangeState call, so on first activation its
                // Awake and OnEnable run before that call reaches it.
                managePlayerTool.gameObject.SetActive(true);
                manageAirshipTool.gameObject.SetActive(false);
                managePlacesTool.gameObject.SetActive(false);
                backButton.gameObject.SetActive(true);
                managePlayerTool.ChangeState(ManagePlayerTool.State.ManagePlayerSelection);
                break;
            case ManageState.ManagerAirship:
                contentCreationTool.SetActive(false);
                managePlayerTool.gameObject.SetActive(false);
                manageAirshipTool.gameObject.SetActive(true);
                managePlacesTool.gameObject.SetActive(false);
                backButton.gameObject.SetActive(true);
                manageAirshipTool.ChangeState(ManageAirShipTool.State.ManageAirshipSelection);
                break;
            case ManageState.ManagePlaces:
                contentCreationTool.SetActive(false);
                managePlayerTool.gameObject.SetActive(false);
                manageAirshipTool.gameObject.SetActive(false);
                managePlacesTool.gameObject.SetActive(true);
                backButton.gameObject.SetActive(true);
                managePlacesTool.ChangeState(ManagePlacesTool.State.WorldMap);
                break;
        }
    }

    private void AddListenerToButton()
    {
        // Each listener only calls ChangeState; resetting a tool's inner screen is done by that
        // call, not by the button.
        backButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            ChangeState(ManageState.ManagerSelection);
        });

        managePlayerButton.GetComponent<Button>().onClick.AddListener(
           () =>
           {
               ChangeState(ManageState.ManagePlayer);
           }
       );

        manageAirshipButton.GetComponent<Button>().onClick.AddListener(
            () =>
            {
                ChangeState(ManageState.ManagerAirship);
            }
        );

        managePlacesButton.GetComponent<Button>().onClick.AddListener(
            () =>
            {
                ChangeState(ManageState.ManagePlaces);
            }
        );      
    }
}
