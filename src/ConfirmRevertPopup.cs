/*
 * Confirmation popup that keeps the ShipEditorManager it was opened for and, on confirm, asks it
 * to ReloadPanel before closing; opening and closing also play the shared transition in and out.
 */
using ShipEditor;
using TMPro;
using UnityEngine;

public class ConfirmRevertPopup : BaseFullScreenPopup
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
        shipEditorManager.ReloadPanel();
        ClosePopup();
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        mainUiTransition.PlayTransitionOut();
    }
}
