/*
 * Hover icon that, when the pointer enters, fills the shared DLC-missing hover panel with its
 * stored item list and shows it, then hides the panel on exit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class DLCMissingWarningIcon : MonoBehaviour ,IPointerEnterHandler, IPointerExitHandler
{
    List<string> missingDLCItems;

    public void SetMissingDLCItems(List<string> missingItems)
    {
        // Stores the list reference as given; it is read only when the pointer enters.
        missingDLCItems = missingItems;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        PersistencePanel.Inst.DLCMissingHoverPanel.SetRenderPanel(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        PersistencePanel.Inst.DLCMissingHoverPanel.SetupMissingDLC(missingDLCItems);
        PersistencePanel.Inst.DLCMissingHoverPanel.SetRenderPanel(true);
    }
}
