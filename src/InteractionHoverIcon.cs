/*
 * Forwards pointer enter and exit events to two assignable actions. Nothing happens for an action
 * left unassigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InteractionHoverIcon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public UnityEngine.Events.UnityAction onPointerEnterAction;
    public UnityEngine.Events.UnityAction onPointerExitAction;

    public void OnPointerExit(PointerEventData eventData)
    {
        onPointerExitAction?.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        onPointerEnterAction?.Invoke();
    }
}
