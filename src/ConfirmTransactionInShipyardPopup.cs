/*
 * Confirmation popup for a shipyard transaction; it keeps the ShipEditorManager given at open time
 * and plays the shared transition on open and close.
 */
using ShipEditor;
using TMPro;
using UnityEngine;

public class ConfirmTransactionInShipyardPopup : BaseFullScreenPopup
{
    private ShipEditorManager shipEditorManager;

    public void OpenPopup(ShipEditorManager shipEditorManagerIn)
    {
        base.OpenPopup();
        shipEditorManager = shipEditorManagerIn;
        mainUiTransition.PlayTransitionIn();
    }

    public void OnPressConfirm()
    {
        // The popup closes before the manager's confirm handler runs, so anything that handler
        // opens appears after the close.
        ClosePopup();
        shipEditorManager.OnConfirmTransactionInShipyardAndOpenRoster();
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        mainUiTransition.PlayTransitionOut();
    }
}
