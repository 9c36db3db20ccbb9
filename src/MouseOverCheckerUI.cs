using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A UI hit area that knows whether the pointer is over it, that is, over it and not over any UI
/// drawn on top of it.
/// </summary>
public class MouseOverCheckerUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private bool isPointerOver;
    private RectTransform rectTransform;

    public RectTransform RectTransform
    {
        get
        {
            if (rectTransform == null)
            {
                rectTransform = GetComponent<RectTransform>();
            }
            return rectTransform;
        }
    }

    public bool IsPointerOver()
    {
        return isPointerOver && isActiveAndEnabled;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isPointerOver = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isPointerOver = false;
    }

    private void OnDisable()
    {
        isPointerOver = false;
    }
}
