/*
 * Opens and closes a turn-back panel by playing its UI transition in or out, and keeps a flag so
 * callers can ask whether it is open.
 */
using TMPro;
using UnityEngine;

public class BattleTurnBackPanel : MonoBehaviour
{
    [SerializeField, Header( "Setup" )] private UiTransitionComponent uiTransitionComponent;
    bool panelActive = false;

    public void OpenPanel()
    {
        panelActive = true;
        uiTransitionComponent.PlayTransitionIn();

    }

    public void ClosePanel()
    {
        panelActive = false;
        uiTransitionComponent.PlayTransitionOut();
    }

    public bool IsPanelActive()
    {
        return panelActive;
    }
}
