/*
 * Switches the PVP menu between its sub-screens (main multiplayer menu, match creation, lobby,
 * connecting) and tracks the current one. Closing then acts as a back step. From the main menu,
 * closing shuts this popup and returns to the main menu when no other persistent popup is open.
 * From match creation it returns to the multiplayer menu, and from the lobby it shuts down the
 * launcher. While connecting, closing does nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PVPMenuCanvas : BaseFullScreenPopup
{
    public enum PVPScreen
    {
        Multiplayer,
        MatchCreate,

        Lobby,

        Connecting
    }


    public MatchLobbyPanel PVPLobbyPanel { get => pvpLobbyPanel; set => pvpLobbyPanel = value; }

    [Header("SubMenuPanel")]
    [SerializeField] private CreateMatchPanel createMatchPanel;

    [SerializeField] private MatchLobbyPanel pvpLobbyPanel;

    [SerializeField] private Button exitButton;

    private PVPMenuController pvpMenuController;

    /// <summary>
    /// Starts at Multiplayer, the enum's zero value, until a screen method changes it.
    /// </summary>
    private PVPScreen currentScreen;

    private void Start()
    {
        pvpMenuController = SceneController.Inst.GetGameController<PVPMenuController>();
    }

    public override void OpenPopup()
    {
        base.OpenPopup();
        mainUiTransition.PlayTransitionIn();
        exitButton.gameObject.SetActive(true);
    }

    public override void ClosePopup()
    {
        // Any screen other than the main one treats close as a back step, so the popup stays open.
        if (currentScreen != PVPScreen.Multiplayer)
        {
            Back();
        }
        else
        {
            base.ClosePopup();
            OnClosePopup(true);
        }
    }

    public void OnClosePopup(bool checkFirstPopup = false)
    {
        mainUiTransition.PlayTransitionOut();
        exitButton.gameObject.SetActive(false);

        // Returns to the main menu only when asked to check and PersistencePanel reports no open
        // first popup.
        if (checkFirstPopup && PersistencePanel.Inst.GetFirstPopup() == null)
        {
            pvpMenuController.BackToMainMenu();
        }
    }

    public void OpenMultiplayerMenu()
    {
        pvpLobbyPanel.ClosePopup();
        createMatchPanel.ClosePopup();
        exitButton.gameObject.SetActive(true);
        mainUiTransition.PlayTransitionIn();
        currentScreen = PVPScreen.Multiplayer;
    }

    public void OpenLobby()
    {
        mainUiTransition.PlayTransitionOut();
        pvpLobbyPanel.OpenPopup();
        currentScreen = PVPScreen.Lobby;
    }
    public void OnConnecting()
    {
        exitButton.gameObject.SetActive(false);
        createMatchPanel.ClosePopup();
        mainUiTransition.PlayTransitionOut();
        currentScreen = PVPScreen.Connecting;
    }

    public void OpenCreateMatch()
    {
        // Opened from the lobby, the screen stays Lobby and the create panel receives true.
        // Otherwise the screen becomes MatchCreate and the panel receives false.
        if (currentScreen != PVPScreen.Lobby)
        {
            currentScreen = PVPScreen.MatchCreate;
        }

        createMatchPanel.OpenPopup(currentScreen == PVPScreen.Lobby);
        mainUiTransition.PlayTransitionOut();
    }

    /// <summary>
    /// Destroys in stages over several frames: first the create panel, then the lobby's team panels
    /// one per frame, then the lobby panel itself.
    /// </summary>
    public IEnumerator DestroySceneObjectsAsync()
    {
        Destroy(createMatchPanel.gameObject);
        yield return 0;
        yield return StartCoroutine(pvpLobbyPanel.DestroySceneObjectsAsync());
        yield return 0;
        Destroy(pvpLobbyPanel.gameObject);
    }

    private void Back()
    {
        switch (currentScreen)
        {
            case PVPScreen.Multiplayer:
                ClosePopup();
                break;
            case PVPScreen.MatchCreate:
                OpenMultiplayerMenu();
                break;
            case PVPScreen.Lobby:
                pvpMenuController.ShutdownLauncher();
                break;
        }
    }
}
