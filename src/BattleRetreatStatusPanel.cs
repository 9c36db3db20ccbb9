/*
 * Opens and closes a retreat status panel through its transition component, keeps a flag so
 * callers can ask whether it is open, and shows a time string supplied by the caller.
 */
using TMPro;
using UnityEngine;

public class BattleRetreatStatusPanel : MonoBehaviour
{
    [SerializeField, Header("Setup")] private UiTransitionComponent uiTransitionComponent;
    [SerializeField] private TextMeshProUGUI timeText;
    bool panelActive = false;

    public void SetTimeText(string text)
    {
        timeText.SetText(text);
    }


    public void OpenPanel()
    {
        panelActive = true;
        uiTransitionComponent.PlayTransitionIn();
        // Opening clears any time text left from an earlier opening.
        SetTimeText("");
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
