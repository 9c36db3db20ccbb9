/*
 * A Selectable that reads the UI input actions when clicked and routes the click to one of three
 * events: the multiselection click, a left click or a right click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class CustomButton : Selectable, IPointerClickHandler
{
    public UnityEvent onClick;
    public UnityEvent onRightClick;
    public UnityEvent onShiftClick;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!interactable) return;

        var container = InputSystemManager.Inst.UiControlMap;
        // Holding the multiselection action only changes a left release. A right release with it
        // held still fires onRightClick, and a left release wins over a right release in the same
        // frame.
        if (container.actions[(int)E_UIKEY.MULTISELECTION].IsPressed())
        {
            if(container.actions[(int)E_UIKEY.MOUSELEFT].WasReleasedThisFrame())
            {
                onShiftClick?.Invoke();
                return;
            }
        }
        if (container.actions[(int)E_UIKEY.MOUSELEFT].WasReleasedThisFrame())
        {
            onClick?.Invoke();
        }
        else if (container.actions[(int)E_UIKEY.MOUSERIGHT].WasReleasedThisFrame())
        {
            onRightClick?.Invoke();
        }
    }
}
