/*
 * Returns the object hit by the pointer's latest raycast as recorded by the standalone input
 * module, or null before any pointer data exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class StandaloneInputModuleCustom : StandaloneInputModule
{
    public GameObject GetHoveredObject()
    {
        PointerEventData pointerEventData = GetLastPointerEventData(-1); // note: id is unimportant here
        if (pointerEventData == null) { return null; }
        return pointerEventData.pointerCurrentRaycast.gameObject;
    }
}
