/*
 * Stackable popup that blocks mouse input during its transition. When opened normally, it asks
 * PersistencePanel to close all popups except those of its own type.
 */
using UnityEngine;

public class BaseFullScreenPopup : BaseStackAbleUI
{
    [SerializeField] protected UiTransitionComponent mainUiTransition;

    protected virtual void Awake()
    {
        if (mainUiTransition == null)
        {
            mainUiTransition = GetComponent<UiTransitionComponent>();
        }

        if (mainUiTransition != null)
        {
            mainUiTransition.willDisableMouseInputDuringTransition = true;
        }
    }

    public override void OpenPopup()
    {
        System.Type type = GetType();
        base.OpenPopup();
        PersistencePanel.Inst.CloseAllPopupsExcept(type);

    }

    public void OpenPopupWithoutForceCloseOthers()
    {
        base.OpenPopup();
    }
}
